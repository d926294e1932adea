/*
 * Records which ranking reward grade a user got and when it was received.
 */
namespace Packet2
{
	public class RankingRewardData : Result
	{
		public RankingRewardData(){}

		public int ranking_index { get; set; }
	
		public int user_index { get; set; }
	
		public int grade { get; set; }

		public string received_time { get; set; }
	}
}
