/*
 * A user's ticket count with its begin, end and registration times.
 */
namespace Packet2
{
	public class TicketData
	{
		public TicketData(){}

		public int user_index { get; set; }

		public int ticket { get; set; }

		public string begin_time { get; set; }

		public string end_time { get; set; }

		public string register_time { get; set; }
	}
}
