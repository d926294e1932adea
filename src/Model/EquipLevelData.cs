/*
 * Same shape as CardLevelData: level_index and next_exp, both integers.
 */
namespace Model
{
    public class EquipLevelData
    {
        public int level_index {get;set;}
        public int next_exp {get;set;}
    }
}
