/*
 * Entry of a reward set linking reward_set_index to reward_index, with a value and a float prob.
 */
namespace Model
{
    public class RewardSetData
    {
        public int reward_set_index {get;set;}
        public int reward_index {get;set;}
        public int index {get;set;}
        public int value {get;set;}
        public float prob {get;set;}
    }
}
