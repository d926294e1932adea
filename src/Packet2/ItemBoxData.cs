/*
 * A mailbox-style item entry whose public fields give sender, text, item, quantity and expiry,
 * with an expiry countdown in seconds.
 */
namespace Packet2
{
	public class ItemBoxData : Result
	{
		public char u = 'R';

		public long user_item_box_index;

		public int category;

		public string thumbnail;

		public string sender;

		public string text;

		public int user_index;

		public long session_item_index;

		public string received_time;

		public string expire_time;

		public string register_time;

		public int expire_time_second;

		public int item_index;

		public int quantity;

		public ItemBoxData (){}
		}
}
