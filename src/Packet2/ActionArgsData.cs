/*
 * Property bag for the arguments of a user action: a name plus integer ids, counts, scores and a
 * response value, with no behaviour of its own.
 */
namespace Packet2
{
	/// <summary>ActionArgs
	/// </summary>
	public class ActionArgsData
	{
		public ActionArgsData()
		{

		}

        public int thumbnail { get; set; }

        public string name { get; set; }

        public int victory { get; set; }

        public int item_index { get; set; }

        public int quantity { get; set; }

        public int attack_battle_score { get; set; }

        public int defense_battle_score { get; set; }

        public int response { get; set; }

    }
}
