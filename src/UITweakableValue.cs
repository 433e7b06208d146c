/*
 * Binds a UI slider to one global gameplay tuning value, shows the current value and writes new
 * ones back. When Introspection.Editor is false, the object destroys itself in Awake. Otherwise
 * Awake maps the current value into the slider's 0 to 1 range with InverseLerp. OnSliderChange
 * maps the slider position back with Lerp, updates the label and writes the static field that
 * tweakVar selects.
 */
using UnityEngine;

public class UITweakableValue : MonoBehaviour 
{
	public enum TweakableValue
	{
		TimeScale,
		MinVelocity,
		MaxVelocity,
		TiltForce,
		MaxThrowAngle,
		PassiveFlickMultiplier,
		RailBounce,
		CenterAssist,
		MaxBalls,
		MaxBonusBalls,
		ThrowAngleScale,
		TabletFlickScale,
	}
	
	public TweakableValue tweakVar;
	public UILabel label;
	public PhysicMaterial physicsMaterial;
	/// <summary>
	/// Slider position 0 maps to minValue and position 1 maps to maxValue.
	/// </summary>
	public float minValue = 0.7f;
	public float maxValue = 1.1f;
	
	/// <summary>
	/// Numeric format for the label; F1 shows one decimal place.
	/// </summary>
	public string format = "F1";
	
	/// <summary>
	/// Label text captured in Awake and reused as the prefix for every update.
	/// </summary>
	string varName = "n/a";
	
	void Awake()
	{
		if (!Cymetec.GDK.Introspection.Editor)
		{
			Destroy(gameObject);
		}
		else
		{
			if (label != null)
			{
				// Read here, before any slider change rewrites the label.
				varName = label.text;
			}
			
			var slider = GetComponent<UISlider>();
			if (slider != null)
			{
				float ratio = 0;
				
				switch (tweakVar)
				{
				case TweakableValue.TimeScale:
					// InverseLerp clamps to 0 to 1: with the defaults of 0.7 to 1.1, a time scale
					// of 0.9 gives 0.5, and anything above 1.1 gives 1.
					ratio = Mathf.InverseLerp(minValue, maxValue, GameManager.globalTimeScale);
					break;
				case TweakableValue.MinVelocity:
					ratio = Mathf.InverseLerp(minValue, maxValue, Ball.globalMinVelocity);
					break;
				case TweakableValue.MaxVelocity:
					ratio = Mathf.InverseLerp(minValue, maxValue, Ball.globalMaxVelocity);
					break;
				case TweakableValue.TiltForce:
					ratio = Mathf.InverseLerp(minValue, maxValue, Ball.globalTiltForce);
					break;
				case TweakableValue.MaxThrowAngle:
					ratio = Mathf.InverseLerp(minValue, maxValue, GameManager.maxThrowAngle);
					break;
				case TweakableValue.PassiveFlickMultiplier:
					ratio = Mathf.InverseLerp(minValue, maxValue, InputHandler.passiveFlickMultiplier);
					break;
				case TweakableValue.RailBounce:
					// RailBounce needs physicsMaterial assigned, both here and in OnSliderChange.
					ratio = Mathf.InverseLerp(minValue, maxValue, physicsMaterial.bounciness);
					break;
				case TweakableValue.CenterAssist:
					ratio = Mathf.InverseLerp(minValue, maxValue, GameManager.centerAssistScale);
					break;
				case TweakableValue.MaxBalls:
					ratio = Mathf.InverseLerp(minValue, maxValue, GameManager.globalMaxBalls);
					break;
				case TweakableValue.MaxBonusBalls:
					ratio = Mathf.InverseLerp(minValue, maxValue, GameManager.globalMaxBonusBalls);
					break;
				case TweakableValue.ThrowAngleScale:
					ratio = Mathf.InverseLerp(minValue, maxValue, GameManager.globalThrowAngleScale);
					break;
				case TweakableValue.TabletFlickScale:
					ratio = Mathf.InverseLerp(minValue, maxValue, InputHandler.tabletFlickScaler);
					break;
				}
				
				slider.sliderValue = ratio;
				slider.ForceUpdate();
				
				Cymetec.GDK.Logger.Log(string.Format(" --- GAMEPLAY VALUES: Field: {0} Value:{1} ---",tweakVar,ratio), Cymetec.GDK.Logger.Channel.DEBUG);
			}
		}
	}
	
	public void OnSliderChange(float t)
	{
		// For example, t = 0.25 with the range 0.7 to 1.1 gives 0.8; Lerp clamps t to 0 to 1.
		float newValue = Mathf.Lerp(minValue, maxValue, t);
		
		if (label != null)
		{
			// A label that first read Scale becomes "Scale = 0.8" with format F1.
			label.text = varName + " = " + newValue.ToString(format);
		}
		
		switch (tweakVar)
		{
		case TweakableValue.TimeScale:
			GameManager.globalTimeScale = newValue;
			break;
		case TweakableValue.MinVelocity:
			Ball.globalMinVelocity = newValue;
			break;
		case TweakableValue.MaxVelocity:
			Ball.globalMaxVelocity = newValue;
			break;
		case TweakableValue.TiltForce:
			Ball.globalTiltForce = newValue;
			break;
		case TweakableValue.MaxThrowAngle:
			GameManager.maxThrowAngle = newValue;
			break;
		case TweakableValue.PassiveFlickMultiplier:
			InputHandler.passiveFlickMultiplier = newValue;
			break;
		case TweakableValue.RailBounce:
			physicsMaterial.bounciness = newValue;
			break;
		case TweakableValue.CenterAssist:
			GameManager.centerAssistScale = newValue;
			break;
		case TweakableValue.MaxBalls:
			// The integer fields truncate, so 3.9 becomes 3.
			GameManager.globalMaxBalls = (int)newValue;
			break;
		case TweakableValue.MaxBonusBalls:
			GameManager.globalMaxBonusBalls = (int)newValue;
			break;
		case TweakableValue.ThrowAngleScale:
			GameManager.globalThrowAngleScale = newValue;
			break;
		case TweakableValue.TabletFlickScale:
			InputHandler.tabletFlickScaler = newValue;
			break;
		}
	}
}
