using System;
using System.Collections.Generic;
using Cymetec.GDK.Schemas;
using UnityEngine;

/// <summary>
/// This class defines the schema for any persisted data that the game determines is important. It's all
/// game specific, so it's not well generic. It captures important challenges, achievements and state that we want to
/// keep track of. The use of a generic schema allows us to re-use the same persistence mechanism for everything within
/// this schema. Then we only have one place to look for record/replay and synchronization.
/// </summary>
public class SBSchema
{
    // There's two types of events that we're going to track - stats and challenges. The stats represent meaningful
    // things that happen in the game. They might contain a count that is only important to us, perhaps "Challenges"
    // failed - a counter that we might use for our own internal analytics and what not. In order to track these,
    // challenges have to correspond either to an existing stat that is tracked by PlayFab EOS, or a custom stat that
    // we define in our Custom Stats array below. The name has to match what is expected by EOS.

    // Consequent buckets for sequential balls scoring directly in a bucket
    public static ConsecutiveAchievement[] ConsecutiveBucketsArray = new ConsecutiveAchievement[]
    {
        new ConsecutiveAchievement(Achievement_ConsecutiveBuckets.Consecutive20Buckets, 3),
        new ConsecutiveAchievement(Achievement_ConsecutiveBuckets.Consecutive40Buckets, 4),
        new ConsecutiveAchievement(Achievement_ConsecutiveBuckets.Consecutive50Buckets, 2),
        new ConsecutiveAchievement(Achievement_ConsecutiveBuckets.Consecutive100Buckets, 4),
        new ConsecutiveAchievement(Achievement_ConsecutiveBuckets.Consecutive150Buckets, 3),
        new ConsecutiveAchievement(Achievement_ConsecutiveBuckets.Consecutive200Buckets, 3),
        new ConsecutiveAchievement(Achievement_ConsecutiveBuckets.Consecutive300Buckets, 4)
    };

