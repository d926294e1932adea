// Game-server stand-in: the shop rows sent with /Enter, and /RequestCashItem (refused: nothing is paid here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class ShopEndpoints
    {
        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/RequestCashItem"] = RequestCashItem;
        }

        /// <summary>
        /// Packet2.ShopItemData rows: one per consumable (item_type_index 2) of Xml_Item, shop item
        /// index = item index, category ITEM (3), priced in gold at the row's cost.
        /// </summary>
        public static List<object> Rows(Ctx c, UserState u)
        {
            return c.Tables.Rows("Xml_Item").Where(r => Tables.Int(r, "item_type_index") == 2).Select(r => (object)new
            {
                shop_item_index = Tables.Int(r, "item_index"),
                shop_category_index = 3,
                item_index = Tables.Int(r, "item_index"),
                quantity_unit = 1,
                available = true,
                is_usable = u.data.gold >= Tables.Int(r, "cost"),
                price = Tables.Int(r, "cost"),
                number = 1,
            }).ToList();
        }

        /// <summary>A store purchase to deliver: refused, since no payment can be checked here.</summary>
        static Reply RequestCashItem(Ctx c)
        {
            string itemId = c.Param("item_id") ?? "";
            bool known = c.Tables.Rows("Xml_BillingItem").Any(r => Tables.Str(r, "item_id") == itemId);
            Console.WriteLine("[server] purchase of '" + itemId + "' (store " + c.Param("store") + ") not delivered: nothing is paid here");
            return Reply.Fail(known ? Reasons.NotPaid : Reasons.UnknownProduct);
        }
    }
}
