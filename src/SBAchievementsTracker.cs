/*
 * Keeps a list of achievements for display and counts repeated metric hits for consecutive
 * achievements. AddSummaryAchs or SetupDummyAchievementTracking fills the list,
 * UpdateCompletedAchievement marks entries complete, and CheckIfAchIsIncomplete and
 * AchievementIsCompleted query it by metric. The three counter dictionaries start null, so
 * ResetConsecutiveAchCounters must run before one of them is passed to
 * TrackConsecutiveAchievements.
 */
using Cymetec.GDK;
using System.Collections.Generic;

public class SBAchievementsTracker
{
    
    public Dictionary<string,int> ConsecutiveBucketsCounter;
    public Dictionary<string, int> ConsecutiveCupCounter;
    public Dictionary<string, int> ConsecutiveLaneCounter;

    /// <summary>
    /// Entries are found by the wrapped achievement's Metric, and the first match wins when several
    /// share a metric.
    /// </summary>
    List<TrackedAchievement> displayAchs = new List<TrackedAchievement>();


    /// <summary>
    /// Replaces the current list: earlier entries are dropped, then each achievement is wrapped
    /// with a tracking counter of 0, keeping input order.
    /// </summary>
    public void AddSummaryAchs(List<Achievement> achs)
    {
        ClearAchLists();
        for (int i=0; i<achs.Count; i++)
        {
            displayAchs.Add(new TrackedAchievement(achs[i], 0));
        }
    }

    /// <summary>
    /// Assigns new empty dictionaries rather than clearing the old ones, so every consecutive count
    /// restarts at zero.
    /// </summary>
    public void ResetConsecutiveAchCounters()
    {
        ConsecutiveBucketsCounter = new Dictionary<string, int>();
        ConsecutiveCupCounter = new Dictionary<string, int>();
        ConsecutiveLaneCounter = new Dictionary<string, int>();
    }

    /// <summary>
    /// Empties the list in place when it exists, so a list obtained earlier from GetDisplayAchs is
    /// emptied too; it is recreated only if null.
    /// </summary>
    public void ClearAchLists()
    {
        if (displayAchs == null)
        {
            displayAchs = new List<TrackedAchievement>();
        }
        else
        {
            displayAchs.Clear();
        }
    }

    /// <summary>
    /// Replaces the list with two fixed incomplete achievements: a daily one needing 1 bonus-board
    /// entry and a default-scope one needing 5 hundred-point buckets.
    /// </summary>
    public void SetupDummyAchievementTracking ()
    {
        ClearAchLists();

        Achievement testAch1 = new Achievement();
        testAch1.RewardType = (int)RewardTypeEnum.Diamond;
        testAch1.MetricProgress = 0;
        testAch1.Status = (int)AchievementStatus.Incomplete;
        testAch1.Title = "Enter a bonus board";
        testAch1.RewardQuantity = 2;
        testAch1.RewardType = (int)RewardTypeEnum.Diamond;
        testAch1.MetricQuantity = 1;
        testAch1.RewardCommodityId = 14;
        testAch1.Metric = "EnterBonusBoard";
        testAch1.Scope = (int)AchievementScope.Daily;
        testAch1.InternalMetric = "daily.EnterBonusBoard";

        Achievement testAch2 = new Achievement();
        testAch2.RewardType = (int)RewardTypeEnum.Diamond;
        testAch2.MetricProgress = 0;
        testAch2.Status = (int)AchievementStatus.Incomplete;
        testAch2.Title = "Sink 5 100 point buckets in a round";
        testAch2.RewardQuantity = 2;
        testAch2.RewardType = (int)RewardTypeEnum.Diamond;
        testAch2.MetricQuantity = 5;
        testAch2.RewardCommodityId = 14;
        testAch2.Metric = "ScoreHundredBuckets";
        testAch2.Scope = (int)AchievementScope.Default;
        testAch2.InternalMetric = "stats.ScoreHundredBuckets";

        displayAchs.Add(new TrackedAchievement(testAch1, 0));
        displayAchs.Add(new TrackedAchievement(testAch2, 0));
    }

