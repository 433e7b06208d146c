/*
 * Kinds of achievement reward. Unknown is zero, so an unset value reads as Unknown.
 */
namespace Cymetec.GDK
{
    public enum AchievementRewardType
    {
        Unknown,
        Star,
        Commodity
    }
}
