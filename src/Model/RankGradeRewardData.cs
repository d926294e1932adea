/*
 * Reward row keyed by rank_grade_index, with battle_point, a reward item and a quantity.
 */
namespace Model
{
    public class RankGradeRewardData
    {
        public int rank_grade_index {get;set;}
        public int battle_point {get;set;}
        public int reward_item_index {get;set;}
        public int reward_quantity {get;set;}
    }
}
