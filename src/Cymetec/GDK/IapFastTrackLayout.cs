/*
 * Layout values are 3, 4, 5 and 55, so zero, the default, names no member.
 */
namespace Cymetec.GDK
{
    public enum IapFastTrackLayout
    {
        IapFastTrackLayout3 = 3,
        IapFastTrackLayout4 = 4,
        IapFastTrackLayout5 = 5,
        IapFastTrackLayout5a = 55,
    }
    
}
