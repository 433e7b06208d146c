/*
 * Unlock requirement kinds are numbered from 1, so zero, the default, names no member.
 */
namespace Cymetec.GDK
{
    public enum MapUnlockRequirementTypeEnum
    {
        Pay = 1,
        CompleteMap = 2,
        CompleteLevel = 3,
        HaveStat = 4
    }
}
