/*
 * Row found by Cache.TravelEvent.GetData through travel_event_index, so several rows can share one
 * travel event; index is a separate property that the lookup ignores.
 */
namespace Model
{
    public class TravelEventData
    {
        public int index {get;set;}
        public int travel_event_index {get;set;}
        public int event_index {get;set;}
        public float prob {get;set;}
        public int reward_set {get;set;}
        public int team_index {get;set;} 
        public int victory_reward_set {get;set;} 
        public int victory_reward_set2 {get;set;} 
    }
}
