/*
 * A score index paired with its score value.
 */
namespace Packet2
{
	public class ScoreData : Result
	{
		public char u = 'R';
		public ScoreData(){}

		public int score_index { get; set; }

		public int score { get; set; }
	}
}
