/*
 * Row returned by Cache.Building.GetData, matched on building_index; build_trigger_condition_json
 * stays a raw string, and the rest are display strings and integers.
 */
namespace Model
{
    public class BuildingData
    {
        public int building_index {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public int price {get;set;}
        public int required_city_score {get;set;}
        public string build_trigger_condition_json {get;set;}
        public int score {get;set;}
        public int team_index {get;set;}
        public string operate_name {get;set;}
    }
}
