/*
 * Plain record of seven integer properties tying an ability_index to an effect_id, with sequence,
 * timing and parts_index values.
 */
namespace Model
{
    public class AbilityCharacterEffectData
    {
        public int ability_index {get;set;}
        public int category_index {get;set;}
        public int sequence {get;set;}
        public int look {get;set;}
        public int effect_id {get;set;}
        public int timing {get;set;}
        public int parts_index {get;set;}
    }
}
