// Game-server stand-in: the options popup's notification settings (/UserConfigModify) and the profile thumbnail.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public static class OptionEndpoints
    {
        // Packet2.Config's fields.
        static readonly string[] Fields = { "battle", "operate", "from_support", "friend", "training", "tp", "support", "ap", "notice" };

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/UserConfigModify"] = UserConfigModify;
            r["/UserThumbnailModify"] = UserThumbnailModify;
        }

        /// <summary>Stores each Packet2.Config field sent (0 or 1) in the user's config, the others kept.</summary>
        static Reply UserConfigModify(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var config = string.IsNullOrEmpty(u.data.config) ? new Dictionary<string, int>()
                : JsonSerializer.Deserialize<Dictionary<string, int>>(u.data.config);
            foreach (string f in Fields)
                if (int.TryParse(c.Param(f), out int v)) config[f] = v > 0 ? 1 : 0;
            u.data.config = JsonSerializer.Serialize(config);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " config " + u.data.config);
            return Reply.Ok();
        }

        /// <summary>The profile thumbnail: a card (item_index) the user owns.</summary>
        static Reply UserThumbnailModify(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("item_index"), out int item);
            bool card = Tables.Int(c.Tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == item), "item_type_index") == 1;
            if (!card || !u.item.Any(it => it.item_index == item)) return Reply.Fail("NOT_FOUND_ITEM");
            u.data.thumbnail = item;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " thumbnail " + item);
            return Reply.Ok();
        }
    }
}
