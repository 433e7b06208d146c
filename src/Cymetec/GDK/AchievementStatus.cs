/*
 * Achievement states in order. Incomplete is zero, the default for an unset value.
 */
namespace Cymetec.GDK
{
    public enum AchievementStatus
    {
        Incomplete,
        ReadyForCompletion,
        Complete
    }
}
