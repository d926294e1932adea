/*
 * Defines the building support, collection and reward list packets. BuildingSupportList keeps one
 * SupportData list per building kind, and CollectionList wraps CollectionData entries.
 * CollectionReward returns rewards together with a next collection index. CollectionCompleteData
 * reports six piece values with a collection index.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Packet
{
	public class BuildingSupportList : Result
	{
		public BuildingSupportList ()
		{
		}

		/// <summary>
		/// All seven lists share the SupportData type from Packet.cs. Any list the payload omits
		/// stays null.
		/// </summary>
		[DataMember (Name = "hunter_post")]
		public List<SupportData> hunter_post { get; set; }

		[DataMember (Name = "attack_post")]
		public List<SupportData> attack_post { get; set; }

		[DataMember (Name = "defense_post")]
		public List<SupportData> defense_post { get; set; }

		[DataMember (Name = "training_post")]
		public List<SupportData> training_post { get; set; }

		[DataMember (Name = "church")]
		public List<SupportData> church { get; set; }

		[DataMember (Name = "marketplace")]
		public List<SupportData> marketplace { get; set; }

		[DataMember (Name = "pub")]
		public List<SupportData> pub { get; set; }
	}

	public class CollectionList : Result
	{
		public CollectionList ()
		{
		}

		[DataMember (Name = "data")]
		public List<CollectionData> data { get; set; }
	}

	public class CollectionData : Result
	{
		public CollectionData ()
		{
		}

		[DataMember (Name = "user_collection_index")]
		public int user_collection_index { get; set; }

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "collection_index")]
		public int collection_index { get; set; }

		/// <summary>
		/// reward_received_time and complete_time are strings left unparsed; nothing here reads or
		/// checks them.
		/// </summary>
		[DataMember (Name = "reward_received_time")]
		public string reward_received_time { get; set; }

		[DataMember (Name = "complete_time")]
		public string complete_time { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }
	}

	public class CollectionReward : Result
	{
		public CollectionReward ()
		{
		}

		[DataMember (Name = "reward")]
		public List<RewardData> reward { get; set; }

		/// <summary>
		/// The key is read exactly as next_collecion_index is spelled here, so changing the
		/// DataMember Name changes which key is read.
		/// </summary>
		[DataMember (Name = "next_collecion_index")]
		public int next_collecion_index { get; set; }
	}

	public class CollectionCompleteData : Result
	{
		public CollectionCompleteData ()
		{
		}

		[DataMember (Name = "piece1")]
		public int piece1 { get; set; }

		[DataMember (Name = "piece2")]
		public int piece2 { get; set; }

		[DataMember (Name = "piece3")]
		public int piece3 { get; set; }

		[DataMember (Name = "piece4")]
		public int piece4 { get; set; }

		[DataMember (Name = "piece5")]
		public int piece5 { get; set; }

		[DataMember (Name = "piece6")]
		public int piece6 { get; set; }

		[DataMember (Name = "collection_index")]
		public int collection_index { get; set; }
	}

	/// <summary>
	/// A plain list of RewardData, separate from the reward members carried inside other packets.
	/// </summary>
	public class RewardList : Result
	{
		public RewardList ()
		{
		}

		[DataMember (Name = "data")]
		public List<RewardData> data { get; set; }
	}
}
