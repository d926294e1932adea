/*
 * Character set row keyed by character_set_index that points to a model through
 * character_model_index and holds fifteen numbered animation slots, animation1 to animation15,
 * each a separate integer property rather than a list.
 */
namespace Model
{
    public class CharacterSetData
    {
        public int character_set_index {get;set;}
        public string name {get;set;}
        public int motion {get;set;}
        public int character_model_index {get;set;}
        public int animation1 {get;set;}
        public int animation2 {get;set;}
        public int animation3 {get;set;}
        public int animation4 {get;set;}
        public int animation5 {get;set;}
        public int animation6 {get;set;}
        public int animation7 {get;set;}
        public int animation8 {get;set;}
        public int animation9 {get;set;}
        public int animation10 {get;set;}
        public int animation11 {get;set;}
        public int animation12 {get;set;}
        public int animation13 {get;set;}
        public int animation14 {get;set;}
        public int animation15 {get;set;}
    }
}
