using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Cymetec.GDK;
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1805", Justification = "These properties have been around for a while. They could potentially be used by data warehouse.")]
[MyTurnConfig]
public class SBTurnConfig : TurnConfig<SBPlayer>
{
	private const string TiltKey = "Tilt";
    
	[Copy]
	public int CurrentMachine = 0;
	[Copy]
	public SkeeballGameSettings GameSettings = new SkeeballGameSettings();
	
	/// <summary>
	/// New users are never prompted, and a config without GameSettings always is.
	/// </summary>
	public bool ShouldShowPowerupRefill()
	{
		// Don't prompt for first few turns. Simply give the powerups based on various scenarios.
		if (IsNewUser)
		{
			return false;
		}
		
		// legacy turn config object
		if (GameSettings == null)
		{
			return true;
		}
		
		// based on the RNG, show it or not
		if (UnityEngine.Random.value < GameSettings.GetPowerupRefillPromptChanceForTurnIndex(this.CurrentTurnIndex))
		{
			return true;
		}
		
		return false;
	}
	
	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want the game to resume even if this call fails")]
	public bool GetTiltEnabled()
	{
		try
		{
			// Any failure, including an unparsable value, counts as tilt enabled so the game can
			// go on.
			string result = AppSettings[TiltKey];
			if (result != null)
			{
				// bool.Parse accepts only "true" or "false" regardless of case.
				return bool.Parse(result);
			}
			else
			{
				return true; // Return true by default
			}
		}
		catch
		{
			return true;
		}
	}
	
	public void SetTiltEnabled(bool enabled)
	{
		if (enabled)
		{
			// Stored as a lowercase string so GetTiltEnabled can parse it back.
			AppSettings[TiltKey] = "true";
		}
		else
		{
			AppSettings[TiltKey] = "false";
		}
	}
}
