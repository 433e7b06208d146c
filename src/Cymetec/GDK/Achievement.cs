using System;
using System.Linq;

using JsonFx.Json;

namespace Cymetec.GDK
{
    /// <summary>
    /// Enum containing possible achievement status values
    /// </summary>
    public enum AchievementStatusEnum 
    {        
        NA = 0,        
        Incomplete = 1,        
        Completed = 2,        
        Collected = 3,
        Expiring = 4
    };
    
    /// <summary>
    /// Enum containing possible achievement scope values
    /// </summary>
    public enum AchievementScopeEnum 
    {        
        NA = 0,        
        Single = 1,        
        Daily = 2,
        Tournament = 3
    };
    
    /// <summary>
    /// Enum containing possible achievement reward values
    /// </summary>
    public enum AchievementRewardEnum 
    {
        NA = 0,        
        NoReward = 1,        
        ScoreCoin = 2,        
        InventoryItem = 3
    };

    /// <summary>
    /// Specific achievement object
    /// </summary>
    public class Achievement
    {
        public int Id;
        public string Title = string.Empty;
        public string Metric = string.Empty;

		/// <summary>
		/// Must be at least 1, and MetricProgress must stay between 0 and this value, for the
		/// manager's validation to pass.
		/// </summary>
		public int MetricQuantity; //Total number of tasks that need to be completed
		
        public int MetricProgress;
        public int Status;
        public int RewardType;
        public int RewardCommodityId;
        
		public int Order;
		
        public int CoinPrice;
        public string ValidTo = string.Empty;
		
		public int RewardQuantity; //Reward given on each achievement
		
		/// <summary>
		/// Scope of the achievement, some achievements can be repeated over multiple games
		/// IE Shoot 10 Firebirds, it would take two games of 5 Firebirds to complete. Each game would
		/// register as an achievement of scope single
		/// </summary>
        public int Scope = (int)AchievementScopeEnum.Single;
		
		public string InternalMetric = string.Empty;
		
        /// <summary>
        /// Currently only used for IAP purchases. Contains sku, which represents the type of commodity
        /// the user will receive when completed, and any other meta data required to identify the achievement.
        /// </summary>
        public string Metadata = string.Empty;

        /// <summary>
        /// Parses the string from the backend and returns a valid date.
        /// From the backend: ValidTo = "/Date(1358437937957)/";
        /// </summary>
        /// <param name="s">Backend string/format with "/Date(MSECS)/" msecs after 1970.</param>
        /// <returns>Returns a valid date.</returns>
        private static DateTime GetDateFromString(string s)
        {
            // IndexOf returns -1 when "(" is missing, so start_pos is 0 then, not negative; the
            // end-after-start check below catches most bad strings.
            int start_pos = s.IndexOf("(")+1;
            // A "+" suffix, such as a time zone offset, ends the number early:
            // "/Date(1349297175073+0100)/" reads only 1349297175073.
            int end_pos = (s.IndexOf("+") >= 0)?(s.IndexOf("+")):(s.IndexOf(")"));
            
            // Parse failures fall back to DateTime.Now in local time, not UTC, so the ToLocalTime
            // call on that result leaves it unchanged.
            if (start_pos < 0 || end_pos < 0 || end_pos <= start_pos)
            {
                UnityEngine.Debug.LogError("AchievementV4: GetValidToDate: bad ValidToString string " + s);
                return DateTime.Now;
            }

            string datestring = s.Substring(start_pos, end_pos - start_pos);
            
            long num = 0;

            if (!Int64.TryParse(datestring, out num))
            {
                UnityEngine.Debug.LogError("AchievementV4: GetValidToDate: bad ValidToString string " + s);
                return DateTime.Now;
            }

            // Milliseconds are counted from the Unix epoch in UTC; for example, 86400000 gives 2
            // January 1970, 00:00 UTC.
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            date = date.AddMilliseconds(num);

            return date;
        }

        public static void TestDateConversion()
        {
            // Exercises the "+" branch and text around the number; it only logs, with no
            // assertion.
            string test_string = "asdfafdDate(1349297175073+123124)adsfadfs";

            string date1 = DateTime.Now.ToString();
            string date2 = GetDateFromString(test_string).ToString();

            UnityEngine.Debug.Log(string.Format("Now: {0} \n Conversion: {1}", date1, date2));
        }

        /// <summary>
        /// Used in UI code, converts the backend date string to a date time object in
        /// local time
        /// </summary>
        /// <returns>Date/time in local time.</returns>
        public DateTime ValidToDateInLocalTime()
        {
            return GetDateFromString(ValidTo).ToLocalTime();
        }

        /// <summary>
        /// These fields are for UI only and are left out of JSON, so they never reach or come from
        /// the core.
        /// </summary>
        [JsonIgnore]
        public bool isDaily;
        [JsonIgnore]
        public int coinReward;
        [JsonIgnore]
        public int minutesRemaining = 24*60;

        public void LogAchievement()
        {
            Logger.Log("LogAchievement\n\nId:" + Id +
                  "\nTitle:" + Title +
                  "\nMetric:" + Metric +
                  "\nMetricQuantity:" + MetricQuantity +
                  "\nMetricProgress:" + MetricProgress +
                  "\nStatus:" + Status +            
                  "\nRewardType:" + RewardType +
                  "\nRewardCommodityId:" + RewardCommodityId +
                  "\nValidTo:" + ValidTo +
                  "\nInternalMetric:" + InternalMetric +
                  "\nOrder:" + Order +
                  "\nCoinPrice:" + CoinPrice +
                  "\nScope:" + Scope +
                  "\nRewardQuantity:" + RewardQuantity +
                  "\nMetadata:" + Metadata +
                  "\n",
                  Logger.Channel.ACHIEVEMENTS);
        }
        
        /// <summary>
        /// Assumes the most general method of comparison. Compares all obtained fields.
        /// </summary>
        /// <param name="a2">The second achievement to compare to this one.</param>
        /// <returns>True if all obtained fields are the same, false otherwise.</returns>
        public bool IsTheSameAs(Achievement a2)
        {
            // ValidTo, Order, CoinPrice, Scope, InternalMetric and RewardCommodityId are not
            // compared.
            return (Id == a2.Id) &&
                   (Title == a2.Title) &&
                   (Metric == a2.Metric) &&
                   (MetricQuantity == a2.MetricQuantity) &&
                   (MetricProgress == a2.MetricProgress) &&
                   (Status == a2.Status) &&
                   (RewardType == a2.RewardType) &&
                   (RewardQuantity == a2.RewardQuantity) &&
                   (Metadata == a2.Metadata);
        }
    }
}
