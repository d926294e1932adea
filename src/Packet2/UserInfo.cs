/*
 * Aggregates a user's full state in one response: the UserData record and lists of effects, items,
 * scores, completion and continuation records, actions, mailbox entries, buildings, friends, talk
 * messages, ranking rewards, attendance and tickets. Every member starts as a new empty instance,
 * so code reading a fresh object finds empty lists rather than null. Teams are split into three
 * separate lists, team1 to team3, rather than one keyed collection. attend and annuity share the
 * AttendData type but are kept as separate lists.
 */
namespace Packet2
{
	public class UserInfo : Result
	{
		public UserInfo(){}
		
		public UserData data = new UserData();
		
		public System.Collections.Generic.List<EffectSetData> effect = new System.Collections.Generic.List<EffectSetData>();
		
		public System.Collections.Generic.List<ItemData> item = new System.Collections.Generic.List<ItemData>();
		
		public System.Collections.Generic.List<ScoreData> score = new System.Collections.Generic.List<ScoreData>();
		
		public System.Collections.Generic.List<CompleteData> complete = new System.Collections.Generic.List<CompleteData>();
		
		public System.Collections.Generic.List<ContinueData> continues = new System.Collections.Generic.List<ContinueData>();
		
		public System.Collections.Generic.List<ActionData> action = new System.Collections.Generic.List<ActionData>();
		
		public System.Collections.Generic.List<ItemBoxData> itembox = new System.Collections.Generic.List<ItemBoxData>();
		
		public System.Collections.Generic.List<BuildingData> building = new System.Collections.Generic.List<BuildingData>();
		
		/// <summary>
		/// Each of the three team lists holds the TeamData rows for one team.
		/// </summary>
		public System.Collections.Generic.List<TeamData> team1 = new System.Collections.Generic.List<TeamData>();
		
		public System.Collections.Generic.List<TeamData> team2 = new System.Collections.Generic.List<TeamData>();
		
		public System.Collections.Generic.List<TeamData> team3 = new System.Collections.Generic.List<TeamData>();
		
		public System.Collections.Generic.List<UserData> friend = new System.Collections.Generic.List<UserData>();
		
		public System.Collections.Generic.List<TalkData> talk = new System.Collections.Generic.List<TalkData>();
		
		public System.Collections.Generic.List<RankingRewardData> ranking_reward = new System.Collections.Generic.List<RankingRewardData>();
		
		public System.Collections.Generic.List<AttendData> attend = new System.Collections.Generic.List<AttendData>();
		
		public System.Collections.Generic.List<AttendData> annuity = new System.Collections.Generic.List<AttendData>();
		
		public System.Collections.Generic.List<TicketData> ticket = new System.Collections.Generic.List<TicketData>();
	}
}
