/*
 * Item and quantity granted for a special_shop_item_index.
 */
namespace Model
{
    public class SpecialShopRewardData
    {
        public int special_shop_item_index {get;set;}
        public int item_index {get;set;}
        public int quantity {get;set;}
    }
}
