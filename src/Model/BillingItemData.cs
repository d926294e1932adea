/*
 * Billing row mapping an item_index to a string item_id and store_type, plus integer shop_type,
 * ticket, number and icon fields.
 */
namespace Model
{
    public class BillingItemData
    {
        public int item_index {get;set;}
        public string item_id {get;set;}
        public string store_type {get;set;}
        public int shop_type {get;set;}
        public int ticket {get;set;}
        public int number {get;set;}
        public int icon_item_index {get;set;}
    }
}
