/*
 * Collection row with a float prob, reward_set and rarity, chained through next_collection_index.
 */
namespace Model
{
    public class CollectionData
    {
        public int collection_index {get;set;}
        public float prob {get;set;}
        public string name {get;set;}
        public string text {get;set;}
        public int reward_set {get;set;}
        public int rarity {get;set;}
        public int next_collection_index {get;set;}
    }
}
