using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cymetec.GDK;
using Cymetec.GDK.Schema;
using Cymetec.GDK.ClientCommunication;

public class GameManager : MonoBehaviour {
	
	// in a 1080p screenspace, the flick must be more than 10% away from the default throw vector 
	// in order to be a registered throw. (want to limit throws that go too too wide into the board)
	private const float flickIgnoreDotThreshold = 0.8f;	// cos(36 degrees)ish
	
	// in a 1080p screenspace, the flick must be more than 3% away from the default throw vector 
	// to override aim assist... tries to keep curved flicks in a general direction 
	// n.b. it's not so useful to have the cutoff here as the cutoff above which takes care of this
	private const float aimAssistDotThreshold = 0.97f; // cos(14 degrees)ish
	
	// amount of aim assist random rotation to be applied in either direction
	private const float aimAssistAngleDegRandomVar = 4f;
	
	private const string cloneSuffix = "(Clone)";
	
	// default aim assist
	private readonly float aimAssistAngleDeg = Mathf.Acos(0.9848f) * (180/Mathf.PI);
	
	// in degrees, verticalness of how far your finger must swipe up the screen to get the maximum throw angle
	// e.g. if maxThrowAngle is 24, and screen height is 600px, then flicking from 600px to 0px will create a 24-degree throw. 
	public static float maxThrowAngle = 14f;
	
	// How far your finger must swipe horizontally as a function of screen width (e.x. 
	// if maxScreenwidth is .5, then on a 1280 wide screen, you'll need to swipe 640px to the left or right to max out the horizontal angle component of the throw
	// no effect at present
	public static float globalThrowAngleScale = .3f;
	
	// on an 800 wide screen, a .2 centerAssistScale means that if your throw starts and ends within 80 px of the x-axis of the center of the screen, it'll be biased towards center
	public static float centerAssistScale = .2f;
	
	// amount of random addition to the center if you are squishing  (helps players who deliberately try to be accurate remain somewhat unpredictable)
	public static float centerAssistRandomness = .04f;
	
	// reset board defaults
	public static int globalMaxBalls = 9;
	public static int globalMaxBonusBalls = 3;

	// Game Controller reference
	SBGameController _gdk;
	
	// Instance of GameManager to be used statically
	private static GameManager gameManager;
	
	private Camera gameCamera;
	private Camera guiCamera;
	private ZoomCamera zoomCamera;
	
	// this is set to true while the background game input is enabled
	private bool inputEnabled = false;
	
	// general game audio clips	
	public AudioClip uiSoundDefaultClip;
	public AudioClip uiSoundTickClip;
	public AudioClip uiSoundCategoryClip;
	public AudioClip uiSoundScoreTickClip;
	public AudioClip uiSoundPanelOpenClip;
	public AudioClip uiSoundPanelSwitchClip;
	public AudioClip uiSoundPanelCloseClip;
	public AudioClip uiSoundFreeBallClip;
	public AudioClip uiSoundPurchaseClip;
	public AudioClip uiSoundRewardClip;
	public AudioClip gameStartClip;
	public AudioClip levelStartClip;
	public AudioClip highScoreClip;
	public AudioClip wonGameClip;
	public AudioClip endRoundClip;
	public AudioClip[] ballScoreClips = new AudioClip[0];
	public AudioClip shakeSoundClip;
	
	// sounds used for play state (override those in machines)
	public AudioClip pointStartClip;
	public AudioClip pointLoopClip;
	public AudioClip pointEndClip;
	
	// Sound Manager
	private int maxSoundEmitters = 16;
	private int nextFreeEmitterIdx = 4;
	private SoundEmitter[] soundEmitters;	// reuseable sound emitters
	
	// global sound settings
	public float volumeSoundFX = 1f;
	public float volumeMusic = 0.8f;
	public float soundFxFadeSecs = 1.0f;
	public float musicFadeInSecs = 8.0f;
	public float musicFadeOutSecs = 1.5f;
	
	// Tilt control
	private DeviceOrientation lastOrientation;
	private Vector3[] tiltArray = new Vector3[10];
	private int tiltIdx = 0;
	private Vector3 identityTilt = Vector3.zero;
	
	// Is the game paused?
	public static bool gamePaused = false;
	
	private static Transform staticEmitterTransform;	// enables us to play sounds dynamically without an object (e.g. UI sounds get 2D sounds instead of depending on camera position)
	
	// Tilt info
	public static Vector3 rawTilt = Vector3.zero;
	public static Vector3 tilt = Vector3.zero;
	private static Vector3 tiltCalibrationVelocity = Vector3.zero;
	public static Vector3 noTilt = Vector3.zero;
	public static bool tiltEnabled = true;
	
	// Set the time scale for the game
	public static float globalTimeScale = 0.8f;

	// Ball prefab & prefab parameters
	public GameObject ballPrefab;						// Gameobject prefab to instantiate for each ball
	public int numStartingBalls = 9;					// maximum number of balls per round for a new game
	public int maxBalls = 18;						// maximum number of balls you can have (including any extra ball or bonus powerups)
	public int maxBonusRoundBalls = 3;		
	private BetterList<Ball> balls = new BetterList<Ball>();			// Gameobject list of active balls for current round
	private BetterList<Ball> allBalls = new BetterList<Ball>();			// Gameobject list of all balls
	
	private int currentBall = 0;							// Current active ball that is in play
	private int pendingFreeBalls = 0;
	
	// Ghost Ball Prefab
	public GameObject ballGhostPrefab;					// Gameobject prefab for the ghost that follows the finger
	private GameObject ballGhost;						// Gameobject reference of the instance of the ghost prefab
	
	// Ball Trail Prefab
	public GameObject ballGhostTrailPrefab;				// Gameobject prefab for the trail of the ghost
	
	// Ball Shadow Prefab
	public GameObject ballShadowPrefab;					// Gameobject prefab for the board's projected ball shadow
	private BallShadow ballShadow;						// Gameobject reference of the instance of the ball's shadow prefab
	
	// Target holes that score and award bonuses
	private BetterList<Hole> holes = new BetterList<Hole>();			// Array list of all the holes the can trigger bonuses
	
	// Bonus Hole Settings
	public int maxFreeBallsPerRound = 3;					// maximum number of free balls a player can receive per round (e.g. excludes free ball per bonus round)
	public int missesBeforeFreeBall = 2;					// number of misses a player must experience before the next free ball is meaningful to a round
	public int missesBeforeBonusReset = 3;					// number of misses a player must experience before the bonus buckets reshuffle
	public int missesBeforeLaneReset = 2;					// number of misses a player must experience before the bonus lanes reshuffle
	private float defaultBonusResetDelay = 0.6f;
	private BetterList<int> usedHoleList = new BetterList<int>();			// Array list of already used holes (for temp storage)
	
	// Lane Bonus + Coin
	private BetterList<Vector3[]> coinSpawns = new BetterList<Vector3[]>();					// Array list of coin spawns
	private BetterList<CoinPickup> coins = new BetterList<CoinPickup>();						// Array list of coin gameobjects
	public GameObject bonusCoinPrefab;									// Coin gameobject prefab for the bonus round
	private int lastCoinSet = -1;											// index of the last set of coins that spawned
	
	// Magnet Hole
	public GameObject magnetHoleFxPrefab;									// Gameobject of the magnet hole prefab
	public AudioClip magnetHoleSound;										// Sound magnet hole has been activated
	private float magnetAttractDistance = 0.2f;
	private float magnetAttractVelocity = 6.5f;
	private Ball activeMagnetBall;	
	
	// Lane Bonus
	private BetterList<LaneBonus> laneBonuses = new BetterList<LaneBonus>();			// Array list of coin gameobjects
	private int lastLaneBonus = -1;										// index of the last bonus lane that spawned
	private bool queuedBonusItems = false;
	private bool queuedBonusLaneItems = false;
	
	// Score
	private int displayedScore=0;
	private int bonusRoundPoints=0;

	// Background music
	public AudioClip gameMusic;
	public AudioClip bonusRoundMusic;

	// Ball Reload Sound
	public AudioClip reloadBallsClip;
	public AudioClip reloadBonusBallsClip;

	// Bonus Board Trigger Sound
	public AudioClip bonusBoardEnabledClip;
	public AudioClip bonusRoundActivatedClip;
	
	MachineManager machineManager = null;					// holds all the machines to select
	Machine activeMachine;									// current machine we're playing on
	private Vector3 boardStartPos = Vector3.zero;
	private Vector3 boardEndPos = Vector3.zero;
	public float boardStartOffset = 0.05f;
	public float boardEndOffset = 0.1f;
	private Vector3 defaultThrowVector = Vector3.forward;	// default throw vector
	private Plane defaultBoardPlane = new Plane(Vector3.up, 0);	// fallback plane for flicks that are too extreme
	private Vector3 gutterStartPos = Vector3.zero;
	private Vector3 gutterStartVec = Vector3.zero;
	private Vector3 gutterEndPos = Vector3.zero;
	private Vector3 gutterBallSpinAxis = Vector3.zero;
	private Transform cameraZoomTransform;
	private Transform bonusElementsParent;
	
	// lane edges in screen and world space
	private float leftScreenEdge;
	private float leftWorldEdge;
	private float rightScreenEdge;
	private float rightWorldEdge;
	
	private UI lastUI;

	private float nextShowGoalsTime = 0;
	private Goals goals;
	public static bool displayedSessionGoals = false;
	
	public static Avatar[] avatars = new Avatar[2];
	
	// last throw...
	public Vector3 lastThrowVector = Vector3.zero;
	public float lastThrowVelocity = 0;
	
	// Events
	public static event ReloadBallsEventHandler OnReloadBalls;
	public static event GameSummaryEventHandler OnEnableGameSummary;
	public static event LoadingScreenEventHandler OnEnableLoadingScreen;
	public static event LoadingScreenEventHandler OnEnableIdleScreen;
	public static event OnShowVersusEventHandler OnShowVersus;
	public static event OnShowPowerUpIAPEventHandler OnShowPowerUpIAP;
	public static event OnShowPowerUpRefillEventHandler OnShowPowerUpRefill;
	public static event OnShowTutorialEventHandler OnShowTutorial;
	public static event OnPauseGameEventHandler OnPauseGame;
	public static event OnReplayGameEventHandler OnEnableReplayScreen;	
	public static event OnSelectMachineEventHandler OnSelectMachine;	
	public static event OnShowMyArcadeEventHandler OnShowMyArcade;
	public static event OnShowThreeMoreEventHandler OnShowThreeMore;
	public static event OnWaitForThreeMoreEventHandler OnWaitForThreeMore;
	public static event OnScoredEventHandler OnScoredWithPowerup;
	public static event OnBallThrownEventHandler OnBallThrown;
	public static event OnNewHighScoreEventHandler OnNewHighScore;
	public static event OnLastBallEventHandler OnLastBall;
	public static event OnFreeBallReceivedEventHandler OnFreeBallReceived;
	public static event OnCameraZoomEventHandler OnCameraZoom;
	public static event OnShowOverlayEventHandler OnShowFadeOverlay;
	public static event OnChangeBonusLaneEventHandler OnChangeBonusLane;
	public static event OnChangeBonusHoleEventHandler OnChangeBonusHole;
	public static event OnChangeBonusTextEventHandler OnChangeBonusText;
	public static event OnGameResetEventHandler OnGameReset;
	public static event OnGameRestoredEventHandler OnGameRestored;
	public static event OnBonusBoardActivatedEventHandler OnBonusBoardActivated;
	public static event OnBonusBallReceivedEventHandler OnBonusBallReceived;
	public static event OnGameWonEventHandler OnGameWon;
	public static event OnActivateBonusBoardEventHandler OnActivateBonusBoard;
	public static event OnInGameGoalCompletedEventHandler OnInGameGoalCompleted;
	public static event OnShowGoalsEventHandler OnShowGoals;
	public static event OnUpdatePlayerAvatarEventHandler OnUpdatePlayerAvatar;
	public static event OnStartingGameEventHandler OnStartingGameWithBonuses;
	public static event OnChatCountUpdatedEventHandler OnChatCountUpdated;
	public static event OnShowReplayScoreEventHandler OnShowReplayScore;	
	public static event OnPowerUpEnabledEventHandler OnPowerUpEnabled;
	public static event OnRefreshPowerUpsEventHandler OnRefreshPowerUps;
	public static event OnShowGenericNUXEventHandler OnShowGenericNUX;
	public static event OnShowMachineNUXEventHandler OnShowMachineNUX;
	public static event OnShowRewardsEventHandler OnShowRewards;
	public static event OnBackButtonPressedEventHandler OnBackButtonPressed;
	public static event OnMachineUnlockedEventHandler OnMachineUnlocked;
	
	public static int goalsRedisplayDelayMins = 120;
	
	SBGameController GDK { get { return _gdk; } }
	
	SBTurnConfig Config {
		get { return GDK.Config; } 
		set { GDK.Config = value; }
	}
	
	SBTurnResults Results
	{
		get { return GDK.Results; } 
		set { GDK.Results = value; }
	}
	
	SBTurnState State
	{
		get { return GDK.State; } 
		set { GDK.State = value; }
	}
	
	public static GameManager Instance { get { return gameManager; } }
	
	public static SBGameController GetGDK () { return gameManager._gdk; }
	

	void OnDisable() {
		if (inputEnabled) {
			DisableGameInput();	
		}	
	}
	
	void OnDestroy() {
		if (inputEnabled) {
			DisableGameInput();	
		}
		
		UnregisterGameEvents();	
	}
	
	public bool IsGameActive() {
		return inputEnabled;	
	}
	
	// Called when the script instance is being loaded.
	void Awake () 
	{			
		Application.targetFrameRate = 60;
		
		gameManager = this;
		
		if (QualityManager.isLowEndDevice)
		{
			tiltArray = new Vector3[5];
		}
				
		// Physics is tuned for a 60Hz fixed step. Low-end devices double the step to 30Hz and use
		// fewer solver iterations.
		Time.fixedDeltaTime = 0.0166666f;	// 60hz physics, physics coefficents are tuned for this
		if (QualityManager.isLowEndDevice) 
		{
			Physics.solverIterationCount = 2;	// goes down into the lower end of default 6			
			Time.fixedDeltaTime *= 2.0f;
		}
		else
		{
			Physics.solverIterationCount = 7;
		}

		GameObject gdkObject = GameObject.Find("GDK");
		if (gdkObject != null)
		{
			_gdk = gdkObject.GetComponent<SBGameController>();
		}
		
		Logger.Log (">>> Screen DPI = " + Screen.dpi + " <<<", Logger.Channel.DEBUG);
		
		if (guiCamera == null)
		{
			GameObject guiCameraObject = GameObject.Find("GUICamera");		
			if (guiCameraObject != null)
			{
				guiCamera = guiCameraObject.camera;
			}
		}
		
		InitializePersistentObjects ();
		
		PurgeBakedLights ();

		OnSceneAwake ();
		
		DontDestroyOnLoad(this);
	}
	
	/// <summary>
	/// Creates maxSoundEmitters + 4 emitters, or reuses ones that survived a scene load. Indexes 0
	/// to 3 are reserved: 0 is the reserved effects channel and 1 to 3 are music. The pooled
	/// channels start at 4.
	/// </summary>
	private void InitializePersistentObjects()
	{		
		// reduce sounds on low end
		if (QualityManager.isLowEndDevice) 
		{
			maxSoundEmitters = 8;
		}
		
		soundEmitters = new SoundEmitter[maxSoundEmitters+4];
	
		GameObject[] persistentGameObjects = GameObject.FindGameObjectsWithTag("Persistent");
		if (persistentGameObjects != null && persistentGameObjects.Length > 0)
		{
			char[] splitChars = new char[] {'_'};
			
			for (int i=0; i < persistentGameObjects.Length; ++i)
			{
				GameObject go = persistentGameObjects[i];
							
				if (go.name.StartsWith("SoundEmitter"))
				{
					string[] split = go.name.Split(splitChars);
					// Surviving emitters are found by the number after the underscore in their
					// names, so the "SoundEmitter_N" naming must stay as it is.
					int channel = int.Parse (split[1]);
					
					soundEmitters[channel] = go.GetComponent<SoundEmitter>();
				}
			}
		}
		else
		{
			// persistent GameObjects
			GameObject persist = new GameObject("__Persistent__");
			
			// create sound emitters
			for (int i=0; i < maxSoundEmitters+4; ++i)
			{
				GameObject go = new GameObject("SoundEmitter_" + i);
				DontDestroyOnLoad(go);
				go.tag = "Persistent";
				go.transform.parent = persist.transform;
				go.transform.position = Vector3.zero;
				
				soundEmitters[i] = go.AddComponent< SoundEmitter >();
				soundEmitters[i].SetChannel(i);
			}
			
			DontDestroyOnLoad(persist);
		}
	}
	
	// Use this for initialization
	void Start () {			
		OnSceneStart ();
	}
	
	
    // Remove all baked-lights from the scene, after we have initialized AND before a new machine gets loaded. Some dynamic lighting still in place.
    // Warning: This does not remove ANY asset-bundles from memory, nor is it necessary that we do so,ns part of the scene-loading process.
	private void PurgeBakedLights () {
		float secsStart = Time.realtimeSinceStartup;
		
		int foundCount = 0;
		GameObject[] lights = GameObject.FindGameObjectsWithTag ("BakedLight");
		for (int gameObjectIndex = 0; gameObjectIndex < lights.Length; ++gameObjectIndex) {
	   		if (lights [gameObjectIndex].light != null) { 
		    	Destroy (lights [gameObjectIndex]); 
				foundCount ++;
	   		}
		}
	}
	
	public static bool IsPaused() {
		return gamePaused || gameManager == null;
	}
	
	public static Vector3 GetCameraPos() {
		return Camera.main.transform.position;	
	}
	
	public static ZoomCamera GetCamera() {
		return gameManager.zoomCamera;
	}
	
	public static Camera GetGameCamera ()
	{
		return gameManager.zoomCamera.camera;
	}
	
	public static Camera GetGUICamera ()
	{
		return gameManager.guiCamera;	
	}
	
	private void RecalibrateTilt ()
	{
		identityTilt = Input.acceleration;
	}
	
	public void UpdateGameSettings (bool enableTilt, bool enableSounds, bool enableMusic)
	{
		tiltEnabled = enableTilt;
		
				
		UpdateSoundSettings(enableSounds, enableMusic);
	}
	
	// called from UI elements when they click buttons that shouldn't be clickable in this build (machines that are too high of a level for the player to play)
	public void SecretMachineIsAvailableForPurchase()
	{
	 	
	}
	
	/// <summary>
	/// Smooths the accelerometer into the static tilt. The rest pose slowly drifts toward the
	/// current reading, and the values are averaged over a ring of the last samples.
	/// </summary>
	void FixedUpdate () 
	{		
		if (gameManager == null) {
			return;	
		}
		
		if (tiltEnabled) 
		{
			Vector3 rawAccel = Input.acceleration - identityTilt;			
			
			rawTilt = rawAccel;
			rawTilt.x = rawAccel.x;
			rawTilt.y = rawAccel.y;
			
			// The damping time is a number of frames: 60 frames normally, about 1s at 60Hz, and 30
			// on low-end devices.
			float replenishSecs = QualityManager.isLowEndDevice ? 30f * Time.deltaTime : 60f * Time.deltaTime;
			identityTilt = Vector3.SmoothDamp(identityTilt, Input.acceleration, ref tiltCalibrationVelocity, replenishSecs);			
							
			tiltArray[tiltIdx] = rawTilt;			
			Vector3 avgTilt = Vector3.zero;
			for (int i=0; i < tiltArray.Length; ++i)
			{
				avgTilt += tiltArray[i];	
			}
			
			// This scales by 0.1, which is a true average only for the 10-sample ring. The
			// 5-sample ring used on low-end devices gives half the average.
			tilt = avgTilt * 0.1f;		
			
			if (++tiltIdx >= tiltArray.Length) 
			{
				tiltIdx = 0;	
			}	
								
			if (Input.deviceOrientation == DeviceOrientation.Portrait || Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) 
			{
				lastOrientation = Input.deviceOrientation;
			}			
			
			// Upside-down portrait flips the x axis. The last portrait orientation is kept through
			// face-up or face-down readings.
			if (lastOrientation == DeviceOrientation.PortraitUpsideDown) 
			{			
				tilt.x *= -1.0f;
			}			
		}
		else {
			tilt = noTilt;
		}
	}

	private void Update()
	{				
		if (gameManager == null) {
			return;	
		}
		
		float time = Time.realtimeSinceStartup;
		Vector4 realTimeVec = new Vector4 ( time / 20.0f, time, time * 2.0f, time * 3.0f );
		Shader.SetGlobalVector("_RealTime", realTimeVec);
		
		OnSceneUpdate();			
	}
	
	/// <summary>
    /// Gets the current screen dimensions.
    /// </summary>
    /// <returns>
    /// A <see cref="Vector2"/>
    /// </returns>
	public static Vector2 GetScreenSize()
	{
		Vector2 screenSize = Vector2.zero;
		screenSize.x = Screen.width;
		screenSize.y = Screen.height;
		return screenSize;
	}
	
