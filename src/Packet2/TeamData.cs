/*
 * Places one item in a team slot by user, team, item indexes and position.
 */
namespace Packet2
{
	public class TeamData : Result
	{
		public char u = 'R';
		public TeamData(){}

		public int user_index;

		public int team_index;
		
		public long system_item_index;

		public long user_item_index;
		
		public int item_index;
		
		public int position;
		
		public string register_time;
	}
}
