/*
 * A named integer statistic whose aggregation method and condition are stored as ints.
 */
namespace Cymetec.GDK {
	public class CustomStatistic
	{
		public string Name = NAME;
		public int Value = VALUE;
		public int AggregationMethod;
		public int Condition = 2;

		const string NAME = "none";
		const int VALUE = 0;


		public CustomStatistic()
		{
		}


		/// <summary>
		/// The enum arguments are cast to int to fill the int fields.
		/// </summary>
		public CustomStatistic(string name, int value, Cymetec.GDK.AggregationMethodEnum aggregationMethod, Cymetec.GDK.ConditionEnum condition)
		{
			Name = name;
			Value = value;
			AggregationMethod = (int)aggregationMethod;
			Condition = (int)condition;
		}
	}
}
