/*
 * Reward row: reward_index with integer count and filter.
 */
namespace Model
{
    public class RewardData
    {
        public int reward_index {get;set;}
        public int count {get;set;}
        public int filter {get;set;}
    }
}
