/*
 * Reports an experience change as paired before and after level and value snapshots, with level-up
 * count, amount added and the minimum and maximum bounds for value and level.
 */
namespace Packet2
{
	public class Experience : Result
	{
		public Experience(){}

		public int before_level { get; set; }
		
		public float before_value_per { get; set; }
		
		public int before_base_value { get; set; }
		
		public int before_next_value { get; set; }
		
		public int before_value { get; set; }
		
		public int after_level { get; set; }
		
		public float after_value_per { get; set; }
		
		public int after_base_value { get; set; }
		
		public int after_next_value { get; set; }
		
		public int after_value { get; set; }
		
		public int level_up_count { get; set; }
		
		public int add_value { get; set; }
		
		public int min_value { get; set; }
		
		public int min_level { get; set; }
		
		public int max_value { get; set; }
		
		public int max_level { get; set; }
	}
}
