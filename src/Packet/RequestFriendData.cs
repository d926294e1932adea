/*
 * Friend-request replies: RequestFriendData is one player's request with profile counts and
 * invite, accept and register times, and RequestList holds RequestData rows, which add a request
 * time to CompleteData.
 */
using System.Collections.Generic;

namespace Packet
{
	public class RequestFriendData : Result
	{
		public int index { get; set; }
		public int thumbnail { get; set; }
		public int user_index { get; set; }
		public int guild_index { get; set; }
		public int summon_count { get; set; }
		public int support_count { get; set; }
		public string name { get; set; }
		public string invite { get; set; }
		public string accept_time { get; set; }
		public string register_time { get; set; }
	}

	public class RequestFriendList : Result
	{
		public List<RequestFriendData> data;

		public RequestFriendList()
		{
			// Each list starts empty so a newly constructed list object never holds null.
			data = new List<RequestFriendData>();
		}
	}

	public class RequestData : CompleteData
	{
		public string request_time { get; set; }
	}

	public class RequestList : Result
	{
		public List<RequestData> data;

		public RequestList()
		{
			data = new List<RequestData>();
		}
	}
}
