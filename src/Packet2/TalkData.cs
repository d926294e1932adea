/*
 * A talk message holding the speaker's user index, thumbnail and name, the message text and its
 * registration time.
 */
namespace Packet2
{
	public class TalkData : Result
	{
		public char u = 'R';
		public TalkData(){}

		public long user_talk_index { get; set; }

		public int user_index { get; set; }

		public int talk_index { get; set; }

		public int say_user_index { get; set; }

		public int thumbnail { get; set; }

		public string name { get; set; }

		public string text { get; set; }

		public string register_time { get; set; }
	}
}
