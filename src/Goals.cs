/*
 * Turns gameplay events into calls on the SBGameController given to the constructor. Private
 * lookups turn point values, bonus flags and machine ids into the string keys its tracking methods
 * take, and the public methods forward those keys along with raw scores. An unmatched bucket,
 * multiplier or statistic lookup yields null, which is passed on unchanged. The machine and
 * bonus-board lookups fall back to the first key instead.
 */
using UnityEngine;
using Cymetec.GDK;

public class Goals
{
    /// <summary>
    /// Assigned once in the constructor and used by every tracking call.
    /// </summary>
    private SBGameController gdk;

    public Goals(SBGameController _gdk)
    {
        gdk = _gdk;
    }

    /// <summary>
    /// Values not listed here, 10 for example, give null.
    /// </summary>
    string GetBucket(int basePoints)
    {
        switch (basePoints)
        {
            case 20:
                return "Consecutive20Buckets";
            case 40:
                return "Consecutive40Buckets";
            case 50:
                return "Consecutive50Buckets";
            case 100:
                return "Consecutive100Buckets";
            case 150:
                return "Consecutive150Buckets";
            case 200:
                return "Consecutive200Buckets";
            case 300:
                return "Consecutive300Buckets";
        }
        return null;
    }

    /// <summary>
    /// Tests 2x first, then 3x, then 4x, so if several cup bits are set the lowest wins; with none
    /// set the result is null.
    /// </summary>
    string GetCupMultiplier(BonusFlags flags)
    {
        if ((flags & BonusFlags.Bonus2x) == BonusFlags.Bonus2x)
        {
            return "Get2XCupMult";
        }
        else if ((flags & BonusFlags.Bonus3x) == BonusFlags.Bonus3x)
        {
            return "Get3XCupMult";
        }
        else if ((flags & BonusFlags.Bonus4x) == BonusFlags.Bonus4x)
        {
            return "Get4XCupMult";
        }
        return null;
    }

    /// <summary>
    /// Same order and null result as the cup lookup, applied to the lane bits.
    /// </summary>
    string GetLaneMultiplier(BonusFlags flags)
    {
        if ((flags & BonusFlags.BonusLane2x) == BonusFlags.BonusLane2x)
        {
            return "Get2XLaneMult";
        }
        else if ((flags & BonusFlags.BonusLane3x) == BonusFlags.BonusLane3x)
        {
            return "Get3XLaneMult";
        }
        else if ((flags & BonusFlags.BonusLane4x) == BonusFlags.BonusLane4x)
        {
            return "Get4XLaneMult";
        }
        return null;
    }

    /// <summary>
    /// A value of 0 points is recorded as a gutter landing.
    /// </summary>
    string GetMiscStats(int basePoints)
    {
        switch (basePoints)
        {
            case 100:
                return "ScoreHundredBuckets";
            case 50:
                return "ScoreFiftyBuckets";
            case 10:
                return "Score10Buckets";
            case 0:
                return "BallsLandedInGutter";
        }
        return null;
    }

    /// <summary>
    /// An unlisted id falls back to the Classic key.
    /// </summary>
    string GetMachine(MachineId id)
    {
        switch (id)
        {
            case MachineId.Classic:
                return "ScoreMachine1";
            case MachineId.Basketball:
                return "ScoreMachine2";
            case MachineId.Galaxy:
                return "ScoreMachine3";
            case MachineId.Pinball:
                return "ScoreMachine4";
            case MachineId.CandyLand:
                return "ScoreMachine5";
            case MachineId.Western:
                return "ScoreMachine6";
            case MachineId.Jungle:
                return "ScoreMachine7";
            case MachineId.Pirate:
                return "ScoreMachine8";
            case MachineId.Farm:
                return "ScoreMachine9";
            case MachineId.Winter:
                return "ScoreMachine10";
        }
        return "ScoreMachine1";
    }

    /// <summary>
    /// Numbered like GetMachine, with the same fallback to board 1.
    /// </summary>
    string GetBonusBoard(MachineId id)
    {
        switch (id)
        {
            case MachineId.Classic:
                return "ScoreBonusBoard1";
            case MachineId.Basketball:
                return "ScoreBonusBoard2";
            case MachineId.Galaxy:
                return "ScoreBonusBoard3";
            case MachineId.Pinball:
                return "ScoreBonusBoard4";
            case MachineId.CandyLand:
                return "ScoreBonusBoard5";
            case MachineId.Western:
                return "ScoreBonusBoard6";
            case MachineId.Jungle:
                return "ScoreBonusBoard7";
            case MachineId.Pirate:
                return "ScoreBonusBoard8";
            case MachineId.Farm:
                return "ScoreBonusBoard9";
            case MachineId.Winter:
                return "ScoreBonusBoard10";

        }
        return "ScoreBonusBoard1";
    }

    #region Public functions
    /// <summary>
    /// For one scored throw, the bucket and statistic keys come from basePoints and the multiplier
    /// keys from flags. The single-throw daily gets totalPoints, and the machine daily gets
    /// basePoints.
    /// </summary>
    public void AddScore(MachineId machineId, int basePoints, int totalPoints, BonusFlags flags)
    {
        gdk.TrackConsecutiveBuckets(GetBucket(basePoints));
        gdk.TrackCupMultipliers(GetCupMultiplier(flags));
        gdk.TrackLaneMultipliers(GetLaneMultiplier(flags));
        gdk.TrackStatsAchievement(GetMiscStats(basePoints));
        gdk.TrackDailyOneThrow(totalPoints);
        gdk.TrackMachineSpecificDaily(GetMachine(machineId), basePoints);
    }

    /// <summary>
    /// Bonus-board throws report only the tile and the single-throw total; flags is not read.
    /// </summary>
    public void AddBonusRoundScore(MachineId machineId, int basePoints, int totalPoints, BonusFlags flags)
    {
        gdk.TrackBonusBoardTileOrCreep(GetMachine(machineId), basePoints);
        gdk.TrackDailyOneThrow(totalPoints);
    }

    /// <summary>
    /// Adds one to the boards-played statistic, aggregated when the turn is over, and marks the
    /// daily enter-board goal. machineId is not read.
    /// </summary>
    public void ActivateBonusRound(MachineId machineId)
    {
        gdk.TrackCustomStatistic("BonusBoardsPlayed", 1, AggregationMethodEnum.Add, ConditionEnum.TurnOver);
        gdk.TrackMiscDailyAchievement("EnterBonusBoard");
    }

    /// <summary>
    /// Tournament rounds report only the total; other rounds also feed the per-machine and
    /// per-board score achievements.
    /// </summary>
    public void AddRoundScore(MachineId machineId, int totalScore, int bonusBoardScore)
    {
        if (gdk.IsTournament)
        {
            gdk.TrackTournamentScore(totalScore);
        }
        else
        {
            gdk.TrackRoundScore(totalScore);
            gdk.TrackScoreMachineAchievement(GetMachine(machineId), totalScore);
            gdk.TrackScoreBonusBoardAchievement(GetBonusBoard(machineId), bonusBoardScore);
        }
    }

    public void AddPowerUpUse(PowerUpType powerUp)
    {
        gdk.TrackPowerUpUse(powerUp);
    }

    /// <summary>
    /// Checks for completed goals.
    /// </summary>
    /// <param name="completed">Returns the completed goals</param>
    public bool CheckGoals(ref BetterList<string> completed)
    {
        completed.Clear();

        if (completed.size > 0)
        {
            return true;
        }
        return false;
    }
    #endregion
}
