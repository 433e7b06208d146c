/*
 * Turns one GameManager event, chosen by fxType, into a SendMessage on this GameObject. Sibling
 * components such as FXSpawner react through methods named OnTriggerFX, OnCameraZoom or
 * OnChangeBonus. Start subscribes and OnDestroy unsubscribes by switching on the same fxType, so
 * that field must not change while the object is alive. Events that carry bonus flags pass through
 * IsFiltered first, which uses fxFilter and playForAnyFilters. The handlers are virtual so
 * subclasses can replace the forwarding.
 */
using UnityEngine;

/// <summary>
/// Handles events from GameManager and spawns scoring FX in response.
/// </summary>
public class FXEventHandler : MonoBehaviour 
{
	/// <summary>
	/// Values are explicit because Unity stores enum fields as integers, and renumbering would
	/// change what existing components select.
	/// </summary>
	public enum FXType
	{
		OnScoredWithPowerup			= 0,
		OnNewHighScore				= 1,
		OnLastBall					= 2,
		OnBonusBallReceived			= 3,
		OnEnableSelectMode			= 4,
		OnCameraZoom				= 5,
		OnChangeBonusLane			= 6,
		OnChangeBonusHole			= 7,
		OnBallThrown                = 8,
        OnBonusBoardActivated       = 9,
        OnGameWon                   = 10,
        OnGoalCompleted             = 11,
        Deprecated0                 = 12,
        OnNotify                    = 13,
        OnPowerUpEnabled            = 14
	}
	
	[HideInInspector] public FXType fxType;
	[HideInInspector] public BonusFlags fxFilter;
	[HideInInspector] public bool playForAnyFilters;

    [HideInInspector] public PowerUpType powerUp = PowerUpType.ThreeMoreBalls;

	void Start()
	{
		// OnEnableSelectMode and OnNotify add no handler here.
		switch(fxType)
		{
		case FXType.OnScoredWithPowerup:
			GameManager.OnScoredWithPowerup += OnEventFired;
			break;
		
		case FXType.OnNewHighScore:
			GameManager.OnNewHighScore += OnEventFired;
			break;
		
		case FXType.OnLastBall:
			GameManager.OnLastBall += OnEventFired;
			break;
		
		case FXType.OnBonusBallReceived:
			GameManager.OnFreeBallReceived += OnEventFired;
			break;
		
		case FXType.OnCameraZoom:
			GameManager.OnCameraZoom += OnEventCameraZoom;
			break;
		
		case FXType.OnChangeBonusLane:
			GameManager.OnChangeBonusLane += OnEventChangeBonus;
			break;
		
		case FXType.OnChangeBonusHole:
			GameManager.OnChangeBonusHole += OnEventChangeBonus;
			break;
		
		case FXType.OnBallThrown:
			GameManager.OnBallThrown += OnEventFired;
			break;

        case FXType.OnBonusBoardActivated:
            GameManager.OnBonusBoardActivated += OnEventSpawnFX;
            break;

        case FXType.OnGameWon:
            GameManager.OnGameWon += OnEventSpawnFX;
            break;

        case FXType.OnGoalCompleted:
            GameManager.OnInGameGoalCompleted += OnGoalCompleted;
            break;

        case FXType.OnNotify:
            break;

        case FXType.OnPowerUpEnabled:
            GameManager.OnPowerUpEnabled += OnPowerUpEnabled;
            break;
		}
	}

	void OnDestroy()
	{
		switch(fxType)
		{
		case FXType.OnScoredWithPowerup:
			GameManager.OnScoredWithPowerup -= OnEventFired;
			break;
		
		case FXType.OnNewHighScore:
			GameManager.OnNewHighScore -= OnEventFired;
			break;
		
		case FXType.OnLastBall:
			GameManager.OnLastBall -= OnEventFired;
			break;
		
		case FXType.OnBonusBallReceived:
			GameManager.OnFreeBallReceived -= OnEventFired;
			break;
		
		case FXType.OnCameraZoom:
			GameManager.OnCameraZoom -= OnEventCameraZoom;
			break;
		
		case FXType.OnChangeBonusLane:
			GameManager.OnChangeBonusLane -= OnEventChangeBonus;
			break;
		
		case FXType.OnChangeBonusHole:
			GameManager.OnChangeBonusHole -= OnEventChangeBonus;
			break;
		
		case FXType.OnBallThrown:
			GameManager.OnBallThrown -= OnEventFired;
			break;

        case FXType.OnBonusBoardActivated:
            GameManager.OnBonusBoardActivated -= OnEventSpawnFX;
            break;

        case FXType.OnGameWon:
            GameManager.OnGameWon -= OnEventSpawnFX;
            break;

        case FXType.OnGoalCompleted:
            GameManager.OnInGameGoalCompleted -= OnGoalCompleted;
            break;

        case FXType.OnPowerUpEnabled:
            GameManager.OnPowerUpEnabled -= OnPowerUpEnabled;
            break;
		}
	}
	
