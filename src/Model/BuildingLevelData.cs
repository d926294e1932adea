/*
 * Per-level building row linked to a building by building_index and ordered by level; every field
 * is an integer except extend_trigger_condition_json, which is a raw string.
 */
namespace Model
{
    public class BuildingLevelData
    {
        public int building_level_index {get;set;}
        public int building_index {get;set;}
        public int level {get;set;}
        public int next_dur {get;set;}
        public int required_city_score {get;set;}
        public string extend_trigger_condition_json {get;set;}
        public int phase {get;set;}
        public int damage {get;set;}
        public int defense {get;set;}
        public int speed {get;set;}
        public int dexterity {get;set;}
        public int max_health {get;set;}
        public int max_point {get;set;}
        public int max_cost {get;set;}
        public int operate_index {get;set;}
        public int add_dur {get;set;}
        public int price {get;set;}
        public int max_collapse {get;set;}
        public int score {get;set;}
        /// <summary>
        /// The cannon_ fields form a second stat group beside phase, damage, dexterity and defense.
        /// </summary>
        public int cannon_phase {get;set;}
        public int cannon_damage {get;set;}
        public int cannon_dexterity {get;set;}
        public int cannon_defense {get;set;}
        public int repair_item_index {get;set;}
        public int repair_quantity {get;set;}
    }
}