	/// <summary>
	/// Determine if the device is iPhone 5 (iPod 5)
	/// </summary>
	private static bool IsWideScreen()
	{
		// This treats an aspect ratio of 1.7 or more as widescreen. 1136/640 = 1.78 passes;
		// 1024/768 = 1.33 does not.
		if (((float)Screen.width)/((float)Screen.height) >= 1.7f)	// 1.78 for iPhone5 ( 1136x640 ), 1.333 for others ( 1024x768, 960x640)
		{				
			return true;
		}
		
		return false;
	}
	
	public static void TriggerCameraShake (float startingDistance, float falloffPct, float speed, int shakeCount, int falloff, AudioClip sound, GameObject playAtObject = null)
	{
		if (gameManager.zoomCamera != null)
		{
			gameManager.zoomCamera.OnCameraShake(startingDistance, falloffPct, speed, shakeCount, falloff, sound, playAtObject);
		}		
	}
	
	public static void ShowLoadingIndicator() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
	}
	
	public static void HideLoadingIndicator() {
		Handheld.StopActivityIndicator();
	}

	// The game state is now saved in the SBTurnState object defined in SBGameController
	// so we redirect the old variables for most of the existing code to work without change	
	private int ballsRemaining	{
		get { return State.ballsRemaining; }
		set { State.ballsRemaining = value; }
	}
	
	private int currentScore	{
		get { return State.currentScore; }
		set { State.currentScore = value; }
	}
	
	private int bonusBallsEarned	{
		get { return State.bonusBallsEarned; }
		set { State.bonusBallsEarned = value; }
	}
	
	private bool bonusBoardTriggered	{
		get { return State.bonusBoardTriggered; }
		set { State.bonusBoardTriggered = value; }
	}
	
	private bool offeredThreeMore	{
		get { return State.offeredThreeMore; }
		set { State.offeredThreeMore = value; }
	}
	
	private bool offeredRefill	{
		get { return State.offeredRefill; }
		set { State.offeredRefill = value; }
	}
	
	private int freeBallsEarned	{
		get { return State.freeBallsEarned; }
		set { State.freeBallsEarned = value; }
	}
	
	private bool turnInitialized {
		get { return State.turnInitialized; }
		set { State.turnInitialized = value; }
	}
	
	private BoardThrowData boardThrowData	{
		get { return State.boardThrowData; }
		set { State.boardThrowData = value; }
	}
	
	private BonusThrowData bonusThrowData	{
		get { return State.bonusThrowData; }
		set { State.bonusThrowData = value; }
	}
	
	private PlayMode playMode	{
		get { return State.currentPlayMode; }
		set { State.currentPlayMode = value; }
	}
	
	private List<PowerUpType> activePowerUps {
		get { return State.activePowerUps; }
		set { State.activePowerUps = value; }
	}
	
	private BonusItems selectedBonuses 	{
		get { return State.selectedBonuses; }
		set { State.selectedBonuses = value; }
	}
	
	private int missedBonusLaneCount {
		get { return State.missedBonusLaneCount; }
		set { State.missedBonusLaneCount = value; }
	}
	
	private int missedBonusBucketCount {
		get { return State.missedBonusBucketCount; }
		set { State.missedBonusBucketCount = value; }
	}

	private int missedFreeBallCount {
		get { return State.missedFreeBallCount; }
		set { State.missedFreeBallCount = value; }
	}
	
	public static string GetMachineCommodityKey( MachineId machineId )
	{
		switch(machineId)
		{
			case MachineId.Classic:
				return SBSchema.CommodityKeys.ClassicMachine;
			case MachineId.Basketball:
				return SBSchema.CommodityKeys.BasketballMachine;
			case MachineId.Galaxy:
				return SBSchema.CommodityKeys.SpaceMachine;
			case MachineId.Pinball:
				return SBSchema.CommodityKeys.PinballMachine;
			case MachineId.CandyLand:
				return SBSchema.CommodityKeys.CandyLandMachine;
			case MachineId.Western:
				return SBSchema.CommodityKeys.WesternMachine;
			case MachineId.Jungle:
				return SBSchema.CommodityKeys.JungleMachine;
			case MachineId.Pirate:
				return SBSchema.CommodityKeys.PirateMachine;
			case MachineId.Farm:
				return SBSchema.CommodityKeys.FarmMachine;
			case MachineId.Winter:
				return SBSchema.CommodityKeys.WinterMachine;
			case MachineId.Carnival:
				return SBSchema.CommodityKeys.CarnivalMachine;
			case MachineId.Casino:
				return SBSchema.CommodityKeys.CasinoMachine;
			case MachineId.Golf:
				return SBSchema.CommodityKeys.GolfMachine;	
			case MachineId.Football:
				return SBSchema.CommodityKeys.FootballMachine;
			case MachineId.WinterGames:
				return SBSchema.CommodityKeys.WinterGamesMachine;
			case MachineId.Valentines:
				return SBSchema.CommodityKeys.ValentinesMachine;
			case MachineId.Hunting:
				return SBSchema.CommodityKeys.HuntingMachine;
			case MachineId.Kitchen: 
				return SBSchema.CommodityKeys.KitchenMachine;
			case MachineId.Castle: 
				return SBSchema.CommodityKeys.CastleMachine;
			case MachineId.Groovy: 
				return SBSchema.CommodityKeys.GroovyMachine;
		}	
		Logger.LogError("GameManager_Game: GetMachineCommodityKey: Machine has no SBSchema.CommodityKeys", Logger.Channel.INVENTORY_COMMODITIES_IAP);
		return string.Empty;
	}

	public static PowerUpType GetPowerUpTypeFromCommodityKey(string commodityKey)
	{
		switch(commodityKey)
		{
			case SBSchema.CommodityKeys.TripleBall:
				return PowerUpType.TripleBall;
		
			case SBSchema.CommodityKeys.ClusterBall:
				return PowerUpType.ClusterBalls;
		
			case SBSchema.CommodityKeys.SlowTime:
				return PowerUpType.SlowMoBall;
		
			case SBSchema.CommodityKeys.ExtraBall:
				return PowerUpType.ThreeMoreBalls;
		
			case SBSchema.CommodityKeys.LaneCharger:
				return PowerUpType.LaneChargers;
		
			case SBSchema.CommodityKeys.SweetShot:
				return PowerUpType.SweetShot;
		
			case SBSchema.CommodityKeys.StraightShot:
				return PowerUpType.StraightShot;
			
			case SBSchema.CommodityKeys.MultiBall:
				return PowerUpType.MultiBall;
		}
		
		Logger.LogError("GameManager_Game: GetPowerUpTypeFromCommodityKey: commodityKey has no PowerUpType", Logger.Channel.INVENTORY_COMMODITIES_IAP);
		return PowerUpType.None;
	}
		
	public static void PerformUpdatePlayerAvatar( PlayerIndex playerIndex, string playerId, Texture2D texture )
	{
		Logger.Log("> Updating player avatar: " + playerId, Logger.Channel.GAME_CALLBACKS);
		avatars[(int)playerIndex].texture = texture;
		avatars[(int)playerIndex].playerId = playerId;
		if (null != OnUpdatePlayerAvatar)
		{
			OnUpdatePlayerAvatar.Invoke(playerIndex,playerId,texture );
		}
	}
	
	/// <summary>
	/// Any index outside the configured players falls back to avatar 0.
	/// </summary>
	public static Avatar GetAvatar( PlayerIndex playerIdx )
	{
		if (null == gameManager || ((int)playerIdx) < 0 || ((int)playerIdx) >= gameManager.Config.Players.Count)
		{
			return avatars[0];
		}
		return avatars[(int)playerIdx];
	}
	
	public static void PerformChatCountUpdated ( int count )
	{
		if (null != OnChatCountUpdated)
		{
			OnChatCountUpdated.Invoke(count );
		}
	}
	
	/// <summary>
	/// The time left until goals show again is saved on quit. Abs turns an overdue time into a
	/// positive delay.
	/// </summary>
	private void OnApplicationQuit( )
	{
		// don't just store the remaining time before next display since we can quit multiple times these 2 hours (then it resets)
		// average time remaining should be close to (this time + prev time)/2
		float timeRemaining = Mathf.Abs(nextShowGoalsTime-Time.realtimeSinceStartup);
		PlayerPrefs.SetFloat("nextGoalsRedisplaySecs",timeRemaining);
		PlayerPrefs.Save();
	}
	
	void OnSceneAwake()
	{	
		Time.timeScale = globalTimeScale;
		nextShowGoalsTime = Time.realtimeSinceStartup + PlayerPrefs.GetFloat("nextGoalsRedisplaySecs",0);
			
		// find the camera
		GameObject gameCameraObject = GameObject.Find("GameCamera");
		if (gameCameraObject != null)
		{
			gameCamera = gameCameraObject.GetComponentInChildren<Camera>();
			zoomCamera = gameCameraObject.GetComponentInChildren<ZoomCamera>();
		}
		
		// find the staticEmitterTransform
		GameObject speaker = GameObject.Find("Speaker");
		if (speaker != null)
		{
			staticEmitterTransform = speaker.transform;
		}
		else
		{
			staticEmitterTransform = Camera.main.transform;
		}
		
		GameObject machines = GameObject.Find("__Machines__");
		machineManager = machines.GetComponent< MachineManager >();

		if (ballPrefab != null)
		{
			ResizeBallPool(maxBalls);
		}
	
		if (ballGhostPrefab != null)
		{
			ballGhost = Instantiate(ballGhostPrefab) as GameObject;
			if (ballGhost != null) 
			{
				GameUtils.SetActiveRecursively( ballGhost, false );
			}
		}
		
		// NOTE: Projected ball shadow should only be enabled for high-end
		if (ballShadowPrefab != null)
		{
			GameObject ballShadowObj = Instantiate( ballShadowPrefab, Vector3.zero, Quaternion.Euler( 90.0f, 0.0f, 0.0f ) ) as GameObject;
			if ( ballShadowObj != null ) {
				ballShadow = ballShadowObj.GetComponent<BallShadow>();
			}
		}
		
		// pre-cache objects that will be instantiated within the first two minutes (assuming fast play)
		// everything should come from the pool from there on out, only trails should start this cached system
		PreSpawnFX();		
		
		GameObject go = GameObject.Find("__BonusElements__");
		if (go == null) 
		{
			go = new GameObject("__BonusElements__");
		}
		
		bonusElementsParent = go.transform;
		Logger.Log (" >>> Quality Setting = " + QualitySettings.names[QualitySettings.GetQualityLevel()] + " <<<\n", Logger.Channel.DEBUG);			
		
		goals = new Goals(_gdk);
		
		gamePaused = false;
	}
	
	void OnSceneStart()
	{	
		// Setup the start/stop of the gutter
		InitBoard();			
		
		// reset the game
		ResetTheGame(false);

		ShowUI(UI.Loading);
	
		GDK.OnGameSceneLoaded (this);
	}
	
	void OnSceneUpdate() 
	{	
		BallGutterPhysics ();		
	}
	
	/// <summary>
	/// The current ball at currentBall is always far right, balls towards 0 are the ones that can mostly differ from one another
	/// </summary>
	private void BallGutterPhysics ()
	{
		if (balls.Count == 0) {
			return;	
		}
		
		float centering = 0.55f;			// how quickly to center gutter balls to default pos
		float speedDamping = 0.45f;			
		float slopeCoeff = 0.01f;			// when moving, the slope governing movement
		float dynamicSlopeCoeff = 0.04f;	// when still, the increased slope governing self-correction
		
		// find balls to work with in the gutter...
		
		Ball neighborA = null;	// the previously processed gutter ball
		Ball ballB = null;
		int idxB = 0;
		bool rightBallBlocked = false;
		
		// at present, currentBall is empty and not leaving the gutter (it will have moved to active state by the time it's needed to be addressed)
		for (int i = currentBall; i < balls.Count; ++i) {

			if (balls[i].IsWaiting() && balls[i].used) {
				ballB = balls[i];
				idxB = i;
				break;		
			}	
		}
		
		for (; idxB < balls.Count && ballB != null; ++idxB) {
			
			Ball ballA = ballB;
			ballB = null;
			
			for (int i = idxB + 1; i < balls.Count; ++i) {
				
				if (balls[i].IsWaiting() && balls[i].used) {		
					ballB = balls[i];
					break;
				}	
			}	
		
			float prevPos = ballA.queuePos;
			float ballRadius = ballA.GetBallWidth() * 0.5f;						
		
			// A ball that has overlapped its neighbor is pushed to just past it, with a 5mm gap.
			// Its speed is zeroed so the overlap cannot feed energy into the queue.
			if (neighborA != null && ballA.queuePos <= neighborA.queuePos) {	// we don't want any snapping of balls (this can pop on change ball & get behind gutter)					
				ballA.queuePos = neighborA.queuePos + (neighborA.GetBallWidth() * 0.5f) + ballRadius + 0.005f;				
				
				ballA.queueSpeed = 0;
			}
			
			// slope is the amount of acceleration (or deceleration) the gutter will apply when pushing the ball to the default gutter position
			float slope = Mathf.Approximately (ballA.queueSpeed, 0.0f) ? dynamicSlopeCoeff : slopeCoeff;
			float moveDelta = 0.0f;
			
			// distAwayFromNeighbor is distance from edge to edge
			float distAwayFromNeighbor = ballA.queuePos - ballRadius;
			distAwayFromNeighbor -= neighborA ? neighborA.queuePos + (neighborA.GetBallWidth() * 0.5f) : 0.0f;
			
			
			// Conditions... 
			if ( ( distAwayFromNeighbor <= 0.01f && Mathf.Abs(ballA.queueSpeed) <= 0.01f ) && 					// if we're within a millimeter and not moving
					( rightBallBlocked || neighborA == null ) ) 												// if the ball on our right is sleeping
			{
				rightBallBlocked = true;
				
				// snap to gutter default...
				ballA.queuePos -= distAwayFromNeighbor;
				ballA.queueSpeed = 0;
			} 
			else 
			{	// move towards gutter default...
				
				ballA.queueSpeed += Time.deltaTime * -centering;

				float reduction = slope * Time.deltaTime;
				
				if (ballA.queueSpeed < -reduction) 
				{
					ballA.queueSpeed += reduction;
				} 
				else if (ballA.queueSpeed > reduction) 
				{	// reduce linearly
					ballA.queueSpeed -= reduction;
				} 
				else 
				{
					ballA.queueSpeed = 0;
				}
				
				moveDelta = ballA.queueSpeed * Time.deltaTime;
			}
			
			// If there is movement
			if ( !Mathf.Approximately( moveDelta, 0.0f ) )	
			{	
				float newPos = ballA.queuePos + moveDelta;	
				
				// dir is the direction we are moving in the gutter
				float dir = Mathf.Sign(moveDelta);
			
				Ball blockingNeighbor = moveDelta > 0 ? ballB : neighborA;
				// The far wall is set at 20 when no neighbor blocks in that direction. The near
				// end is 0.
				float blockEnd = blockingNeighbor != null ? blockingNeighbor.queuePos - (dir * blockingNeighbor.GetBallWidth() * 0.5f) : (moveDelta < 0) ? 0 : 20.0f;	// fudge for the end of the gutter
				
				float d = (newPos + (dir * ballRadius)) - blockEnd;
				
				// An overshoot into a neighbor or wall is reflected back by its full distance
				// before the speed is damped.
				if ( !Mathf.Approximately(d, 0.0f) && Mathf.Sign(d) == dir ) 
				{			
					newPos += dir * d;
					
					float timeToStop = Mathf.Abs(d / ballA.queueSpeed);
					
					// if it's the last gutter ball, do an expo deceleration on it
					if (blockingNeighbor != null && !rightBallBlocked) 
					{
						// When a ball hits a moving neighbor, both take the damped difference from
						// their average speed. With speeds 2 and 0 and damping 0.45, both become
						// ±0.45.
						float avgSpeed = (ballA.queueSpeed + blockingNeighbor.queueSpeed) * 0.5f;
						ballA.queueSpeed = (avgSpeed - ballA.queueSpeed) * speedDamping;
						blockingNeighbor.queueSpeed = (avgSpeed - blockingNeighbor.queueSpeed) * speedDamping;
					} 
					else 
					{	// otherwise just do a bounce
						ballA.queueSpeed *= -speedDamping;						
					}
									
					newPos += ballA.queueSpeed * Mathf.Max(timeToStop, .01f);					
				}						
				
				ballA.queuePos = newPos;	
				
				// once we accept an assumption, it carries the same data back as needed.
				rightBallBlocked = false;
			}

			// transform rotation...
			if ( prevPos != ballA.queuePos ) 
			{
				// The roll follows from distance over circumference. A ball of width 0.05 that
				// moves 0.05π makes one full turn.
				float deltaPos = ballA.queuePos - prevPos;
				float ballCircumference = ballA.GetBallWidth() * Mathf.PI;
				float revolutions = deltaPos / ballCircumference;
				ballA.transform.Rotate(gutterBallSpinAxis, revolutions * 360.0f, Space.World);
				
				// transform positions...
				ballA.transform.position = GetGutterPos(ballA.queuePos);
			}
		
			// this is what makes the relative gutter return to stacked default.
			neighborA = ballA;
		}
	}
	
	
	// calculate the position vectors for the actual play space, based on the percentage of the lane that the balls can play in
	void InitBoard () {		
		
		RaycastHit hit;

		if (Physics.Raycast(new Vector3(.0f,1,.1f), Vector3.down, out hit))
		{				
			boardStartPos = hit.point;
			boardStartPos.y += boardStartOffset;
		}
		if (Physics.Raycast(new Vector3(.0f,1,2.5f), Vector3.down, out hit))
		{				
			boardEndPos = hit.point;	
			boardEndPos.y += boardEndOffset;
		}
		
		// if we have a valid board...
		// calculate our default flick angle through our two default lerp points
		if (boardStartPos != Vector3.zero && boardEndPos != Vector3.zero) 
		{
			defaultThrowVector = (boardEndPos - boardStartPos).normalized;
		
			// now we have a plane normal (not the board, just a valid plane normal)
			Vector3 boardPlaneNormal = Vector3.Cross(defaultThrowVector,Vector3.right);
			defaultBoardPlane = new Plane( boardPlaneNormal.normalized, boardStartPos );
		}		

		// get the percentages within the lane that are valid to represent touch positions & convert those to world space
		GameObject laneEdgesObj = GameObject.Find("lane_edges");
		if (null != laneEdgesObj)	// n.b. these MUST be in order defined or this will break
		{
			Transform uiLeftWorldObj = laneEdgesObj.transform.FindChild("left");
			if (null != uiLeftWorldObj)
			{
				leftWorldEdge = uiLeftWorldObj.position.x;
				leftScreenEdge = gameCamera.WorldToScreenPoint(uiLeftWorldObj.position).x;
			}
			
			Transform uiRightWorldObj = laneEdgesObj.transform.FindChild("right");
			if (null != uiRightWorldObj)
			{
				rightWorldEdge = uiRightWorldObj.position.x;
				rightScreenEdge = gameCamera.WorldToScreenPoint(uiRightWorldObj.position).x;
			}
			
			Destroy(laneEdgesObj);
		}
		
		// fall back to default screen edges if the lane edges weren't found
		if (leftScreenEdge == 0f || rightScreenEdge == 0f)
		{
			Vector2 screenSize = GetScreenSize();
			leftScreenEdge = screenSize.x * 0.075f;
			rightScreenEdge = screenSize.x * 0.925f;
		}
		
		// Setup the gauge start position
		GameObject gaugeStartObj = GameObject.Find("ball_dummy");
		if (gaugeStartObj != null) {			
			gutterStartPos = gaugeStartObj.transform.position;
			gutterStartVec = gaugeStartObj.transform.forward;
			// The spin axis is horizontal and perpendicular to the gutter, so balls roll along the
			// gutter and do not spin in place.
			gutterBallSpinAxis = Vector3.Cross(Vector3.down,gutterStartVec);
			Destroy (gaugeStartObj);
		}
	
		// Setup the gauge end position
		GameObject gaugeEndObj = GameObject.Find("ball_first");	
		if (gaugeEndObj != null) {			
			gutterEndPos = gaugeEndObj.transform.position;
			Destroy (gaugeEndObj);
		}
	
		// Setup the cameraZoom End Position
		GameObject ZoomCameraObject = GameObject.Find("ZoomCameraPosition");						
		if (ZoomCameraObject != null) {			
			cameraZoomTransform = ZoomCameraObject.transform;
		}
		
		RegisterLaneBonuses("LaneBonuses");
					
		// This subscribes to a static event. UnregisterGameEvents in OnDestroy must remove it, or
		// a destroyed instance would still receive scores.
		Hole.OnHoleTriggered += new Hole.HoleTriggeredEventHandler(OnPlayerScored);
	}
	
	public static MachineManager GetMachineManager() {
		if (gameManager == null) {
			GameObject machines = GameObject.Find("__Machines__");
			return machines.GetComponent< MachineManager >();	
		}	
		
		return gameManager != null ? gameManager.machineManager : null;
	}
	
	public static void SetActiveMachine(Machine _activeMachine)
	{
		if (_activeMachine != null)
		{
			Instance.Config.CurrentMachine = (int)_activeMachine.GetMachineId();
			Logger.Log(">>> ActiveMachine = " + _activeMachine.GetMachineId(), Logger.Channel.DEBUG);
		}
				
		gameManager.activeMachine = _activeMachine;
		if (_activeMachine != null)
		{
			// This schedules the bundle discard for the selected machine 3 seconds later.
			GetGDK().DiscardMachineAssetBundle((_activeMachine.GetMachineId()), false, 3.0f);
		}
	}
	
	public static Machine GetActiveMachine() {
		return gameManager == null ? null : gameManager.activeMachine;	
	}
	
	public static MachineDef GetActiveMachineDef() {
		return gameManager == null ? null : gameManager.machineManager.GetActiveMachineDef();	
	}

	public void RegisterLaneBonuses (string laneBonusTag) 
	{	
		laneBonuses.Clear();
		
		GameObject[] all = GameObject.FindGameObjectsWithTag(laneBonusTag);		
		for (int j = 0; j < all.Length; ++j) {
			
			if (all[j].name.ToLower().Contains("lane_bonus")) 
			{
				LaneBonus laneBonusObj = all[j].GetComponent<LaneBonus>();
				if (laneBonusObj != null) 
				{
					laneBonusObj.SetLaneId (j);
					laneBonuses.Add (laneBonusObj);
				}
			} 
		}
	}

	public void RegisterBoardElements(string boardName) 
	{							
		holes.Clear ();
		coinSpawns.Clear();
		
		GameObject[] all = GameObject.FindGameObjectsWithTag(boardName);		
		for (int j = 0; j < all.Length; ++j) {
			
			Hole holeObj = all[j].GetComponent<Hole>();
			if (holeObj != null) 
			{
				holeObj.SetHoleId (j);
				holes.Add (holeObj);					
			} 
			else 
			{	
				CoinGroup coinGroup = all[j].GetComponent<CoinGroup>();
				if (coinGroup != null)
				{
					int numCoinSpawns = all[j].transform.childCount;
					List<Vector3> spawns = new List<Vector3>();
					for (int i=0; i < numCoinSpawns; ++i)
					{
						spawns.Add(all[j].transform.GetChild(i).position);							
					}
					coinSpawns.Add(spawns.ToArray());
				}
			}
		}		
	}
	
	private void UnregisterGameEvents () {
		Hole.OnHoleTriggered -= new Hole.HoleTriggeredEventHandler(OnPlayerScored);	
	}

	public UI GetLastUI ()
	{
		return lastUI;	
	}
	
	public bool IsSelectingMachine() {
		return lastUI == UI.SelectMachine;	
	}
	
	/// <summary>
	/// Closes the screen shown by lastUI and then opens the requested one. Several events are
	/// invoked without a null check, so their UI listeners must be attached before this is called.
	/// </summary>
	public void ShowUI (UI ui, bool immediate=false, bool allowPlay=false, int powerUp=0) 
	{	
		if (lastUI == UI.Loading)
		{
			// Loading over Loading does nothing. Going from Loading to Idle keeps the loading
			// screen because no close event is sent for that change.
			if (ui == UI.Loading) {
				return;
			}
			
			if (ui != UI.Idle) {
				OnEnableLoadingScreen( false );
			}
		}
		
		if (lastUI == UI.Idle && ui != UI.Loading)  
		{
			OnEnableIdleScreen( false );
		}
		
		if (lastUI == UI.ShowVersus) {
			OnShowVersus( false );
		}
		
		if (lastUI == UI.PauseGame) {
			OnPauseGame( false );
		}
		
		if (lastUI == UI.GameSummary && ui != UI.GameSummary) {
			OnEnableGameSummary( false, immediate, allowPlay );
		}	
		
		if (lastUI == UI.Replay) {
			OnEnableReplayScreen( false );
		}
		
		if (lastUI == UI.SelectMachine) {
			OnSelectMachine( false );
		}
		
		if (lastUI == UI.PowerUpIAP) {
			OnShowPowerUpIAP( false, PowerUpType.None );
		}
		
		if (lastUI == UI.PowerUpRefill) {
			OnShowPowerUpRefill( false );
		}
		
		if (lastUI == UI.Tutorial) {
			OnShowTutorial( false );
		}	
		
		if (lastUI == UI.ArcadeView) {
			OnShowMyArcade(false);
		}
		
		switch (ui) 
		{
			case UI.Loading:
			{
				DisableGameInput();
				CancelGameOverRewardsOverlay();
				OnEnableLoadingScreen( true );
				break;
			}
			
			case UI.Idle:
			{
				DisableGameInput();
				CancelGameOverRewardsOverlay();
				OnEnableIdleScreen( true );
				break;
			}
			
			case UI.ShowVersus:
			{
				OnShowVersus( true );
				break;
			}

			case UI.PauseGame:
			{
				OnPauseGame( true );
				break;	
			}
			
			case UI.GameSummary:
			{
				DisableGameInput();
				CancelGameOverRewardsOverlay();
				OnEnableGameSummary( true, immediate, allowPlay );
				break;	
			}
			
			case UI.Replay: 
			{
				OnEnableReplayScreen( true );
				break;
			}
			
			case UI.SelectMachine: 
			{			
				OnSelectMachine( true );
				break;
			}
			
			case UI.PowerUpIAP: 
			{			
				DisableGameInput();
				OnShowPowerUpIAP( true, (PowerUpType)powerUp );
				break;
			}
			
			case UI.PowerUpRefill:
			{
				offeredRefill = true;
				DisableGameInput();			
				OnShowPowerUpRefill( true );		
				break;
			}
			
			case UI.InGameCoalsCompleted:
			{
				break;
			}

			case UI.Tutorial:
			{
				OnShowTutorial( true );
				break;
			}
			case UI.ArcadeView:
			{
				OnShowMyArcade( true );
				break;	
			}
			
			default: break;	
		}

		lastUI = ui;			
	}
	
	/// <summary>
	/// Returns the match to a fresh state. It stops round coroutines, clears the overlays and
	/// bonuses, reloads the settings from Config and resets the board. Throw data, the bonus-board
	/// trigger and the free balls earned are replaced only for a new turn; a restored turn keeps
	/// what it saved.
	/// </summary>
	public void ResetTheGame (bool restored=false)
	{	
		HideAllBalls();
	
		StopCoroutine("OnWaitForLastBall");
		StopCoroutine("OnEndRound");
		StopCoroutine("OnBonusRound");
		
		ShowLastBallOverlay(false);	
		DismissBuyThreeMore();		
		
		ResetGameSettings();		
		
		ClearTheBonuses();
		
		ClearTheMagnetHoles();
		
		displayedScore = 0;
	
		offeredRefill = false;
		
		// Starting the miss counter at the threshold lets a free-ball hole appear in the first
		// reshuffle.
		missedFreeBallCount = missesBeforeFreeBall;	// call this early to allow  the rune a chance to work out the bonus buckets
		
		ResetDefaultBoard(true);
		
		if (!restored)
		{						
			bonusBoardTriggered = false;
			freeBallsEarned = 0;
			boardThrowData = new BoardThrowData();		// track results
			boardThrowData.NumThrowsStart = globalMaxBalls;
			
			bonusThrowData = new BonusThrowData();	// track results
			bonusThrowData.NumBonusThrowsStart = 0;	
		}
		
		if (null != OnGameReset)
		{
			OnGameReset(restored);	
		}
	}
	
	void ResetGameSettings()
	{
		if (Config != null)
		{
			// Balls per round are clamped to 1 to 12 whatever the config says.
			globalMaxBalls = Mathf.Clamp((int)Config.GameSettings.NumberOfBallsPerRound, 1, 12);
			Ball.globalMinVelocity = (float)Config.GameSettings.MinBallVelocity;
			Ball.globalMaxVelocity = (float)Config.GameSettings.MaxBallVelocity;
			Ball.globalTiltForce = (float)Config.GameSettings.TiltForceCoefficient;
			
			ZoomCamera.globalZoomTimeScale = (float)Config.GameSettings.PowerupSlowTimeScale;
			ClusterBall.globalNumClusterBalls = (int)Config.GameSettings.PowerupClusterBallCount;
			maxFreeBallsPerRound = (int)Config.GameSettings.MaxFreeBallsPerRound;
			missesBeforeFreeBall = (int)Config.GameSettings.MissesBeforeFreeBall;
			globalMaxBonusBalls = (int)Config.GameSettings.MaxBonusRoundBalls;
			
			goalsRedisplayDelayMins = (int)Config.GameSettings.GoalSurfacingTimeDelay;
		}
		else
		{
			globalMaxBalls = (int)SBSchema.DefaultValues.NumberOfBallsPerRound;
			Ball.globalMinVelocity = (float)SBSchema.DefaultValues.MinBallVelocity;
			Ball.globalMaxVelocity = (float)SBSchema.DefaultValues.MaxBallVelocity;
			Ball.globalTiltForce = (float)SBSchema.DefaultValues.TiltForceCoefficient;
			
			ZoomCamera.globalZoomTimeScale = (float)SBSchema.DefaultValues.PowerupSlowTimeScale;
			ClusterBall.globalNumClusterBalls = (int)SBSchema.DefaultValues.PowerupClusterBallCount;
			maxFreeBallsPerRound = (int)SBSchema.DefaultValues.MaxFreeBallsPerRound;
			missesBeforeFreeBall = (int)SBSchema.DefaultValues.MissesBeforeFreeBall;
			globalMaxBonusBalls = (int)SBSchema.DefaultValues.MaxBonusRoundBalls;
			
			goalsRedisplayDelayMins = (int)SBSchema.DefaultValues.GoalSurfacingTimeDelay;
		}
	}
	
	void InitGameHelper(bool restored)
	{
		DisableGameInput();
		ResetTheGame( restored );
		
		// misc setup...
		UpdateGameSettings( Config.GetTiltEnabled(), Config.SoundOn, Config.MusicOn );		
		PlayMusic(gameMusic, true, true, EmitterChannel.Music);
		
		GetMachineManager().SyncMachinesWithInventory();
	}	

	public void OnNewTurn ( SBTurnConfig _turnConfig, SBTurnState _turnState )
	{	
		InitGameHelper(false);
		
		if (gameStartClip != null)
		{
			GameManager.Instance.PlaySound(gameStartClip, 0.8f, EmitterChannel.Any, 0.25f, 1.0f, false);			
		}

		if (IsNewGame())	// game turn #1, game selects machines
		{
			if (Config.Players.Count == 0) 
			{
				Logger.LogError("ERROR: NewTurn with empty players array received!", Logger.Channel.MESSAGING);	
			}
			
			zoomCamera.OnCameraReset();
			ShowUI(UI.ShowVersus);
		}
		else
		{
			if ( !_turnConfig.IsLocalGame )
			{
				// We show the game sumamry screen when after posting the score via the abstraction layer
				OnShowScoreBoard ( _turnConfig, _turnState, true );
			}
		}
	}
	
	public void OnNewTournamentTurn ( SBTurnConfig _turnConfig, SBTurnState _turnState )
	{
	  InitGameHelper(false);
		
		if (gameStartClip != null)
		{
			GameManager.Instance.PlaySound(gameStartClip, 0.8f, EmitterChannel.Any, 0.25f, 1.0f, false);			
		}

		SkeeballTournamentMeta tournamentMetadata = _gdk.GetTournamentMetadata();

		// turn tournaments run on the same machine for every turn
		Config.CurrentMachine = (int)tournamentMetadata.GetMachineForTurnIndex(Config.CurrentTurnIndex);
		// use the balls per round set by tournament data
		globalMaxBalls = Mathf.Clamp(tournamentMetadata.BallsPerRound, 1, 12);
		
		if (IsNewGame())	// game turn #1, we "select" machines, even though there should only be one, it's for consistency with head to head mode
		{
			zoomCamera.OnCameraReset();
			
			ShowUI(UI.Loading);
			OnStartGame(Config, State, false, true);
		}
		else
		{
			// machine manager handles setup
			// We show the game sumamry screen when after posting the score via the abstraction layer
			OnShowScoreBoard(_turnConfig, _turnState, true);
		}
		
		if (Config.CurrentTurnIndex == 1)
		{
			GDK.TrackCustomStatistic("TournamentsEntered", 1, AggregationMethodEnum.Add, ConditionEnum.TurnOver);
		}
	}
	
	public void OnNewTutorial (SBTurnConfig _turnConfig)
	{	
		if (lastUI == UI.Tutorial) 
		{
			return;
		}
		
		InitGameHelper(false);
		
		if (gameStartClip != null)
		{
			GameManager.Instance.PlaySound(gameStartClip, 0.8f, EmitterChannel.Any, 0.25f, 1.0f, false);			
		}

		OnStartGame( Config, State, false, true );
		ShowUI(UI.Loading);
		ShowUI(UI.Tutorial);
	}
	
	public void OnShowArcadeView (SBTurnConfig _turnConfig)
	{	
		if (lastUI == UI.Tutorial) 
		{
			return;
		}
		
		InitGameHelper(false);
		
		if (gameStartClip != null)
		{
			GameManager.Instance.PlaySound(gameStartClip, 0.8f, EmitterChannel.Any, 0.25f, 1.0f, false);			
		}

		ShowUI(UI.Loading);
		ShowUI(UI.ArcadeView);
	}
	
	public void OnNewLocalGame ()
	{
		SBTurnConfig localConfig = new SBTurnConfig();
		localConfig.IsLocalGame = true;
		
		GDK.ReceiveHarnessJSON(Serialization.Serialize(BridgeMessage.CommandUnityNewTurn, localConfig, null, null));
	}
	
	// Loading callback when machine prefab disk->memory load process completes for OnShowScoreBoard pathway
	private bool OnShowScoreBoardLoadingCallback (MachineLoadStatus status)
	{
		if ( status == MachineLoadStatus.Ready ) {
			
			DoShowScoreBoard();
		} else if ( status == MachineLoadStatus.LoadingFromDisk || status == MachineLoadStatus.Downloading ) {
			
			// do nothing, we're waiting on machine disk load to complete
			return true;
		} else {
			ReturnToMenu();
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// SetActiveMachine returning false means loading is still in progress, and the callback will
	/// finish the work.
	/// </summary>
	public void OnShowScoreBoard (SBTurnConfig _turnConfig, SBTurnState _turnState, bool skipInit)
	{	
		if (!skipInit)
		{
			InitGameHelper(false);
		}

		// when we load from scoreBoard MachineManager restores state..
		if ( machineManager.SetActiveMachine((MachineId)_turnConfig.CurrentMachine, OnShowScoreBoardLoadingCallback ) == false )
		{
			return;
		}
		
		DoShowScoreBoard();
	}
	
	private void DoShowScoreBoard ()
	{
		// NOTE: bug fix: all boards must be in default state when we send the score (SkeeballTournamentBoard's animate logic gets confused otherwise)
		ResetDefaultBoard( true );
	
		bool hasNetwork = GDK.DeterminePlayabilityAndHandleStatus();
		ShowUI(UI.GameSummary, true, hasNetwork);
		
		if (GDK.IsGameOver)
		{
			// Rewards appear 0.5s after the summary in tournaments and 2s otherwise.
			// CancelGameOverRewardsOverlay cancels a pending call.
			Invoke("ShowGameOverRewards", GDK.IsTournament ? 0.5f : 2.0f);
		}
	}
	
	// Loading callback when machine prefab disk->memory load process completes for OnStartGame pathway
	private bool OnStartGameLoadingCallback (MachineLoadStatus status)
	{
		if ( status == MachineLoadStatus.Ready ) {
			
			DoStartGame();
		} else if ( status == MachineLoadStatus.LoadingFromDisk || status == MachineLoadStatus.Downloading ) {
			
			ShowUI( UI.Loading );
			
			// do nothing, we're waiting on disk load & unwrap to complete ( ApplyTheme will do the rest )
			return true;
		} else {
			
			ReturnToMenu();
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// skipRestoreMachine skips the machine load and calls DoStartGame at once. This assumes the
	/// active machine is already set.
	/// </summary>
	private void OnStartGame ( SBTurnConfig _turnConfig, SBTurnState _turnState, bool skipRestoreMachine, bool resetPowerUps)
	{
		// force this for tutorials so bonuses get a sole effect...
		if (Config.IsTutorial)
		{
			SetBonusItems(BonusItems.None);
		}
		else
		{			
			SetBonusItems(BonusItems.AllBonusesMinusCoins);
		}
		
		playMode = PlayMode.Normal;
			
		offeredThreeMore = false;		
								
		// clear power ups auto activated
		if (resetPowerUps)
		{
			ResetActivePowerUps();
		}
		
		if (OnStartingGameWithBonuses != null)
		{
			OnStartingGameWithBonuses(selectedBonuses);				
		}
		
		// we load differently (not face-to-face) if we need to skip the restore (because this is a new game where we already have master tournament data db)
		if ( skipRestoreMachine || machineManager.SetActiveMachine((MachineId)_turnConfig.CurrentMachine, OnStartGameLoadingCallback) )
		{			
			DoStartGame();
		}
	}
	
	private void DoStartGame () 
	{
		// NOTE: bug fix: all boards must be in default state when we send the score (SkeeballTournamentBoard's animate logic gets confused otherwise)
		ResetDefaultBoard( true );
	
		turnInitialized = true;
		
		// UI state and recalibration is triggered by starting actions (player start or tutorial mode)
		
		RecalibrateTilt();
		
		ShowUI(UI.None);
		
		displayedScore=0;
		bonusRoundPoints = 0;
		
		ReloadTheBalls(globalMaxBalls);
		
		if (!Config.IsTutorial)
		{
			ShowUI(UI.PowerUpRefill);
		}
		
		GDK.HandleNewTurnAnalytics();
		if (Instance.IsNewGame())
		{
			GDK.HandleGameStartAnalytics();
		}
	}

	
	
	// Loading callback when machine prefab disk->memory load process completes for OnRestore pathway
	private bool OnRestoreTurnLoadingCallback (MachineLoadStatus status)
	{
		if ( status == MachineLoadStatus.Ready ) {
			
			OnRestoreTurnState();
		} else if ( status == MachineLoadStatus.LoadingFromDisk || status == MachineLoadStatus.Downloading ) {
			
			zoomCamera.OnCameraReset();
			ShowUI( UI.Loading );
			
			// do nothing, we're waiting on disk load & unwrap to complete ( ApplyTheme will do the rest )
			return true;
		} else {
			
			ReturnToMenu();
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Resumes a turn after the app restarts. An uninitialized turn goes to machine selection on
	/// turn 1 or when no machine is set, to the scoreboard on turn 2 when the machine is on disk,
	/// and otherwise straight into play. An initialized turn reloads its saved board.
	/// </summary>
	public void OnRestoreTurn ( SBTurnConfig _turnConfig, SBTurnState _turnState )
	{
		InitGameHelper(true);
		RecalibrateTilt();
		
		SetPauseMode(false);
		
		if (!turnInitialized)
		{
			int _turnNumber = Config.CurrentTurnIndex;
			if (_turnNumber == 1 || Config.CurrentMachine == -1)
			{
				SelectMachine();
			}
			else if (_turnNumber == 2)
			{
				// If the machine prefab has not been cached to disk, then we skip straight to gameplay
				// instead of going to the scoreboard.
				if (GDK.IsMachinePrefabOnDisk((MachineId)Config.CurrentMachine) == false)
				{
					OnStartGame( _turnConfig, _turnState, false, false);
					return;
				}
				
				OnShowScoreBoard ( _turnConfig, _turnState, true );
			}
			else
			{
				OnStartGame( _turnConfig, _turnState, false, false );
			}			
		}
		else
		{
			if ( machineManager.SetActiveMachine( (MachineId)_turnConfig.CurrentMachine, OnRestoreTurnLoadingCallback) == false)
			{
				return;
			}
			
			OnRestoreTurnState();
		}
	}
	
	public void OnRestoreTurnState ()
	{
		displayedScore = currentScore;
		
		if (playMode == PlayMode.BonusRound)
 		{
 			ActivateBonusBoard(true);
			ReloadTheBonusRoundBalls(ballsRemaining);
		}
		else
 		{
 			ResetDefaultBoard(true);
			ReloadTheBalls(ballsRemaining);
		}
		
		RestorePowerUps(activePowerUps);
		
		if (null != OnGameRestored)
		{
			OnGameRestored();	
		}
		
		// With no balls left, the restored turn goes on to the bonus round or to the round end
		// instead of normal play.
		if (ballsRemaining == 0) 
		{
			if (playMode == PlayMode.Normal && bonusBoardTriggered) 
			{			
				StartCoroutine(OnBonusRound());
			}
			else 
			{
				StartCoroutine(OnEndRound());
			}
		}
		else 
		{
			ReturnToGame();	
			
			Invoke("DelayedShowInGameUI",0.5f);
		}
	}
	
	public void OnSaveTurnState () {
			
	}
	
	
	void DelayedShowInGameUI () 
	{
		UIBasePanel.ShowInGameUI();
	}
	
	/// <summary>
	/// This runs after the last ball is thrown. It blocks input, shows the overlay and waits until
	/// no ball is moving, or until delaySecs passes; a zero delaySecs waits only for the balls.
	/// Afterwards it either resumes play, when free balls arrived, or moves on to the three-more
	/// offer, the bonus round or the round end.
	/// </summary>
	IEnumerator OnWaitForLastBall ( float delaySecs ) {
		
		if (null != OnLastBall)
		{
			OnLastBall(-1,BonusFlags.None);	
		}
		
		DisableGameInput();
		ShowLastBallOverlay(true);
		
		float elapsedTime = 0;
		yield return new WaitForSeconds( 0.25f );		
		// With delaySecs at 0 the only way out of the loop is NumActiveBalls reaching zero.
		while (elapsedTime < delaySecs || delaySecs == 0) { 
			elapsedTime += Time.deltaTime;
			
			if (NumActiveBalls() == 0) {
				yield return new WaitForSeconds(0.5f);
				break;	
			}
			
			yield return 0;		
		}
			
		ShowLastBallOverlay(false );
		
		// A free ball or a purchase during the wait makes ballsRemaining or pendingFreeBalls
		// positive. Play then resumes instead of ending the round.
		if (ballsRemaining > 0 || pendingFreeBalls > 0) 
		{
			EnableGameInput();
			yield break;
		}
		
		ClearTheBonuses();
		
		if (playMode == PlayMode.BonusRound) 
		{	
			GDK.Analytics_SetBonusBoardScore(bonusRoundPoints);
			
			StartCoroutine("OnEndRound");
		}
		else 
		{
			// The three-more prompt is offered at most once per turn, through offeredThreeMore. It
			// is not offered while paused.
			if (!gamePaused && !offeredThreeMore && GDK.ShouldShowThreeMorePrompt())
			{
				offeredThreeMore = true;
				
				if (null != OnShowThreeMore) 
				{
					OnShowThreeMore(true);	
					// This yields every frame while the prompt's handler reports it is still open.
					// The handler must be attached whenever OnShowThreeMore is.
					while( OnWaitForThreeMore() ) { yield return 0; }
				}
				
				// A completed purchase adds balls, so play resumes here. Otherwise the flow falls
				// through to the bonus round or the round end.
				if (ballsRemaining > 0)
				{
					EnableGameInput();
					yield break;
				}
			}
			
			if (bonusBoardTriggered) 
			{	
				StartCoroutine("OnBonusRound");
			}
			else 
			{
				StartCoroutine("OnEndRound");
			}
		}		
	}
	
	/// <summary>
	/// Ends a normal or bonus round. It waits for the score count-up to reach currentScore, plays
	/// the end sound, shows goals and resets the board. It then posts the round score, shows the
	/// summary and hands control back through AdvanceRoundFlow.
	/// </summary>
	IEnumerator OnEndRound () {
		
		// displayedScore is advanced through SetDisplayedScore as points are scored.
		while (displayedScore < currentScore) { 
			yield return 0;		
		}
		
		if (Config.IsTournament || IsCurrentPlayerWinning() )
		{
			this.PlaySound(highScoreClip, 0.8f, EmitterChannel.Any, 0, 1, false);
		}
		else
		{
			this.PlaySound(endRoundClip, 0.8f, EmitterChannel.Any, 0, 1, false);
		}
		
		if (null != OnNewHighScore) 
		{
			OnNewHighScore(currentScore, BonusFlags.None);
		}
		
		if (!IsLastRound() && null != OnChangeBonusText)
		{
			OnChangeBonusText(ScoreBoardId.MainScoreBoard, "NEXT ROUND", false, 0.0f);
		}
		
		ShowGoals(false);	
		while (UIGoalsPanel.isShowing) {
			yield return 0;	
		}		
		
		StopMusic(true, EmitterChannel.SpecialMusic);
		
		ClearTheBonuses ();
		
		ClearTheMagnetHoles ();
		
		Resources.UnloadUnusedAssets();
		
		ResetDefaultBoard (false);	
				
		yield return new WaitForSeconds(1.0f);		
		
		// Scores are posted only after the board is back in its default state and a one-second
		// pause has passed.
		bool endOfGame = PostRoundScores(currentScore);		
		
		yield return new WaitForSeconds(0.5f);
		
		ShowUI(UI.GameSummary, false, Config.IsLocalGame);

		yield return new WaitForSeconds(1.0f);	
				
		AdvanceRoundFlow(endOfGame);
	}
	
	/// <summary>
	/// Starts the bonus round with bonusBallsEarned balls. The balls are reloaded only after the
	/// board reveal delay, so they do not appear on the old board.
	/// </summary>
	IEnumerator OnBonusRound () {
		
		while (displayedScore < currentScore) {
			yield return 0;	
		}

		PlayMusic(bonusRoundMusic, true, true, EmitterChannel.SpecialMusic);
		PlaySound(bonusRoundActivatedClip, 0.8f, EmitterChannel.Any, 0, 1, false);
		
		if (OnChangeBonusText != null) {
			OnChangeBonusText(ScoreBoardId.MainScoreBoard, "BONUS ROUND ACTIVATED!!!", false, 0.0f);
		}
		
		ClearTheBonuses ();
		
		ClearTheMagnetHoles ();
		
		yield return new WaitForSeconds(0.5f);
		float boardRevealDelay = ActivateBonusBoard();
		
		// playMode changes to BonusRound only after the bonus holes and lanes are cleared.
		// Clearing them in bonus mode would take a different path.
		playMode = PlayMode.BonusRound;
		bonusRoundPoints = 0;
		
		yield return new WaitForSeconds(boardRevealDelay);
		
		if (levelStartClip != null)
		{
			PlaySound(levelStartClip, 0.8f, EmitterChannel.Any, 0, 0.8f, false);
		}
		
		ReloadTheBonusRoundBalls(bonusBallsEarned);	
		
		EnableGameInput();
	}
	
	/// <summary>
	/// Switches the active machine to its bonus board. It returns the fixed delay the caller waits
	/// before reloading balls. With immediate set, as on restore, the goal tracking is skipped and
	/// the board swaps with no animation.
	/// </summary>
	private float ActivateBonusBoard(bool immediate = false)
	{		
		float revealDelay = 1f;
		
		if (!immediate)
		{
			goals.ActivateBonusRound( activeMachine.GetMachineId() );
		}
		
		HideAllBalls();
		
		SetMaterialForBalls(activeMachine.GetDefaultBallMaterials());
		
		activeMachine.OnChangeToBonusBoard(immediate ? 0.0f : 2.0f);
		
		if (OnActivateBonusBoard != null)
		{
			OnActivateBonusBoard(true);
		}
		
		return revealDelay;
	}
	
	private void ResetDefaultBoard(bool immediate = false)
	{
		// prevents tutorial artifacts on the board.
		if (activeMachine != null)
		{
			activeMachine.ResetDefaultBoard(immediate ? 0.0f : 2.0f);
			
			SetMaterialForBalls(activeMachine.GetDefaultBallMaterials());
		}
		
		if (OnActivateBonusBoard != null)
		{
			OnActivateBonusBoard(false);
		}
	}
	
	
	public void ActivateTutorialBonusBoard(bool activate)
	{
		if (activate)
		{
			OnChangeBonusText(ScoreBoardId.MainScoreBoard, "BONUS BOARD ACTIVATED!!!", false, 0.0f);
			
			PlaySound(bonusBoardEnabledClip, 0.6f, EmitterChannel.Any, 0, 1, false);	
			
			activeMachine.OnChangeToBonusBoard(2.0f);
			
			if (OnBonusBoardActivated != null)
			{
				OnBonusBoardActivated();
			}
		}
		else
		{
			activeMachine.ResetDefaultBoard(2.0f);
		}
		
		if (OnActivateBonusBoard != null)
		{
			OnActivateBonusBoard(activate);
		}
	}
	
	public void ActivateTutorialFanfare(bool initial)
	{
		if (initial)
		{
			OnChangeBonusText(ScoreBoardId.MainScoreBoard, "CONGRATULATIONS!", false, 0.0f);
			PlaySound(wonGameClip, 0.8f, EmitterChannel.Any, 0, 1, false);		
		}
		
		if (null != OnGameWon)
		{
			OnGameWon();	
		}
	}
	
	public void ActivateMachineUnlockFanfare(string machineCommodityKey)
	{
		PlayUISound( UISound.Purchase, 0.8f, 1f );
		
		if (null != OnBonusBoardActivated)
		{
			OnBonusBoardActivated();
		}
		
		UIMachineSelectHint.HideAllHints(false);
		
		if ( null != OnMachineUnlocked )
		{
			OnMachineUnlocked(machineCommodityKey);	
		}
	}
	
	public	void SetDisplayedScore( int _displayedScore )
	{
		displayedScore = _displayedScore;
	}
	
	public Vector3 GetDefaultThrowVector () 
	{			
		return defaultThrowVector;	
	}
	
	public void SetActiveBall ( Ball activeBall )
	{
		if (ballShadow != null && activeMachine.enableProjectedShadow && !QualityManager.isLowEndDevice) {
			ballShadow.SetActiveBall(activeBall);
		}
	}
	
	public void HideActiveBall (Ball activeBall)
	{
		if (ballShadow != null) {
			ballShadow.HideActiveBall(activeBall);
		}
	}
	
	public void SetMagnetBall (Ball magnetBall)
	{
		activeMagnetBall = magnetBall;
	}
	
	public Ball GetMagnetBall()
	{
		return activeMagnetBall;
	}
	
	public void SetMaterialForBalls (Material[] materials) {
			
		if (materials.Length > 0) {
			for (int i = 0; i < allBalls.Count; ++i) {
				// Materials are handed out round-robin by pool index. With 3 materials, ball 4
				// gets material 1.
				allBalls[i].SetMaterial(materials[i % materials.Length]);
			}	
		}
	}
	
	private void HideAllBalls()
	{
		for (int i = 0; i < allBalls.Count; ++i) 
		{
			allBalls[i].Hide(false, 0);
		}
	}
	
	private void ResetBallUsage()
	{
		for (int i = 0; i < allBalls.Count; ++i) 
		{
			allBalls[i].used = false;
		}
	}
	
	/// <summary>
	/// Returns the first ball that is neither in use nor active, and marks it used. When none is
	/// left it logs and returns ball 0, which is already in use.
	/// </summary>
	public Ball FindFreeBall() 
	{	
		for (int i = 0; i < allBalls.Count; ++i) {
			if (!allBalls[i].used && !allBalls[i].IsStillActive()) {
				allBalls[i].used = true;
				return allBalls[i];
			}
		}
		
		Logger.LogError("Error: Used max balls! Max Balls: " + globalMaxBalls + " Total Balls: " + allBalls.Count, Logger.Channel.DEBUG);
		
		return allBalls[0];	// we are out of balls
	}
	
	public void ResizeBallPool(int count)
	{		
		if (count <= allBalls.Count) 
		{
			return;
		}
		
		int spawnCount = count - allBalls.Count;
		
		for (int i = 0; i < spawnCount; ++i) 
		{
			GameObject go = Instantiate( ballPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
			if ( go != null )
			{
				go.name = "ball";
				Ball goComponent = go.GetComponent<Ball>();
				if ( goComponent != null ) 
				{
					goComponent.HideImmediate();
					allBalls.Add( goComponent );
				}
			}
		}
	}
	
	private void ReloadTheBonusRoundBalls(int ballCount) {
			
		ResetBallUsage();
		
		balls.Clear ();
		
		for (int i = 0; i < ballCount; ++i) {
			balls.Add( FindFreeBall() );	
		}

		for (int i = ballCount-1; i >= 0; --i) 
		{			
			Vector3 ballQueuePos = gutterStartPos + gutterStartVec * ((ballCount-i) * balls[i].GetBallWidth());
			
			balls[i].Init(ballQueuePos, 3);	
		}
		
		currentBall = 0;
		pendingFreeBalls = 0;
		
		ballsRemaining = ballCount;
		
		if (reloadBonusBallsClip != null)
		{
			PlaySound(reloadBonusBallsClip, 0.8f, EmitterChannel.Any, 0, 1, false);
		}
		
		ResetTheBonuses ();
		
		if (null != OnReloadBalls) 
		{
			OnReloadBalls();
		}
	}
	
	/// <summary>
	/// Refills the gutter with ballCount balls. The pool is grown first so that the larger ball
	/// counts from config still fit the extra-ball allowance.
	/// </summary>
	private void ReloadTheBalls(int ballCount) {
			
		if (globalMaxBalls != numStartingBalls) 
		{
			// The allowance stays at maxBalls - numStartingBalls. With defaults 18 - 9 = 9, so 12
			// balls per round needs a pool of 21.
			ResizeBallPool(globalMaxBalls + (maxBalls - numStartingBalls));
		}
		
		ResetBallUsage();
		
		balls.Clear ();
		
		for (int i = 0; i < ballCount; ++i) {
			balls.Add( FindFreeBall() );	
		}

		// Placement runs backward so balls[0], the first thrown, sits nearest the gutter start.
		for (int i = ballCount-1; i >= 0; --i) 
		{			
			Vector3 ballQueuePos = gutterStartPos + gutterStartVec * ((ballCount-i) * balls[i].GetBallWidth());
			
			balls[i].Init(ballQueuePos, 3);	
			
			// Balls beyond index 12 are put to sleep at once, which limits active rigidbodies when
			// the gutter holds more than 13.
			if (i > 12)
			{
				balls[i].ForceSleep();	
			}
		}
		
		currentBall = 0;
		pendingFreeBalls = 0;
		
		ballsRemaining = ballCount;
		
		if (reloadBallsClip != null)
		{
			PlaySound(reloadBallsClip, 0.8f, EmitterChannel.Any, 0, 1, false);
		}
		
		ResetTheBonuses ();

		if (null != OnReloadBalls) 
		{
			OnReloadBalls();
		}
	}
	
	public Vector3 GetBallStartPos () 
	{
		return gutterStartPos;
	}
		
	public int OnScoreBumperPoints ( int points, BonusFlags flags )
	{
		if ((flags & BonusFlags.ShakeCamera) ==  BonusFlags.ShakeCamera) {
			TriggerCameraShake(0.005f, 0.75f, 75, 2, 1, null, null);	
		}
		
		return OnPlayerScored ( 0, points, BallType.NotABall, false, BonusFlags.None, BonusFlags.None, BonusFlags.None, null );
	}
	
	/// <summary>
	/// Only an exact BonusBall flag, after the display-only flags are removed, grants a free ball. A
	/// BonusBall combined with any other flag falls to the default case.
	/// </summary>
	void GrantAwardsForBall(BonusFlags flags)
	{
		flags &= ~BonusFlags.NonMultiplierBonuses;
				
		switch (flags)
		{
			case (BonusFlags.BonusBall):
				freeBallsEarned++;
				missedFreeBallCount = 0;
				IncrementBallCount(1);
				break;
			
			default:
				break;
		}				
	}	
	
	// Called when a ball enters a hole
	// The 'desired' flags are what the player was trying to shoot towards... for example if you shoot into a 2x, the ball will bounce around a bit and has a chance of bouncing into a plain 100 point hole as well, so the player didn't technically go where they wanted, but of course we should rewards them when the computer puts them there...
	int OnPlayerScored ( int hole, int points, BallType ballType, bool wasThrownDuringBonus,
						BonusFlags overrideFlags, BonusFlags laneFlags, BonusFlags powerUpFlags, 
						List<PowerUpType> activePowerUpTypes)
	{		
		bool wasPowerupBall = ballType == BallType.PowerupSpawn;	
		
		int basePoints = points;
		
		// NOTE: this is the logic for actually calculating the score in a fair way (if we wish to toggle the usePowerUpFlags, do it in the validation function)
		points = SBTurnValidator.GetScore( hole, points, ballType, overrideFlags & ~BonusFlags.NonMultiplierBonuses, laneFlags, powerUpFlags, activePowerUpTypes );

		// A base of 0 is a gutter ball. It only counts toward reshuffling the bonus buckets and
		// adds no points.
		if (basePoints == 0) 
		{			
			if (++missedBonusBucketCount >= missesBeforeBonusReset) 
			{
				RandomizeBonusBuckets(defaultBonusResetDelay);
			}
		} 
		else 
		{		
			// overrideFlags is passed before the display-only flags are stripped, but
			// GrantAwardsForBall strips them itself before comparing.
			GrantAwardsForBall(overrideFlags);
			
			if ((overrideFlags & BonusFlags.ShakeCamera) ==  BonusFlags.ShakeCamera) 
			{
				TriggerCameraShake(0.005f, 0.75f, 75, 2, 1, shakeSoundClip, null);	
			}
			
			if (null != OnScoredWithPowerup)
			{
				OnScoredWithPowerup(hole, overrideFlags | laneFlags);	
			}

			// remove any fake scores...
			overrideFlags &= ~BonusFlags.NonMultiplierBonuses;
			
			string exclaim = string.Empty;
			
			if ((overrideFlags & BonusFlags.Bonus4x) == BonusFlags.Bonus4x && (laneFlags & BonusFlags.BonusLane4x) == BonusFlags.BonusLane4x)
			{
				exclaim = "MEGA BONUS!!!";
			}
			else if ((overrideFlags & BonusFlags.BonusBall) == BonusFlags.BonusBall)
			{
				exclaim = "FREE BALL!";
			}
			else if (overrideFlags != BonusFlags.None)
			{
				exclaim = activeMachine.GetExclamationText();
			}	
			
			if (exclaim != string.Empty && OnChangeBonusText != null) 
			{
				OnChangeBonusText(ScoreBoardId.MainScoreBoard, exclaim, false, 0.0f);
			}
			
			if ((overrideFlags & BonusFlags.AnyBonus) != BonusFlags.None) 
			{	
				// The first bonus hit of a turn gives exactly one bonus ball. Later hits add one
				// each, up to globalMaxBonusBalls.
				if (!bonusBoardTriggered) 
				{
					bonusBoardTriggered = true;
					bonusBallsEarned = 1;
					
					if (bonusBoardEnabledClip != null)
					{
						PlaySound(bonusBoardEnabledClip, 0.6f, EmitterChannel.Any, 0, 1, false);
					}
					
					if (OnChangeBonusText != null) 
					{
						OnChangeBonusText(ScoreBoardId.MainScoreBoard, "BONUS BOARD POWERED UP!!!", false, 0.0f);
					}
					
					if (null != OnBonusBoardActivated) 
					{
						OnBonusBoardActivated();
					}					
					
					// If the triggering ball was the last one, the running last-ball wait is
					// restarted. The fresh wait then sees bonusBoardTriggered set.
					if (ballsRemaining == 0) 
					{
						StopCoroutine("OnWaitForLastBall");
						if (lastUI != UI.Tutorial)
						{
							StartCoroutine("OnWaitForLastBall", activeMachine.GetLastBallWaitSecs());
						}
					}	
				} 
				else if (bonusBallsEarned < globalMaxBonusBalls) 
				{
					bonusBallsEarned += 1;
					
					// No extra-ball banner is shown when the mega-bonus banner is already showing.
					if (exclaim != "MEGA BONUS!!!" && OnChangeBonusText != null) 
					{
						OnChangeBonusText(ScoreBoardId.MainScoreBoard, "EXTRA BONUS BALL!!!", false, 0.0f);
					}
					
					if (null != OnBonusBallReceived) 
					{
						OnBonusBallReceived();
					}
				}
			}
			
			// Balls spawned by a power-up affect the miss counters only when they land in a bonus
			// hole. This keeps multi-ball spawns from reshuffling the board on every ball.
			if (!wasPowerupBall || (wasPowerupBall && (overrideFlags & BonusFlags.AnyBonus) != BonusFlags.None) ) 
			{
				// The counter increments only when no bonus was hit, because of short-circuit
				// evaluation. A bonus hit always reshuffles.
				if (overrideFlags == BonusFlags.None && ++missedBonusBucketCount < missesBeforeBonusReset) {
					
				} 
				else 
				{
					RandomizeBonusBuckets(defaultBonusResetDelay);
				}
				
				if (overrideFlags != BonusFlags.BonusBall) 
				{
					missedFreeBallCount++;
				}
			}
			
			// tally the score for the main score or the BR scoreboard
			currentScore += points;
			SetDisplayedScore(currentScore);
		}
		
		if (!wasPowerupBall || (wasPowerupBall && (overrideFlags & BonusFlags.AnyBonus) != BonusFlags.None) ) 
		{	
			if (laneFlags == BonusFlags.None) 
			{
				// In a bonus round with balls left, any lane miss reshuffles the lanes at once.
				// Otherwise it takes missesBeforeLaneReset misses.
				if (playMode != PlayMode.BonusRound || ballsRemaining <= 0) 
				{
					if (++missedBonusLaneCount < missesBeforeLaneReset) 
					{
						// do nothing - (also avoids the else statement)
					} 
					else 
					{
						RandomizeBonusLanes(defaultBonusResetDelay);					
					}
				} 
				else 
				{
					RandomizeBonusLanes(defaultBonusResetDelay);					
				}				
			}
		}
		
		// Bumper points come in as BallType.NotABall and earn no tickets. They are still added to
		// the score and analytics.
		if (ballType != BallType.NotABall) 
		{
			GDK.AwardTicketsForPoints(basePoints);
		}
		
		GDK.Analytics_OnThrowComplete(points);
		
		if (playMode == PlayMode.BonusRound) 
		{						
			bonusRoundPoints += points;
			goals.AddBonusRoundScore(activeMachine.GetMachineId(), basePoints, points, overrideFlags | laneFlags);
		} 
		else 
		{			
			goals.AddScore(activeMachine.GetMachineId(), basePoints, points, overrideFlags | laneFlags);
		}
		
		// Track that this ball has been scored		
		ScoredBall scoredBall = new ScoredBall();
		scoredBall.BasePoints = basePoints;
		scoredBall.OverrideBonusFlags = (int)overrideFlags;
		scoredBall.LaneBonusFlags = (int)laneFlags;
		scoredBall.PowerupBonusFlags = (int)powerUpFlags;
		scoredBall.GutterBall = basePoints == 0;
		scoredBall.TotalPoints = points;
		scoredBall.Type = (int) ballType;
		
		// This snapshots the turn's active power-ups, not the activePowerUpTypes argument that was
		// passed to the score calculation.
		scoredBall.ActivePowerupTypes = activePowerUps.Cast< int >().ToList< int >();
		
		// Throws made during the bonus round are recorded in bonusThrowData; all others go to
		// boardThrowData.
		if (wasThrownDuringBonus) {
			bonusThrowData.BonusBalls.Add(scoredBall);
		} else {
			boardThrowData.BoardBalls.Add(scoredBall);
		}
		
		boardThrowData.NumFreeThrowsEarned = freeBallsEarned;
		bonusThrowData.NumBonusThrowsEarned = bonusBallsEarned;
		
		return points;
	}
	
	public void TrackFlubbedBall() 
	{		
		if (IsBonusRound()) 
		{
			bonusThrowData.NumBonusFlubs++;	
		}
		else
		{
			boardThrowData.NumBoardFlubs++;	
		}
	}
	
	/// <summary>
	/// Picks a random bonus-eligible hole that has not been used since usedHoleList was last
	/// cleared, and records it as used. It returns -1 after holes.Count * 2 rejected tries. With 5
	/// holes that means 10 tries, so a board with no eligible holes cannot loop forever. With no
	/// holes at all, Random.Range(0, 0) returns 0 and the holes[0] index fails, which is why
	/// callers check holes.Count first.
	/// </summary>
	int FindEmptyHole () 
	{
		int hole = -1;
		int attempts = 0;
		while (hole == -1) 
		{
			hole = UnityEngine.Random.Range(0, holes.Count);
		
			if (holes[hole].allowBonuses == false || ( usedHoleList.FindIndex(item => item == hole) > -1 )) 
			{
				hole = -1;
				if (++attempts == holes.Count*2) 
				{
					break;
				}
			} 
			else 
			{
				usedHoleList.Add(hole);
			}
		}
		
		return hole;
	}
	
	BonusFlags GetRandomBonusMultiplier () 
	{
		float randomNum = UnityEngine.Random.value;
		
		if (randomNum < 0.5) 
		{
			return BonusFlags.Bonus3x;
		}
		
		return BonusFlags.Bonus2x;
	}	
	
	BonusFlags GetRandomLaneMultiplier () 
	{
		float randomNum = UnityEngine.Random.value;

		if (randomNum < 0.5) 
		{
			return BonusFlags.BonusLane3x;
		}

		return BonusFlags.BonusLane2x;
	}	
	
	/// <summary>
	/// Clears the bonus holes now and picks new ones after delaySecs. The miss counter is reset
	/// even when the reshuffle is skipped. The queued flag stops a second reshuffle from being
	/// scheduled while one is pending.
	/// </summary>
	void RandomizeBonusBuckets(float delaySecs) 
	{		
		missedBonusBucketCount = 0;
		
		// No bonus holes are placed during the bonus round, after the last ball, or when no
		// listener would show them.
		if (playMode == PlayMode.BonusRound || ballsRemaining == 0 || OnChangeBonusHole == null)
		{
			return;
		}
		
		// with the "sweetshot" power up, the bonuses stay on the board
		if (IsPowerUpActive(PowerUpType.SweetShot))
		{
			return;
		}

		if (!queuedBonusItems)
		{
			OnChangeBonusHole(-1, BonusFlags.None);
			queuedBonusItems = true;
			StartCoroutine(DelayedRandomizeBonusBuckets(delaySecs));
		}	
	}
	
	/// <summary>
	/// Every early exit clears queuedBonusItems. If any path skipped that, bonus holes would never
	/// reshuffle again.
	/// </summary>
	IEnumerator DelayedRandomizeBonusBuckets( float delaySecs )
	{	
		if (delaySecs > 0.0f)
		{
			yield return new WaitForSeconds(delaySecs);
		}
		
		// The cups may have gone during the delay, as when the machine select puts the machine away.
		if (holes == null || holes.Count == 0 || OnChangeBonusHole == null) 
		{
			queuedBonusItems = false;
			yield break;
		}

		if (playMode == PlayMode.BonusRound) 
		{
			queuedBonusItems = false;
			yield break; 	// shouldn't normally get hit but is a failsafe
		}
		
		// with the "sweetshot" power up, the bonuses stay on the board
		if (IsPowerUpActive(PowerUpType.SweetShot))
		{
			queuedBonusItems = false;
			yield break;
		}
		
		// The used-hole list is cleared before each reshuffle. This keeps the multiplier hole and
		// the free-ball hole on different holes within one reshuffle only.
		usedHoleList.Clear ();
		
		int holeIdx = -1;
		if ((selectedBonuses & BonusItems.BonusHoles) == BonusItems.BonusHoles) 
		{
			holeIdx = FindEmptyHole();
			if (holeIdx > -1) 
			{
				OnChangeBonusHole(holes[holeIdx].GetHoleId(), GetRandomBonusMultiplier()); // need to keep the hole index relative to the overall bonus holes
			}
		}

		// A free-ball hole appears only after missesBeforeFreeBall misses and while fewer than
		// maxFreeBallsPerRound free balls have been earned this turn.
		if ((selectedBonuses & BonusItems.BonusBalls) == BonusItems.BonusBalls && freeBallsEarned < maxFreeBallsPerRound)  
		{
			if (missedFreeBallCount >= missesBeforeFreeBall) 
			{		
				holeIdx = FindEmptyHole();
				if (holeIdx > -1) 
				{
					Logger.Log("Adding Bonus Ball " + Time.time + " hole: " + holes[holeIdx].GetHoleId(), Logger.Channel.DEBUG);
					OnChangeBonusHole(holes[holeIdx].GetHoleId(), BonusFlags.BonusBall);	
					
					GDK.Analytics_OnExtraBallShown();
				}
			}
		}

		queuedBonusItems = false;
	}
	
	public void TriggerLaneBonusReset()
	{
		RandomizeBonusLanes(1.0f, true);	
	}
	
	/// <summary>
	/// Clears and later respawns the bonus lane and coins. LaneChargers keeps the current lanes
	/// unless the reset is forced.
	/// </summary>
	void RandomizeBonusLanes(float delaySecs, bool forced = false) 
	{		
		missedBonusLaneCount = 0;
		
		if ( (selectedBonuses & BonusItems.BonusLanes) == 0 && (selectedBonuses & BonusItems.BonusCoins) == 0 ) 
		{							
			return;
		}

		if (!forced && IsPowerUpActive(PowerUpType.LaneChargers)) 
		{
			return;
		}		
		
		if (!queuedBonusLaneItems)
		{	
			HideBonusCoins();
			
			if (OnChangeBonusLane != null) 
			{
				OnChangeBonusLane(-1, BonusFlags.None);
			}
			
			queuedBonusLaneItems = true;
			StartCoroutine(DelayedRandomizeBonusLanes(delaySecs, forced));
		}	
	}
	
	IEnumerator DelayedRandomizeBonusLanes( float delaySecs, bool forced ) 
	{
		if (delaySecs > 0.0f)
		{
			yield return new WaitForSeconds(delaySecs);
		}
		
		if (laneBonuses == null || laneBonuses.Count == 0) 
		{
			queuedBonusLaneItems = false;
			yield break;
		}
		
		if (!forced && IsPowerUpActive(PowerUpType.LaneChargers)) 
		{
			queuedBonusLaneItems = false;
			yield break;
		}		
			
		if ((selectedBonuses & BonusItems.BonusLanes) == BonusItems.BonusLanes) 
		{									
			int laneIdx = UnityEngine.Random.Range(0, laneBonuses.Count);		
			if (laneBonuses.Count > 1) 
			{
				// The retry loop avoids repeating the last lane. It runs only when there are at
				// least two lanes, so it always ends.
				while (lastLaneBonus == laneIdx) 
				{
					laneIdx = UnityEngine.Random.Range(0, laneBonuses.Count);		
				}
			}
			
			lastLaneBonus = laneIdx;
			// lastCoinSet is set to the lane index so the coin set chosen below avoids the set
			// with the same index as the new lane.
			lastCoinSet = lastLaneBonus;
			
			OnChangeBonusLane(laneBonuses[laneIdx].GetLaneId(), GetRandomLaneMultiplier());
		}		
		
		// Coins are spawned only outside the bonus round. Each spawn instantiates a new object,
		// which HideBonusCoins later hides.
		if (playMode != PlayMode.BonusRound && (selectedBonuses & BonusItems.BonusCoins) == BonusItems.BonusCoins) 
		{	
			int setIdx = UnityEngine.Random.Range(0, coinSpawns.Count);		
			if (coinSpawns.Count > 1) 
			{
				while (lastCoinSet == setIdx) 
				{
					setIdx = UnityEngine.Random.Range(0, coinSpawns.Count);		
				}
			}			
			
			lastCoinSet = setIdx;
				
			if (coinSpawns.Count > 0)
			{						
				for (int i=0; i < coinSpawns[setIdx].Length; ++i)
				{
					GameObject coinObject = Instantiate(bonusCoinPrefab, coinSpawns[setIdx][i], Quaternion.identity) as GameObject;
					if (coinObject != null) 
					{
						coinObject.name = "Coin" + i;
						coinObject.transform.parent = bonusElementsParent;	
						
						CoinPickup coin = coinObject.GetComponent<CoinPickup>();
						if (coin != null) 
						{
							coins.Add(coin);	
						}
					}				
				}			
			}
		}

		queuedBonusLaneItems = false;
	}
	
	// this is for debug power operations
	public void ActivateAllChargers(BonusFlags flag)
	{
		if ((flag & BonusFlags.AnyBonus) != BonusFlags.None)
		{
			missedBonusBucketCount = missesBeforeBonusReset;
			
			if (OnChangeBonusHole != null) 
			{
				OnChangeBonusHole(-1, BonusFlags.None);
			}			
			
			// all buckets must be active
			for (int i=0; i < holes.Count; ++i)
			{
				if (holes[i].allowBonuses)
				{
					OnChangeBonusHole(holes[i].GetHoleId(), flag);
				}
			}
		}
		else if ((flag & BonusFlags.AnyLaneBonus) != BonusFlags.None)
		{
			if (OnChangeBonusLane != null) 
			{	
				OnChangeBonusLane(-1, BonusFlags.None);	
			}
			
			// all lanes must be active
			for (int i=0; i < laneBonuses.Count; ++i)
			{
				OnChangeBonusLane(laneBonuses[i].GetLaneId(), flag);
			}
		}		
	}
		
	public void DeactivateAllChargers(BonusFlags flag, bool force=false)
	{
		if ((flag & BonusFlags.AnyBonus) != BonusFlags.None) 
		{
			queuedBonusItems = false;
			
			if (playMode == PlayMode.BonusRound) {

				missedBonusBucketCount = 0;

				OnChangeBonusHole(-1, BonusFlags.None);

			} 
			else if (force) 
			{
				RandomizeBonusBuckets(0.0f);
			}
		}
		else if ((flag & BonusFlags.AnyLaneBonus) != BonusFlags.None) 
		{
			RandomizeBonusLanes(0.3f);
		}
	}
	
	public void ClearTheBonuses () 
	{
		if (OnChangeBonusHole != null) 
		{
			OnChangeBonusHole(-1, BonusFlags.None);
		}

		if (OnChangeBonusLane != null) 
		{	
			OnChangeBonusLane(-1, BonusFlags.None);	
		}
		
		HideBonusCoins();
	}
	
	public void ResetTheBonuses() 
	{
		RandomizeBonusBuckets(0.5f);
		RandomizeBonusLanes(0.5f);					
		
		missedFreeBallCount = missesBeforeFreeBall;
	}
	
	private int NumRemainingBonusCoins ()
	{
		int count = 0;
		for (int i=0; i < coins.Count; ++i)
		{
			if (coins[i] != null && !coins[i].IsPickedUp())
			{
				count++;
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Each coin hides after its own fade delay. The list is emptied at once, so coins that are
	/// still fading are no longer counted.
	/// </summary>
	private void HideBonusCoins ()
	{
		for (int i=0; i < coins.Count; ++i)
		{
			if (coins[i] != null)
			{	
				coins[i].Invoke("Hide",coins[i].GetFadeDelay());
			}
		}
		
		coins.Clear();
	}
				
	public void ShowLastBallOverlay (bool show) 
	{		
		// The fade overlay never opens while SlowMoBall is active, but it can always be closed.
		if ( !show || (show && !IsPowerUpActive (PowerUpType.SlowMoBall)) )
		{
			if (null != OnShowFadeOverlay) 
			{
				OnShowFadeOverlay(show);	
			}
		}		
	}
	
	public void ZoomCameraForThrow () 
	{
		if (null != OnCameraZoom) 
		{					
			OnCameraZoom(cameraZoomTransform);
		}		
	}
	
	/// <summary>
	/// This spends one ball. It returns false with nothing changed when none remain. When the count
	/// reaches zero outside the tutorial, it starts the last-ball wait that ends the round.
	/// </summary>
	bool PreThrow()
	{
		if (ballsRemaining <= 0)
		{ 
			return false;	
		}

		// Any running last-ball wait is stopped first, so a throw made during the wait restarts it
		// rather than running two.
		StopCoroutine("OnWaitForLastBall");
		
		if (--ballsRemaining == 0 && lastUI != UI.Tutorial)
		{
			StartCoroutine("OnWaitForLastBall",activeMachine.GetLastBallWaitSecs());
		}	
		
		return true;
	}

	// this is a helper method that will move a free ball to the end of the list so that it becomes "currentBall" and will be the first to be thrown
	public void MoveBallToEnd(Ball ball)
	{
		if (balls.Remove(ball))
		{
			balls.Add(ball);
		}
	}
	
	public Vector3 GetGutterStartPos(){
		return gutterStartPos;		
	}
	
	public Vector3 GetGutterStartVec(){
		return gutterStartVec;		
	}
	
	/// <summary>
	/// Queue position t is measured back from gutterEndPos along gutterStartVec, offset by 0.052.
	/// InverseGutterPos undoes this, but only for points on that line.
	/// </summary>
	public Vector3 GetGutterPos(float t){
		return gutterEndPos - gutterStartVec * (t - 0.052f);		
	}
	
	public float InverseGutterPos(Vector3 vec){
		return Vector3.Distance(gutterEndPos,vec) + 0.052f;
	}
	
	/// <summary>
	/// Adds purchased or granted balls to the end of the gutter queue. If the round had run out it
	/// first stops the last-ball wait and turns input back on. ballsRemaining is capped at the
	/// queue length.
	/// </summary>
	public void AddToBallCount(int num, bool quiet = false)
	{		
		if (ballsRemaining == 0)
		{
			StopCoroutine("OnWaitForLastBall");
			ShowLastBallOverlay(false);
			EnableGameInput();
		}
		
		Material[] materials = GetActiveMachine().GetDefaultBallMaterials();
		int ballsBefore = balls.Count;
		
		for (int i = 0; i < num; ++i)
		{
			Ball freeBall = FindFreeBall();
			if (freeBall != null)
			{			
				freeBall.HideFX();
				
				if ( materials.Length > 0 ) {
					freeBall.SetMaterial( materials[i % materials.Length] );
				}
				
				balls.Add( freeBall );
			}
		}
		
		for (int i = num - 1; i >= 0; --i) {
			Vector3 ballQueuePos = gutterStartPos + gutterStartVec * ((num-i) * balls[i].GetBallWidth());
			
			balls[ballsBefore + i].Init(ballQueuePos, 3.0f);
		}
		
		if (!quiet && reloadBallsClip != null)
		{
			PlaySound(reloadBallsClip, 0.8f, EmitterChannel.Any, 0, 1, false);
		}
		
		if (!quiet)
		{
			boardThrowData.NumThrowsPurchased += num;
		}
		
		ballsRemaining += num;
		
		if (ballsRemaining > balls.Count)
		{
			ballsRemaining = balls.Count;
		}
	}

	/// <summary>
	/// Adds a free ball by moving currentBall back, so a ball already in the list is used again.
	/// ballsRemaining is capped at balls.Count.
	/// </summary>
	void IncrementBallCount(int num)
	{	
		// place the new free ball in the correct spot at the front of the queue
		currentBall -= num;
		if (currentBall < 0)
		{
			currentBall = 0;
		}
		
		if (ballsRemaining == 0)
		{
			StopCoroutine("OnWaitForLastBall");
			ShowLastBallOverlay(false);
			EnableGameInput();
		}
		
		ballsRemaining += num;
		
		if (ballsRemaining > balls.Count)
		{
			ballsRemaining = balls.Count;
		}
		
		if (null != OnFreeBallReceived)
		{
			OnFreeBallReceived(-1,BonusFlags.None);
		}
	}
	
	public void IncrementFreeBallCount ()
	{
		pendingFreeBalls++;
	}
	
	// do not call this method, use IncrementFreeBallCount when the free ball is won, this method will be called at the end of the round if needed
	public bool ShouldReloadBall ()
	{
		if (pendingFreeBalls > 0)
		{
			pendingFreeBalls--;
			return true;
		}
		
		return false;
	}
	
	void NextBall ()
	{
		currentBall++;
		ResetActivePowerUps ();
	}

	// counts all balls that are still active
	public int NumActiveBalls()
	{
		int count = 0;
		for (int i = 0; i < allBalls.Count; ++i)
		{
			if( allBalls[i].IsStillActive() )
			{
				count++;	
			}
		}
		return count;
	}
	
	// counts all balls in the active gamemanager list
	public int NumActiveGameBalls()
	{
		int count = 0;
		for (int i = 0; i < balls.Count; ++i)
		{
			if( balls[i].IsStillActive() )
			{
				count++;	
			}
		}
		return count;
	}
	
	public int NumRollingBalls()
	{
		int count = 0;
		for (int i = 0; i < allBalls.Count; ++i)
		{
			if( allBalls[i].IsRolling() )
			{
				count++;	
			}
		}
		return count;
	}
	
	public int GetBallsRemaining()
	{
		return ballsRemaining;
	}

	public Ball GetLastBallThrown()
	{
		if(currentBall < 0 || currentBall >= balls.Count)
		{
			return null;
		}
		
		return balls[currentBall];
	}
	
	public int GetScore()
	{
		return currentScore;
	}
	
	public bool IsBonusRound() 
	{
		return playMode == PlayMode.BonusRound;	
	}
	
	public BonusItems GetSelectedBonusItems () 
	{
		return selectedBonuses;	
	}
	
	public void SetBonusItems ( BonusItems bonusItems )
	{
		selectedBonuses = bonusItems;	
	}
		
	public GameObject GetGhostBallObject () 
	{
		return ballGhost;	
	}
	
	void ContinueGame () 
	{
	   	if (GDK.DeterminePlayabilityAndHandleStatus()) 
		{
			OnStartGame( Config, State, true, true);
		} else {		
			ResetTheGame(false);
			ShowUI(UI.Loading);
		
			StopAllSounds( false, true, true );
			
			// The dismissal is delayed one frame, or 0.3s on low-end devices, so emitters can fade
			// before the turn is interrupted.
			Invoke("DelayedInterruptAndDismiss", QualityManager.isLowEndDevice ? 0.3f : Time.deltaTime);
		}
	}
	
	// delayed to allow emitters to FadeOut to avoid click
	void DelayedInterruptAndDismiss () 
	{
		GDK.InterruptTurnAndDismiss();
	}
	
	void SelectMachine () 
	{
		if (Config.IsNewUser && Config.TutorialType == 1)
		{
			Logger.Log("SKIPPING: SelectMachine Config.TutorialType == 1", Logger.Channel.DEBUG);
			
			OnStartGame(Config, State, false, true);
		}
		else
		{
			ShowUI(UI.SelectMachine);
		}
	}
	
	void RefillPowerUps () 
	{
		ShowUI(UI.PowerUpRefill);
	}

	void ForfeitGame () 
	{
		GDK.HandleForfeitFlow(ForfeitAction.Forfeit);
		GDK.ShowResignDialog();
	}
	
	void ShowAchievements ()
	{
		GDK.ShowAchievements();
	}
	
	public void ShowGenericOverlay ( bool show, string textMsg, GenericCallback callback )
	{
		if (null != OnShowGenericNUX)
		{
			OnShowGenericNUX(show, textMsg, callback);
		}
	}
	
	public void ShowMachineNUX ()
	{
		if (null != OnShowMachineNUX)
		{
			OnShowMachineNUX();
		}
	}
	
	void ShowGameOverRewards () 
	{
		if (GDK.IsTournament) {
			GDK.ShowAdOrOverlay();
		} else {
			ShowRewards(true);
		}
	}
	
	void CancelGameOverRewardsOverlay () 
	{
		CancelInvoke("ShowGameOverRewards");
		ShowRewards(false, true);
	}
	
	public void ShowRewards (bool show, bool immediate=false)
	{
		if (null != OnShowRewards)
		{
			OnShowRewards(show, immediate);
		}
	}
		
	void BuyThreeMore () 
	{
		ActivatePowerUp(PowerUpType.ThreeMoreBalls);
	}
	
	public void ActivateBonusesForBuyThreeMore()
	{
		RandomizeBonusBuckets(defaultBonusResetDelay);	
		RandomizeBonusLanes(defaultBonusResetDelay);
	}
	
	public void DismissBuyThreeMore() 
	{
		if (null != OnShowThreeMore)
		{
			OnShowThreeMore (false);	
		}
	}
	
	public static bool IsBuyThreeMoreVisible () 
	{
		if (OnWaitForThreeMore == null) 
		{
			return false;
		}
	
	   	return OnWaitForThreeMore();
	}
	
	/// <summary>
	/// Before a turn, goals show once per session and again after goalsRedisplayDelayMins, except
	/// in new-user round 1. After a round they show only when some tracked achievement has status
	/// 2.
	/// </summary>
	public bool ShowGoals (bool preTurn, bool testing=false)
	{			
		bool showGoals = false;
		
		if (preTurn) 
		{
			if (displayedSessionGoals && Time.realtimeSinceStartup <= nextShowGoalsTime) 
			{				
			} 
			else 
			{
				if (Config.NewUserFlowCurrentRound == null || Config.NewUserFlowCurrentRound != 1) 
				{	
					displayedSessionGoals = true;
					
					nextShowGoalsTime = Time.realtimeSinceStartup + goalsRedisplayDelayMins*60f;
					
					if (null != OnShowGoals) 
					{
						OnShowGoals(true, GDK.GetDisplayAchievements() );
					}
				
					showGoals = true;
				}
			}
		}
		else
		{
			bool inGameCompleted = false;
			
			List<TrackedAchievement> achievements = GDK.GetDisplayAchievements();
			if (achievements != null)
			{
				for (int i=0; i < achievements.Count; ++i)
				{	
					if (achievements[i].TrackedAchievementObj.Status == (int)AchievementStatus.Complete)
					{
						inGameCompleted = true;
						break;
					}
				}
			}
			
			if (inGameCompleted)
			{
				nextShowGoalsTime = Time.realtimeSinceStartup + goalsRedisplayDelayMins*60f;
					
				if (null != OnShowGoals) 
				{
					OnShowGoals(false, GDK.GetDisplayAchievements() );
				}
		
				showGoals = true;
			}
		}
		
		return showGoals;
	}
	
	public void ReturnToMenu () 
	{
		if ( GDK.IsTablet )
		{
			GDK.ShowMenuPopover();
		}
		else
		{
			StopAllSounds( false, true, true );
			ShowUI(UI.Loading);
			
			Invoke("DelayedInterruptAndDismiss", QualityManager.isLowEndDevice ? 0.3f : Time.deltaTime);
		}
	}

	public void ReturnToGame () 
	{
		SetPauseMode(false);	// re-enable input for normal play, don't leave selection mode..
	}
	
	public bool IsRoundPaused () 
	{
		return gamePaused;
	}
	
	/// <summary>
	/// Pause turns off input and mutes every channel, including the reserved and music ones;
	/// unpausing turns both back on. The UI then goes to the pause screen or none.
	/// </summary>
	void SetPauseMode ( bool paused )
	{
		gamePaused = paused;
		
		if (paused) 
		{
			DisableGameInput();
		} 
		else 
		{			
			EnableGameInput();
		}
		
		if (paused) 
		{
			MuteAllSounds(true,true,true);
		} 
		else 
		{
			UnMuteAllSounds(true,true,true);
		}
		
		ShowUI(paused ? UI.PauseGame : UI.None);
	}
	
	public void SetTutorialMode (bool enabled) 
	{
		if (enabled) 
		{
			EnableGameInput ();
		} 
		else 
		{
			DisableGameInput ();
		}
	}
	
	public void SetPausedForIAP (bool paused) 
	{
		if (paused) 
		{
			DisableGameInput();
		}
		else 
		{			
			EnableGameInput();
		}
		
		// hack for dealing with iPad dropped touches upon canceling an IAP
		UICamera.inputEnabled = !paused;
	}
	
	// Our command event used by NGUI to signal a button was clicked
	public void OnCommand(Command commandId) 
	{
		switch(commandId) 
		{
			case(Command.PauseGame):
			{
				if (ballsRemaining > 0) 
				{
					SetPauseMode(true);
				}
				break;
			}
			
			case(Command.UnpauseGame):
			{	
				SetPauseMode(false);
				break;
			}
			
			case(Command.ReturnToMenu):
			{
				ReturnToMenu();
				break;
			}
			
			case(Command.ReturnToGame):
			{
				ReturnToGame();
				break;
			}
			
			case(Command.ContinueGame):
			{
				ContinueGame();
				break;
			}
			
			case(Command.ForfeitGame):
			{
				ForfeitGame();
				break;			
			}
			
			case(Command.ShowAchievements):
			{
				ShowAchievements();
				break;			
			}
			
			case(Command.ShowChat):
			{
				GDK.Analytics_OnChat();
				GDK.ShowChat();
				break;
			}		
			
			case(Command.ShowStats):
			{
				GDK.ShowDeviceStats();
				break;
			}
			
			case(Command.ShowOpponentStats):
			{
				GDK.ShowOpponentStats();
				break;
			}
			
			case(Command.PlayEditorMode):
			{
				OnNewLocalGame();
				break;
			}	
			
			case(Command.StartGame):
			{
				OnStartGame(Config, State, true, true);
				break;
			}
			
			case(Command.BuyThreeMore):
			{
				BuyThreeMore();
				break;
			}
			
			case(Command.DismissBuyThreeMore):
			{
				GDK.HandleExtraBallsPurchaseFlow(PromptAction.Close);
				DismissBuyThreeMore();
				break;
			}
			
			case(Command.SelectMachine):
			{
				SelectMachine();
				break;
			}
			
			case(Command.RefillPowerUps):
			{
				RefillPowerUps();
				break;
			}
			
			case(Command.ShowPopOver):
			{
				if ( GDK.IsTablet )
				{
					GDK.ShowMenuPopover();
				}
				break;
			}
			
			case(Command.ShowTournamentStats):
			{
				GDK.ShowDeviceStats();
				break;
			}

			default:
			{
				Logger.LogError("UNHANDLED COMMANDID: " + commandId, Logger.Channel.DEBUG);
				break;
			}
		}		
	}
	
	public void AddActivePowerUp( PowerUpType powerUp ) {
		
		if (activePowerUps == null) 
		{
			Logger.LogError("AddActivePowerUp: activePowerUps is null", Logger.Channel.DEBUG);
			return;
		}
		
		activePowerUps.Add(powerUp);
		RestorePowerUp( powerUp, 0.0f );
	}
	
	public void RestorePowerUps ( List<PowerUpType> powerUps )
	{
		for (int i=0; i < powerUps.Count; ++i) 
		{		
			RestorePowerUp( powerUps[i], i * 2.5f );
		}
	}
	
	/// <summary>
	/// Reapplies a power-up's effect and message without charging for it again. The text delays are
	/// staggered 2.5s per power-up so restored messages do not overlap.
	/// </summary>
	void RestorePowerUp( PowerUpType powerUp, float textDelay ) {
		
		if (activePowerUps == null) 
		{
			Logger.LogError("AddActivePowerUp: activePowerUps is null", Logger.Channel.DEBUG);
			return;
		}
		
		// Once the balls are gone, only ThreeMoreBalls can still be applied; other power-ups need
		// a ball to attach to.
		if (ballsRemaining == 0 && powerUp != PowerUpType.ThreeMoreBalls) 
		{
			return;
		}	
		
		PowerUps.OnActivated(powerUp, balls[currentBall]);
		
		if (OnChangeBonusText != null) 
		{
			string powerUpMsg = PowerUps.GetPowerUpName(powerUp).ToUpper() + " ACTIVATED!";
			OnChangeBonusText(ScoreBoardId.MainScoreBoard, powerUpMsg, false, textDelay);
		}
		
		if (null != OnPowerUpEnabled) 
		{
			OnPowerUpEnabled(powerUp);
		}		
	}
	
	/// <summary>
	/// Uses a power-up the player owns. If none is owned, an IAP-only power-up starts a purchase
	/// and the rest open the power-up store.
	/// </summary>
	public void ActivatePowerUp( PowerUpType powerUp ) {
		
		if (ballsRemaining == 0 && powerUp != PowerUpType.ThreeMoreBalls) 
		{
			return;
		}
			
		if( GDK.AttemptToUsePowerUp(powerUp) )
		{
			activePowerUps.Add(powerUp);
			GDK.Analytics_OnPowerUpUsed(powerUp);
			goals.AddPowerUpUse(powerUp);
			
			PowerUps.OnActivated(powerUp, balls[currentBall]);
			
			if (OnChangeBonusText != null) 
			{
				string powerUpMsg = PowerUps.GetPowerUpName(powerUp).ToUpper() + " ACTIVATED!";
				OnChangeBonusText(ScoreBoardId.MainScoreBoard, powerUpMsg, false, 0.0f);
			}
			
			if (null != OnPowerUpEnabled) 
			{
				OnPowerUpEnabled(powerUp);
			}
		}
		else if( PowerUps.IsOnlyIAP( powerUp ) )
		{
			if( GDK.AttemptPowerUpPurchase ( powerUp ) )
			{
				GDK.PowerUpPurchaseAttemptFlag = powerUp;
			}
		}
		else
		{
			ShowUI(UI.PowerUpIAP, false, false, (int)powerUp);
		}
	}
	
	public List<PowerUpType> GetActivePowerUps () 
	{
		return activePowerUps;	
	}
	
	public bool IsPowerUpActive(PowerUpType powerUp) {
		for (int i = 0; i < activePowerUps.Count; ++ i) {
			if (activePowerUps[i] == powerUp) {
				return true;
			}	
		}
		
		return false;
	}
	
	// this is to remove powerup icons after they expire
	public void ResetActivePowerUps () 
	{
		activePowerUps.Clear ();
		
		if (null != OnPowerUpEnabled) 
		{
			OnPowerUpEnabled(PowerUpType.None);
		}		
	}
	
	public static void RefreshPowerUpCounts()
	{
		if( null != OnRefreshPowerUps )
		{
			OnRefreshPowerUps();	
		}
	}

	public void ActivateMagnetHoles () {
		for (int i=0; i < holes.Count; ++i)
		{
			holes[i].ActivateMagnetHole(magnetHoleFxPrefab, magnetHoleSound, magnetAttractDistance, magnetAttractVelocity);
		}
	}
	
	public void ClearTheMagnetHoles () {
		for (int i=0; i < holes.Count; ++i)
		{
			holes[i].DeactivateMagnetHole();
		}
	}
		
	public bool IsBonusRoundActivated () 
	{
		return bonusBoardTriggered;
	}
	
	public void OnHandleBackButton()
	{
		if (lastUI == UI.None)
		{ 
			// when we leave, be sure to not leave the sound channel up for BG music (e.g. turn it off)
			StopAllSounds( false, true, true );
			GDK.InterruptTurnAndDismiss();
		}
		else
		{
			if (null != OnBackButtonPressed)
			{
				OnBackButtonPressed();
			}
		}
	}	

	public bool IsPlayersTurn () 
	{
		for (int i=0; i < Config.Players.Count; ++i)
		{
			if (Config.Players[i].IsDevice && Config.Players[i].IsPlayersTurn) 
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsWinner (PlayerIndex player) 
	{		
		if (IsEndOfGame()) 
		{				
			int p1 = GetPlayerTotalScore(PlayerIndex.One);
			int p2 = GetPlayerTotalScore(PlayerIndex.Two);

			switch(player){				
				case PlayerIndex.One:
				{
					return p1 > p2;				
				}
				
				case PlayerIndex.Two:
				{
					return p2 > p1;
				}
			}
		}
		
		return false;
	}	

	public bool IsNewGame () 
	{
		return (Config.CurrentTurnIndex == 1);
	}

	

	public bool  IsCurrentPlayerWinningOrTied() 
	{
		int p1 = GetPlayerTotalScore(PlayerIndex.One);
		int p2 = GetPlayerTotalScore(PlayerIndex.Two);
				
		if (GetCurrentPlayer() == PlayerIndex.One) 
		{
			return p1 + currentScore >= p2;
		}
		
		return p2 + currentScore >= p1;
	}


	public bool IsCurrentPlayerWinning() 
	{
		int p1 = GetPlayerTotalScore(PlayerIndex.One);
		int p2 = GetPlayerTotalScore(PlayerIndex.Two);
				
		if (GetCurrentPlayer() == PlayerIndex.One) 
		{
			return p1 + currentScore > p2;
		}
		
		return p2 + currentScore > p1;
	}
	
	public int CurrentPlayerScoreDifference() 
	{
		int p1 = GetPlayerTotalScore(PlayerIndex.One);
		int p2 = GetPlayerTotalScore(PlayerIndex.Two);
				
		if (GetCurrentPlayer() == PlayerIndex.One) 
		{
			return p1 + currentScore - p2;
		}
		
		return p2 + currentScore - p1;
	}
	
	/// <summary>
	/// Posts this turn's score into the turn state and the player's history, and rebuilds Results.
	/// On the last turn it also marks the win or tie. It returns whether this was the last turn.
	/// </summary>
	bool PostRoundScores (int score) {
		
		Logger.LogError("Post Round Scores", Logger.Channel.DEBUG);
		
		State.suppressContinueButton = true;
		State.beforePostingScores = false;

		State.scoresAddedThisTurn.Add(score);
		GDK.ThisPlayer.PlayerScores.Add(score);
		
		// NOTE: This line should ONLY ever be called on new round transition.... (otherwise harmless dupes...)
		Results = new SBTurnResults(Config, State, Results, GDK.ThisPlayer);

		
		bool isEndOfGame = IsLastTurn();
		if ( isEndOfGame == true )
		{
			bool didTheGameEnd = false;
			string winBannerTxt = "YOU WON!!!";
			
			if ( Config.IsTournament )
			{
				Results.MarkAsWon( Config.Players[0] );
			
				didTheGameEnd = true;
				winBannerTxt = "GAME OVER!!!";
			}
			else
			{
				int p1 = GetPlayerTotalScore(PlayerIndex.One);
				int p2 = GetPlayerTotalScore(PlayerIndex.Two);
				
				// A player-one win does not set didTheGameEnd, so the win banner and sound are
				// used only for tournaments and a player-two win.
				if (p1 > p2  )
				{
					Results.MarkAsWon(Config.Players[0]);
				}
				else if  (p1 < p2  )
				{
					Results.MarkAsWon(Config.Players[1]);
				
					didTheGameEnd = true;
				}
				else
				{
					Results.MarkAsTie();
				}
			}
			
			if (didTheGameEnd) 
			{
				OnChangeBonusText(ScoreBoardId.MainScoreBoard, winBannerTxt, false, 0.0f);
				PlaySound(wonGameClip, 0.8f, EmitterChannel.Any, 0, 1, false);
				
				if (null != OnGameWon) 
				{
					OnGameWon();
				}
			}
		}
		
		// tracking the round scores is per machine but not per session so we track them in here
		goals.AddRoundScore( activeMachine.GetMachineId(), score, bonusRoundPoints );
		
		return isEndOfGame;
	}
	
	private void AdvanceRoundFlow ( bool endOfGame )
	{
		Logger.LogError("Advance Round Flow", Logger.Channel.DEBUG);
		// flow control...
		GDK.EndTurnAndShowAd(endOfGame);
	}
	
	// expose your current and other player home-service info.
	public int UnReadMessageCount { get { return GDK ? GDK.UnReadMessageCount : 0; } }
	
	public bool IsConfigValid()
	{
		return Config != null;	
	}
	
	public string GetPlayerName(PlayerIndex player) 
	{
		return Config.Players[(int)player].PlayerName;
	}
	
	public string GetPlayerId(PlayerIndex player) 
	{
		return Config.Players[(int)player].PlayerId.ToString();
	}
	
	public PlayerIndex GetCurrentPlayer() 
	{
		for (int i = 0; i < Config.Players.Count; ++i) 
		{
			if( Config.Players[i].IsDevice && Config.Players[i].IsPlayersTurn ) 
			{
				return (PlayerIndex)i;
			}
		}
		
		return PlayerIndex.One;
	}
	
	public string GetCurrentPlayerForDisplay () 
	{
		PlayerIndex player = GetCurrentPlayer();
		return "Player " + ((int)player + 1);
	}
	
	public PlayerIndex GetOtherPlayer( PlayerIndex player ) 
	{
		return player == PlayerIndex.One ? PlayerIndex.Two : PlayerIndex.One;
	}
		
	public string GetOtherPlayerForDisplay () 
	{
		PlayerIndex player = GetOtherPlayer(GetCurrentPlayer());
		return "Player " + ((int)player + 1);
	}

	/// <summary>
	/// Each finished round holds one score from each player. For example, 3 + 2 posted scores gives
	/// round 2, counting from zero.
	/// </summary>
	public int GetCurrentRound() 
	{
		// NOTE: Won't work for tournaments, because opponent accrues no scores for us
		int currRound = ( GDK.ThisPlayer.PlayerScores.Count + GDK.OtherPlayer.PlayerScores.Count );
		return currRound / 2;
	}
	
	public bool IsLastRound () 
	{
		if (Config == null) {
			return false;	
		}
		
		return Config.CurrentTurnIndex >= 6;
	}
	
	/// <summary>
	/// Tournaments end on turn 7 and head-to-head matches on turn 8.
	/// </summary>
	public bool IsLastTurn () 
	{
		if (Config == null) {
			return false;	
		}
		
		if (Config.IsTournament) {
			return Config.CurrentTurnIndex >= 7;
		} else {
			return Config.CurrentTurnIndex >= 8;
		}
	}
	
	public bool IsEndOfGame()
	{
		if (Config == null) {
			return false;	
		}
		
		return Config.CurrentTurnIndex >= 9;
	}
	
	public bool IsLocalGame()
	{
		if (Config == null) 
		{
			return true;
		}
		return Config.IsLocalGame;	
	}

	public bool IsTournamentGame()
	{
		if (Config == null) 
		{
			return false;
		}
		return Config.Tournament != null;	
	}
	
	public void TestRoundString ()
	{				
		string roundStr = string.Empty;
		for (int i=0; i < 4; ++i)
		{
			roundStr += GetRoundScoreString(PlayerIndex.One,i);			
			roundStr += "   -   " + GetRoundScoreString(PlayerIndex.Two,i);
			roundStr += "\n";
		}
		
		Logger.LogError("-----------------------",Logger.Channel.DEBUG);
		Logger.LogError(roundStr,Logger.Channel.DEBUG);
		Logger.LogError("-----------------------",Logger.Channel.DEBUG);
	}
	
	public string GetRoundScoreString (PlayerIndex player, int round) 
	{					
		int currRound = GetCurrentRound();
		PlayerIndex currPlayer = (PlayerIndex)GDK.IsPlayersTurnIndex;			
		
		// score strings in the 'round' column actually represent the player's 'turn results':
		// the first turn represents *P1* achieving points & the 2nd turn in the round represents the P2's achieving points
		// "Round" is also removed because it is a redundant number.
		
		if (round < Config.Players[(int)player].PlayerScores.Count) 
		{
			return Config.Players[(int)player].PlayerScores[round].ToString("n0");
		}
		else if (round == currRound) 
		{			
			string currScore = (currentScore == 0) ? "Your Turn!" : currentScore.ToString("n0");
			
			if ( IsLocalGame() ) 
			{
				if (player == currPlayer) 
				{
					return currScore;
				}
				else 
				{
					return !State.beforePostingScores ? "Your Turn!" : string.Empty;
				}
			} 
			else if (player == currPlayer && GDK.IsMyTurn)
			{
				return State.beforePostingScores && !IsGameRejectedOrForfeited ? currScore : string.Empty;
			}
		}
		return string.Empty;
	}
	
	public bool IsGameRejectedOrForfeited
	{
		get
		{
			if ( Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceResigned || Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusOpponentResigned ||
		    	Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceRejected || Config.DeviceGameStatus == (int)CymetecDeviceGameStatus.DeviceGameStatusOpponentRejected ) 
			{
				return true;
			}
			return false;
		}
	}
	
	public bool IsPlayerTurnNow(PlayerIndex player, int round) {
			
		int currRound = GetCurrentRound();
		PlayerIndex currPlayer = GetCurrentPlayer();
		
		if (round == currRound && player == currPlayer && IsPlayersTurn()) {
			return true;
		}
		
		return false;
	}
	
	public string GetPlayerTotalScoreStr(PlayerIndex player) 
	{	
		return GetPlayerTotalScore(player).ToString("n0");
	}
	
	/// <summary>
	/// The live turn score is added only while paused. Otherwise the totals hold posted rounds
	/// only.
	/// </summary>
	public int GetPlayerTotalScore(PlayerIndex player) {
			
		int totalScore = 0;
		
		for (int i = 0; i < Config.Players[(int)player].PlayerScores.Count; ++ i) 
		{
			totalScore += Config.Players[(int)player].PlayerScores[i];
		}
		
		// if paused or in IAP, include the current score so we don't dip up and down..
		if (IsRoundPaused() && GDK.IsPlayersTurnIndex == (int)player) 
		{
			totalScore += currentScore;
		}
	
		return totalScore;
	}
		
	/// <summary>
	/// Unlike GetPlayerTotalScore, this adds the live score for the player whose turn it is whenever
	/// it is not yet posted to the player's scores, paused or not.
	/// </summary>
	public int GetPlayerTotalScoreAnalytics(PlayerIndex player) 
	{			
		int totalScore = 0;
		
		for (int i = 0; i < Config.Players[(int)player].PlayerScores.Count; ++ i) 
		{
			totalScore += Config.Players[(int)player].PlayerScores[i];
		}
		
		if (GDK.IsPlayersTurnIndex == (int)player && State.beforePostingScores) 
		{
			totalScore += currentScore;
		}
	
		return totalScore;
	}
	
	public string GetLastPlayerHighScore() 
	{
		if (IsNewGame()) {
			return string.Empty;		
		}
		
		PlayerIndex lastPlayer = GetOtherPlayer(GetCurrentPlayer());
	
		int highScore = 0;
		for (int i=0; i < Config.Players[(int)lastPlayer].PlayerScores.Count; ++i) 
		{
			if (	Config.Players[(int)lastPlayer].PlayerScores[i] > highScore) {
				highScore = Config.Players[(int)lastPlayer].PlayerScores[i];
			}
		}
		
		return highScore.ToString("n0");
	}

	/// <summary>
	/// The inputEnabled flag keeps the static flick handler from being added twice or removed when
	/// absent.
	/// </summary>
	void EnableGameInput() {
		
		if (inputEnabled) { return; }
		
		inputEnabled = true;
		
		InputHandler.OnFlick += new OnFlickEventHandler( OnFlick );
	}
	
	void DisableGameInput() {
		
		if (!inputEnabled) { return; }

		InputHandler.OnFlick -= new OnFlickEventHandler( OnFlick );
		
		inputEnabled = false;
	}
	
    void OnFlick( Vector2 startPos, Vector2 endPos, float velocity, float distance )
    {
		if (SBGameController.debugLines)
		{	
			DebugScreenspaceFlick ( startPos, endPos );
		}
			
		OnFlickRayCasted( startPos, endPos, velocity, distance );
    }
	
	// debugging code. Helps to see these on/off screen flicks
	void DebugScreenspaceFlick ( Vector2 startPos, Vector2 endPos )
	{
		LineRenderer screenSpaceLine = GameObject.Find("DEBUG_ScreenSpaceLine").GetComponent<LineRenderer>();
		if ( screenSpaceLine )
		{		
			Vector3 v3FromWorld = gameCamera.ScreenToWorldPoint(new Vector3( startPos.x, startPos.y, gameCamera.nearClipPlane ));
			Vector3 v3ToWorld = gameCamera.ScreenToWorldPoint(new Vector3( endPos.x, endPos.y, gameCamera.nearClipPlane  ));
			
			screenSpaceLine.SetPosition(0, v3FromWorld);
			screenSpaceLine.SetPosition(1, v3ToWorld);
			screenSpaceLine.SetWidth(.001f, .001f);
		}
	}
	
	Collider lanePlane;
	Collider boardPlane;
	bool initializedPlanes = false;
	/// <summary>
	/// The lane and board colliders are looked up once. A missing object is logged and the editor
	/// is paused, but the flag is still set, so the lookup is not retried.
	/// </summary>
	void InitRaycastPlanes()
	{
		if( initializedPlanes ) { return; }
		
		try 
		{
			lanePlane = GameObject.Find("LanePlane").collider;
			boardPlane = GameObject.Find("BoardPlane").collider;
		} 
		catch(System.Exception e) 
		{
			Logger.LogError("MISSING lane and board planes! " + e.ToString(), Logger.Channel.DEBUG);
			Debug.Break();
		}
		
		initializedPlanes = true;
	}
	
	/// <summary>
	/// Turns a screen flick into a throw. Both finger points are raycast onto the lane collider,
	/// the aim is kept within the lane edges, and the direction is compared with
	/// defaultThrowVector. A flick whose dot is below flickIgnoreDotThreshold is dropped. Between
	/// the two thresholds the aim is snapped to a fixed assist angle from the default vector. A
	/// ball is used only if PreThrow accepts.
	/// </summary>
	void OnFlickRayCasted( Vector2 fingerStartPosition, Vector2 fingerEndPosition, float velocity, float distance )
	{				
		// don't allow them to throw balls when they aren't aiming
		if ( null == activeMachine || activeMachine.InhibitThrowing() || zoomCamera.IsZooming() )
		{
			return;
		}
		
		// A flick whose end is lower on screen than its start is a downward swipe and never
		// throws.
		if ( fingerStartPosition.y > fingerEndPosition.y )
		{
			return;
		}
		
		// if we're throwing from within the top 15% of the screen, don't do it...
		Vector2 screenSize = GetScreenSize();
		// Starts in the top 15% of the screen are ignored. On a 1080px-tall screen, any start
		// above y = 918 returns here.
		if ( (fingerStartPosition.y / screenSize.y) > 0.85f )
		{
			return;
		}
		
		float defaultX = screenSize.x * .5f;
		// This is half of centerAssistScale times the width. On an 800px screen it is 800 * 0.1 =
		// 80px either side of center.
		float targetScreenSpacePctError = screenSize.x * (centerAssistScale * .5f);
				
		// this is what bounds the settings to the lane.
		fingerStartPosition.x = Mathf.Max(Mathf.Min(fingerStartPosition.x, rightScreenEdge),leftScreenEdge);
		
		
		// so that when users perform a vertical flick in the center, we won't bias it say 50px to the left (you want a little screen to play with, but nor 3px in this example)
		if ( Mathf.Abs( fingerStartPosition.x - defaultX ) < targetScreenSpacePctError && Mathf.Abs( fingerStartPosition.x - fingerEndPosition.x ) < targetScreenSpacePctError )
		{
			// a few extra pixels here can lead to a little bit of fun on those shots we actually get close to center...
			defaultX += screenSize.x * UnityEngine.Random.Range(-centerAssistRandomness, centerAssistRandomness);
			
			// Start and end x are set to the same value, so the throw runs straight up the screen
			// from a slightly randomized center.
			fingerStartPosition.x = fingerEndPosition.x = defaultX;	// either will work, the closer we can get to 0, the closer we'll start and end on the center plane
		}
		
		// raycast to lane to find board punch hole
		Vector3 boardFlickStart = boardStartPos;
		Vector3 boardFlickEnd = boardEndPos;
		
		InitRaycastPlanes();
		
		float boardYOffset = 0.06f;	// comes down to player preference, lower this if adjusting config files..
												
		// default if not found
		Vector3 screenFlickEnd = boardEndPos;
		
		// The start ray is cast from 1% above the screen bottom, not from the finger's y. Every
		// throw therefore starts at the near end of the lane, and only its x follows the finger.
		Ray unwarpTouchStart = gameCamera.ScreenPointToRay( new Vector2(fingerStartPosition.x, screenSize.y * .01f) );		
		RaycastHit touchFlickStartResult;
		// If the lane collider is missed, boardFlickStart keeps the boardStartPos computed in
		// InitBoard.
		if ( lanePlane.Raycast(unwarpTouchStart, out touchFlickStartResult, 1000.0f )) 
		{
			boardFlickStart = touchFlickStartResult.point;
			boardFlickStart.y += boardYOffset;
		}
		
		Ray unwarpTouchEnd = gameCamera.ScreenPointToRay( new Vector2(fingerEndPosition.x, fingerEndPosition.y) );
		RaycastHit touchFlickEndResult;
		if ( lanePlane.Raycast(unwarpTouchEnd, out touchFlickEndResult, 1000.0f )) 
		{
			screenFlickEnd = touchFlickEndResult.point;
			screenFlickEnd.y += boardYOffset;
		}
		else if( boardPlane.Raycast(unwarpTouchEnd, out touchFlickEndResult, 1000.0f ) )
		{ 
			screenFlickEnd = touchFlickEndResult.point;
			// the board plane hit works farther away if the tilt is applied...
			screenFlickEnd.y = lanePlane.transform.position.y + boardYOffset;
		}
		else
		{
			// fallback
			screenFlickEnd = boardFlickStart + defaultThrowVector;
		}

		// this represents the pct we want to maintain
		Vector3 boardFlickEndNormal = (screenFlickEnd - boardFlickStart);
		boardFlickEndNormal.Normalize();
																		
		// so that the board point is on a reasonable straight line (this might be more fun if it was a similar degree rotation from the gutterStartVec)
		boardFlickEnd = boardFlickStart + boardFlickEndNormal;			
		
		// delta between board points pct errors
		Vector3 targetErrorThrowVector = (boardFlickEnd - boardFlickStart);
		float throwStrength = targetErrorThrowVector.magnitude;
		
		// sets the targetErrorThrowVector.normalized to be pctError to the middle of the lane...
		targetErrorThrowVector.Normalize();
		
		// for two normalized vectors, the dot product is the pct opposite | near | on top of each other
		// NOTE: a v3 defaultThrowVector window (dot product cutoff) fixes the edge issue the best.
		float dot = Vector3.Dot(targetErrorThrowVector, defaultThrowVector);
		
		// new rule: if you flick too wide, you'll just miss...
		if (dot < flickIgnoreDotThreshold)
		{
			// A flick wider than the ignore threshold does nothing. The ball is not spent because
			// PreThrow has not run yet.
			return;
		}
		else if (dot < aimAssistDotThreshold) {
			// preserve the oopsie because it's fun and it reflect the nature of a many-negative-edged df
			float degrees = aimAssistAngleDeg;
			degrees += UnityEngine.Random.Range(-aimAssistAngleDegRandomVar, aimAssistAngleDegRandomVar);			
			
			// The cross product's sign picks which side of the default vector the rotation goes.
			// If the two vectors were parallel the axis would be zero, but the dot cutoffs keep
			// that branch off-axis.
			Vector3 axis = Vector3.Cross(defaultThrowVector, targetErrorThrowVector).normalized;
			targetErrorThrowVector = (Quaternion.AngleAxis(degrees, axis) * defaultThrowVector );
			
			// since we changed the direction, we need to align the target error throights to accomodate it..
			boardFlickEnd = (boardFlickStart + (targetErrorThrowVector * (throwStrength)));
		}
		
		// if we're cleared for it, launch...
		if ( PreThrow() )
		{
			// The ball at currentBall is the one thrown. NextBall then advances the index and
			// clears the power-ups, so the active power-ups apply to exactly one throw.
			balls[currentBall].ThrowBall( boardFlickStart, boardFlickEnd, Vector3.zero, 0, velocity, distance, activeMachine.GetDefaultTrailPrefab(), activePowerUps, BallType.Ball);
			NextBall();				
			
			if (null != OnBallThrown) 
			{
				OnBallThrown(-1, BonusFlags.None);
			}
		}
	}		
	
	public bool IsPointNearEdge (Vector3 pos) 
	{		
		if (pos.x < (leftWorldEdge + 0.2f) || pos.x > (rightWorldEdge - 0.2f)) 
		{
			return true;
		}
		
		return false;
	}
	
	void LogCacheMiss(string assetName)
	{	
		if (GDK.IsDebug && !isFillingCache)
		{			
			if (Introspection.Editor) 
			{
				DumpCache();
			}
			
			MeasuringTool.TrackEvent(string.Format("cache miss {0}", assetName));
			Logger.LogError(string.Format("GameManager_Pooling: cache miss for {0}", assetName), Logger.Channel.DEBUG);
		}
	}
	
	void DumpCache()
	{
		Dictionary<string, int> numActive = new Dictionary<string, int>();
		Dictionary<string, int> numInactive = new Dictionary<string, int>();
		
		foreach(List<FX> list in fxCache.Values)
		{
			foreach(FX fx in list)
			{
				string name = string.Format("FX {0}", fx.go.name);
				if (!numActive.ContainsKey(name))
				{
					numActive[name] = 0;
					numInactive[name] = 0;	
				}
				if (fx.go.activeSelf)
				{
					numActive[name] += 1;
				}
				else
				{
					numInactive[name] += 1;
				}
			}
		}
		
		foreach(List<Bonus> list in bonusCache.Values)
		{
			foreach(Bonus bonus in list)
			{
				string name = string.Format("BONUS {0}", bonus.prefab.name);
				if (!numActive.ContainsKey(name))
				{
					numActive[name] = 0;
					numInactive[name] = 0;	
				}
				if (bonus.bonusFX.gameObject.activeSelf)
				{
					numActive[name] += 1;
				}
				else
				{
					numInactive[name] += 1;
				}
			}
		}
		
		foreach(List<Trail> list in trailCache.Values)
		{
			foreach(Trail trail in list)
			{
				string name = string.Format("TRAIL {0}",  trail.prefab.name);
				if (!numActive.ContainsKey(name))
				{
					numActive[name] = 0;
					numInactive[name] = 0;	
				}
				if (trail.trail.gameObject.activeSelf)
				{
					numActive[name] += 1;
				}
				else
				{
					numInactive[name] += 1;
				}
			}	
		}
		
		string str = string.Empty;
		foreach (string key in numActive.Keys)
		{
			str += string.Format("{0} active {1} inactive {2} \n", key, numActive[key], numInactive[key]);
		}
		
		Debug.Log(str);	
	}
	
	public GameObject[] trailPrespawn = new GameObject[0];
	public GameObject[] bonusPrespawn = new GameObject[0];	
	public GameObject[] fxPrespawn = new GameObject[0];
	private Dictionary<string,List<Trail>> trailCache = new Dictionary<string,List<Trail>>();
	private Dictionary<string,List<Bonus>> bonusCache = new Dictionary<string,List<Bonus>>();
	private Dictionary<string,List<FX>> fxCache = new Dictionary<string,List<FX>>();
	private bool isFillingCache = false;
	
	/// <summary>
	/// Creates and returns the pool objects up front: one per trail prefab, three of each of the
	/// four bonus kinds per bonus prefab, and two per effect prefab. During this time low-end
	/// devices are allowed to instantiate, and misses are not logged.
	/// </summary>
	void PreSpawnFX()
	{	
		isFillingCache = true;
		
		#region Trails
		for (int i=0; i < trailPrespawn.Length; ++i)
		{
			List<TrailRenderer> trails = new List<TrailRenderer>();
			for (int j=0; j < 1; ++j) 
			{				
				TrailRenderer trail = StartTrail(trailPrespawn[i], this.transform, 0f);
				trail.name = trail.name.Replace(cloneSuffix,string.Empty);
				trails.Add(trail);
			}
			
			foreach (TrailRenderer trail in trails) 
			{
				if (trail != null) 
				{	
					EndTrail(trail);
				}
			}
		}		
		#endregion
		
		#region Bonuses
		for (int i=0; i < bonusPrespawn.Length; ++i)
		{
			BonusFlags[] flags = { BonusFlags.Bonus2x, BonusFlags.Bonus3x, BonusFlags.Bonus4x, BonusFlags.BonusBall };
			List<BonusFX> boni = new List<BonusFX>();
			for (int j=0; j < 3; ++j) 
			{
				foreach(BonusFlags f in flags)
				{
					BonusFX bonus = StartBonus(bonusPrespawn[i], Vector3.zero, f);
					bonus.name = bonus.name.Replace(cloneSuffix,string.Empty);
					
					boni.Add(bonus);
				}
			}
			
			foreach (BonusFX bonus in boni) 
			{
				if (bonus != null) 
				{
					EndBonus(bonus);	
				}
			}
		}
		#endregion
		
		#region FX
		for (int i=0; i < fxPrespawn.Length; ++i)
		{
			List<GameObject> fx = new List<GameObject>();
			for (int j=0; j < 2; ++j) 
			{
				GameObject go = StartFX(fxPrespawn[i], Vector3.zero, Quaternion.identity, null, 0.0f );
				go.name = go.name.Replace(cloneSuffix,string.Empty);
				
				fx.Add(go);
			}
			
			foreach (GameObject go in fx) 
			{
				if (go != null) 
				{
					EndFX(go);	
				}	
			}
		}
		#endregion
		
		isFillingCache = false;
		if (Introspection.Editor) 
		{
			DumpCache();
		}
	}
	
	private static ParticleSystem[] emptyParticles = new ParticleSystem[0];	
	
	void StartParticles(ParticleSystem[] particles)
	{
		if (particles != null)
		{
			for (int i=0; i < particles.Length; ++i)
			{
				particles[i].time = 0f;
				particles[i].enableEmission = true;
				particles[i].Play(true);
			}
		}
	}
	
	void StartParticles(ParticleSystem[] particles, ParticleEmitter[] emitters)
	{
		if (particles != null)
		{
			for (int i=0; i < particles.Length; ++i)
			{
				particles[i].time = 0f;
				particles[i].Play(true);
			}
		}
	
		if (emitters != null)
		{
			for (int i=0; i < emitters.Length; ++i)
			{
				emitters[i].Emit();
			}
		}
	}
	
	void StopParticles(ParticleSystem[] particles)
	{
		if (particles != null)
		{
			for (int i=0; i < particles.Length; ++i)
			{
				particles[i].Stop(true);
				particles[i].Clear();
			}
		}
	}
	
	/// <summary>
	/// Turns off autodestruct so pooled legacy particles survive to be reused. On low-end devices
	/// the emission is halved, once per instantiation.
	/// </summary>
	void ResetParticleAnimators(GameObject go, ParticleSystem[] particles, ParticleEmitter[] emitters)
	{
		ParticleAnimator[] anims = go.GetComponentsInChildren<ParticleAnimator>();
		for (int i=0; i < anims.Length; ++i)
		{
			anims[i].autodestruct = false;
		}
		
		if (QualityManager.isLowEndDevice) 
		{
			if (particles != null)
			{
				for (int i = 0; i < particles.Length; ++i) 
				{
					particles[i].emissionRate *= 0.5f;
				}
			}
			
			if (emitters != null) 
			{
				for (int i = 0; i < emitters.Length; ++i) 
				{
					emitters[i].minEmission *= 0.5f;
					emitters[i].maxEmission *= 0.5f;
				}	
			}			
		}
	}
	
	/// <summary>
	/// Takes an inactive trail of the same prefab name from the pool, or instantiates and pools a
	/// new one. The pool key is the prefab name, so pooled objects must carry that name, which is
	/// why the clone suffix is stripped at pre-spawn.
	/// </summary>
	public TrailRenderer StartTrail(GameObject _prefab, Transform _parent, float _fadeTimeSecs=0.5f)
	{
		if ( null == _prefab || null == _parent )
		{
			return null;
		}
		
		ParticleSystem[] particles = null;
		TrailRenderer retVal = null;
		
		// find if trail is already instantiated
		if (trailCache.ContainsKey(_prefab.name))
		{
			List<Trail> trails = trailCache[_prefab.name];
			
			for (int i=0; i < trails.Count; ++i)
			{
				if (trails[i].prefab.name == _prefab.name)
				{
					if (!trails[i].trail.gameObject.activeSelf)
					{
						particles = trails[i].particles;
						retVal = trails[i].trail;
						break;
					}
				}
			}
		}
		
		if (retVal == null)
		{
			if (Introspection.Editor) 
			{
				LogCacheMiss(_prefab.name);	
			}
			
			GameObject go = Instantiate(_prefab) as GameObject;
			if (go != null) 
			{                
				TrailRenderer trail = go.GetComponent< TrailRenderer >();
				if (trail != null) 
				{					
					particles = go.GetComponentsInChildren<ParticleSystem>();
					ResetParticleAnimators(go, particles, null);
					
					Trail trailCacheObj = new Trail(_prefab, trail, particles);
					
					if (!trailCache.ContainsKey(_prefab.name))
					{
						trailCache[_prefab.name] = new List<Trail>();
					}
					
					trailCache[_prefab.name].Add(trailCacheObj);
					
					retVal = trail;
				}
			}
		}
		
		// Set up the pre/some-existing trail with new parent and eblend.
		if (retVal != null)
		{
			retVal.time = _fadeTimeSecs;
			
			if (_parent != null)
			{
				retVal.transform.parent = _parent;
				retVal.transform.localPosition = Vector3.zero;
				retVal.transform.localRotation = Quaternion.identity;
			}
			
			retVal.gameObject.SetActive(true);
			StartParticles(particles);
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Lookup is by the trail's current name. A trail made on a cache miss keeps its clone suffix,
	/// so it is not found here and gets no particles.
	/// </summary>
	private ParticleSystem[] FindParticles (TrailRenderer trail)
	{	
		if (trailCache.ContainsKey(trail.name))
		{
			List<Trail> trails = trailCache[trail.name];
			
			for (int i=0; i < trails.Count; ++i)
			{
				if (trails[i].trail == trail)
				{
					return trails[i].particles;					
				}
			}		
		}
		else
		{
			Logger.LogError(string.Format("FindParticles: found no trail with name = {0}", trail.name), Logger.Channel.DEBUG);
		}
		
		return emptyParticles;
	}
	
	public void DetachTrail(TrailRenderer trail)
	{
		if (trail == null) 
		{
			return;
		}
		
		ParticleSystem[] particles = FindParticles(trail);
		for (int i=0; i < particles.Length; ++i)
		{
			particles[i].enableEmission = false;	
		}		
		
		trail.transform.parent = null;
	}
	
	public void EndTrail(TrailRenderer trail)
	{
		if (trail == null) 
		{
			return;
		}
		
		ParticleSystem[] particles = FindParticles(trail);
		StopParticles(particles);
		
		trail.transform.parent = null;
		trail.time = 0;
		
		// Deactivation waits 0.05s, so a trail whose time is 0 has cleared before its object is
		// reused.
		StartCoroutine(DelayedTrailDeactivate(trail.gameObject));
	}
	
	IEnumerator DelayedTrailDeactivate(GameObject trailObject)
	{
		yield return new WaitForSeconds(.05f);
		
		trailObject.SetActive(false);	
		// Resetting the position keeps a reused trail from drawing a streak from its old place to
		// its new one.
		trailObject.transform.position = Vector3.zero; 			// DO NOT REMOVE!!	This assists filtering super long trails that spawn...
		
		yield break;		
	}
	
	public BonusFX StartBonus(GameObject _prefab, Vector3 _position, BonusFlags _flags)
	{
		if ( null == _prefab )
		{
			return null;		
		}	
		
		ParticleSystem[] particles = null;
		BonusFX retVal = null;
		
		// find if bonus is already instantiated
		if (bonusCache.ContainsKey(_prefab.name))
		{
			List<Bonus> bonuses = bonusCache[_prefab.name];
			
			for (int i=0; i < bonuses.Count; ++i)
			{
				if (bonuses[i].prefab.name == _prefab.name)
				{
					if (!bonuses[i].bonusFX.gameObject.activeSelf)
					{
						particles = bonuses[i].particles;
						retVal = bonuses[i].bonusFX;
						break;
					}
				}
			}
		}
		
		if (retVal == null)
		{
			if (Introspection.Editor) 
			{
				LogCacheMiss(_prefab.name);	
			}
			
			GameObject go = (Instantiate(_prefab)) as GameObject;
			if (go != null) 
			{                
				BonusFX bonus = go.GetComponent< BonusFX >();
				if (bonus != null) 
				{					
					particles = go.GetComponentsInChildren<ParticleSystem>();
					ResetParticleAnimators(go, particles, null);
					
					Bonus bonusCacheObj = new Bonus(_prefab, bonus, particles);
					
					if (!bonusCache.ContainsKey(_prefab.name))
					{
						bonusCache[_prefab.name] = new List<Bonus>();
					}
					
					bonusCache[_prefab.name].Add(bonusCacheObj);
					
					retVal = bonus;
				}
			}
		}
		
		if (retVal != null)
		{
			// set up the pre/existing dude
			retVal.transform.position = _position;
			retVal.transform.rotation = Quaternion.identity;
			retVal.gameObject.SetActive(true);
			retVal.Show( _flags );
			
			StartParticles(particles);
		} 
		
		return retVal;
	}
	
	private ParticleSystem[] FindParticles (BonusFX bonusFX)
	{	
		if (bonusCache.ContainsKey(bonusFX.name))
		{
			List<Bonus> bonuses = bonusCache[bonusFX.name];
			
			for (int i=0; i < bonuses.Count; ++i)
			{
				if (bonuses[i].bonusFX == bonusFX)
				{
					return bonuses[i].particles;					
				}
			}		
		}
		else
		{
			Logger.LogError(string.Format("FindParticles: found no bonusFX with name = {0}", bonusFX.name), Logger.Channel.DEBUG);
		}
		
		return emptyParticles;
	}
	
	public void EndBonus (BonusFX bonusFX)
	{
		if (bonusFX == null) 
		{
			return;
		}
		
		ParticleSystem[] particles = FindParticles(bonusFX);
		StopParticles(particles);

		bonusFX.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Works like StartTrail for general effects. On low-end devices a cache miss returns null
	/// outside pre-spawn, so callers must accept a null effect.
	/// </summary>
	public GameObject StartFX (GameObject _prefab, Vector3 _position, Quaternion _rotation, Transform _parent, float _lifeTimeSecs)
	{		
		if ( null == _prefab )
		{
			return null;		
		}
	
		ParticleSystem[] particles = null;
		ParticleEmitter[] emitters = null;
		GameObject retVal = null;
		// find if fx is already instantiated
		if (fxCache.ContainsKey(_prefab.name))
		{
			List<FX> fx = fxCache[_prefab.name];
			
			for (int i=0; i < fx.Count; ++i)
			{
				if (fx[i].prefab.name == _prefab.name)
				{
					if (!fx[i].go.activeSelf)
					{
						particles = fx[i].particles;
						emitters = fx[i].emitters;
						retVal = fx[i].go;
						break;
					}
				}
			}
		}
		
		if (retVal == null)
		{
			
			if (Introspection.Editor) 
			{
				LogCacheMiss(_prefab.name);	
			}
			
			if (QualityManager.isLowEndDevice && !isFillingCache) 
			{
				return retVal;	
			}

			GameObject go = (Instantiate(_prefab, _position, _rotation)) as GameObject;
			if (go != null) 
			{                               
				particles = go.GetComponentsInChildren<ParticleSystem>();
				emitters = go.GetComponentsInChildren<ParticleEmitter>();
				ResetParticleAnimators(go, particles, emitters);
				
				FX fxCacheObj = new FX(_prefab, go, particles, emitters);
				
				if (!fxCache.ContainsKey(_prefab.name))
				{
					fxCache[_prefab.name] = new List<FX>();
				}
				
				fxCache[_prefab.name].Add(fxCacheObj);
				
				retVal = go;
			}
		}
		
		// set up the pre/existing dude
		if (retVal != null)
		{
			retVal.transform.position = _position;
			retVal.transform.rotation = _rotation;
			
			if (_parent != null)
			{
				retVal.transform.parent = _parent;
				retVal.transform.localPosition = Vector3.zero;
				retVal.transform.localRotation = Quaternion.identity;
			}
			
			retVal.SetActive(true);
	
			StartParticles(particles, emitters);
			
			// A positive lifetime returns the effect to the pool automatically. With zero the
			// caller must call EndFX.
			if (_lifeTimeSecs > 0)
			{
				StartCoroutine(AutoDeactivate(_lifeTimeSecs, retVal, particles));
			}
		} 
		
		return retVal;
	}
	
	IEnumerator AutoDeactivate ( float lifeTimeSecs, GameObject cachedObject, ParticleSystem[] particles )
	{
		if (cachedObject == null) yield break;   		// it was destroyed (e.g. in reset the particles will be destroyed on seperate frame(s))
		
		yield return new WaitForSeconds(lifeTimeSecs);
		
		StopParticles(particles);
		
		cachedObject.transform.parent = null;

		cachedObject.SetActive(false);
	}
	
	private ParticleSystem[] FindParticles (GameObject fxObject)
	{	
		if (fxCache.ContainsKey(fxObject.name))
		{
			List<FX> fx = fxCache[fxObject.name];
			
			for (int i=0; i < fx.Count; ++i)
			{
				if (fx[i].go == fxObject)
				{
					return fx[i].particles;					
				}
			}		
		}
		else
		{
			Logger.LogError(string.Format("FindParticles: found no fxObject with name = {0}", fxObject.name), Logger.Channel.DEBUG);
		}
		
		return emptyParticles;
	}
	
	public void EndFX(GameObject fxObject)
	{
		if (fxObject == null) 
		{
			return;
		}
		
		ParticleSystem[] particles = FindParticles(fxObject);
		StopParticles(particles);
		
		fxObject.transform.parent = null;
		
		fxObject.SetActive(false);
	}
	
	// =============================
	// SOUND MANAGEMENT
	// =============================
	
	public static bool IsSoundEnabled() 
	{
		if (Instance.Config != null && Instance.Config.SoundOn) 
		{
			return true;	
		}
		return false;
	}
	
	public static bool IsMusicEnabled() 
	{
		if (Instance.Config != null && Instance.Config.MusicOn) 
		{
			return true;	
		}
		return false;
	}
	
	public static void PlayUISound(UISound sound, float _volume = 0, float _pitchVar = 0) {
		
		if (!IsSoundEnabled()) { return; }
	
		AudioClip _audioClip = null;
		switch (sound) {
			case UISound.DefaultClick: 
			{
				_audioClip = gameManager.uiSoundDefaultClip;
				break;
			}
			case UISound.DefaultTick: {
				_audioClip = gameManager.uiSoundTickClip;
				break;
			}
			case UISound.MenuCategory: {
				_audioClip = gameManager.uiSoundCategoryClip;
				break;
			}
			case UISound.BallIncrement: {
				_audioClip = gameManager.uiSoundFreeBallClip;
				break;
			}	
			case UISound.PanelOpen: {
				_audioClip = gameManager.uiSoundPanelOpenClip;
				break;
			}					
			case UISound.PanelSwitch: {
				_audioClip = gameManager.uiSoundPanelSwitchClip;
				break;
			}
			case UISound.PanelClose: {
				_audioClip = gameManager.uiSoundPanelCloseClip;
				break;
			}	
			case UISound.ScoreTick: {
				_audioClip = gameManager.uiSoundScoreTickClip;
				break;
			}		
			
			case UISound.Purchase: {
				_audioClip = gameManager.uiSoundPurchaseClip;
				break;
			}		
			case UISound.RewardTicket: {
				_audioClip = gameManager.uiSoundRewardClip;
				break;
			}										
		}
		
		if (_audioClip != null) 
		{
			gameManager.PlaySound ( _audioClip, _volume > 0 ? _volume : 0.8f, EmitterChannel.Any, 0, _pitchVar > 0 ? _pitchVar : 0.8f, false );
		}
	}
	
	float GetVolumeForChannel(EmitterChannel channel)
	{
		switch(channel)
		{
			case EmitterChannel.Music:
			case EmitterChannel.SpecialMusic:
			case EmitterChannel.MenuMusic:
				return volumeMusic;
			default:
				return volumeSoundFX;
		}	
	}
	
	public void FadeOutSoundChannel(int channel, float delaySecs, float fadeTime) 
	{
		soundEmitters[channel].FadeOutDelayed( delaySecs, fadeTime );
	}
	
	public void StopMusic ( bool fadeOut, EmitterChannel src )
	{
		if ( src != EmitterChannel.Music && src != EmitterChannel.SpecialMusic && src != EmitterChannel.MenuMusic)
		{
			Logger.LogWarning("Invalid channel specified for StopMusic!", Logger.Channel.DEBUG);
			return;
		}
		
		// Stopping the special music fades the main track back in, but only if the special track
		// was actually playing.
		if ( src == EmitterChannel.SpecialMusic && soundEmitters[(int)src].audio.isPlaying )
		{
			soundEmitters[ (int)EmitterChannel.Music ].FadeIn( musicFadeInSecs, GetVolumeForChannel( EmitterChannel.Music ) );
		}
		
		if (!fadeOut) 
		{
			soundEmitters[ (int)src ].Stop();
	
			// last song in machine I believe overwrites this one
			if ( src == EmitterChannel.SpecialMusic )
			{
				soundEmitters[ (int)src ].audio.clip = null;
			}
		} 
		else 
		{
			soundEmitters[ (int)src ].FadeOut( musicFadeOutSecs );
		}
	}
	
	public void SetPausedMusicVolume()
	{
		float pausedMusicVol = volumeMusic * 0.25f;
		soundEmitters[ (int)EmitterChannel.Music ].FadeTo( 0.6f, pausedMusicVol );
		soundEmitters[ (int)EmitterChannel.SpecialMusic ].FadeTo( 0.6f, pausedMusicVol );
	}
	
	public void RestoreMusicVolume()
	{
		soundEmitters[ (int)EmitterChannel.Music ].FadeTo( 0.6f, volumeMusic );
		soundEmitters[ (int)EmitterChannel.SpecialMusic ].FadeTo( 0.6f, volumeMusic );
	}
	
	/// <summary>
	/// Channels 1 to 3 follow the music setting and all others follow the sound setting. This only
	/// stops sounds; turning a setting back on does not resume anything.
	/// </summary>
	public void UpdateSoundSettings (bool enableSounds, bool enableMusic) 
	{
		// stop all sounds if sounds are turned off. 
		// machine manager sets enableSounds to false if this is the case.
		// same with music
		
		for (int i=0; i < soundEmitters.Length; ++i) 
		{	
			if ( i == (int)EmitterChannel.Music || i == (int)EmitterChannel.SpecialMusic || i == (int)EmitterChannel.MenuMusic ) 
			{			
				if( !enableMusic )
				{					
					soundEmitters[i].Stop();
				}				
			} 
			else 
			{
				if( !enableSounds )
				{				
					soundEmitters[i].Stop();
				}
			}
		}
	}
	
	/// <summary>
	/// By default emitter 0 and music channels 1 to 3 are left alone. Each must be opted in to be
	/// stopped.
	/// </summary>
	public void StopAllSounds (bool fadeOut, bool stopReserved=false, bool stopMusic=false) 
	{
		for (int i=0; i < soundEmitters.Length; ++i) 
		{			
			if (!stopReserved && i == (int)EmitterChannel.Reserved) 
			{
				continue;
			} 

			if (!stopMusic && (i == (int)EmitterChannel.Music || i == (int)EmitterChannel.SpecialMusic || i == (int)EmitterChannel.MenuMusic)) 
			{
				continue;
			}
					
			if (!fadeOut) 
			{
					soundEmitters[i].Stop();
			} 
			else 
			{
				soundEmitters[i].FadeOut(soundFxFadeSecs);
			}
		}
	}
	
	public void MuteAllSounds (bool mute, bool muteReserved=false, bool muteMusic=false) 
	{
		for (int i=0; i < soundEmitters.Length; ++i) 
		{			
			if (!muteReserved && i == (int)EmitterChannel.Reserved) 
			{
				continue;
			}
			
			if (!muteMusic && (i == (int)EmitterChannel.Music || i == (int)EmitterChannel.SpecialMusic || i == (int)EmitterChannel.MenuMusic)) 
			{
				continue;
			}
			
			soundEmitters[i].audio.mute = true;
		}
		
		if (mute) 
		{
			// NOTE: bug fix, if I unmute a low-end device, balls sounds stuck there.
			for (int i=0; i < allBalls.Count; ++i)
			{
				allBalls[i].MuteSounds();
			}
		}
	}

	public void UnMuteAllSounds (bool unmute, bool unmuteReserved=false, bool unmuteMusic=false) 
	{
		for (int i=0; i < soundEmitters.Length; ++i) 
		{			
			if (!unmuteReserved && i == (int)EmitterChannel.Reserved) 
			{
				continue;
			}
			
			if (!unmuteMusic && (i == (int)EmitterChannel.Music || i == (int)EmitterChannel.SpecialMusic || i == (int)EmitterChannel.MenuMusic)) 
			{
				continue;
			}
			
			// Only emitters that are playing are unmuted. An idle emitter stays muted until
			// PlaySoundAt clears the mute on its next use.
			if( soundEmitters[i].audio.isPlaying )		// otherwise sounds are stuck permanently mute
			{
				soundEmitters[i].audio.mute = false;
			}
		}
	}
	
	public int PlaySound ( AudioClip clip, float volume, EmitterChannel src = EmitterChannel.Any, float delay=0, float pitchVariance=1, bool loop=false) 
	{
		if (!IsSoundEnabled()) 
		{
			return -1;	
		}
		else if (staticEmitterTransform == null) 
		{
			return -1;
		} 
	
		return PlaySoundAt(staticEmitterTransform.position, clip, volume, src, delay, pitchVariance, loop);
	}
	
	public int PlaySoundAt(Vector3 position, AudioClip clip, float volume, EmitterChannel src = EmitterChannel.Any, float delay=0, float pitchVariance=1, bool loop=false) 
	{
		if (!IsSoundEnabled()) 
		{
			return -1;	
		}
		else if (clip == null) 
		{
			return -1;
		} 
		else if (src == EmitterChannel.Music || src == EmitterChannel.SpecialMusic || src == EmitterChannel.MenuMusic) 
		{
			return -1;
		}
	
		// Channels other than Any all fall to emitter 0, the reserved channel. Music channels were
		// rejected above.
		int emitter = (int)EmitterChannel.Reserved;	// start at our reserved one...			 
		
		// Searches round-robin from the last index for an idle pooled emitter. After
		// maxSoundEmitters tries it gives up and reuses whatever emitter it has reached, cutting
		// off that sound.
		if (src == EmitterChannel.Any) 
		{			
			int attempts = 0;			
			emitter = nextFreeEmitterIdx;
			while (soundEmitters[emitter].audio.isPlaying) 
			{
				// loop around to start if we're max'd
				if (++emitter >= soundEmitters.Length) {
					emitter = 4; 	// channels 0-3 are reserved + music
				}
				
				if (++attempts == maxSoundEmitters) 
				{
					// give up and steal an existing channel
					break;
				}
			}
			
			nextFreeEmitterIdx = emitter+1;
			if (nextFreeEmitterIdx >= soundEmitters.Length) 
			{				
				nextFreeEmitterIdx = 4;	// 4 reserved special channels
			}
		} 
		
		AudioSource s = soundEmitters[emitter].audio;
				
		s.volume = Mathf.Clamp01(volumeSoundFX * volume);
		// The pitch is random between pitchVariance and 1. A pitchVariance of 1 leaves the pitch
		// unchanged; 0.8 gives up to 20% lower.
		s.pitch = UnityEngine.Random.Range(pitchVariance, 1.0f);
		s.panLevel = 0.8f;
		s.rolloffMode = AudioRolloffMode.Linear;
		s.dopplerLevel = 0;
		
		s.clip = clip;
		s.loop = loop;
		s.mute = false;
		s.maxDistance = 500;
		s.minDistance = 250;
		
		s.gameObject.transform.position = position;
		
		if (delay > 0) 
		{
			s.PlayDelayed( delay );
		} 
		else 
		{
			s.Play ();
		}
		
		return emitter;		// no way to predict what the emitter is, if it's any..
	}
	
	public void PlayMusic (AudioClip clip, bool fadeIn, bool loop, EmitterChannel src=EmitterChannel.Music) 
	{		
		if (!IsMusicEnabled()) 
		{
			return;
		}
		else if (clip == null) 
		{
			return;
		} 
		else if (src != EmitterChannel.Music && src != EmitterChannel.SpecialMusic && src != EmitterChannel.MenuMusic) 
		{
			return;
		}
		
		AudioSource s = soundEmitters[ (int)src ].audio;
		// Asking to play the clip that is already playing on the same channel does nothing, so the
		// track does not restart.
		if (s.clip == clip && s.isPlaying) 
		{
			return;
		}		

		s.volume = volumeMusic;
		s.pitch = 1;
		s.time = 0;
		s.clip = clip;
		s.loop = loop;
		s.mute = false;
		
		// Some devices mysteriously do not have a valid AudioListener (e.g. currently iPad 1, iPad 2)
		// Work for now with that fact by assigning music (2D sound) to the camera rather than use the AudioListener
		
		// For devices with a legit AudioListener, do: 
		if (staticEmitterTransform == null) 
		{
			s.gameObject.transform.position = Camera.main.transform.position;
		}
		else
		{
			s.gameObject.transform.position = staticEmitterTransform.position;	
		}
		
		// Starting the special music fades the main music out. StopMusic on SpecialMusic fades it
		// back in.
		if (src == EmitterChannel.SpecialMusic) 
		{
			soundEmitters[ (int)EmitterChannel.Music ].FadeOut( musicFadeOutSecs );
		}
		
		if (fadeIn && volumeMusic > 0) 
		{
			soundEmitters[ (int)src ].FadeIn( musicFadeInSecs, GetVolumeForChannel(src) );
		} 
		else 
		{
			soundEmitters[ (int)src ].Play();
			
			// NOTE: this was failing on iPad 2/iPod5 because they didn't play the soundEmitter, so we check the underlying value...
			if (volumeMusic == 0) 
			{
				soundEmitters[ (int)src ].Pause();
			}
		}
	}
}
