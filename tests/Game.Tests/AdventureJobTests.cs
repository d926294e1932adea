using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The hunter post's map, an adventure run and its events, its battles and the result screens, as a new
// player meets them, against the server stand-in.
public class AdventureJobTests
{
    const string Popup = "Manager/uiPopup";
    const string Menu = Popup + "/UIPopupBuildingMenu(Clone)";
    const string MapScene = "Manager/uiPopupScene/PopupAdventureMapScene(Clone)";
    const string AreaInfo = Popup + "/UIPopupAreaInfo(Clone)";
    const string Result = Popup + "/UIPopupBattleResult(Clone)";
    const string Talk = Popup + "/UIPopupMonsterTalk";
    // The journey's frames run unthrottled: network replies take more frames, so the limits are large.
    const int Journey = 400000;

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }

    static T Get<T>(string path) where T : Component
    {
        GameObject go = Find(path);
        Assert.True(go != null, "no object " + path);
        return go.GetComponent<T>();
    }

    // The server's rows of the player, read under the server's lock.
    static R Server<R>(Func<UserState, R> read)
    {
        lock (Harness.Server.Store)
            return read(Harness.Server.Store.ByIndex(ElhazData.userDataRenewal.data.user_index));
    }

    static void Change(Action<UserState> change)
    {
        lock (Harness.Server.Store)
            change(Harness.Server.Store.ByIndex(ElhazData.userDataRenewal.data.user_index));
    }

    // A new player: patch, terms, guest account, a name, into the city. Returns the device's prefs folder.
    static string NewPlayer()
    {
        string prefs = Harness.NewPlayer("Hunter" + Guid.NewGuid().ToString("N").Substring(0, 6));
        InCity();
        return prefs;
    }

    // The same device starts again (the server's rows changed): the login menu, into the city.
    static void Return(string prefs)
    {
        Harness.Return(prefs);
        InCity();
    }

    static void InCity()
    {
        Harness.Until(() => Application.loadedLevelName == "CityScene", 3000);
        EngineHost.RunUntil(() => false, 2);
        Harness.Until(() => CityManager.Instance.uiCamera2d.enabled && null != PopupSceneManger.Instance.camera2D);
        EngineHost.RunUntil(() => false, 10);
    }

    static void Settle(int frames = 60)
    {
        EngineHost.RunUntil(() => false, frames);
    }

    // A tap on the hunter post and its menu's enter button (the menu names the post and the button): the adventure map.
    static void OpenMap()
    {
        Harness.Send("Manager/city/POSITION1/HUNTER_POST", "OnClick");
        Harness.Until(() => Find(Menu) != null);
        Settle(2);
        Assert.Equal(LocalizeManager.Instance.GetUIString("HUNTER_POST"), Get<UILabel>(Menu + "/labelBuildingName").text);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("ADVENTURE_ENTER"), Get<UILabel>(Menu + "/buttonEnter").text);
        Harness.Send(Menu, "Enter");
        Harness.Until(() => Find(MapScene) != null && PopupSceneManger.Instance.isShowView);
        Settle(10);
    }

    // The i-th area of the map on show.
    static string Area(int i)
    {
        foreach (Transform map in Find(MapScene).transform)
            if (map.gameObject.activeSelf && map.Find("Area0" + i) != null)
                return MapScene + "/" + map.name + "/Area0" + i;
        Assert.Fail("no area " + i);
        return null;
    }

    // The area's info popup; the tab it ticks when it opens (the last open detail) is chosen by its box.
    static void OpenArea(int i)
    {
        Harness.Send(Area(i), "AreaInfoDisplay");
        Harness.Until(() => Find(AreaInfo) != null);
        Settle(5);
    }

    // Into the adventure scene of the chosen detail; the frames then run unthrottled, the battles' rolls seeded.
    static void GoAdventure()
    {
        Harness.Send(AreaInfo, "GotoAdventure");
        Harness.Until(() => Application.loadedLevelName == "AdventureScene" && AdventureManager.Instance != null);
        EngineHost.RealTimeFrames = false;
        UnityEngine.Random.seed = 7;
    }

    // The player's leader, made strong enough (or weak enough) to decide every battle; the player starts again to read it.
    static void Leader(string prefs, int damage, int health)
    {
        Change(u =>
        {
            ItemRow leader = u.item.First(it => it.user_item_index == u.data.leader);
            leader.damage = damage;
            leader.health = health;
        });
        Return(prefs);
    }

    [Fact]
    public void HunterPostMapShowsTheOpenAreaAndEntersIt()
    {
        NewPlayer();
        OpenMap();

        // The first area is open, the second locked: its button stays disabled.
        Assert.True(Get<UIImageButton>(Area(1) + "/ButtonArea").isEnabled);
        Assert.False(Get<UIImageButton>(Area(2) + "/ButtonArea").isEnabled);

        OpenArea(1);
        Assert.Equal("5", Get<UILabel>(AreaInfo + "/needTp").text);
        Assert.Equal(LocalizeManager.Instance.GetAdventureAreaString("AREA101"), Get<UILabel>(AreaInfo + "/areaName").text);
        Assert.True(Find(AreaInfo + "/rankTab[0]/normalCheckBox").activeSelf);
        Assert.True(Find(AreaInfo + "/rankTab[1]/disableCheckBox").activeSelf);

        // The journey shows the area's name.
        GoAdventure();
        Harness.Until(() => Get<UILabel>("Manager/areaName").text == LocalizeManager.Instance.GetAdventureAreaString("AREA101"));
        Assert.Equal(10101, ElhazData.currentMapAreaData.map_area_detail_index);
        Assert.Equal(10101, ElhazData.adventureEnter.map_area_detail_index);
        Assert.Equal(5, Server(u => u.data.tp));
        Assert.Equal(5, ElhazData.userDataRenewal.data.tp);
    }

    [Fact]
    public void StarBonusArrivesByPostAndAnEntryWithoutStaminaWaitsForThePotion()
    {
        string prefs = NewPlayer();
        // The first detail cleared on the first try (three stars), the stamina spent.
        Change(u =>
        {
            CompleteRow cleared = u.complete.Single(c => c.section == "TRAVEL" && c.index == 10101);
            cleared.complete_time = cleared.active_time;
            cleared.arguments = "{\"rating\":3}";
            u.data.tp = 4;
            Harness.Server.Store.AddItem(u, Harness.Server.Tables.Rows("Xml_Item").First(r => Tables.Int(r, "item_index") == 1044));
        });
        Return(prefs);
        OpenMap();
        OpenArea(1);
        const string Bronze = AreaInfo + "/StarBonus/bonusButton[0]";
        Assert.True(Shown(Bronze + "/enable"));
        Assert.True(Find(AreaInfo + "/rankTab[0]/star[2]").activeSelf);

        // The bronze tier (3 stars) is posted to the mailbox; silver needs 6.
        Harness.Send(AreaInfo, "GetStarBonus", Find(Bronze + "/enable/ButtonGet"));
        Harness.Until(() => ElhazData.userDataRenewal.itembox.Any(b => b.thumbnail == "TRAVEL_TIER")
            && ElhazData.userDataRenewal.complete.Single(c => c.section == "MAPAREA").arguments.Contains("\"b\":1"));
        Assert.Equal(2, ElhazData.userDataRenewal.itembox.Single(b => b.thumbnail == "TRAVEL_TIER").item_index);
        Assert.True(Shown(Bronze + "/clear"));
        Harness.Send(AreaInfo, "GetStarBonus", Find(AreaInfo + "/StarBonus/bonusButton[1]/enable/ButtonGet"));
        Settle();
        Assert.Equal(1, Server(u => u.itembox.Count(b => b.thumbnail == "TRAVEL_TIER")));

        // 4 of the 5 stamina points: refused with "201", which offers the stamina potion; the city stays.
        Harness.Send(AreaInfo, "GotoAdventure");
        const string Confirm = Popup + "/UIPopupConfirmWindow(Clone)";
        Harness.Until(() => Find(Confirm) != null);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("NOT_ENOUGH_TP_USE_ITEM_CHECK_TOP"), Get<UILabel>(Confirm + "/typeIcon/LabelExplanation").text);
        Settle();
        Assert.Equal("CityScene", Application.loadedLevelName);
        Assert.Equal(4, Server(u => u.data.tp));
        Assert.Equal(0, Server(u => u.travel?.map_area_detail_index ?? 0));

        // The potion fills the stamina and is used up; the area can be entered.
        Harness.Send(Confirm, "YesButton");
        Harness.Until(() => ElhazData.userDataRenewal.data.tp == 10 && ElhazData.inventory.GetItemData(1044) == null);
        Assert.Equal(10, Server(u => u.data.tp));
        OpenArea(1);
        GoAdventure();
        Assert.Equal(5, Server(u => u.data.tp));
    }

    [Fact]
    public void AdventureRunsTheAreaEventsWithASummonedFriendToTheBoss()
    {
        NewPlayer();
        int friend = ElhazData.userDataRenewal.data.user_index;
        string prefs = NewPlayer();
        // A strong but slow leader behind a card without strength that falls in the first battle, a friend to summon, a
        // piece of each kind.
        Change(u =>
        {
            u.friend.Add(friend);
            ItemRow leader = u.item.First(it => it.user_item_index == u.data.leader);
            leader.damage = 1000;
            leader.health = 5000;
            leader.speed = -9;
            leader.position = 2;
            u.team.Single(t => t.team_index == 1 && t.user_item_index == leader.user_item_index).position = 2;
            ItemRow weak = Harness.Server.Store.AddItem(u, Harness.Server.Tables.Rows("Xml_Item").First(r => Tables.Int(r, "item_index") == 10002));
            weak.damage = -35;
            weak.health = -159;
            weak.team_index = 1;
            weak.position = 1;
            u.team.Add(new TeamRow { user_index = u.data.user_index, team_index = 1, user_item_index = weak.user_item_index, item_index = weak.item_index, position = 1 });
            u.data.piece1 = u.data.piece2 = u.data.piece3 = u.data.piece4 = u.data.piece5 = u.data.piece6 = 1;
        });
        Return(prefs);
        int goldBefore = Server(u => u.data.gold);
        // The journey's steps and results are the replies that replace what an earlier test's journey left in ElhazData.
        Packet2.TravelResult step = ElhazData.adventureProcess, victory = ElhazData.adventureVictory;
        OpenMap();
        OpenArea(1);
        GoAdventure();

        // The summon popup lists the friend; choosing it and ticking the helper box.
        Harness.Send("Manager/helper", "AssistedFriendOnCheck");
        string item = "Manager/helper/uiPopup/popupSummonFriend(Clone)/grid/SummonFriend_" + friend;
        Harness.Until(() => Find(item) != null, Journey);
        Harness.Send(item, "SelectFriend");
        Harness.Send("Manager/helper/uiPopup/popupSummonFriend(Clone)", "SelectFriend");
        Get<UICheckbox>("Manager/helper/summonFriendCheck").isChecked = true;
        Harness.Send("Manager/helper", "OnAssistedFriend");

        // Each journey step's event and the gold its find or its battle gave, until the boss is beaten.
        var events = new List<int>();
        int gold = 0;
        Harness.Until(() =>
        {
            if (step != ElhazData.adventureProcess && 0 < ElhazData.adventureProcess.event_index)
            {
                events.Add((step = ElhazData.adventureProcess).event_index);
                gold += step.reward.Where(r => r.index == 1).Sum(r => r.value);
            }
            if (victory != ElhazData.adventureVictory)
                gold += (victory = ElhazData.adventureVictory).reward.Where(r => r.index == 1).Sum(r => r.value);
            return Find(Result) != null;
        }, Journey);

        Assert.Equal((int)TravelEventEnum.BOSS, events.Last());
        Assert.Equal(3, events.Count(e => e == (int)TravelEventEnum.MONSTER));
        Assert.All(events, e => Assert.Contains(e, new[] { 1, 2, 3, 4, 6 }));
        Assert.NotNull(Find("Manager/playerCharacterPlace/Character" + (int)TargetEnum.TEAM1_CHARACTER_FRIEND));
        // The relic was completed with the pieces, the area cleared, the next detail opened.
        Assert.Equal(2, Server(u => u.data.collection_index));
        Assert.Equal(0, Server(u => u.data.piece3));
        Assert.NotNull(Find(Popup + "/EffectAdventureRelicComplete(Clone)"));
        Assert.NotEqual("", Server(u => u.complete.Single(c => c.section == "TRAVEL" && c.index == 10101).complete_time));
        Assert.True(Server(u => u.complete.Any(c => c.section == "TRAVEL" && c.index == 10102)));
        // The gold the client was shown is what the server holds; the stamina of one entry is spent.
        Assert.True(gold > 0);
        Assert.Equal(goldBefore + gold, Server(u => u.data.gold));
        Assert.Equal(5, Server(u => u.data.tp));

        // The map shows the clear without a new login: the area's info opens on the next detail, the first one's box is
        // the cleared one, and a tap on it chooses that detail again.
        Harness.Send(Result, "GotoAdventureMap");
        Harness.Until(() => Application.loadedLevelName == "CityScene" && Find(MapScene) != null && PopupSceneManger.Instance.isShowView, Journey);
        Settle(10);
        OpenArea(1);
        Assert.Equal(10102, Get<PopupAreaInfo>(AreaInfo).currentAreaMapData.map_area_detail_index);
        Assert.True(Find(AreaInfo + "/rankTab[0]/clearCheckBox").activeSelf);
        Harness.Send(AreaInfo + "/rankTab[0]/clearCheckBox", "OnClick");
        GoAdventure();
        Assert.Equal(10101, ElhazData.currentMapAreaData.map_area_detail_index);
    }

    [Fact]
    public void MonsterBattlesOfTheAreaAreLostAndWon()
    {
        string prefs = NewPlayer();
        HashSet<int> areaMonsters = Harness.Server.Tables.Rows("Xml_AreaMonster")
            .Where(r => Tables.Int(r, "map_area_detail_index") == 10101).Select(r => Tables.Int(r, "item_index")).ToHashSet();

        // A leader with no strength loses the first monster battle: the defeat talk, the journey over.
        Leader(prefs, -29, 0);
        OpenMap();
        OpenArea(1);
        GoAdventure();
        var monsters = new HashSet<int>();
        Harness.Until(() =>
        {
            foreach (Transform monster in Find("Manager/otherCharacterPlace").transform)
                if (monster.gameObject.activeSelf) monsters.Add(int.Parse(monster.name.Substring(7).Split('_')[0]));
            return Shown(Talk) && !Get<PopupMonsterTalk>(Talk).isVictory;
        }, Journey);
        Assert.NotEmpty(monsters);
        Assert.Subset(areaMonsters, monsters);
        Model.TeamData team = Cache.Team.GetData(ElhazData.adventureVictory.team_index);
        Assert.Equal(LocalizeManager.Instance.GetMonsterTalkString(team.defeat_text), Get<UILabel>(Talk + "/LabelTalk").text);
        Assert.Equal(0, Server(u => u.travel.map_area_detail_index));
        Assert.Equal(0, Server(u => u.travel.current_find_monster_count));

        // A strong leader wins one: it counts toward the boss.
        Leader(prefs, 1000, 5000);
        OpenMap();
        OpenArea(1);
        GoAdventure();
        Harness.Until(() => Server(u => u.travel.current_find_monster_count) == 1, Journey);
        Assert.Equal(0, Server(u => u.data.tp));
    }

    [Fact]
    public void ResultScreenListsTheRewardsAndEachRouteRunsOnce()
    {
        string prefs = NewPlayer();
        Leader(prefs, 1000, 5000);
        OpenMap();
        OpenArea(1);
        GoAdventure();
        Harness.Until(() => Find(Result) != null, Journey);
        Settle();

        // The rewards merged by item: one row an item, its total.
        var rewards = ElhazData.adventureVictory.reward.GroupBy(r => r.index).ToDictionary(g => g.Key, g => g.Sum(r => r.value));
        ListItemReward[] rows = Find(Result + "/rewardItemList").GetComponentsInChildren<ListItemReward>();
        Assert.Equal(rewards.Count, rows.Length);
        Assert.Equal(rewards.Values.OrderBy(v => v), rows.Select(r => int.Parse(r.transform.Find("quantity").GetComponent<UILabel>().text)).OrderBy(v => v));
        Assert.True(Shown(Result + "/nextAreaBtn"));

        // "Next area" pressed twice: one entry (5 stamina), the next detail.
        Harness.Send(Result, "NextArea");
        Harness.Send(Result, "NextArea");
        Harness.Until(() => Application.loadedLevelName == "AdventureScene" && Find(Result) == null, Journey);
        Assert.Equal(10102, ElhazData.currentMapAreaData.map_area_detail_index);
        Assert.Equal(0, Server(u => u.data.tp));

        // Again, without stamina: refused, the potion is offered and the scene stays; then back to the city.
        Harness.Until(() => Find(Result) != null, Journey);
        Harness.Send(Result, "AdventureAgain");
        Harness.Until(() => Find(Popup + "/UIPopupConfirmWindow(Clone)") != null, Journey);
        Settle(5);
        Assert.Equal("AdventureScene", Application.loadedLevelName);
        Harness.Send(Result, "GotoCity");
        Harness.Until(() => Application.loadedLevelName == "CityScene", Journey);
        Assert.Equal(BuildingEnum.NONE, ElhazData.enterBuildingEnum);
    }
}
