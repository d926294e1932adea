/*
 * Training row keyed by training_index with training_second, reward_set, reward_exp, gold, a
 * building level limit, a shop item, and two trigger conditions kept as raw JSON strings.
 */
namespace Model
{
    public class TrainingData
    {
        public int training_index {get;set;}
        public string name {get;set;}
        public int training_second {get;set;}
        public int reward_set {get;set;}
        public int building_level_limit {get;set;}
        public int ref_score_index {get;set;}
        public string training_trigger_condition_json {get;set;}
        public string view_trigger_condition_json {get;set;}
        public int buy_shop_item_index {get;set;}
        public int gold {get;set;}
        public int reward_exp {get;set;}
    }
}
