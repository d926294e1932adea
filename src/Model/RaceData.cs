/*
 * Race row: race_index with a name and text.
 */
namespace Model
{
    public class RaceData
    {
        public int race_index {get;set;}
        public string name {get;set;}
        public string text {get;set;}
    }
}
