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

        /// <summary>Packet2.ShopItemData rows of the shop catalogue (TrainingShopEndpoints.Catalogue) for the user.</summary>
        public static List<object> Rows(Ctx c, UserState u)
        {
            return TrainingShopEndpoints.Catalogue.Select(s => (object)new
            {
                s.shop_item_index,
                s.shop_category_index,
                s.item_index,
                s.quantity_unit,
                s.cash_item_index,
                s.price,
                available = true,
                is_usable = TrainingShopEndpoints.Usable(u, s),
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
