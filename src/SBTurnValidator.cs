using System;
using System.Collections.Generic;
using System.Linq;
using Cymetec.GDK;
using Cymetec.GDK.Extensions;
using UnityEngine;
using Logger = Cymetec.GDK.Logger;

/// <summary>
/// This validator is for use only client-side for validating throws we've done in checking we didn't cheat before
/// sending them to the server for validation. Since this code is public it would be unsafe to validate throws with
/// this on the back-end.
/// </summary>
public class SBTurnValidator
{

    /// <summary>
    /// This is a static function used throughout scoring code to determine what the effect of bonus flags should be on
    /// a base number of points. These are kept separate on the back end right now because how the front-end decides to
    /// display these values has changed dramatically over the years. To be more powerful and less brittle, we moved to
    /// sending the base score plus the individual modifiers. This allows us flexibility in how to display the bonuses
    /// (ex. "Lane2x", "Powerup3x", "Mega4x"). Server authority on scoring means we are free to do whatever we want
    /// client-side and keep the same functionality. 
    /// 
    /// CAVEAT: This code is shared between the client and the LibServer because it doesn't pose a new security risk.
    /// Only this static function should be shared.
    /// </summary>
    /// <param name="hole">Bucket number. Ball values set in this bonus should be a multiple of (hole index + 1)</param>
    /// <param name="points">Pre-modifier base score</param>
    /// <param name="ballType">ballType used for achievement tracking and other validation</param>
    /// <param name="overrideFlags">value indicating whether this score has been 2x,3x,4x'ed</param>
    /// <param name="laneFlags">value indicating whether lane multiplier was active</param>
    /// <param name="powerUpFlags">value indicating whether powerup multiplier was active. This only applies to multipliers and does not include balls like CLUSTER/TRIPLE.</param>
    /// <returns>Final point score for this throw</returns>
    public static int GetScore(int hole, int points, BallType ballType, BonusFlags overrideFlags, BonusFlags laneFlags, BonusFlags powerUpFlags, List<PowerUpType> activePowerUpTypes)
    {
        // A zero base score marks the ball as a gutter ball, which GetScoreForBall returns without
        // any multiplier. A null power-up list becomes an empty one.
        var ball = new ScoredBall
        {
            GutterBall = points == 0,
            Type = (int)ballType,
            BasePoints = points,
            OverrideBonusFlags = (int)overrideFlags,
            LaneBonusFlags = (int)laneFlags,
            PowerupBonusFlags = (int)powerUpFlags,
            ActivePowerupTypes = activePowerUpTypes != null ? activePowerUpTypes.Cast<int>().ToList() : new List<int>(),
        };

        return GetScoreForBall(ball);
    }

    public static int GetScoreForBall(ScoredBall ball)
    {
        // Gutter balls skip every multiplier and return BasePoints unchanged.
        if (ball.GutterBall)
        {
            return ball.BasePoints;
        }

        var finalScore = ball.BasePoints;

        BonusFlags overrideFlags = (BonusFlags)ball.OverrideBonusFlags;
        BonusFlags powerupFlags = (BonusFlags)ball.PowerupBonusFlags;
        BonusFlags laneFlags = (BonusFlags)ball.LaneBonusFlags;

        // Remove the Bonus flag for communicating balls like CLUSTER_BALL or TRIPLE_BALL
        overrideFlags &= ~BonusFlags.BonusBall;

        // A case matches only a single flag value. Combined values such as Bonus2x|Bonus3x fall to
        // default, get logged and leave the score unmultiplied.
        switch (overrideFlags)
        {
            case BonusFlags.None:
                break;

            case BonusFlags.Bonus2x:
                finalScore *= 2;
                break;
            case BonusFlags.Bonus3x:
                finalScore *= 3;
                break;
            case BonusFlags.Bonus4x:
                finalScore *= 4;
                break;
            case BonusFlags.BonusBall:
                break;

            default:
                Logger.LogError("GetScore: Unhandled bonus flags: " + overrideFlags);
                break;
        }

        // There is no default case here, so an unknown powerup flag leaves the score unchanged and
        // nothing is logged.
        switch (powerupFlags)
        {
            case BonusFlags.None:
                break;

            case BonusFlags.Bonus2x:
                finalScore *= 2;
                break;
            case BonusFlags.Bonus3x:
                finalScore *= 3;
                break;
            case BonusFlags.Bonus4x:
                finalScore *= 4;
                break;
        }

        // Apply last so it's on top
        switch (laneFlags)
        {
            case BonusFlags.None:
                break;

            case BonusFlags.BonusLane2x:
                finalScore *= 2;
                break;
            case BonusFlags.BonusLane3x:
                finalScore *= 3;
                break;
            case BonusFlags.BonusLane4x:
                finalScore *= 4;
                break;

            default:
                Logger.LogError("GetScore: Unhandled lane bonus flags: " + laneFlags);
                break;
        }

        // The three factors multiply together: base 50 with Bonus3x, powerup Bonus2x and
        // BonusLane4x gives 50 * 3 * 2 * 4 = 1200. The largest combined factor is 64, and int
        // arithmetic is unchecked by default, so a very large base would wrap.
        return finalScore;
    }

