/*
 * Group row keyed by group_index with eight integer slots, group1 to group8, plus
 * ability_level_index, effect_set_index, scope and display strings.
 */
namespace Model
{
    public class GroupData
    {
        public int group_index {get;set;}
        public int group1 {get;set;}
        public int group2 {get;set;}
        public int group3 {get;set;}
        public int group4 {get;set;}
        public int group5 {get;set;}
        public int group6 {get;set;}
        public int group7 {get;set;}
        public int group8 {get;set;}
        public int ability_level_index {get;set;}
        public int effect_set_index {get;set;}
        public int scope {get;set;}
        public string name {get;set;}
        public string text {get;set;}
    }
}
