/*
 * Tells whether server maintenance is on and its start and end times as strings.
 */
namespace Packet2
{
	public class ServerCheckData
	{
		public ServerCheckData(){}

		public bool is_server_check { get; set; }

		public string start_datetime { get; set; }

		public string end_datetime { get; set; }
	}
}
