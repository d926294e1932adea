/*
 * Reward item and quantity for a given pos and rank.
 */
namespace Model
{
    public class RankingRewardData
    {
        public int reward_quantity {get;set;}
        public int reward_item_index {get;set;}
        public int pos {get;set;}
        public int rank {get;set;}
    }
}
