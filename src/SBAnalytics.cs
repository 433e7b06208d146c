/*
 * Holds one static instance per analytics event kind so different parts of the game can fill the
 * same event before it goes out. The usual order is Reset to start a fresh instance, Get to fill
 * its fields, then Send, which hands the current instance to the shared AnalyticsManager's
 * SendMixpanelEvent without resetting it. Tutorial and forfeit events are instead built and sent
 * in one call.
 */
using System;
using Cymetec.GDK;

public class SBAnalytics
{
    private static SBTurnEndEvent _turnEndEvent; //Used to send from anywhere in lower level systems e.g. ShotBall()
    private static SBGameEndEvent _gameEndEvent;   //We send at the end of the game round
    private static SBGameStartEvent _gameStartEvent;     //we send at the start of the game round
    private static SBPowerupPurchaseEvent _powerupPurchaseEvent;
    private static SBExtraBallsPromptEvent _extraBallsPromptEvent;
    private static SBMachineSelectionEvent _machineSelectionEvent;

    /// <summary>
    /// Returns 0 for every type; the argument is not read.
    /// </summary>
    public static int GetPowerupSlotForType(PowerUpType type)
    {
        return 0;
    }

    #region EventInteractions
    public static void SendTutorialStepEvent(int step, int durationInSeconds, string notes)
    {
        SBTutorialStepEvent tutStepEvent = new SBTutorialStepEvent();
        tutStepEvent.Step = step;
        tutStepEvent.StepDuration = durationInSeconds;
        tutStepEvent.Notes = notes;

        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(tutStepEvent);
    }

    /// <summary>
    /// Builds a new event on each call and does not store it; Serialization.ShallowCopy gets the
    /// context as source and the event as target for the shared context fields.
    /// </summary>
    public static void SendForfeitEvent(ForfeitAction action, GameContextData gameContext)
    {
        SBForfeitEvent forfeitEvent = new SBForfeitEvent();
        forfeitEvent.Action = action;
        Serialization.ShallowCopy(gameContext, forfeitEvent);

        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(forfeitEvent);
    }

    public static void ResetExtraBallsPromptEvent()
    {
        _extraBallsPromptEvent = new SBExtraBallsPromptEvent();
    }

    /// <summary>
    /// Returns null until ResetExtraBallsPromptEvent has run; unlike the machine selection,
    /// purchase and turn-end getters, it does not create one.
    /// </summary>
    public static SBExtraBallsPromptEvent GetExtraBallsPromptEvent()
    {
        return _extraBallsPromptEvent;
    }

    /// <summary>
    /// Sends whatever instance is current, so a second call without a reset sends the same object
    /// again.
    /// </summary>
    public static void SendExtraBallsPromptEvent()
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(_extraBallsPromptEvent);
    }

    public static void ResetMachineSelectionEvent()
    {
        _machineSelectionEvent = new SBMachineSelectionEvent();
    }

    /// <summary>
    /// Creates the event on first use, so callers can fill it without a prior reset.
    /// </summary>
    public static SBMachineSelectionEvent GetMachineSelectionEvent()
    {
        if (_machineSelectionEvent == null)
        {
            ResetMachineSelectionEvent();
        }
        return _machineSelectionEvent;
    }

    public static void SendMachineSelectionEvent()
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(_machineSelectionEvent);
    }

    public static void ResetGameEndEvent()
    {
        _gameEndEvent = new SBGameEndEvent();
    }

    /// <summary>
    /// Like the extra-balls and game-start getters, returns null if Reset was never called.
    /// </summary>
    public static SBGameEndEvent GetGameEndEvent()
    {
        return _gameEndEvent;
    }

    public static void SendGameEndEvent()
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(_gameEndEvent);
    }
    
    public static void ResetGameStartEvent()
    {
        _gameStartEvent = new SBGameStartEvent();
    }

    public static SBGameStartEvent GetGameStartEvent()
    {
        return _gameStartEvent;
    }

    public static void SendGameStartEvent()
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(_gameStartEvent);
    }

    public static void ResetPowerupPurchaseEvent()
    {
        _powerupPurchaseEvent = new SBPowerupPurchaseEvent();
    }

    /// <summary>
    /// Creates the event on demand like the machine selection getter, but logs a warning when it
    /// has to.
    /// </summary>
    public static SBPowerupPurchaseEvent GetPowerupPurchaseEvent()
    {
        if (_powerupPurchaseEvent == null)
        {
            Logger.LogWarning("PowerupPurchaseEvent == null", Logger.Channel.ANALYTICS);
            ResetPowerupPurchaseEvent();
        }
        return _powerupPurchaseEvent;
    }

    public static void SendPowerupPurchaseEvent()
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(_powerupPurchaseEvent);
    }
    public static void ResetTurnEndEvent()
    {
        _turnEndEvent = new SBTurnEndEvent();
    }

    /// <summary>
    /// Stores a new instance built through the copy constructor rather than restoredEvent itself.
    /// </summary>
    public static void RestoreTurnEndEvent(SBTurnEndEvent restoredEvent)
    {
        //The _turnEndEvent gets sent when the turn is over so in case the app is closed or crashes, we save it in PlayerPrefs

        _turnEndEvent = new SBTurnEndEvent(restoredEvent);
    }

    public static SBTurnEndEvent GetTurnEndEvent() 
    {
        if ( _turnEndEvent == null )
        {
            Logger.LogWarning("TurnEndEvent == null", Logger.Channel.ANALYTICS);
            ResetTurnEndEvent();
        }
        return _turnEndEvent;
    }

    public static void SendTurnEndEvent()
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEvent(_turnEndEvent);
    }

    /// <summary>
    /// Sends a bare named event with no fields, unlike the typed events above.
    /// </summary>
    public static void SendMixpanelEventName(string eventName)
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendMixpanelEventName(eventName);
    }

    public static void SendFlurryEvent(string eventName)
    {
        AnalyticsManager<SBTurnResults>.SharedManager().SendFlurryEvent(eventName);
    }
    #endregion
}
