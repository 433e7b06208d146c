/*
 * Map states: Locked (0, the default), then Unlocked and Complete.
 */
namespace Cymetec.GDK
{
    public enum MapStatusEnum
    {
        Locked,
        Unlocked,
        Complete
    }
}