	protected virtual void OnEventFired(int hole, BonusFlags flags = BonusFlags.None)
    {
        if (!IsFiltered(flags)) {
            EventParms parms = new EventParms(hole, flags);
            // DontRequireReceiver lets the message go out without error even when no component on
            // this object handles it.
            gameObject.SendMessage("OnTriggerFX", parms, SendMessageOptions.DontRequireReceiver);
        }
	}
	
	/// <summary>
	/// Board activation and game win carry no hole or flags, so -1 and None are sent.
	/// </summary>
	protected virtual void OnEventSpawnFX()
	{
        // Don't do any filtering in these cases.
		EventParms parms = new EventParms(-1, BonusFlags.None);
        gameObject.SendMessage("OnTriggerFX", parms, SendMessageOptions.DontRequireReceiver);
	}
	
	protected virtual void OnEventCameraZoom(Transform cameraZoomTransform)
	{
		gameObject.SendMessage("OnCameraZoom", cameraZoomTransform, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Receives a lane index or a hole index, depending on which event Start subscribed to.
	/// </summary>
	protected virtual void OnEventChangeBonus(int holeOrLane, BonusFlags flags = BonusFlags.None)
	{
        if (!IsFiltered(flags)) {
            EventParms parms = new EventParms(holeOrLane, flags);
            gameObject.SendMessage("OnChangeBonus", parms, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The completed list is ignored. Because the flags are None, this fires only when fxFilter is
    /// also None; any other filter marks it as filtered.
    /// </summary>
    protected virtual void OnGoalCompleted(BetterList<string> completed)
    {
        OnEventFired(-1, BonusFlags.None);
    }
    
    /// <summary>
    /// Receive notification via Unity SendMessage
    /// </summary>
    protected virtual void OnNotify(GameObject caller)
    {
        // Follows the same filter rule as goal completion, so it fires only when fxFilter is
        // empty.
        OnEventFired(-1, BonusFlags.None);
    }

    protected virtual void OnPowerUpEnabled(PowerUpType _powerUp)
    {
        // Fires only for the configured power-up; bonus-flag filtering does not apply here.
        if(_powerUp == powerUp) {
            EventParms parms = new EventParms(-1, BonusFlags.None);
            gameObject.SendMessage("OnTriggerFX", parms, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Check whether we should trigger an FX, based on a filter
    /// </summary>
    protected bool IsFiltered(BonusFlags flags)
    {
        // Returns true when the FX should be suppressed. Display-only flags are removed first so
        // they never count as a match.
        flags &= ~(BonusFlags.ShowStars | BonusFlags.ShowTextPopus);

        // Take fxFilter Bonus2x | BonusLane3x and an incoming Bonus2x. With playForAnyFilters the
        // overlap is not empty, so the FX plays. Without it, fxFilter & flags is only Bonus2x
        // rather than the whole filter, so the FX is filtered.
        bool isFiltered = true;
        // An empty filter lets every event through.
        if (fxFilter == BonusFlags.None) {
            isFiltered = false;
        }
        else if (playForAnyFilters && (fxFilter & flags) != BonusFlags.None) {
            // Any filter match
            isFiltered = false;
        }
        else if ((fxFilter & flags) == fxFilter) {
            // All filters matched
            isFiltered = false;
        }
        return isFiltered;
    }

    public bool TypeIsFiltered()
    {
        bool isFilterable = false;
        switch (fxType) {
            case FXType.OnScoredWithPowerup:
            case FXType.OnNewHighScore:
            case FXType.OnLastBall:
            case FXType.OnBonusBallReceived:
            case FXType.OnChangeBonusLane:
            case FXType.OnChangeBonusHole:
                isFilterable = true;
                break;
            default:
                break;
        }
        return isFilterable;
    }
}
