/*
 * Scenario row keyed by scenario_index and chained by next_scenario_index, with reward_set, an
 * event condition index and value, enable_skip, a raw JSON begin condition, entry text, bgm_name
 * and number.
 */
namespace Model
{
    public class ScenarioData
    {
        public int scenario_index {get;set;}
        public int next_scenario_index {get;set;}
        public string name {get;set;}
        public int reward_set {get;set;}
        public int event_condition_index {get;set;}
        public int event_condition_value {get;set;}
        public int enable_skip {get;set;}
        public string begin_trigger_condition_json {get;set;}
        public string entry_condition_text {get;set;}
        public string bgm_name {get;set;}
        public int number {get;set;}
    }
}
