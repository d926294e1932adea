/*
 * Map row: map_index with its text.
 */
namespace Model
{
    public class MapData
    {
        public int map_index {get;set;}
        public string text {get;set;}
    }
}
