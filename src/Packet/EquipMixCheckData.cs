/*
 * Server reply for gear fusion, carrying the target item, offered items, gained experience and
 * gold spent.
 */
namespace Packet
{
	public class EquipMixCheckData : Result
	{
		public int mix { get; set; }
		public long user_item_index { get; set; }
		public int add_exp { get; set; }
		public long[] offer_user_item_index_list { get; set; }
		public Experience experience { get; set; }
		public int spend_gold { get; set; }
	}
}
