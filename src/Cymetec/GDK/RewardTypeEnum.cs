namespace Cymetec.GDK
{
    /// <summary>
    /// Kind of reward an achievement pays, stored as an int in Achievement.RewardType. The values
    /// follow AchievementRewardEnum, which ValidateAchievement checks RewardType against: 0 is
    /// never used because it reads as an unknown reward, and a diamond is paid as an inventory
    /// item (3), named by RewardCommodityId.
    /// </summary>
    public enum RewardTypeEnum
    {
        Diamond = 3
    }
}
