/*
 * Names a character model by character_model_index and has only two fields.
 */
namespace Model
{
    public class CharacterModelData
    {
        public int character_model_index {get;set;}
        public string name {get;set;}
    }
}
