/*
 * Weekly ranking reward table: each row ties a ranking and rank to up to two reward items with
 * their quantities.
 */
using System.Collections.Generic;

namespace Packet
{
	public class RankWeekRewardList : Result
	{
		public List<RankWeekRewardData> data = new List<RankWeekRewardData>();

		public RankWeekRewardList()
		{
			data = new List<RankWeekRewardData>();
		}
	}

	public class RankWeekRewardData
	{
		public int ranking_index { get; set; }
		public int rank { get; set; }
		public int reward_quantity { get; set; }
		public int reward_item_index { get; set; }
		public int reward_quantity2 { get; set; }
		public int reward_item_index2 { get; set; }
	}
}
