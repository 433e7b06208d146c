using System;
using System.Collections.Generic;
using UnityEngine;
using Cymetec.GDK;

/// <summary>
/// Shared context for the game events below. Subclasses add their own fields and the event name.
/// </summary>
public class GameContextEvent : AnalyticsEvent
{
    public string GameId = "?";
    public string PlayerId = "?";
    public string OpponentId = "?";
    public string StartContext = StartContextEnum.Unknown.ToString();
    public int ScoreDifferential = 0;
    public int MyScore = 0;
    public int TheirScore = 0;
    public int TurnIndex = 0; //Number of turns since the start of the game (i.e. how many games the player has played in this game)
    public int RoundNumber = 0;
    public bool Tournament = false;
    public bool NUXgame = false;
    public bool Phantom = false;
    public bool BotGame = false;
    /// <summary>
    /// Local time at construction. A held event keeps this stamp until it is reset.
    /// </summary>
    public DateTime TimeStamp = DateTime.Now;
    public int TicketsHeld = 0;
    public int TokensHeld = 0;
    /// <summary>
    /// Initial capacity only. The list starts empty.
    /// </summary>
    public List<int> PowerupInventory = new List<int>(10); //MAX_POWERUP_TYPES in SBDefs
}
