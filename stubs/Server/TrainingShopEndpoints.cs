// Game-server stand-in: the shop catalogue and /ItemBuy, and the training post's slots (/TrainingAdd, /TrainingCancel,
// /TrainingComplete, /TrainingImmediatelyComplete).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// A row of the shop (Packet2.ShopItemData): quantity_unit of item_index for price of cash_item_index (1 gold,
    /// 2 El, 3 coin), or a store product (store) paid outside the game and delivered by /RequestCashItem.
    /// </summary>
    public class ShopItem
    {
        public int shop_item_index, shop_category_index, item_index, quantity_unit, cash_item_index, price;
        public bool store;
    }

    public static class TrainingShopEndpoints
    {
        // ShopCategotyEnum
        const int CARD = 1, EQUIP = 2, ITEM = 3, EL = 4, GOLD = 5, ETC = 6;
        const int TRAINING_POST = 4;
        // ScoreEnum.TRAINING_POST_TRAINING_COUNT
        const int TRAINING_COUNT = 24;
        const string Invalid = "INVALID_PARAMETER";
        const string NoItem = "NOT_FOUND_ITEM";
        const string NotPaid = "PURCHASE_NOT_PAID";
        const string NotBuilt = "NOT_BUILT";
        const string Collapsed = "BUILDING_COLLAPSED";
        const string Locked = "TRAINING_LOCKED";
        const string Running = "TRAINING_RUNNING";
        const string NotRunning = "TRAINING_NOT_RUNNING";
        const string NotFinished = "TRAINING_NOT_FINISHED";
        const string InTraining = "CARD_IN_TRAINING";

        /// <summary>
        /// The shop, in the indexes of data/Patch: Xml_BillingItem's products (101-103 El, 401 the special package
        /// of Xml_SpecialShopReward) are store products; 49 is the social-point charge PopupSocialConfirmWindow offers
        /// (5 points for 1 El). Card rows draw their box (Xml_Item reward_set) at once.
        /// </summary>
        public static readonly List<ShopItem> Catalogue = new List<ShopItem>
        {
            new ShopItem { shop_item_index = 1, shop_category_index = CARD, item_index = 1045, quantity_unit = 1, cash_item_index = 2, price = 30 },
            new ShopItem { shop_item_index = 21, shop_category_index = ITEM, item_index = 1044, quantity_unit = 1, cash_item_index = 1, price = 100 },
            new ShopItem { shop_item_index = 22, shop_category_index = ITEM, item_index = 1045, quantity_unit = 1, cash_item_index = 1, price = 500 },
            new ShopItem { shop_item_index = 41, shop_category_index = GOLD, item_index = 1, quantity_unit = 1000, cash_item_index = 2, price = 10 },
            new ShopItem { shop_item_index = 49, shop_category_index = ETC, item_index = 5, quantity_unit = 5, cash_item_index = 2, price = 1 },
            new ShopItem { shop_item_index = 101, shop_category_index = EL, item_index = 2, quantity_unit = 100, price = 1000, store = true },
            new ShopItem { shop_item_index = 102, shop_category_index = EL, item_index = 2, quantity_unit = 550, price = 5000, store = true },
            new ShopItem { shop_item_index = 103, shop_category_index = EL, item_index = 2, quantity_unit = 1200, price = 10000, store = true },
            new ShopItem { shop_item_index = 401, shop_category_index = 0, item_index = 1044, quantity_unit = 1, price = 3000, store = true },
        };

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/ItemBuy"] = ItemBuy;
            r["/TrainingAdd"] = TrainingAdd;
            r["/TrainingCancel"] = TrainingCancel;
            r["/TrainingComplete"] = TrainingComplete;
            r["/TrainingImmediatelyComplete"] = TrainingImmediatelyComplete;
        }

        /// <summary>Whether the user can pay a row now (Packet2.ShopItemData.is_usable); a store product always.</summary>
        public static bool Usable(UserState u, ShopItem s)
        {
            if (s.store) return true;
            switch (s.cash_item_index)
            {
                case 1: return u.data.gold >= s.price;
                case 2: return u.data.cash >= s.price;
                case 3: return u.data.coin >= s.price;
            }
            return false;
        }

        /// <summary>
        /// Buys a shop row with the game's money: the price is taken, then quantity_unit of the item given (a card
        /// row draws one card of its box). Packet2.RewardResult. A store product is refused: it is paid in the store.
        /// </summary>
        static Reply ItemBuy(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("shop_item_index"), out int index);
            var s = Catalogue.FirstOrDefault(x => x.shop_item_index == index);
            if (s == null) return Reply.Fail(NoItem);
            if (s.store)
            {
                Console.WriteLine("[server] shop item " + index + " is a store product: not sold for the game's money");
                return Reply.Fail(NotPaid);
            }
            string refused = CityEndpoints.Pay(c, u, s.cash_item_index, s.price);
            if (refused != null) return Reply.Fail(refused);

            var reward = new List<RewardRow>();
            var box = c.Tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == s.item_index);
            if ((s.shop_category_index == CARD || s.shop_category_index == EQUIP) && Tables.Int(box, "reward_set") > 0)
                for (int i = 0; i < s.quantity_unit; i++) reward.Add(Draw(c, Tables.Int(box, "reward_set")));
            else
                reward.Add(new RewardRow { index = s.item_index, value = s.quantity_unit, prob = 1f });
            reward.RemoveAll(r => r == null);
            var items = AdventureEndpoints.Give(c.Store, u, c.Tables, reward);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " buys shop item " + index + " for " + s.price + " of item "
                + s.cash_item_index + ": " + string.Join(", ", reward.Select(r => "item " + r.index + " x" + r.value))
                + " (gold " + u.data.gold + ", El " + u.data.cash + ", sp " + u.data.sp + ")");
            return Reply.Ok(new { reward, item = items, user = u.data });
        }

        /// <summary>One row of a reward index (Xml_RewardSet), drawn by the rows' prob as weights.</summary>
        static RewardRow Draw(Ctx c, int rewardIndex)
        {
            var rows = c.Tables.Rows("Xml_RewardSet").Where(r => Tables.Int(r, "reward_index") == rewardIndex).ToList();
            var weights = rows.Select(r => double.TryParse(Tables.Str(r, "prob"), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out double p) ? p : 0).ToList();
            double pick = Random.Shared.NextDouble() * weights.Sum();
            for (int i = 0; i < rows.Count; i++)
            {
                if ((pick -= weights[i]) < 0 || i == rows.Count - 1)
                    return new RewardRow { index = Tables.Int(rows[i], "index"), value = Tables.Int(rows[i], "value"), prob = (float)weights[i] };
            }
            return null;
        }

        // ---------------------------------------------------------------- training

        /// <summary>
        /// Puts a card in training area training_index (Xml_Training) for its gold: the built training post must be at
        /// least building_level_limit and a ref_score_index above 0 must have been scored; one card an area.
        /// </summary>
        static Reply TrainingAdd(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("training_index"), out int index);
            long.TryParse(c.Param("user_item_index"), out long cardIndex);
            var area = Area(c, index);
            if (area == null) return Reply.Fail(Invalid);
            var post = u.building.FirstOrDefault(b => b.building_index == TRAINING_POST);
            if (post == null || post.position <= 0) return Reply.Fail(NotBuilt);
            if (!post.useable) return Reply.Fail(Collapsed);
            int refScore = Tables.Int(area, "ref_score_index");
            if (post.level < Tables.Int(area, "building_level_limit") || (refScore > 0 && (!u.score.TryGetValue(refScore, out int v) || v <= 0)))
                return Reply.Fail(Locked);
            if (Slot(u, index) != null) return Reply.Fail(Running);
            var card = u.item.FirstOrDefault(it => it.user_item_index == cardIndex);
            if (card == null || Tables.Int(c.Tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == card.item_index), "item_type_index") != 1)
                return Reply.Fail(NoItem);
            if (card.training_index > 0) return Reply.Fail(InTraining);
            int gold = Tables.Int(area, "gold");
            string refused = CityEndpoints.Pay(c, u, 1, gold);
            if (refused != null) return Reply.Fail(refused);

            var now = DateTime.Now;
            int seconds = Tables.Int(area, "training_second");
            card.training_index = index;
            card.training_remaining_time_second = seconds;
            u.continues.Add(new ContinueRow
            {
                user_continue_index = c.Store.next_row_index++, user_index = u.data.user_index, section = "TRAINING", index = index,
                arguments = Json.Write(new { user_item_index = cardIndex }), begin_time = CityEndpoints.Stamp(now),
                end_time = CityEndpoints.Stamp(now.AddSeconds(seconds)), expire_time = CityEndpoints.Stamp(now.AddSeconds(seconds)),
                update_time = CityEndpoints.Stamp(now), register_time = CityEndpoints.Stamp(now),
            });
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " trains card " + cardIndex + " in area " + index + " (" + seconds
                + " s) for " + gold + " gold (gold " + u.data.gold + ")");
            return Reply.Ok(new { item = new[] { card }, continues = CityEndpoints.Continues(u) });
        }

        /// <summary>Takes the card out of an area before its end; half of the area's gold comes back.</summary>
        static Reply TrainingCancel(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("training_index"), out int index);
            var slot = Slot(u, index);
            if (slot == null) return Reply.Fail(NotRunning);
            if (CityEndpoints.Parse(slot.end_time) <= DateTime.Now) return Reply.Fail(Invalid);
            var card = Card(u, slot);
            int refund = Tables.Int(Area(c, index), "gold") / 2;
            u.data.gold += refund;
            u.continues.Remove(slot);
            if (card != null) card.training_index = card.training_remaining_time_second = 0;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " cancels training in area " + index + ", " + refund + " gold back (gold " + u.data.gold + ")");
            return Reply.Ok(new { item = card == null ? new ItemRow[0] : new[] { card }, continues = CityEndpoints.Continues(u) });
        }

        /// <summary>Ends an area whose time is up: Packet2.TrainingResult.</summary>
        static Reply TrainingComplete(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("training_index"), out int index);
            var slot = Slot(u, index);
            if (slot == null) return Reply.Fail(NotRunning);
            if (CityEndpoints.Parse(slot.end_time) > DateTime.Now) return Reply.Fail(NotFinished);
            return Finish(c, u, slot);
        }

        /// <summary>Ends an area now for El: one a started 1800 s of the time left, at least one.</summary>
        static Reply TrainingImmediatelyComplete(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("training_index"), out int index);
            var slot = Slot(u, index);
            if (slot == null) return Reply.Fail(NotRunning);
            double left = (CityEndpoints.Parse(slot.end_time) - DateTime.Now).TotalSeconds;
            if (left > 0)
            {
                string refused = CityEndpoints.Pay(c, u, 2, CityEndpoints.TimeCost(left));
                if (refused != null) return Reply.Fail(refused);
            }
            return Finish(c, u, slot);
        }

        /// <summary>
        /// The card gets reward_exp x (1 + 0.1 x the training post's level), rounded up in single precision as
        /// PopupSetTraining and ListItemTraining show it (Mathf.CeilToInt);
        /// a card's exp counts up from 0 and level L+1 is reached at Xml_CardLevel's next_exp of L, up to max_level.
        /// </summary>
        static Reply Finish(Ctx c, UserState u, ContinueRow slot)
        {
            var area = Area(c, slot.index);
            var post = u.building.First(b => b.building_index == TRAINING_POST);
            int exp = (int)Math.Ceiling(Tables.Int(area, "reward_exp") * (1f + 0.1f * post.level));
            var card = Card(u, slot);
            u.continues.Remove(slot);
            if (card != null)
            {
                card.training_index = card.training_remaining_time_second = 0;
                int maxLevel = Tables.Int(c.Tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == card.item_index), "max_level");
                card.exp += exp;
                card.level = Math.Max(card.level, CardEndpoints.CardLevel(c.Tables, card.exp, maxLevel));
            }
            CityEndpoints.AddScore(u, TRAINING_COUNT, 1);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " ends training in area " + slot.index + ": card "
                + (card == null ? "gone" : card.user_item_index + " +" + exp + " exp, level " + card.level + ", exp " + card.exp));
            return Reply.Ok(new
            {
                item = card == null ? new ItemRow[0] : new[] { card },
                exp,
                gold = 0,
                reward = new[] { new RewardRow { index = 11, value = exp, prob = 1f } },
                continues = CityEndpoints.Continues(u),
                building = u.building,
            });
        }

        static Dictionary<string, string> Area(Ctx c, int index)
        {
            return c.Tables.Rows("Xml_Training").FirstOrDefault(r => Tables.Int(r, "training_index") == index);
        }

        static ContinueRow Slot(UserState u, int index)
        {
            return u.continues.FirstOrDefault(x => x.section == "TRAINING" && x.index == index);
        }

        static ItemRow Card(UserState u, ContinueRow slot)
        {
            using var doc = JsonDocument.Parse(slot.arguments);
            long cardIndex = doc.RootElement.TryGetProperty("user_item_index", out var v) ? v.GetInt64() : 0;
            return u.item.FirstOrDefault(it => it.user_item_index == cardIndex);
        }
    }
}
