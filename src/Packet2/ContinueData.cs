/*
 * Holds timed continuation records. ContinueData carries timestamps as strings alongside their
 * counterparts in seconds, and ContinueArgsData holds an item index, a level and a reward list.
 */
using System.Collections.Generic;

namespace Packet2
{
	public class ContinueArgsData
	{
		public ContinueArgsData(){}

		public long user_item_index { get; set; }

        public List<RewardData> reward { get; set; }

        public int level { get; set; }
	}
}

namespace Packet2
{
	public class ContinueData : Result
	{
		public char u = 'R';
		public ContinueData(){}

		public long user_continue_index { get; set; }

		public int user_index { get; set; }
		
		public string section { get; set; }
		
		public int index { get; set; }
		
		public string arguments { get; set; }
		
		public string begin_time { get; set; }
		
		public string end_time { get; set; }
		
		public string expire_time { get; set; }
		
		public string update_time { get; set; }
		
		public string register_time { get; set; }

		/// <summary>
		/// The second-based fields come paired with the string times, so countdowns can use them
		/// without parsing dates.
		/// </summary>
		public int total_end_time_second { get; set; }

		public int total_expire_time_second { get; set; }

		public int end_time_second { get; set; }

		public int expire_time_second { get; set; }
	}
}
