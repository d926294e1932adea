/*
 * Scenario character row with a base texture field and three face texture fields, all integers.
 */
namespace Model
{
    public class ScenarioCharacterData
    {
        public int scenario_character_index {get;set;}
        public int base_texture_name {get;set;}
        public int face1_texture_name {get;set;}
        public int face2_texture_name {get;set;}
        public int face3_texture_name {get;set;}
    }
}
