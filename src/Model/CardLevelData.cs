/*
 * Two integers: a level_index and its next_exp value.
 */
namespace Model
{
    public class CardLevelData
    {
        public int level_index {get;set;}
        public int next_exp {get;set;}
    }
}
