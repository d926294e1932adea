/*
 * Server reply for a gear fusion step, holding one item index.
 */
namespace Packet
{
	public class EquipMixProcess : Result
	{
		public int item_index { get; set; }
	}
}
