/*
 * Tournament periods. Unknown is 0 and is the default, though it is listed last.
 */
namespace Cymetec.GDK
{
    public enum TournamentType
    {
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Unknown = 0,
    }
}
