/*
 * Stage row within a map area, keyed by map_area_detail_index and linked to map_area_index, with
 * next_map_area_detail_index chaining stages. It holds entry requirements, find targets, a boss
 * team, three gold rating rewards, two completion reward sets and a travel_event_index, the same
 * key Cache.TravelEvent.GetData searches.
 */
namespace Model
{
    public class MapAreaDetailData
    {
        public int map_area_detail_index {get;set;}
        public int map_area_index {get;set;}
        public int next_map_area_detail_index {get;set;}
        public int mode {get;set;}
        public int rank {get;set;}
        public int need_tp {get;set;}
        public int need_hunter_post_level {get;set;}
        public int exp {get;set;}
        public int field_index {get;set;}
        public int find_piece_item_index {get;set;}
        public int find_boss_item_index {get;set;}
        public int find_monster_count {get;set;}
        public int boss_team_index {get;set;}
        public int rating_reward_gold {get;set;}
        public int rating_reward_gold2 {get;set;}
        public int rating_reward_gold3 {get;set;}
        public int complete_reward_set {get;set;}
        public int complete_reward_set2 {get;set;}
        public int travel_event_index {get;set;}
        public string entry_condition_text {get;set;}
    }
}
