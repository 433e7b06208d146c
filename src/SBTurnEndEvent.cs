/*
 * Game-context analytics event sent as TurnEnd, recording scores, throw counts, powerup and
 * achievement keys and the scored balls on the board and bonus board.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using Cymetec.GDK.Models;
using UnityEngine;

public class SBTurnEndEvent : GameContextEvent 
{
    public int FreeBallCupShown = 0;
    public int SweetShotCupSuccess = 0;
    public bool Chat = false;
    public int Score = 0;
    public int BonusBoardScore = 0;
    public int Duration = 0; //How long y'all play the game for
    public string Machine = string.Empty;

    public int NumThrowsStart = 0;
    public int NumFreeThrowsEarned = 0;
    public int NumThrowsPurchased = 0;
    public int NumBoardFlubs = 0; //Number of throws where nothin was scored

    public int NumBonusThrowsStart = 0;
    public int NumBonusThrowsEarned = 0;
    public int NumBonusFlubs = 0;

    public List<int> ThrowByThrowScore = new List<int>();
    public List<string> UsedPowerupCommodityKeys = new List<string>();
    public List<string> PurchasedPowerupCommodityKeys = new List<string>();
    public List<string> AchievementStatEarned = new List<string>();
    public List<string> DailyAchievements = new List<string>();

    /// <summary>
    /// Board and bonus-board balls are kept in separate lists, matching the separate board and
    /// bonus throw counters.
    /// </summary>
    public List<ScoredBall> BoardBalls = new List<ScoredBall>();
    public List<ScoredBall> BonusBalls = new List<ScoredBall>();

    public SBTurnEndEvent()
        : base()
    {
        
    }

    /// <summary>
    /// Used by SBAnalytics.RestoreTurnEndEvent to rebuild the event from a restored one; fields are
    /// filled through Serialization.ShallowCopy.
    /// </summary>
    public SBTurnEndEvent(SBTurnEndEvent e)
    {
        Serialization.ShallowCopy(e, this);
    }

    public override string GetEventName()
    {
        return "TurnEnd";
    }
}
