/*
 * Game conditions numbered 0 to 3, with MIN_CONDITION (-1) and MAX_CONDITION (4) just outside that
 * range.
 */
namespace Cymetec.GDK
{
    public enum ConditionEnum
    {
        MIN_CONDITION = -1,
        GameOver = 0,
        GameComplete = 1,
        Win = 2,
        TurnOver = 3,
        MAX_CONDITION = 4,
    }

}
