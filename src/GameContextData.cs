using System;
using System.Collections.Generic;
using Cymetec.GDK;

/// <summary>
/// Mirrors GameContextEvent field for field. SendForfeitEvent copies an instance onto a forfeit
/// event with Serialization.ShallowCopy, so keep the two in step.
/// </summary>
public class GameContextData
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
    /// Local time, taken when the object is constructed, not when it is used.
    /// </summary>
    public DateTime TimeStamp = DateTime.Now;
    public int TicketsHeld = 0;
    public int TokensHeld = 0;
    /// <summary>
    /// The 10 is only an initial capacity. The list starts empty.
    /// </summary>
    public List<int> PowerupInventory = new List<int>(10); //MAX_POWERUP_TYPES in SBDefs
} 
