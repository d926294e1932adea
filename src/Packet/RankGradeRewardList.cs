/*
 * Grade reward records for rankings, counting unclaimed rewards and finding a row by grade number.
 */
using System.Collections.Generic;

namespace Packet
{
	public class RankGradeRewardList : Result
	{
		public List<RankGradeRewardData> data = new List<RankGradeRewardData>();

		public RankGradeRewardList()
		{
			data = new List<RankGradeRewardData>();
		}

		/// <summary>
		/// A row counts as receivable when complete_time is null or empty; a null list gives 0.
		/// </summary>
		public int receivableRewardCount => data != null ? data.FindAll(recieveData => string.IsNullOrEmpty(recieveData.complete_time)).Count : 0;

		public RankGradeRewardData GetData(int rankGradIndex)
		{
			// Converts the grade number to its RankGradeEnum member name and returns the first row
			// whose section equals it exactly, or null when none does.
			return data.Find(rewardData => System.Enum.GetName(typeof(RankGradeEnum), rankGradIndex).Equals(rewardData.section));
		}
	}

	public class RankGradeRewardData
	{
		public int user_complete_index { get; set; }
		public string complete_time { get; set; }
		public int user_index { get; set; }
		public string register_time { get; set; }
		public string section { get; set; }
	}
}
