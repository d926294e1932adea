/*
 * Holds completion records: CompleteData rows with their index, section, argument string and
 * timestamps, and a small argument type with a rating.
 */
namespace Packet2
{
	public class CompleteArgsData
	{
		public CompleteArgsData(){}

		public int rating { get; set; }

		public int b { get; set; }

		public int s { get; set; }

		public int g { get; set; }

		public int p { get; set; }
	}
}

namespace Packet2
{
	public class CompleteData : Result
	{
		/// <summary>
		/// Fields inherited from Result, such as success and error, come along with each record.
		/// </summary>
		public char u = 'R';
		public CompleteData(){}

		public long user_complete_index { get; set; }

		public int user_index { get; set; }
		
		public string section { get; set; }
		
		public int index { get; set; }
		
		public string arguments { get; set; }
		
		public string active_time { get; set; }
		
		public string complete_time { get; set; }
		
		public string response_time { get; set; }
		
		public string update_time { get; set; }
		
		public string register_time { get; set; }
	}
}
