/*
 * Effect-set row keyed by effect_set_index; all fields are strings except the two integer indexes.
 */
namespace Model
{
    public class EffectSetData
    {
        public int effect_set_index {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public string property {get;set;}
        public string icon {get;set;}
        public string effect {get;set;}
        public string animation_part {get;set;}
        public int character_effect_index {get;set;}
    }
}
