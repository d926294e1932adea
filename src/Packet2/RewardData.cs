/*
 * A reward entry made of an index, a value and a float probability.
 */
namespace Packet2
{
	public class RewardData
	{
		public RewardData(){}

		public int index { get; set; }

		public int value { get; set; }

		public float prob { get; set; }
	}
}
