/*
 * Level states. Locked is zero, the default for an unset value.
 */
namespace Cymetec.GDK
{
    public enum LevelStatusEnum
    {
        Locked,
        Unlocked,
        Started,
        Complete,
        Restarted
    }
}
