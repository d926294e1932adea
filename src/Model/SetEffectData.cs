/*
 * Links a set_index to an effect_index under set_effect_index.
 */
namespace Model
{
    public class SetEffectData
    {
        public int set_effect_index {get;set;}
        public int set_index {get;set;}
        public int effect_index;
    }
}
