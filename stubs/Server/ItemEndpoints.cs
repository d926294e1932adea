// Game-server stand-in: one owned item's row (/ItemData), the card lock (/ItemLock) and the shop rows the inventory and
// the mailbox fetch again after a card draw (/ShopItemList).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class ItemEndpoints
    {
        const string NoItem = "NOT_FOUND_ITEM";

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/ItemData"] = ItemData;
            r["/ItemLock"] = ItemLock;
            r["/ShopItemList"] = ShopItemList;
        }

        /// <summary>Packet2.ShopItemData rows, as /Enter sends them.</summary>
        static Reply ShopItemList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(ShopEndpoints.Rows(c, u));
        }

        /// <summary>Packet2.ItemData of user_item_index: the user's, else another user's (a card seen in their team).</summary>
        static Reply ItemData(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_item_index"), out long index);
            var it = u.item.FirstOrDefault(i => i.user_item_index == index)
                ?? c.Store.users.SelectMany(o => o.item).FirstOrDefault(i => i.user_item_index == index);
            return it == null ? Reply.Fail(NoItem) : Reply.Ok(it, it.user_item_index);
        }

        /// <summary>Locks (is_lock 1) or unlocks (0) one of the user's cards; a locked card is no material.</summary>
        static Reply ItemLock(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_item_index"), out long index);
            int.TryParse(c.Param("is_lock"), out int locked);
            var it = u.item.FirstOrDefault(i => i.user_item_index == index);
            if (it == null || Tables.Int(c.Tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == it.item_index), "item_type_index") != 1)
                return Reply.Fail(NoItem);
            it.is_lock = locked > 0 ? 1 : 0;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + (it.is_lock > 0 ? " locks" : " unlocks") + " card " + index);
            return Reply.Ok(null, index);
        }
    }
}
