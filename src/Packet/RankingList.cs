/*
 * Ranking replies: RankingList wraps a list of per-player RankingData rows, each with scores, win
 * and battle counts and rank, and RankingInfo gives a ranking's index with its remaining time in
 * seconds alongside an expiry time.
 */
using System.Collections.Generic;

namespace Packet
{
	public class RankingList : Result
	{
		/// <summary>
		/// Initialised empty so a freshly constructed list has no rows instead of null.
		/// </summary>
		public List<RankingData> data = new List<RankingData>();
	}

	public class RankingData
	{
		public int battle_score { get; set; }
		public int defeat_count { get; set; }
		public int defense_count { get; set; }
		public int guild_index { get; set; }
		public string last_update_time { get; set; }
		public int match_score { get; set; }
		public string name { get; set; }
		public int offense_count { get; set; }
		public int rank { get; set; }
		public int percent_rank { get; set; }
		public int ranking_index { get; set; }
		public string register_time { get; set; }
		public int row_num { get; set; }
		public int thumbnail { get; set; }
		public int user_index { get; set; }
		public int user_ranking_index { get; set; }
		public int victory_count { get; set; }
	}

	public class RankingInfo : Result
	{
		public int ranking_index { get; set; }
		public int remaining_time_second { get; set; }
		public System.DateTime expireDateTime { get; set; }
	}
}
