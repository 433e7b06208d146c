/*
 * Achievement scopes. Unknown is zero, so an unset value reads as Unknown.
 */
namespace Cymetec.GDK
{
    public enum AchievementScope
    {
        Unknown,
        Default,
        Daily
    }
}