    /// <summary>
    /// Each cup multiplier key appears three times, paired with 3, 6 and 10, so one key can back
    /// several entries and a lookup by key alone can match more than one.
    /// </summary>
    public static ConsecutiveAchievement[] ConsecutiveCupsArray = new ConsecutiveAchievement[]
    {
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get2XCupMult, 3),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get2XCupMult, 6),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get2XCupMult, 10),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get3XCupMult, 3),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get3XCupMult, 6),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get3XCupMult, 10),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get4XCupMult, 3),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get4XCupMult, 6),
        new ConsecutiveAchievement(Achievement_CupMultiplier.Get4XCupMult, 10)
    };

    /// <summary>
    /// Built like the cup array: each lane multiplier key appears with 3, 6 and 10.
    /// </summary>
    public static ConsecutiveAchievement[] ConsecutiveLanesArray = new ConsecutiveAchievement[]
    {
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get2XLaneMult, 3),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get2XLaneMult, 6),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get2XLaneMult, 10),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get3XLaneMult, 3),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get3XLaneMult, 6),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get3XLaneMult, 10),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get4XLaneMult, 3),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get4XLaneMult, 6),
        new ConsecutiveAchievement(Achievement_LaneMultiplier.Get4XLaneMult, 10)
    };

    /// <summary>
    /// One machine per tournament round: MachineToPlayByRound holds four entries, matching
    /// SBConstants.TournamentRounds and the four values in each per-round chance string in
    /// DefaultValues.
    /// </summary>
    public class DefaultTournamentMeta
    {
        /// <summary>
        /// A separate constant from DefaultValues.NumberOfBallsPerRound, which is a long, so
        /// changing one leaves the other at 9.
        /// </summary>
        public const int BallsPerRound = 9;

        //B, BB, SL, CL
        public static MachineId[] MachineToPlayByRound = new MachineId[]{MachineId.Classic, MachineId.Basketball, MachineId.Galaxy, MachineId.CandyLand };
    }

    public class MachineContentManifest
    {
        // Content ID string wouldn't change - that's in the bundle name itself
        public string MachineName;
        /// <summary>
        /// Held as a plain int, not as the MachineId enum that MachineEntry uses.
        /// </summary>
        public int MachineId;

        // Number of balls
        public int NumberOfBalls;
    }

    /// <summary>
    /// These are possible badges for the different machines. They're specified by designers for each machine.
    /// </summary>
    public enum BadgeType
    {
        /// <summary>
        /// None is the first member, value 0, so it is the default Badge of a MachineEntry built
        /// without one. Members are numbered implicitly, so inserting one shifts the numbers of all
        /// that follow.
        /// </summary>
        None,
        New,
        OnSale,
        Popular,
        Free,
        Secret,
        ComingSoon,
        Tournament
    }

    public class MachineEntry
    {
        public MachineId Machine = MachineId.Unselected;

        /// <summary>
        /// Which badge to display for this machine in the Machine Select Screen
        /// </summary>
        public BadgeType Badge;

        /// <summary>
        /// Leaves Machine as Unselected and Badge as None from the field initialisers.
        /// </summary>
        public MachineEntry()
        {

        }

        public MachineEntry(MachineId machineId, BadgeType badgeType)
        {
            Machine = machineId;
            Badge = badgeType;
        }
    }

    /// <summary>
    /// This is used along with MachineIds to manage displaying all available machines in the game for a user to select.
    /// </summary>
    public class MachineSelectConfig
    {
        /// <summary>
        /// We use this list order to determine the order to display machines in the machine select screen.
        /// </summary>
        public List<MachineEntry> MachineEntries = new List<MachineEntry>();

        /// <summary>
        /// Currently selected machine
        /// </summary>
        public MachineId SelectedMachine = MachineId.Unselected;

        public MachineEntry FindMachine(MachineId machineId)
        {
            // List.Find returns the first entry whose machine matches, or null when none does, so
            // callers must handle null. With duplicate entries only the first is ever returned.
            return MachineEntries.Find((m) => m.Machine == machineId);
        }
    }

    public class DefaultValues
    {
        /// <summary>
        /// The game designer specifies how many balls to award to each user that starts a round.
        /// </summary>
        public const long NumberOfBallsPerRound = 9;
        /// <summary>
        /// Ball speed bounds; MinBallVelocity has to stay below MaxBallVelocity.
        /// </summary>
        public const double MinBallVelocity = 4.5;
        public const double MaxBallVelocity = 13;
        public const double TiltForceCoefficient = 18.0;
        public const double PowerupSlowTimeScale = 0.5;
        public const long PowerupClusterBallCount = 3;
        public const long MaxFreeBallsPerRound = 3;
        public const long MissesBeforeFreeBall = 2;
        public const long MaxBonusRoundBalls = 3;
        public const long GoalSurfacingTimeDelay = 120L;
        /// <summary>
        /// Per-round chances written as JSON arrays of four numbers between 0.0 and 1.0, one for
        /// each of the four rounds.
        /// </summary>
        public const string AheadBallPromptChanceByRound = "[1.0, 1.0, 1.0, 1.0]";
        public const string BehindBallPromptChanceByRound = "[0.5, 0.5, 0.5, 0.5]";
        public const string AheadTournamentBallPromptChanceByRound = "[1.0, 1.0, 1.0, 1.0]";
        public const string BehindTournamentBallPromptChanceByRound = "[0.5, 0.5, 0.5, 0.5]";
        /// <summary>
        /// For example, [0.0, 0.0, 1.0, 1.0] gives no refill prompt in the first two rounds and a
        /// certain one in the last two.
        /// </summary>
        public const string PowerupRefillPromptChanceByRound = "[0.0, 0.0, 1.0, 1.0]";
        
        /// <summary>
        /// Each machine maps to exactly two powerup names. These names are not spelled as the
        /// CommodityKeys values (ClusterBalls vs ClusterBall, LaneChargers vs LaneCharger,
        /// SlowMoBall vs SlowTime), so one set cannot stand in for the other. Machines are keyed by
        /// short names such as Galaxy, not by the CommodityKeys machine keys.
        /// </summary>
        public const string MachinePowerupMappingString = @"{""Classic"":[""StraightShot"",""LaneChargers""],""Basketball"":[""ClusterBalls"",""SweetShot""],""Galaxy"":[""SlowMoBall"",""TripleBall""],""Pinball"":[""SweetShot"",""MultiBall""],""CandyLand"":[""TripleBall"",""SweetShot""],""Western"":[""TripleBall"",""SlowMoBall""],""Jungle"":[""MultiBall"",""LaneChargers""],""Pirate"":[""ClusterBalls"",""LaneChargers""],""Farm"":[""MultiBall"",""LaneChargers""],""Winter"":[""TripleBall"",""SlowMoBall""],""Carnival"":[""ClusterBalls"",""LaneChargers""],""Casino"":[""TripleBall"",""SlowMoBall""],""Golf"":[""StraightShot"",""LaneChargers""],""Football"":[""TripleBall"",""SlowMoBall""],""WinterGames"":[""ClusterBalls"",""LaneChargers""],""Valentines"":[""MultiBall"",""LaneChargers""],""Hunting"":[""StraightShot"",""LaneChargers""],""Kitchen"":[""StraightShot"",""LaneChargers""],""Castle"":[""StraightShot"",""LaneChargers""],""Groovy"":[""StraightShot"",""LaneChargers""]}";
        /// <summary>
        /// The field names in this JSON mirror MachineSelectConfig and MachineEntry, and the badge
        /// values mirror BadgeType member names, so renaming any of them means editing this string
        /// too. Entry order is the display order on the machine select screen.
        /// </summary>
        public const string MachineSelectionConfigString = @"{""MachineEntries"":[{""Machine"":""Classic"",""Badge"":""Free""},{""Machine"":""Basketball"",""Badge"":""Popular""},{""Machine"":""Galaxy"",""Badge"":""None""},{""Machine"":""Pinball"",""Badge"":""None""},{""Machine"":""CandyLand"",""Badge"":""None""},{""Machine"":""Jungle"",""Badge"":""Secret""},{""Machine"":""Western"",""Badge"":""Tournament""},{""Machine"":""Pirate"",""Badge"":""None""},{""Machine"":""Farm"",""Badge"":""None""} ,{""Machine"":""Winter"",""Badge"":""New""},{""Machine"":""Carnival"",""Badge"":""New""},{""Machine"":""Casino"",""Badge"":""New""},{""Machine"":""Golf"",""Badge"":""New""},{""Machine"":""Football"",""Badge"":""New""},{""Machine"":""WinterGames"",""Badge"":""New""},{""Machine"":""Valentines"",""Badge"":""New""},{""Machine"":""Hunting"",""Badge"":""ComingSoon""},{""Machine"":""Kitchen"",""Badge"":""ComingSoon""},{""Machine"":""Castle"",""Badge"":""ComingSoon""},{""Machine"":""Groovy"",""Badge"":""ComingSoon""}],""SelectedMachine"":""Classic""}";

        /// <summary>
        /// Each cup's ticket count is its CupType point value divided by ten: Fifty (50 points)
        /// gives 5 tickets and OneThousand (1000 points) gives 100. Keys are spelled exactly as the
        /// CupType members, Fourty included.
        /// </summary>
        public const string CupTicketMappingString = @"{""None"":0,""Ten"":1,""Twenty"":2,""Thirty"":3,""Fourty"":4,""Fifty"":5,""Sixty"":6,""OneHundred"":10,""OneFifty"":15,""TwoHundred"":20,""ThreeHundred"":30,""FourHundred"":40,""FiveHundred"":50,""SixHundred"":60,""OneThousand"":100}";
        /// <summary>
        /// Equal to the largest entry in CupTicketMappingString, the OneThousand cup.
        /// </summary>
        public const long MaxTicketsPerCup = 100;
    }

    /// <summary>
    /// In every achievement and stat class below, each constant's value equals its own name.
    /// Renaming only the identifier keeps the stored key the same; editing the string changes the
    /// key itself.
    /// </summary>
    public static class Achievement_Daily
    {
        public const string EnterBonusBoard = "EnterBonusBoard";
        public const string ScoreBonusBoardPoints = "ScoreBonusBoardPoints";
    }

    public static class Achievement_DailyOneThrow
    {
        public const string Score800PointsOneThrow     = "Score800PointsOneThrow";
        public const string Score1600PointsOneThrow    = "Score1600PointsOneThrow";
        public const string Score2400PointsOneThrow    = "Score2400PointsOneThrow";
        public const string Score3200PointsOneThrow    = "Score3200PointsOneThrow";
        public const string Score4800PointsOneThrow    = "Score4800PointsOneThrow";
    }

    // Here are the specific challenges that we want to track. This is the part that is potentially going to change.
    public static class Achievement_ScoreMachine
    {
        public const string ScoreMachine1 = "ScoreMachine1";
        public const string ScoreMachine2 = "ScoreMachine2";
        public const string ScoreMachine3 = "ScoreMachine3";
        public const string ScoreMachine4 = "ScoreMachine4";
        public const string ScoreMachine5 = "ScoreMachine5";
        public const string ScoreMachine6 = "ScoreMachine6";
        public const string ScoreMachine7 = "ScoreMachine7";
        public const string ScoreMachine8 = "ScoreMachine8";
        public const string ScoreMachine9 = "ScoreMachine9";
        public const string ScoreMachine10 = "ScoreMachine10";
    }

    public static class Achievement_ScoreBonusBoard
    {
        public const string ScoreBonusBoard1 = "ScoreBonusBoard1";
        public const string ScoreBonusBoard2 = "ScoreBonusBoard2";
        public const string ScoreBonusBoard3 = "ScoreBonusBoard3";
        public const string ScoreBonusBoard4 = "ScoreBonusBoard4";
        public const string ScoreBonusBoard5 = "ScoreBonusBoard5";
        public const string ScoreBonusBoard6 = "ScoreBonusBoard6";
        public const string ScoreBonusBoard7 = "ScoreBonusBoard7";
        public const string ScoreBonusBoard8 = "ScoreBonusBoard8";
        public const string ScoreBonusBoard9 = "ScoreBonusBoard9";
        public const string ScoreBonusBoard10 = "ScoreBonusBoard10";
    }

    public static class Achievement_MachineSpecificBuckets
    {
        public const string ScoreMachine4_100Bucket = "ScoreMachine4_100Bucket";
        public const string ScoreMachine4_200Bucket = "ScoreMachine4_200Bucket";
        public const string ScoreMachine5_200Bucket = "ScoreMachine5_200Bucket";
    }

    public static class Achievement_ConsecutiveBuckets
    {
        public const string Consecutive20Buckets = "Consecutive20Buckets";
        public const string Consecutive40Buckets = "Consecutive40Buckets";
        public const string Consecutive50Buckets = "Consecutive50Buckets";
        public const string Consecutive100Buckets = "Consecutive100Buckets";
        public const string Consecutive150Buckets = "Consecutive150Buckets";
        public const string Consecutive200Buckets = "Consecutive200Buckets";
        public const string Consecutive300Buckets = "Consecutive300Buckets";
    }

    public static class Achievement_CupMultiplier
    {
        public const string Get2XCupMult = "Get2XCupMult";
        public const string Get3XCupMult = "Get3XCupMult";
        public const string Get4XCupMult = "Get4XCupMult";
    }

    public static class Achievement_LaneMultiplier
    {
        public const string Get2XLaneMult = "Get2XLaneMult";
        public const string Get3XLaneMult = "Get3XLaneMult";
        public const string Get4XLaneMult = "Get4XLaneMult";
    }

    public static class Achievement_BonusBoardTile
    {
        public const string ScoreMachine1BonusBoard500Bucket = "ScoreMachine1BonusBoard500Bucket";
        public const string ScoreMachine1BonusBoard100Bucket = "ScoreMachine1BonusBoard100Bucket";
        public const string ScoreMachine2BonusBoard300Bucket = "ScoreMachine2BonusBoard300Bucket";
        public const string ScoreMachine2BonusBoard50Bucket = "ScoreMachine2BonusBoard50Bucket";
        public const string ScoreMachine3BonusBoard600Bucket = "ScoreMachine3BonusBoard600Bucket";
        public const string ScoreMachine3BonusBoard200Bucket = "ScoreMachine3BonusBoard200Bucket";
        public const string ScoreMachine4BonusBoard500Bucket = "ScoreMachine4BonusBoard500Bucket";
    }
   
    #region defined VERY SPECIFIC achievements which are only used once or twice
    public static class Achievement_MiscStats
    {
        public const string ScoreHundredBuckets = "ScoreHundredBuckets";
        public const string ScoreFiftyBuckets = "ScoreFiftyBuckets";
        public const string BallsLandedInGutter = "BallsLandedInGutter";
        public const string Score10Buckets = "Score10Buckets";
        public const string TournamentScore = "TournamentScore";
    }
    #endregion
    #region defined VERY SPECIFIC stats - don't re-use elsewhere
    public static class Achievement_MiscPerGame
    {
        public const string RoundScore = "RoundScore";
    }


    #endregion
    #region usable cumulative achievements
    public static class Achievement_UsePowerUp
    {
        public const string UsePowerupA = "UsePowerupA";
        public const string UsePowerupB = "UsePowerupB";
        public const string UsePowerupC = "UsePowerupC";
        public const string UsePowerupD = "UsePowerupD";
        public const string UsePowerupE = "UsePowerupE";
        public const string UsePowerupF = "UsePowerupF";
    }

    #endregion

    #region Custom Stats

    // Sometimes we like to define custom stats locally instead of sending them backing to PlayFab EOS.
    // This is more well suited for data that we don't want to track as an achievement, but want to have tracked
    // in our server logs. These are specific stat names that we will use in our analytics and send as payaloads.
    public class CustomStats
    {
        public const string PowerupsUsed = "PowerupsUsed";
        public const string BonusBoardsPlayed = "BonusBoardsPlayed";
        public const string TournamentsEntered = "TournamentsEntered";
        public const string TopTournamentScore = "TopTournamentScore";
    }

    #endregion

    /// <summary>
    /// Put high level constants for the game here, which we want to be out in the open broadly available.
    /// </summary>
    public class SBConstants
    {
        /// <summary>
        /// Must stay equal to the length of DefaultTournamentMeta.MachineToPlayByRound and of each
        /// per-round chance array in DefaultValues.
        /// </summary>
        public const int TournamentRounds = 4;
        public const bool AutoSelectPurchasedPowerUp = true;

        /// <summary>
        /// Number of achievements to display in UI
        /// </summary>
        public const int NumDisplayAchievements = 2;

        /// <summary>
        /// PowerUp quantity awarded through NUF
        /// </summary>
        public const int NUFPowerupAwardQuantity = 5;

        /// <summary>
        /// Tickets awarded to user upon new profile creation
        /// </summary>
        public const int NewPlayerTicketAward = 100;

        public const decimal FreeDecimal = 0m;

        # region Debug Flags

        /// <summary>
        /// These are const, so the compiler folds their values into every place that reads them;
        /// changing one needs a rebuild of everything that uses it.
        /// </summary>
        public const bool SpoofIap = false;

        public const bool SpoofEndOfGameAwards = false;

        public const bool AlwaysShowPreTurnGoals = false;

        public const bool AlwaysOfferThreeMoreBalls = false;

        #endregion

    }

    public class SBMessageConstants
    {
        /// <summary>
        /// Example: string.Format(LastTurnDescription, 1200, "Classic") gives "Scored 1200 points
        /// on Classic". Passing fewer arguments than there are placeholders makes string.Format
        /// throw a FormatException.
        /// </summary>
        public const string LastTurnDescription = "Scored {0} points on {1}";
        public const string IAPSuccessMsg = "User purchased powerup {0}";
        public const string PickedUpCoinsMsg = "User picked up coins {0}";

        /// <summary>
        /// Example: 3 and "TripleBall" give "Purchasing 3x TripleBall PowerUp(s)".
        /// </summary>
        public const string PupPurchaseMemo = "Purchasing {0}x {1} PowerUp(s)";
        public const string PupUseMemo = "Using {0} PowerUp";
        public const string PupUnUseMemo = "Deactivaing {0} PowerUp";
        public const string UndefinedMsg = "Undefined";
        public const string LockedMachinePowerUpMsg = "UNLOCK TO GET {0} POWER UPS!";
        /// <summary>
        /// The \n splits the text over two lines; keep the [FF2200] and [-] tags paired around {0}
        /// when editing.
        /// </summary>
        public const string PointsBehindMsg = "YOU ARE BEHIND\nBY [FF2200]{0}[-] POINTS";
        public const string PointsAheadMsg = "PULL FURTHER AHEAD!";

        public const string PointsAheadLastRoundMsg = "PULL FURTHER AHEAD!";

        public const string MoreTicketsForUnlockMsg = "(YOU NEED {0} MORE TICKETS TO UNLOCK)";
        public const string AssetDownloadErrorMsg = "Something went wrong trying to load this machine - please try again";
        public const string AssetDownloadCancelMsg = "Download canceled. Make a selection to play another round";
    }

    /// <summary>
    /// Keys for PowerUps and other commodities that we keep track of. These commodities are organically earned. The
    /// consumables are in the InventoryItems json which we get from Cymetec - they determine the item in the shop,
    /// size of the pack - which gets awarded to the player.
    /// So in this enumeration, the string values for each key have to match the corresponding keys that are output
    /// from the VirtualCurrencies/GetVirtualCurrencyInfo function.
    /// </summary>
    public static class CommodityKeys
    {
        public const string SlowTime = "SlowTime";
        public const string TripleBall = "TripleBall";
        public const string ClusterBall = "ClusterBall";
        public const string LaneCharger = "LaneCharger";
        public const string SweetShot = "SweetShot";
        public const string StraightShot = "StraightShot";
        public const string MultiBall = "MultiBall";
        public const string ExtraBall = "ExtraBall";
        /// <summary>
        /// Machine keys carry a Machine suffix, unlike the short machine names in the JSON strings
        /// in DefaultValues.
        /// </summary>
        public const string ClassicMachine = "ClassicMachine";
        public const string BasketballMachine = "BasketballMachine";
        public const string SpaceMachine = "SpaceMachine";
        public const string PinballMachine = "PinballMachine";
        public const string CandyLandMachine = "CandyLandMachine";
        public const string WesternMachine = "WesternMachine";
        public const string JungleMachine = "JungleMachine";
        public const string PirateMachine = "PirateMachine";
        public const string FarmMachine = "FarmMachine";
        public const string WinterMachine = "WinterMachine";
        public const string CarnivalMachine = "CarnivalMachine";
        public const string CasinoMachine = "CasinoMachine";
        public const string GolfMachine = "GolfMachine";
        public const string FootballMachine = "FootballMachine";
        public const string WinterGamesMachine = "WinterGamesMachine";
        public const string ValentinesMachine = "ValentinesMachine";
        public const string HuntingMachine = "HuntingMachine";
        public const string KitchenMachine = "KitchenMachine";
        public const string CastleMachine = "CastleMachine";
        public const string GroovyMachine = "GroovyMachine";
        public const string SecretMachine = "SecretMachine";
        public const string Stars = "Stars";
    }

    // Point values of the cups
    public enum CupType
    {
        /// <summary>
        /// Each value is the cup's point value, so (int)CupType.Fifty is 50. Member names must
        /// match the keys in CupTicketMappingString.
        /// </summary>
        None    = 0,
        Ten     = 10,
        Twenty  = 20,
        Thirty  = 30,
        Fourty  = 40,
        Fifty   = 50,
        Sixty   = 60,
        OneHundred = 100,
        OneFifty = 150,
        TwoHundred = 200,
        ThreeHundred = 300,
        FourHundred = 400,
        FiveHundred = 500,
        SixHundred = 600,
        OneThousand = 1000
    }
};
