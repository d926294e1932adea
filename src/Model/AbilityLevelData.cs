/*
 * Row of the ability-level table; Cache.AbilityLevel.GetData finds rows by ability_level_index.
 */
namespace Model
{
    public class AbilityLevelData
    {
        public int ability_level_index {get;set;}
        public int ability_index {get;set;}
        public int ability_property_index {get;set;}
        public int motion {get;set;}
        public int effect_set_index {get;set;}
        public int critical_prob {get;set;}
        public int extra_prob {get;set;}
        public int extra_prev_effect_set_index {get;set;}
        public int extra_next_effect_set_index {get;set;}
        public int level {get;set;}
        /// <summary>
        /// name and text are overwritten by Cache.AbilityLevel.Initialize with localized strings
        /// keyed "N"+ability_index and "T"+ability_level_index, so values from the XML do not
        /// survive loading.
        /// </summary>
        public string name {get;set;}
        public string text {get;set;}
        public int internal_ability1 {get;set;}
        public int internal_ability2 {get;set;}
        public int internal_ability3 {get;set;}
        public int next_ability {get;set;}
        public int rank {get;set;}
        public int start_turn_count {get;set;}
        public int delay_turn_count {get;set;}
    }
}
