/*
 * Effect row: effect_index with a name and text.
 */
namespace Model
{
    public class EffectData
    {
        public int effect_index {get;set;}
        public string name {get;set;}
        public string text {get;set;}
    }
}
