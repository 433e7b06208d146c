using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Effects and widgets that follow the game's events.
/// </summary>
public class FxTests
{
	/// <summary>
	/// An effect on the ball-thrown event: the FX handler hands the event to the spawner on its
	/// object.
	/// </summary>
	private static GameObject ThrowEffect(GameObject prefab, GameObject lowEndPrefab)
	{
		GameObject go = new GameObject("ThrowEffect");
		go.SetActive(false);
		go.AddComponent<FXEventHandler>().fxType = FXEventHandler.FXType.OnBallThrown;
		FXSpawner spawner = go.AddComponent<FXSpawner>();
		spawner.prefab = prefab;
		spawner.lowEndPrefab = lowEndPrefab;
		go.SetActive(true);
		return go;
	}

	private static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		Host.MakePrefab(prefab);
		return prefab;
	}

	private static bool Shown(GameObject prefab)
	{
		return GameObject.Find(prefab.name + "(Clone)") != null;
	}

	[Test]
	public void LaneLightsThrowEffectAndMarqueeFollowTheTurn()
	{
		Play.StartTurn(CoreApp.NewTurn());
		GameObject laneLights = new GameObject("LaneLights");
		GameObject light = new GameObject("Light");
		light.transform.parent = laneLights.transform;
		light.SetActive(false);
		laneLights.AddComponent<LaneLights>();
		GameObject sparks = Prefab("ThrowSparks");
		GameObject effect = ThrowEffect(sparks, null);
		UILabel marquee = GameObject.Find("ScoreBoardText").GetComponent<UILabel>();

		Play.StartTurn(CoreApp.NewTurn());
		Assert.IsTrue(light.activeSelf);
		Assert.IsFalse(Shown(sparks));

		Play.Throw();
		Play.Game.AddActivePowerUp(PowerUpType.StraightShot);
		Play.Frame();

		Assert.IsTrue(Shown(sparks));
		Assert.IsTrue(Play.Until(() => marquee.enabled && marquee.text.EndsWith("ACTIVATED!"), 300));
		Object.Destroy(laneLights);
		Object.Destroy(effect);
	}

	[Test]
	public void LowEndDeviceShowsTheLowEndEffectOfASpawnerWithOnlyThat()
	{
		Play.StartTurn(CoreApp.NewTurn());
		GameObject sparks = Prefab("LowEndSparks");
		// Shown once before, the effect waits in the game's pool, which is all a low-end device
		// shows.
		Play.Game.StartFX(sparks, Vector3.zero, Quaternion.identity, null, 0.1f);
		Play.Until(() => false, 10);
		int width = Host.screenWidth;
		Host.screenWidth = 320;
		new GameObject("LowEndQuality").AddComponent<QualityManager>();
		GameObject effect = ThrowEffect(null, sparks);
		Host.screenWidth = width;
		Play.Frame();

		Play.Throw();
		Play.Frame();
		new GameObject("Quality").AddComponent<QualityManager>();

		Assert.IsTrue(Shown(sparks));
		Object.Destroy(effect);
	}
}
