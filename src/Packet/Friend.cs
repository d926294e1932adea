/*
 * Defines the friend search and friend list packets. FriendSearchList wraps a list of
 * FriendSearchData rows, and FriendList wraps a list of FriendData.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Packet
{
	public class FriendSearchList : Result
	{
		public FriendSearchList ()
		{
		}

		/// <summary>
		/// Null until it is deserialized or assigned, because the constructor does not allocate it.
		/// </summary>
		[DataMember (Name = "data")]
		public List<FriendSearchData> data { get; set; }
	}

	public class FriendSearchData : Result
	{
		public FriendSearchData ()
		{
		}

		[DataMember (Name = "row_num")]
		public int row_num { get; set; }

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "name")]
		public string name { get; set; }

		[DataMember (Name = "country_index")]
		public int country_index { get; set; }

		[DataMember (Name = "thumbnail")]
		public int thumbnail { get; set; }

		[DataMember (Name = "city_index")]
		public int city_index { get; set; }

		[DataMember (Name = "real_name")]
		public string real_name { get; set; }

		/// <summary>
		/// friend_count and max_friend_count arrive as separate ints, and nothing here compares
		/// them or keeps one below the other.
		/// </summary>
		[DataMember (Name = "friend_count")]
		public int friend_count { get; set; }

		[DataMember (Name = "max_friend_count")]
		public int max_friend_count { get; set; }

		[DataMember (Name = "score")]
		public int score { get; set; }
	}

	public class FriendList : Result
	{
		public FriendList ()
		{
		}

		[DataMember (Name = "data")]
		public List<FriendData> data { get; set; }
	}
}
