/*
 * Battle log reply from the server: the characters involved, the outcome flags, the timeline of
 * actions, and separate reward and spend lists for the offense and defense sides.
 */
using System.Collections.Generic;

namespace Packet
{
	public class BattleLog : Result
	{
		public List<Packet2.CharacterData> character { get; set; }
		public int victory { get; set; }
		public List<TimelineData> timeline { get; set; }
		public List<Packet2.RewardData> offense_reward { get; set; }
		public List<Packet2.RewardData> offense_spend { get; set; }
		public List<Packet2.RewardData> defense_reward { get; set; }
		public List<Packet2.RewardData> defense_spend { get; set; }
		public int collapse { get; set; }
	}
}
