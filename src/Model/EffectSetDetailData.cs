/*
 * Detail row linking an effect_set_index to an effect_index, with priority and a float factor.
 */
namespace Model
{
    public class EffectSetDetailData
    {
        public int index {get;set;}
        public int effect_set_index {get;set;}
        public int priority {get;set;}
        public int effect_index {get;set;}
        public float factor {get;set;}
    }
}