    /// <summary>
    /// Raises the count for metricKey by one (storing 1 on first sight) and returns the MetricQty
    /// of the first entry with that key whose MetricQty equals the new count, else -1. Example with
    /// entries ("X", 3) and an empty counter: four calls return -1, -1, 3, -1, since the count
    /// keeps rising and is not reset here. counter must be non-null.
    /// </summary>
    public int TrackConsecutiveAchievements(string metricKey, ConsecutiveAchievement[] cAchievements, Dictionary<string, int> counter)
    /// <summary>
    /// For consecutive achievements, keeps track of progress and returns the achievement that
    /// has just been earned (or -1)
    /// </summary>
    /// <param name="metricKey"></param>
    /// <param name="cAchievements"></param>
    /// <param name="counter"></param>
    /// <returns></returns>
    {
        int i = 0;

        if (counter.ContainsKey(metricKey))
        {
            counter[metricKey]++;   // increase number of times you've earned this

            for (i = 0; i < cAchievements.Length; i++)
            {
                if (cAchievements[i].MetricKey == metricKey && cAchievements[i].MetricQty == counter[metricKey])
                {
                    // we've hit an ach
                    return cAchievements[i].MetricQty;
                }
            }
            // we haven't hit an ach
            return -1;
        }
        // we havent earned this ach before
        counter.Add(metricKey, 1);

        // Same search against the freshly stored count of 1, so an entry with MetricQty 1 fires on
        // first sight.
        for (i = 0; i < cAchievements.Length; i++)
        {
            if (cAchievements[i].MetricKey == metricKey && cAchievements[i].MetricQty == counter[metricKey])
            {
                // we've hit first ach
                return cAchievements[i].MetricQty;
            }
        }
        // we haven't earned first ach yet
        return -1;
    }

    public void UpdateCompletedAchievement(Achievement ach)
    {
        // Matches both Metric and MetricQuantity, so tiers of one metric with different targets
        // are told apart; only the first match is marked.
        TrackedAchievement completedAch = displayAchs.Find(ta => ta.TrackedAchievementObj.Metric == ach.Metric && ta.TrackedAchievementObj.MetricQuantity == ach.MetricQuantity);
        if (completedAch != null)
        {
            completedAch.TrackedAchievementObj.Status = (int)AchievementStatus.Complete;
        }
        else
        {
            Logger.LogError("SbAchievementsTracker.UpdateCompletedAchievement - achievement not found:" + ach.Title + "(" + ach.Metric + ")", Logger.Channel.ACHIEVEMENTS);
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so later clears and adds change what the caller holds.
    /// </summary>
    public List<TrackedAchievement> GetDisplayAchs()
    {
        return displayAchs;
    }

    public bool CheckIfAchIsIncomplete(string achievementMetric)
    {
        // First, check if it is in display AchList
        try
        {
            // True only if an entry with this metric exists and is still Incomplete; a missing
            // entry and a completed one both give false and the same warning.
            TrackedAchievement ach = displayAchs.Find(a => a.TrackedAchievementObj.Metric == achievementMetric && a.TrackedAchievementObj.Status == (int)AchievementStatus.Incomplete);
            if (ach == null) { Logger.LogWarning("DAILY NOT ACTIVE or COMPLETED: " + achievementMetric, Logger.Channel.ACHIEVEMENTS); }
            return ach != null;
        }
        catch
        {
            // Achievement is not in displayAchList
            Logger.LogWarning("SBAchievementTracker.CheckIfSummaryAchIsIncomplete: " + achievementMetric + " - achievement not in summary", Logger.Channel.ACHIEVEMENTS);
            // Any exception during the search is logged and reported as not incomplete.
            return false;
        }
    }

    public bool AchievementIsCompleted(string achievementMetric)
    {
        try
        {
            // Looks only at the first entry with this metric, ignoring MetricQuantity, so a
            // completed later tier is not seen if an earlier tier is listed first.
            TrackedAchievement summaryAch = displayAchs.Find(a => a.TrackedAchievementObj.Metric == achievementMetric);
            if (summaryAch != null && summaryAch.TrackedAchievementObj.Status == (int)AchievementStatus.Complete)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch
        {
            Logger.LogError("SBAchievementsTracker.AchievementIsCompleted error checking for achievement completion: " + achievementMetric, Logger.Channel.ACHIEVEMENTS);
            return false;
        }
    }

}

/// <summary>
/// Pairs a metric key with the count at which TrackConsecutiveAchievements reports it.
/// </summary>
public class ConsecutiveAchievement
{
    /// <summary>
    /// Used to create object that checks if two events have happened one right after another
    /// so that you can call an achievement at the right time
    /// </summary>
    public string MetricKey = string.Empty;
    public int MetricQty;

    public ConsecutiveAchievement(string metricKey, int metricQty)
    {
        MetricKey = metricKey;
        MetricQty = metricQty;
    }
}

public class TrackedAchievement
{
    /// <summary>
    /// Keeps track of all achievements that have been earned since this object was initialized
    /// </summary>
    public Achievement TrackedAchievementObj;
    /// <summary>
    /// Taken from the constructor's qty; the tracker's own callers pass 0.
    /// </summary>
    public int TrackingCounter;

    public TrackedAchievement(Achievement achievement, int qty)
    {
        TrackedAchievementObj = achievement;
        TrackingCounter = qty;
    }
}
