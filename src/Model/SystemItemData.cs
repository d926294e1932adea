/*
 * Item instance row: item_index with its own level, exp, stats, quantity, soul and max_soul,
 * awake, four abilities, four equip slots, team placement, a boss value and register_time.
 */
namespace Model
{
    public class SystemItemData
    {
        /// <summary>
        /// The only long among these records; every other index here is an int.
        /// </summary>
        public long system_item_index {get;set;}
        public int item_index {get;set;}
        public int level {get;set;}
        public int exp {get;set;}
        public int damage {get;set;}
        public int defense {get;set;}
        public int speed {get;set;}
        public int dexterity {get;set;}
        public int health {get;set;}
        public int quantity {get;set;}
        public int soul {get;set;}
        public int max_soul {get;set;}
        public int awake {get;set;}
        public int ability1 {get;set;}
        public int ability2 {get;set;}
        public int ability3 {get;set;}
        public int ability4 {get;set;}
        public int equip1 {get;set;}
        public int equip2 {get;set;}
        public int equip3 {get;set;}
        public int equip4 {get;set;}
        public int team_index {get;set;}
        public int priority {get;set;}
        public int position {get;set;}
        public int boss {get;set;}
        public string register_time {get;set;}
    }
}
