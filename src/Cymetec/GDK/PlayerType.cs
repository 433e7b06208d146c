/*
 * Player kinds: Human is 0, followed by Robot (1) and SuperNatural (2).
 */
namespace Cymetec.GDK
{
    public enum PlayerType
    {
        Human = 0,
        Robot,
        SuperNatural
    }
}
