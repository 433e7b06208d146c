using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Effects and widgets that follow the game's events.
/// </summary>
public class FxTests
{
	/// <summary>
	/// Whether an effect is on show: a pooled one keeps its prefab's name, a later one is a clone.
	/// </summary>
	private static bool Shown(string effect)
	{
		return GameObject.Find(effect) != null || GameObject.Find(effect + "(Clone)") != null;
	}

	[Test]
	public void LaneLightsThrowEffectAndMarqueeFollowTheTurn()
	{
		Play.StartTurn(CoreApp.NewTurn());
		GameObject light = GameObject.Find("ClassicMachine/LaneLights/Light");
		light.SetActive(false);
		UILabel marquee = GameObject.Find("ScoreBoardText").GetComponent<UILabel>();

		Play.StartTurn(CoreApp.NewTurn());
		Assert.IsTrue(light.activeSelf);
		Assert.IsTrue(Play.Until(() => !Shown("ThrowSparks")));

		Play.Throw();
		Play.Game.AddActivePowerUp(PowerUpType.StraightShot);
		Play.Frame();

		Assert.IsTrue(Shown("ThrowSparks"));
		Assert.IsTrue(Play.Until(() => marquee.enabled && marquee.text.EndsWith("ACTIVATED!")));
	}

	[Test]
	public void LowEndDeviceShowsTheLowEndEffectOfASpawnerWithOnlyThat()
	{
		Play.StartTurn(CoreApp.NewTurn());
		GameObject lowEndQuality = Play.WokenOn(320, 480, "QualityManager");
		GameObject effect = Play.WokenOn(320, 480, "ClassicMachine/ThrowFX");
		Play.Until(() => !Shown("LowEndSparks"));

		Play.Throw();
		Play.Frame();
		Object.Destroy(lowEndQuality);
		Object.Destroy(effect);
		Object.Destroy(Play.WokenOn(Host.screenWidth, Host.screenHeight, "QualityManager"));

		Assert.IsTrue(Shown("LowEndSparks"));
	}
}
