// Stand-in for the Unity player's scene data: the game scene as the smallest set of
// objects the code looks up by name, tag or inspector field, built from the project's own classes.
// There is no art: no meshes, clips or textures.
using System;
using UnityEngine;

public static class GameScene
{
	/// <summary>
	/// The name SBGameController.PeekMessage loads.
	/// </summary>
	public const string Name = "Skeeball";

	/// <summary>
	/// Registers the game scene with the engine stand-in, so Application.LoadLevel(Async) builds it.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene(Name, Build);
	}

	/// <summary>
	/// Creates the scene's objects. Components whose inspector fields matter are added to an
	/// inactive object and woken when it is activated, as Unity's scene loading does.
	/// </summary>
	public static void Build()
	{
		// The play camera looks down the lane from above the gutter.
		GameObject gameCamera = Make("GameCamera", null, typeof(Camera), typeof(ZoomCamera));
		gameCamera.tag = "MainCamera";
		gameCamera.transform.position = new Vector3(0f, 1f, -0.8f);
		gameCamera.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
		Make("GUICamera", null, typeof(Camera));

		// The lane (z from -0.5 to 3) and the board at its far end: the flick's raycast targets.
		GameObject lanePlane = Make("LanePlane", null, typeof(BoxCollider));
		lanePlane.GetComponent<BoxCollider>().size = new Vector3(1f, 0.01f, 3.5f);
		lanePlane.transform.position = new Vector3(0f, 0f, 1.25f);
		GameObject boardPlane = Make("BoardPlane", null, typeof(BoxCollider));
		boardPlane.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.01f);
		boardPlane.transform.position = new Vector3(0f, 0.4f, 3.3f);

		// "__Machines__": the Classic machine, preloaded, with its default and bonus boards.
		GameObject machines = Inactive("__Machines__", null);
		GameObject machine = Inactive("ClassicMachine", machines.transform);
		machine.AddComponent<Machine>().machineId = MachineId.Classic;
		GameObject board = Board(machine, "DefaultBoard", true);
		Hole(board, "hole_10", "Classic", 10);
		Hole(board, "hole_50", "Classic", 50);
		Hole(board, "hole_100", "Classic", 100);
		Hole(board, "gutter", "Classic", 0);
		GameObject bonusBoard = Board(machine, "BonusBoard", false);
		Hole(bonusBoard, "hole_500", "ClassicBonus", 500);
		Hole(bonusBoard, "gutter", "ClassicBonus", 0);
		machine.SetActive(true);
		MachineDef classic = new MachineDef();
		classic.machineId = MachineId.Classic;
		classic.preloadedMachineObject = machine;
		machines.AddComponent<MachineManager>().machineDefs.Add(classic);
		machines.SetActive(true);

		// PowerUps: a prefab for each PowerUpType, in its order ([0] the plain ball's, None), each
		// with the type's own class.
		Type[] powerUpClasses =
		{
			typeof(PowerUp), typeof(ThreeMoreBalls), typeof(SlowTime), typeof(TripleBall), typeof(ClusterBall),
			typeof(MagnetHole), typeof(LaneCharger), typeof(CupCharger), typeof(StraightShot), typeof(MultiBall),
		};
		GameObject[] powerUpPrefabs = new GameObject[powerUpClasses.Length];
		for (int i = 0; i < powerUpClasses.Length; i++)
		{
			powerUpPrefabs[i] = Prefab(((PowerUpType)i).ToString(), powerUpClasses[i]);
			powerUpPrefabs[i].GetComponent<PowerUp>().powerUpType = (PowerUpType)i;
		}
		GameObject powerUps = Inactive("PowerUps", null);
		powerUps.AddComponent<PowerUps>().powerUpPrefabs = powerUpPrefabs;
		powerUps.SetActive(true);

		// The gesture recogniser that reads the touches.
		Make("InputHandler", null, typeof(InputHandler));

		// The panels whose events GameManager raises unguarded on the turn's way, with the children
		// they look up.
		Panel("LoadingPanel", typeof(UILoadingPanel), "OverlayPanel/PopOverButton");
		Panel("PowerUpRefillPanel", typeof(UIPowerUpRefillPanel),
			"MachinePowerUps/PowerUp0/IconParent/Icon", "MachinePowerUps/PowerUp0/Name", "MachinePowerUps/PowerUp0/Description",
			"MachinePowerUps/PowerUp0/Count", "MachinePowerUps/PowerUp0/AddButton/Label",
			"MachinePowerUps/PowerUp1/IconParent/Icon", "MachinePowerUps/PowerUp1/Name", "MachinePowerUps/PowerUp1/Description",
			"MachinePowerUps/PowerUp1/Count", "MachinePowerUps/PowerUp1/AddButton/Label");

		// The main score board's marquee, which shows the texts GameManager sends it (raised
		// unguarded on the last turn's win).
		Make("ScoreBoardText", null, typeof(UILabel), typeof(UITextScroller));

		// The scoreboard's play button, which the player taps to play the turn.
		Make("PlayButton", null, typeof(UIButtonCommand)).GetComponent<UIButtonCommand>().commandId = Command.ContinueGame;

		// GameManager, with the ball prefab.
		GameObject ball = Prefab("Ball", typeof(Rigidbody), typeof(SphereCollider), typeof(Renderer), typeof(Ball));
		ball.GetComponent<SphereCollider>().radius = 0.0325f;
		ball.GetComponent<Ball>().velocityCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		GameObject gameManager = Inactive("GameManager", null);
		gameManager.AddComponent<GameManager>().ballPrefab = ball;
		gameManager.SetActive(true);
	}

	private static GameObject Board(GameObject machine, string name, bool isDefault)
	{
		GameObject board = Inactive(name, machine.transform);
		board.AddComponent<BucketBoard>().isDefaultBoard = isDefault;
		board.SetActive(true);
		return board;
	}

	private static void Hole(GameObject board, string name, string tag, int points)
	{
		GameObject hole = Make(name, board.transform, typeof(BoxCollider), typeof(Hole));
		hole.tag = tag;
		hole.GetComponent<BoxCollider>().isTrigger = true;
		hole.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
		Hole component = hole.GetComponent<Hole>();
		component.points = points;
		component.allowBonuses = points > 0;
	}

	private static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	/// <summary>
	/// A UI panel with the children it looks up by path: each leaf a UILabel, or a UISprite when
	/// named "Icon".
	/// </summary>
	private static GameObject Panel(string name, Type panel, params string[] children)
	{
		GameObject go = new GameObject(name);
		foreach (string path in children)
		{
			Transform node = go.transform;
			foreach (string part in path.Split('/'))
			{
				Transform child = node.FindChild(part);
				if (child == null)
				{
					child = new GameObject(part).transform;
					child.parent = node;
				}
				node = child;
			}
			node.gameObject.AddComponent(node.name == "Icon" ? typeof(UISprite) : typeof(UILabel));
		}
		go.AddComponent(panel);
		return go;
	}

	private static GameObject Inactive(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// A prefab asset: not in the scene; Instantiate gives live copies.
	/// </summary>
	private static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Inactive(name, null);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		Host.MakePrefab(go);
		go.SetActive(true);
		return go;
	}
}
