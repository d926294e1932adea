/*
 * Weather row keyed by weather_index with two effect-set indexes, a battle effect set, a name and
 * text.
 */
namespace Model
{
    public class WeatherData
    { 
        public int weather_index {get;set;}
        public int effect_set_index {get;set;}
        public int effect_set_index2 {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public int battle_effect_set_index {get;set;}
    }
}
