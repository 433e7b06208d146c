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
		// The device's quality settings, read by what wakes after it (MinSpec, the FX spawners).
		Make("QualityManager", null, typeof(QualityManager));

		// The play camera looks down the lane from above the gutter; ZoomCamera keeps the pose it
		// wakes with as its rest pose.
		GameObject gameCamera = Inactive("GameCamera", null);
		gameCamera.tag = "MainCamera";
		gameCamera.transform.position = new Vector3(0f, 1f, -0.8f);
		gameCamera.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
		gameCamera.AddComponent<Camera>();
		gameCamera.AddComponent<ZoomCamera>();
		// Passes GameManager's zoom for a slow-time throw on to ZoomCamera.
		gameCamera.AddComponent<FXEventHandler>().fxType = FXEventHandler.FXType.OnCameraZoom;
		gameCamera.SetActive(true);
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
		Hole(board, "hole_10", "Classic", 10, -0.2f);
		Hole(board, "hole_50", "Classic", 50, 0f);
		Hole(board, "hole_100", "Classic", 100, 0.2f).isMagnetHole = true;
		Hole(board, "gutter", "Classic", 0, -0.35f);
		GameObject bonusBoard = Board(machine, "BonusBoard", false);
		Hole(bonusBoard, "hole_500", "ClassicBonus", 500, 0.2f);
		Hole(bonusBoard, "gutter", "ClassicBonus", 0, -0.35f);
		GameObject throwSparks = Prefab("ThrowSparks"), lowEndSparks = Prefab("LowEndSparks");
		MachineFX(machine, throwSparks, lowEndSparks);
		machine.SetActive(true);
		MachineDef classic = new MachineDef();
		classic.machineId = MachineId.Classic;
		classic.preloadedMachineObject = machine;
		MachineManager machineManager = machines.AddComponent<MachineManager>();
		machineManager.machineDefs.Add(classic);
		// Basketball: known to the machine select but not on the device; locked until its commodity
		// is owned.
		MachineDef basketball = new MachineDef();
		basketball.machineId = MachineId.Basketball;
		basketball.unlocked = false;
		machineManager.machineDefs.Add(basketball);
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
			PowerUp powerUp = powerUpPrefabs[i].GetComponent<PowerUp>();
			powerUp.powerUpType = (PowerUpType)i;
			// The store's power-ups are counted in the inventory (MagnetHoles has no store key);
			// those that change the throw itself, split the ball on the ramp or make it the magnet
			// ball lead the ball.
			powerUp.isInventoryItem = i != (int)PowerUpType.None && i != (int)PowerUpType.MagnetHoles;
			powerUp.isPrimaryPowerUp = powerUp is TripleBall || powerUp is StraightShot || powerUp is ClusterBall || powerUp is MultiBall || powerUp is MagnetHole;
			powerUp.wantsCollisions = powerUp is ClusterBall || powerUp is MultiBall;
		}
		// The cluster's balls in one variation, with the ball's own material and trail.
		ClusterBall cluster = powerUpPrefabs[(int)PowerUpType.ClusterBalls].GetComponent<ClusterBall>();
		cluster.clusterBallMaterials = new Material[1];
		cluster.clusterBallTrailPrefabs = new GameObject[1];
		GameObject powerUps = Inactive("PowerUps", null);
		powerUps.AddComponent<PowerUps>().powerUpPrefabs = powerUpPrefabs;
		powerUps.SetActive(true);

		// A bonus lane beside the lane's centre line: a trigger that gives a passing ball the
		// multiplier it shows, with a child for each multiplier.
		GameObject laneBonus = Make("lane_bonus", null, typeof(BoxCollider));
		laneBonus.tag = "LaneBonuses";
		laneBonus.transform.position = new Vector3(0.3f, 0.05f, 1.5f);
		laneBonus.GetComponent<BoxCollider>().isTrigger = true;
		laneBonus.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
		foreach (string multiplier in new[] { "bonus_2x", "bonus_3x", "bonus_4x" })
		{
			Make(multiplier, laneBonus.transform);
		}
		laneBonus.AddComponent<LaneBonus>();

		// The lane's edges at the throwing end, which bound where a flick can start.
		GameObject laneEdges = Make("lane_edges", null);
		Make("left", laneEdges.transform).transform.position = new Vector3(-0.4f, 0f, 0.1f);
		Make("right", laneEdges.transform).transform.position = new Vector3(0.4f, 0f, 0.1f);

		// Where the camera zooms to follow a slow-time throw.
		GameObject zoomTo = Make("ZoomCameraPosition", null);
		zoomTo.transform.position = new Vector3(0f, 0.6f, 1.2f);
		zoomTo.transform.rotation = Quaternion.Euler(40f, 0f, 0f);

		// The gesture recogniser that reads the touches.
		Make("InputHandler", null, typeof(InputHandler));

		// The panels whose events GameManager raises unguarded on the turn's way, with the children
		// they look up and the buttons the player taps; the prompts show over the game.
		GameObject loading = Panel("LoadingPanel", "OverlayPanel/PopOverButton");
		loading.transform.FindChild("OverlayPanel/PopOverButton").gameObject.AddComponent<UIButtonPopOver>();
		loading.AddComponent<UILoadingPanel>();
		GameObject recharge = Panel("PowerUpRechargePanel",
			"Name", "Description", "IconParent/Icon", "IconParent/PurchaseCount", "AddButton/Label");
		MessageButton(recharge.transform.FindChild("AddButton").gameObject, recharge, "OnPurchaseSelectedPowerUp");
		Make("CloseButton", recharge.transform, typeof(UIButtonCloseIAP));
		recharge.AddComponent<UIPanelAlpha>();
		recharge.AddComponent<UIPowerUpRechargePanel>().enableGameCamera = true;
		GameObject refill = Panel("PowerUpRefillPanel",
			"MachinePowerUps/PowerUp0/IconParent/Icon", "MachinePowerUps/PowerUp0/Name", "MachinePowerUps/PowerUp0/Description",
			"MachinePowerUps/PowerUp0/Count", "MachinePowerUps/PowerUp0/AddButton/Label",
			"MachinePowerUps/PowerUp1/IconParent/Icon", "MachinePowerUps/PowerUp1/Name", "MachinePowerUps/PowerUp1/Description",
			"MachinePowerUps/PowerUp1/Count", "MachinePowerUps/PowerUp1/AddButton/Label");
		for (int i = 0; i < 2; i++)
		{
			refill.transform.FindChild("MachinePowerUps/PowerUp" + i + "/AddButton").gameObject.AddComponent<UIButtonPowerUp>().powerUpIndex = (PowerUpIndex)i;
		}
		CommandButton("ContinueButton", refill.transform, Command.ReturnToGame);
		refill.AddComponent<UIPanelAlpha>();
		refill.AddComponent<UIPowerUpRefillPanel>().enableGameCamera = true;

		// The prompt offered when the balls are spent: buy three more, or go on.
		GameObject threeMore = new GameObject("BuyThreeMorePanel");
		CommandButton("BuyButton", threeMore.transform, Command.BuyThreeMore);
		CommandButton("DismissButton", threeMore.transform, Command.DismissBuyThreeMore);
		threeMore.AddComponent<UIPanelAlpha>();
		threeMore.AddComponent<UIBuyThreeMorePanel>().enableGameCamera = true;

		// The machine's power-ups the player taps in play, shown once play starts: each slot's icon,
		// count and background follow the power-up's state.
		GameObject inGame = Make("InGamePanel", null, typeof(UIPanelAlpha), typeof(Animation));
		inGame.GetComponent<Animation>().clip = new AnimationClip { name = "UI_Powerups_Show" };
		for (int i = 0; i < 2; i++)
		{
			GameObject slot = PowerUpSlot(inGame.transform, i).gameObject;
			Make("Background", slot.transform, typeof(UISprite), typeof(UIPowerUpBackground)).GetComponent<UIPowerUpBackground>().powerUpIndex = (PowerUpIndex)i;
			UIButtonPowerUp button = slot.AddComponent<UIButtonPowerUp>();
			button.powerUpIndex = (PowerUpIndex)i;
			button.fromRefillPanel = false;
		}
		inGame.AddComponent<UIInGamePanel>();

		// The panels shown through GameManager's unguarded events on the tutorial's, the pause's
		// and the machine select's way.
		TutorialPanel();
		PausePanel();
		MachineSelectPanel();
		VersusPanel();
		ScoreBoard();
		GoalsPanel();
		RewardPanel();

		// The main score board's marquee, which shows the texts GameManager sends it (raised
		// unguarded on the last turn's win).
		Make("ScoreBoardText", null, typeof(UILabel), typeof(UITextScroller));

		// The scoreboard's play button, which the player taps to play the turn.
		CommandButton("PlayButton", null, Command.ContinueGame);

		// GameManager, with the ball prefab and the effects it shows.
		GameObject ball = Prefab("Ball", typeof(Rigidbody), typeof(SphereCollider), typeof(Renderer), typeof(Ball));
		ball.GetComponent<SphereCollider>().radius = 0.0325f;
		ball.GetComponent<Ball>().velocityCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		GameObject gameManager = Inactive("GameManager", null);
		GameManager game = gameManager.AddComponent<GameManager>();
		game.ballPrefab = ball;
		game.magnetHoleFxPrefab = Prefab("MagnetHoleFX");
		// The effects kept ready in the pool, which is all a low-end device shows.
		game.fxPrespawn = new[] { throwSparks, lowEndSparks, game.magnetHoleFxPrefab };
		gameManager.SetActive(true);
	}

	private static GameObject Board(GameObject machine, string name, bool isDefault)
	{
		GameObject board = Inactive(name, machine.transform);
		board.AddComponent<BucketBoard>().isDefaultBoard = isDefault;
		board.SetActive(true);
		return board;
	}

	/// <summary>
	/// A hole on the board (which stands at the lane's far end), this far above or below its middle.
	/// </summary>
	private static Hole Hole(GameObject board, string name, string tag, int points, float height)
	{
		GameObject hole = Make(name, board.transform, typeof(BoxCollider), typeof(Hole));
		hole.tag = tag;
		hole.transform.localPosition = new Vector3(0f, height, 0f);
		hole.GetComponent<BoxCollider>().isTrigger = true;
		hole.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
		Hole component = hole.GetComponent<Hole>();
		component.points = points;
		component.allowBonuses = points > 0;
		return component;
	}

	/// <summary>
	/// The machine's effects: a bumper, the lane lights, and sparks each time a ball is thrown (a
	/// lighter effect on a low-end device).
	/// </summary>
	private static void MachineFX(GameObject machine, GameObject throwSparks, GameObject lowEndSparks)
	{
		Make("Bumper", machine.transform, typeof(BoxCollider), typeof(FXBumper)).GetComponent<BoxCollider>().isTrigger = true;
		GameObject laneLights = Make("LaneLights", machine.transform);
		Make("Light", laneLights.transform);
		laneLights.AddComponent<LaneLights>();
		GameObject throwFX = Make("ThrowFX", machine.transform, typeof(FXEventHandler));
		throwFX.GetComponent<FXEventHandler>().fxType = FXEventHandler.FXType.OnBallThrown;
		FXSpawner spawner = throwFX.AddComponent<FXSpawner>();
		spawner.prefab = throwSparks;
		spawner.lowEndPrefab = lowEndSparks;
	}

	/// <summary>
	/// A button that sends its command to GameManager when the player taps it.
	/// </summary>
	private static GameObject CommandButton(string name, Transform parent, Command command, params Type[] components)
	{
		GameObject button = Make(name, parent, components);
		button.AddComponent<UIButtonCommand>().commandId = command;
		return button;
	}

	/// <summary>
	/// A button that sends a handler's name to its panel when the player taps it.
	/// </summary>
	private static void MessageButton(GameObject button, GameObject panel, string functionName)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = panel;
		message.functionName = functionName;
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
	/// A UI panel's object with the children it looks up by path: each leaf a UILabel, or a UISprite
	/// when named "Icon". The panel's script goes on last, once its buttons are there.
	/// </summary>
	private static GameObject Panel(string name, params string[] children)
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
		return go;
	}

	/// <summary>
	/// The tutorial: a page per step, named for its TutorialState, with its hint; the power-up
	/// buttons the player presses (found by their UITutorialSprite), the ticket count, the swipe
	/// reminder, the skip button, and the ending that ends the tutorial.
	/// </summary>
	private static void TutorialPanel()
	{
		GameObject panel = new GameObject("TutorialPanel");
		for (TutorialState step = TutorialState.FlickAFew; step <= TutorialState.GetSocial; step++)
		{
			GameObject page = Make(step.ToString(), panel.transform, typeof(UILabel));
			Make("Hint", page.transform, typeof(UILabel), typeof(UITutorialHint)).GetComponent<UITutorialHint>().hint = step;
		}
		Transform comboHint = panel.transform.FindChild("UsePowerUpCombos/Hint");
		Make("Arrows0", comboHint, typeof(UISprite));
		Make("Arrows1", comboHint, typeof(UISprite));
		GameObject powerUps = Make("PowerUps", panel.transform);
		GameObject buttons = Make("PowerUpButtons", powerUps.transform);
		MessageButton(TutorialPowerUp(buttons, PowerUpType.StraightShot, TutorialSprite.StraightShotButton), panel, "ActivateStraightShot");
		MessageButton(TutorialPowerUp(buttons, PowerUpType.LaneChargers, TutorialSprite.LaneChargerButton), panel, "ActivateLaneChargers");
		Make("TicketCount", powerUps.transform, typeof(UILabel));
		Make("SwipeReminder", panel.transform, typeof(UILabel));
		MessageButton(Make("Button", Make("SkipButton", panel.transform).transform, typeof(UISprite), typeof(BoxCollider)), panel, "SkipTutorial");
		Make("Ending", panel.transform, typeof(UITutorialEnding));
		panel.AddComponent<UIPanelAlpha>();
		panel.AddComponent<UITutorialPanel>().enableGameCamera = true;
	}

	private static GameObject TutorialPowerUp(GameObject buttons, PowerUpType type, TutorialSprite sprite)
	{
		GameObject button = Make(type.ToString(), buttons.transform);
		Make("Icon", Make("IconParent", button.transform).transform, typeof(UISprite), typeof(UITutorialSprite))
			.GetComponent<UITutorialSprite>().spriteId = sprite;
		Make("Glow", button.transform);
		button.AddComponent<UITutorialPowerUp>().selectedPowerUp = type;
		return button;
	}

	/// <summary>
	/// The in-game pause button, and the pause panel with its resume, menu, forfeit, chat (with the
	/// unread count) and tournament buttons.
	/// </summary>
	private static void PausePanel()
	{
		CommandButton("PauseButton", null, Command.PauseGame);
		GameObject panel = new GameObject("PausePanel");
		CommandButton("ResumeButton", panel.transform, Command.UnpauseGame);
		CommandButton("MenuButton", panel.transform, Command.ReturnToMenu);
		GameObject chat = CommandButton("ChatButton", panel.transform, Command.ShowChat, typeof(BoxCollider));
		// The unread chat count's badge.
		GameObject messageCount = Make("MessageCount", chat.transform);
		Make("Count", messageCount.transform, typeof(UILabel));
		Make("CountBackground", messageCount.transform, typeof(UISprite));
		messageCount.AddComponent<UIMessageCount>();
		CommandButton("TournamentButton", panel.transform, Command.ShowTournamentStats, typeof(BoxCollider));
		GameObject forfeit = Make("ForfeitButton", panel.transform);
		Make("Icon", forfeit.transform, typeof(UISprite));
		forfeit.AddComponent<UIButtonPressed>();
		forfeit.AddComponent<UIButtonForfeit>();
		panel.AddComponent<UIPanelAlpha>();
		panel.AddComponent<UIPausePanel>().enableGameCamera = true;
	}

	/// <summary>
	/// The versus screen's button to the machine select, and the machine select: the scrolling grid
	/// that builds an item per machine from the item prefab, the selected machine's power-ups and
	/// screenshots, the labels and overlays that follow the selection, and its play button.
	/// </summary>
	private static void MachineSelectPanel()
	{
		GameObject item = Inactive("MachineItem", null);
		foreach (string part in new[] { "Icon", "Selection", "Badge", "Shadow" })
		{
			Make(part, item.transform, typeof(UISprite));
		}
		item.AddComponent<UIDragPanelContents>();
		item.AddComponent<UIMachineItem>();
		Host.MakePrefab(item);
		item.SetActive(true);

		// The versus screen's button that goes on to the machine select.
		CommandButton("SelectMachineButton", null, Command.SelectMachine);
		GameObject screenshots = Make("MachineScreenshots", null, typeof(Animation));
		for (int i = 0; i < 2; i++)
		{
			Make("machine_" + i, screenshots.transform, typeof(Renderer)).GetComponent<Renderer>().sharedMaterial = new Material((Shader)null);
		}
		screenshots.AddComponent<UIMachineScreenshots>();

		GameObject panel = new GameObject("MachineSelectPanel");
		GameObject grid = Make("MachineGrid", Make("DraggableMachineGrid", panel.transform, typeof(UIPanel), typeof(UIDraggablePanel)).transform, typeof(UIMachineGrid));
		grid.GetComponent<UIMachineGrid>().machineItemPrefab = item;
		GameObject powerUps = Make("MachinePowerUps", panel.transform);
		UIMachinePowerUpItem[] slots = new UIMachinePowerUpItem[2];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = PowerUpSlot(powerUps.transform, i);
		}
		Make("TicketCount", panel.transform, typeof(UILabel));
		Make("Locked", panel.transform, typeof(UIPanelAlpha), typeof(UILabel), typeof(UIMachineLockedItem));
		Make("Unlocked", panel.transform, typeof(UIPanelAlpha), typeof(UILabel), typeof(UIMachineUnlockedItem));
		Make("Secret", panel.transform, typeof(UIPanelAlpha), typeof(UILabel), typeof(UIMachineSecretItem));
		Make("TicketCost", panel.transform, typeof(UILabel), typeof(UIMachineCostLabel));
		Make("IAPCost", panel.transform, typeof(UILabel), typeof(UIMachineCostLabel)).GetComponent<UIMachineCostLabel>().unlockType = UnlockType.WithIAP;
		Make("UnlockText", panel.transform, typeof(UILabel), typeof(UIMachineUnlockLabel));
		MessageButton(Make("PlayMachineButton", panel.transform), panel, "OnPlaySelectedMachine");
		UIMachineSelectPanel select = panel.AddComponent<UIMachineSelectPanel>();
		select.enableGameCamera = true;
		select.screenshots = screenshots.GetComponent<UIMachineScreenshots>();
		foreach (UIMachinePowerUpItem slot in slots)
		{
			slot.machineSelectPanel = select;
		}
	}

	/// <summary>
	/// A machine's power-up slot, "PowerUp0" or "PowerUp1": its icon, the icon's shadow and the count.
	/// </summary>
	private static UIMachinePowerUpItem PowerUpSlot(Transform parent, int index)
	{
		GameObject slot = Make("PowerUp" + index, parent);
		Transform iconParent = Make("IconParent", slot.transform).transform;
		Make("Icon", iconParent, typeof(UISprite));
		Make("Shadow", iconParent, typeof(UISprite));
		Make("Count", slot.transform, typeof(UILabel));
		UIMachinePowerUpItem item = slot.AddComponent<UIMachinePowerUpItem>();
		item.powerUpIndex = (PowerUpIndex)index;
		return item;
	}

	/// <summary>
	/// The versus panel shown on a game's first turn: its icon, each player's name, avatar and winner
	/// badge.
	/// </summary>
	private static void VersusPanel()
	{
		GameObject panel = Make("VersusPanel", null, typeof(Animation));
		Make("VersusIcon", Make("VersusControls", panel.transform).transform, typeof(UISprite));
		PlayerLabels(panel, "Versus");
		foreach (PlayerIndex player in new[] { PlayerIndex.One, PlayerIndex.Two })
		{
			GameObject badge = Make("Versus" + player + "Winner", panel.transform);
			Make("Badge", badge.transform, typeof(UISprite));
			badge.AddComponent<UIWinnerBadge>().player = player;
			GameObject avatar = Inactive("Versus" + player + "Avatar", panel.transform);
			avatar.AddComponent<UITexture>();
			UIAvatarImage image = avatar.AddComponent<UIAvatarImage>();
			image.player = player;
			image.defaultAvatarImage = new Texture2D(64, 64);
			avatar.SetActive(true);
		}
		panel.AddComponent<UIVersusPanel>();
	}

	/// <summary>
	/// The scoreboard of the game summary, with each player's name.
	/// </summary>
	private static void ScoreBoard()
	{
		GameObject board = Make("ScoreBoard", null, typeof(Animation));
		PlayerLabels(board, "ScoreBoard");
		board.AddComponent<ScoreBoard>();
	}

	private static void PlayerLabels(GameObject panel, string prefix)
	{
		foreach (PlayerIndex player in new[] { PlayerIndex.One, PlayerIndex.Two })
		{
			Make(prefix + player + "Name", panel.transform, typeof(UILabel), typeof(UIPlayerNameLabel)).GetComponent<UIPlayerNameLabel>().player = player;
		}
	}

	/// <summary>
	/// The goals panel: two goal rows under the anchored "Controls".
	/// </summary>
	private static void GoalsPanel()
	{
		GameObject panel = new GameObject("GoalsPanel");
		GameObject controls = Make("Controls", panel.transform, typeof(UIAnchor));
		for (int i = 0; i < 2; i++)
		{
			GameObject row = Inactive("Goal" + i, controls.transform);
			UIGoalItem item = row.AddComponent<UIGoalItem>();
			item.titleLabel = Make("Title", row.transform, typeof(UILabel)).GetComponent<UILabel>();
			item.rewardLabel = Make("Reward", row.transform, typeof(UILabel)).GetComponent<UILabel>();
			item.checkMark = Make("Check", row.transform, typeof(UISprite)).GetComponent<UISprite>();
			row.SetActive(true);
		}
		panel.AddComponent<UIPanelAlpha>();
		panel.AddComponent<UIGoalsPanel>();
	}

	/// <summary>
	/// The rewards shown at a game's end: two reward items and the effect each plays as it lands.
	/// </summary>
	private static void RewardPanel()
	{
		GameObject panel = new GameObject("RewardPanel");
		for (int i = 0; i < 2; i++)
		{
			GameObject item = Make("Reward" + i, panel.transform);
			Make("Icon", item.transform, typeof(UISprite));
			Make("Shadow", item.transform, typeof(UISprite));
			Make("Count", item.transform, typeof(UILabel));
			item.AddComponent<UIRewardItem>();
		}
		UIRewardPanel rewards = panel.AddComponent<UIRewardPanel>();
		rewards.particleFX = Prefab("RewardFX");
		rewards.ticketSprite = "icon_tickets";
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
