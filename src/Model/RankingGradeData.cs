/*
 * Grade row keyed by grade_index with battle_point, a reward item and a quantity; all six fields
 * are integers.
 */
namespace Model
{
    public class RankingGradeData
    {
        public int grade_index {get;set;}
        public int name {get;set;}
        public int text {get;set;}
        public int battle_point {get;set;}
        public int reward_item_index {get;set;}
        public int reward_quantity {get;set;}
    }
}
