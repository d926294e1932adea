/*
 * Map-area row keyed by map_area_index that links map_index and area_index, with integers b, s, g,
 * p, p_reward_set and max_rating.
 */
namespace Model
{
    public class MapAreaData
    {
        public int map_area_index {get;set;}
        public int map_index {get;set;}
        public int area_index {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public int b {get;set;}
        public int s {get;set;}
        public int g {get;set;}
        public int p {get;set;}
        public int p_reward_set {get;set;}
        public int max_rating {get;set;}
    }
}