    public static void LogThrowData(BoardThrowData boardData, BonusThrowData bonusData)
    {
        Debug.LogError(string.Format("BoardThrowData: \n {0}", boardData.Serialize()));
        Debug.LogError(string.Format("BonusThrowData: \n {0}", bonusData.Serialize()));
    }

    public static bool Validate(BoardThrowData boardData, BonusThrowData bonusData, int scoreToValidate)
    {
        // Each failing check logs its reason and both throw-data objects and then returns false,
        // so later checks do not run.
        if (boardData == null || bonusData == null)
        {
            Logger.LogError("SBTurnValidator: Validate: null argument(s)");
            LogThrowData(boardData, bonusData);
            return false;
        }

        // Validate scored balls
        if (boardData.BoardBalls == null || boardData.BoardBalls.Count == 0)
        {
            Logger.LogError("SBTurnValidator: Validate: null or empty ScoredBalls list");
            LogThrowData(boardData, bonusData);
            return false;
        }

        // Only NORMAL balls count against the throw limit; balls of other types are not limited
        // here. Limit example: 9 at start + 2 free + 3 purchased = 14.
        var numOfScoredThrows = boardData.BoardBalls.FindAll(a => a.Type == (int)BallType.Ball).Count;
        var maxNumOfThrows = boardData.NumThrowsStart + boardData.NumFreeThrowsEarned + boardData.NumThrowsPurchased;
        if (numOfScoredThrows > maxNumOfThrows)
        {
            Logger.LogError(string.Format("SBTurnValidator: Validate: too many ScoredBalls in list. MaxThrows = {0} Counted throws = {1}", maxNumOfThrows, numOfScoredThrows));
            LogThrowData(boardData, bonusData);
            return false;
        }

        var cumulativeScore = 0;

        for (var i = 0; i < boardData.BoardBalls.Count; ++i)
        {
            var ball = boardData.BoardBalls[i];
            var ballExpectedScore = GetScoreForBall(ball);
            // Every board ball, gutter balls included, must carry a TotalPoints equal to the
            // recomputed score.
            if (ballExpectedScore != ball.TotalPoints)
            {
                Logger.LogError(string.Format("SBTurnValidator: Validate: scored ball has incorrect TotalPoints {0} where {1} was expected", ball.TotalPoints, ballExpectedScore));
                LogThrowData(boardData, bonusData);
                return false;
            }

            cumulativeScore += ballExpectedScore;
        }

        // Do bonus throws as well
        int maxNumOfBonusBalls = bonusData.NumBonusThrowsStart + bonusData.NumBonusThrowsEarned;
        int countedBonusBalls = bonusData.BonusBalls.FindAll(a => a.Type == (int)BallType.Ball && a.GutterBall == false).Count; // Don't count gutter balls from this count - it's OK to have more of those

        if (countedBonusBalls > maxNumOfBonusBalls)
        {
            Logger.LogError(string.Format("SBTurnValidator: Validate: too many ScoredBalls in list. MaxBonusThrows = {0} Counted throws = {1}", maxNumOfBonusBalls, countedBonusBalls));
            LogThrowData(boardData, bonusData);
            return false;
        }

        for (var i = 0; i < bonusData.BonusBalls.Count; ++i)
        {
            cumulativeScore += bonusData.BonusBalls[i].TotalPoints;
        }

        // The total must match exactly; the two checks differ only in the direction they log.
        // Balls totalling 340 against an expected 350 fail as too low.
        if (cumulativeScore > scoreToValidate)
        {
            Logger.LogError(string.Format("SBTurnValidator: Validate: cumulative score {0} is higher than expected score of {1}", cumulativeScore, scoreToValidate));
            LogThrowData(boardData, bonusData);
            return false;
        }

        if (cumulativeScore < scoreToValidate)
        {
            Logger.LogError(string.Format("SBTurnValidator: Validate: cumulative score {0} is lower than expected score of {1}", cumulativeScore, scoreToValidate));
            LogThrowData(boardData, bonusData);
            return false;
        }

        Logger.LogError("SBTurnValidator: Validate: score is valid!");

        // Both objects are logged on success as well.
        LogThrowData(boardData, bonusData);
        return true;
    }
}
