/*
 * Team row keyed by team_index that pairs intro, victory and defeat texts, each with a
 * representative item index.
 */
namespace Model
{
    public class TeamData
    {
        public int team_index {get;set;}
        public string name {get;set;}
        public int intro_repr_item_index {get;set;}
        public string intro_text {get;set;}
        public int victory_repr_item_index {get;set;}
        public string victory_text {get;set;}
        public int defeat_repr_item_index {get;set;}
        public string defeat_text {get;set;}
    }
}
