/*
 * Pairs a map_area_detail_index with an item_index and has no other fields.
 */
namespace Model
{
    public class AreaMonsterData
    {
        public int map_area_detail_index {get;set;}
        public int item_index {get;set;}
    }
}
