namespace Cymetec.GDK
{
/// <summary>
/// Each value is written explicitly, so both ends of the bridge must agree on every number. Client
/// messages use 1 to 38 and Unity messages use 1000 to 1033.
/// </summary>
public enum BridgeMessage
{
	/// <summary>
	/// CommandNone is 0, so an unset message reads as none.
	/// </summary>
	CommandNone							= 0, // fire and forget

	// out products (bridge -> engine)
	CommandClientReady					= 1, // fire and forget ==> Ready
	CommandClientShowIAP				= 2,//	fire and forget
	CommandClientDismissUnity				= 3,//		fire and forget
	CommandClientPreloadAd					= 4,//	fire and forget
	CommandClientInterruptTurn				= 5,//	fire and forget ==> InterruptTurn(mode, turnSecondsLeft)
	CommandClientEndTurn					= 6,//	fire and forget ==> EndTurn(payload, additonalPayload)
	RequestClientAdjustInventory			= 7,//		wait/callback//		
	CommandClientPurchaseCommodity			= 8,//	if/then (gdk inspect)
	CommandClientInterruptTurnAndDismiss	= 9,//	fire and forget
	// Bridge Message #10 is reserved
	CommandClientShowChat					= 11,	//fire and forget
	CommandClientEndTutorial				= 12,	//Notification
	CommandClientTrackEvent				 	= 13,	//fire and forget
	CommandClientMinimizeOverlay			= 14,	// fire and forget
	CommandClientMaximizeOverlay			= 15,	// fire and forget
	CommandClientShowOverlay				= 16,
	CommandClientShowAd						= 17,	// fire and forget, analytics callbacks from Ads platforms
	CommandClientShowResignDialog			= 18, //fire and forget
	
	// Bridge Message #19 is reserved
	CommandClientTrackAchievementProgress	= 20, // fire and forget
	CommandClientRequestAchievementSummary	= 21, // wait/callback

	CommandClientPromptUpgrade				= 22, // fire and forget
	CommandClientShowBuyOrEarnCurrency		= 23, // fire and forget
	CommandClientPromptInternalError		= 24, // fire and forget
	CommandClientShowAchievements			= 25, // fire and forget

	CommandClientShowDeviceStats			= 26, // fire and forget
	CommandClientShowOpponentStats			= 27, // fire and forget

	CommandClientChatMessageRead			= 28, // fire and forget

	CommandClientCreateGame					= 29, // fire and forget

	CommandClientPictureBrag				= 30, // fire and forget
	CommandClientShowWorld					= 31, // fire and forget
	CommandClientShowPopover				= 32, // fire and forget
	CommandClientDownloadContent			= 33, // fire and forget

	CommandClientGameSceneLoaded			= 34, // fire and forget

	CommandClientSecretMachineRequestInfo	 = 35, // fire and forget, deprecated
	CommandClientSecretMachineRemindFriends	 = 36, // fire and forget
	CommandClientSecretMachineAskForKeys	= 37, // fire and forget
	CommandClientAbortSinglePlayerGame		= 38, // fire and forget
	/// <summary>
	/// This is one past the highest Client message, 38. New Client messages go below it, and it
	/// must be raised to match.
	/// </summary>
	BRIDGE_MESSAGE_CLIENT_BOUND_MAX			= 39,

	/// <summary>
	/// The values from 39 up to this sentinel are unassigned. Unity messages lie above it, so a
	/// range check can tell the two groups apart.
	/// </summary>
	BRIDGE_MESSAGE_UNITY_BOUND_MIN 				= 999,

	// inbound message (engine -> bridge)
	CommandUnityNewTurn							= 1000, // fire and forget
	CommandUnityRestoreTurn						= 1001, // fire and forget
	CommandUnityUpdateInventory					= 1002, // fire and forget
	RequestUnityInterruptTurn					= 1003,	//		fire and forget/reactive
	// Bridge Message #1004 is reserved
	CommandUnityCoreReady						= 1005,	// 
	CommandUnityWillDismissUnity				= 1006,	//BALLS scene to bridge notification
	/// <summary>
	/// No member uses 1007.
	/// </summary>
	CommandUnityStartTutorial					= 1008,	//		fire and forget
	CommandUnityBackButtonPressed				= 1009,	//		fire and forget
	// Bridge Message #1010 is reserved
	CommandUnityChatUpdate						= 1011,	//		N/A (not being used: provides updated chat messages, ie slingshot for balls)
	CommandUnityAdWillShow						= 1012,	//		fire and forget
	CommandUnityAdWillDismiss					= 1013,	//		fire and forget
	CommandUnityShowHarness						= 1014, //		fire and forget
	CommandUnityDismissHarness					= 1015, //		fire and forget
	CommandUnityAchievementComplete				= 1016, // notification (throwback)
	CommandUnityAchievementSummary				= 1017, // notification (throwback)

	CommandUnityIAPWillShow						= 1018, // notification
	CommandUnityIAPWillDismiss					= 1019, // notification

	CommandUnityChatWillShow					= 1020, // notification (ch)
	CommandUnityChatWillDismiss					= 1021, // notification (ch)

	CommandUnityEarnedCurrency					= 1022, // fire and forget

	CommandUnityDidNotEarnCurrency				= 1023, // fire and forget

	CommandUnityUpdateSettings					= 1024,	// fire and forget (throwback)

	CommandUnityShowIdleScreen					= 1025,	//fire and forget

	CommandUnityShowView						= 1026, // fire and forget

	CommandUnityShowSinglePlayer				= 1027, // fire and forget

	CommandUnityFinishedDownloadingContent		= 1028, // fire and forget

	CommandUnitySecretMachineInfo				= 1029, // fire and forget

	SyncInformation								= 1030, // notification
	SyncPlayers									= 1031, // notification
	UpdatePlayer								= 1032, // notification

	MSG_DEBUG_PAUSE_SWITCHER					= 1033, // harness ledger marker

	/// <summary>
	/// This is one past the last Unity message, 1033. Raise it when adding a new one.
	/// </summary>
	BRIDGE_MESSAGE_UNITY_BOUND_MAX				= 1034
}
}
