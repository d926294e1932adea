/*
 * Static item definition keyed by item_index and chained by next_item_index. It carries type,
 * property, category and other classification indexes, limits, base stats, four ability slots,
 * enchant values and a character_set_index. rarity and enchant_ability_prob are the only floats,
 * and register_time is a string.
 */
namespace Model
{
    public class ItemData
    {
        public int item_index {get;set;}
        public int next_item_index {get;set;}
        public int item_type_index {get;set;}
        public int item_property_index {get;set;}
        public int category_index {get;set;}
        public int group_index {get;set;}
        public int grade_index {get;set;}
        public int race_index {get;set;}
        public int job_index {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public int max_quantity {get;set;}
        public int max_level {get;set;}
        public int max_awake {get;set;}
        public int cost {get;set;}
        public float rarity {get;set;}
        public int reward_set {get;set;}
        public int damage {get;set;}
        public int defense {get;set;}
        public int speed {get;set;}
        public int dexterity {get;set;}
        public int health {get;set;}
        /// <summary>
        /// Each abilityN sits beside an abilityN_required_level property declared below.
        /// </summary>
        public int ability1 {get;set;}
        public int ability2 {get;set;}
        public int ability3 {get;set;}
        public int ability4 {get;set;}
        public int ability1_required_level {get;set;}
        public int ability2_required_level {get;set;}
        public int ability3_required_level {get;set;}
        public int ability4_required_level {get;set;}
        public int effect_set_index {get;set;}
        public int enchant_exp {get;set;}
        public int enchant_soul {get;set;}
        public float enchant_ability_prob {get;set;}
        /// <summary>
        /// Kept as text; no date parsing happens here.
        /// </summary>
        public string register_time {get;set;}
        public int character_set_index {get;set;}
    }
}
