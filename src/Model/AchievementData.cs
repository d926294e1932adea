/*
 * Achievement row made of integer counter and reward fields, plus day_timeout and two trigger
 * fields kept as raw strings.
 */
namespace Model
{
    public class AchievementData
    {
        public int achievement_index {get;set;}
        public int number {get;set;}
        public int use_complete {get;set;}
        public int use_reset_value {get;set;}
        public int auto_hide {get;set;}
        public string day_timeout {get;set;}
        public int ref_score_index {get;set;}
        /// <summary>
        /// trigger_complete_json and trigger_action_json stay unparsed strings; this class does no
        /// JSON handling.
        /// </summary>
        public string trigger_complete_json {get;set;}
        public string trigger_action_json {get;set;}
        public string category {get;set;}
        public string icon {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public int reached_value {get;set;}
        public int reward_item_index {get;set;}
        public int reward_quantity {get;set;}
        public string link {get;set;}
    }
}
