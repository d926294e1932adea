/*
 * Effect row keyed by character_effect_index, with name, attach_parts and effect_type.
 */
namespace Model
{
    public class CharacterEffectData
    {
        public int character_effect_index {get;set;}
        public string name {get;set;}
        public int attach_parts {get;set;}
        public int effect_type {get;set;}
    }
}
