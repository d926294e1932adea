/*
 * Operation row keyed by operate_index with seed level and count, operate_second and
 * expire_second, a reward, five revive_quantity_sl values and complete_quantity, all integers.
 */
namespace Model
{
    public class OperateData
    {
        public int operate_index {get;set;}
        public int seed_level {get;set;}
        public int seed_count {get;set;}
        public int operate_second {get;set;}
        public int expire_second {get;set;}
        public int reward {get;set;}
        public int revive_quantity_sl1 {get;set;}
        public int revive_quantity_sl2 {get;set;}
        public int revive_quantity_sl3 {get;set;}
        public int revive_quantity_sl4 {get;set;}
        public int revive_quantity_sl5 {get;set;}
        public int complete_quantity {get;set;}
    }
}
