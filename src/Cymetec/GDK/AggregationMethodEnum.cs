/*
 * Ways to combine values: Add, Min and Max (0 to 2), with the MIN and MAX members (-1 and 3) just
 * outside.
 */
namespace Cymetec.GDK
{
    public enum AggregationMethodEnum {
		MIN_AGGREGATION_METHOD = -1,
		Add = 0,
		Min = 1,
		Max = 2,
        MAX_AGGREGATION_METHOD = 3,
    }
}
