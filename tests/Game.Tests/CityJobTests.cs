using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GameServer;
using UnityEngine;
using Xunit;

// The city home, its buildings, operations and goods, help between two players' cities, the training
// post, the shop and the session, as a new player meets them after the start, against the server stand-in.
public class CityJobTests
{
    const string Popup = "Manager/uiPopup";
    const string Scene = "Manager/uiPopupScene";
    const string Hud = "Manager/playerUI";
    const string Menu = Popup + "/UIPopupBuildingMenu(Clone)";
    const string Select = Popup + "/UIPopupBuildingSelect(Clone)";

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }

    static T Get<T>(string path) where T : Component
    {
        GameObject go = Find(path);
        Assert.True(go != null, "no object " + path);
        return go.GetComponent<T>();
    }

    static string Text(string path) { return Get<UILabel>(path).text; }

    static int Me { get { return ElhazData.userDataRenewal.data.user_index; } }

    // The server's state of a user, read or changed under the lock the server takes.
    static T Server<T>(int userIndex, Func<UserState, T> read)
    {
        lock (Harness.Server.Store) return read(Harness.Server.Store.ByIndex(userIndex));
    }

    static void Change(int userIndex, Action<UserState> change)
    {
        lock (Harness.Server.Store) change(Harness.Server.Store.ByIndex(userIndex));
    }

    static void Settle(int frames = 30) { EngineHost.RunUntil(() => false, frames); }

    // A new player: patch, terms, guest account, a name, into the city. Returns the device's prefs folder.
    static string NewPlayer()
    {
        ElhazData.otherUserData = new Packet2.UserInfo();
        string prefs = Harness.NewPlayer("Mayor" + Guid.NewGuid().ToString("N").Substring(0, 6));
        InCity();
        return prefs;
    }

    // The same device starts again: the login menu, into the city.
    static void Return(string prefs)
    {
        ElhazData.otherUserData = new Packet2.UserInfo();
        Harness.Return(prefs);
        InCity();
    }

    // The city scene has loaded its city: the buildings stand, the timers have their list, input is back.
    static void InCity()
    {
        Harness.Until(() => Application.loadedLevelName == "CityScene", 3000);
        Settle(2);
        Harness.Until(() => CityManager.Instance.uiCamera2d.enabled && CityManager.Instance.eventReceiveEnable
            && Find("Manager/city/POSITION1") != null);
        Settle(20);
    }

    // The game fetches the user's balances again (what a building change or a collection does).
    static void FetchUserData()
    {
        bool done = false;
        DataRequest.Instance.StartCoroutine(Then(DataRequest.Instance.RequestUserData(true), () => done = true));
        Harness.Until(() => done);
    }

    static System.Collections.IEnumerator Then(System.Collections.IEnumerator first, Action then)
    {
        yield return DataRequest.Instance.StartCoroutine(first);
        then();
    }

    // A tap on a building or a position of the city.
    static void Tap(string cityPath)
    {
        Harness.Until(() => Find(Menu) == null && Find(Select) == null);
        Harness.Send("Manager/city/" + cityPath, "OnClick");
    }

    static void OpenMenu(string building)
    {
        Tap(building);
        Harness.Until(() => Find(Menu) != null);
        Settle(2);
    }

    // Builds through the building choice of an empty position; waits for the building to stand.
    static void Build(int position, int row, string name)
    {
        Tap("POSITION" + position);
        Harness.Until(() => Find(Select) != null);
        Settle(2);
        Harness.Send(Select + "/UIListItemBuildingSelect" + row, "StartBuild");
        Harness.Until(() => Find("Manager/city/POSITION" + position + "/" + name) != null && CityManager.Instance.eventReceiveEnable);
    }

    // Until a message popup under the city's popup root shows the text.
    static void WaitMessage(string text)
    {
        Harness.Until(() => Find(Popup).GetComponentsInChildren<PopupErrorMesage>().Any(m => m.GetComponentInChildren<Localizer>().Key == text), 600);
    }

    // Time passes on the server: the rows of a continue section began, end and spoil that much earlier.
    static void Pass(int userIndex, string section, TimeSpan time)
    {
        Change(userIndex, u =>
        {
            foreach (var row in u.continues.Where(r => r.section == section))
            {
                row.begin_time = CityEndpoints.Stamp(CityEndpoints.Parse(row.begin_time) - time);
                row.end_time = CityEndpoints.Stamp(CityEndpoints.Parse(row.end_time) - time);
                row.expire_time = CityEndpoints.Stamp(CityEndpoints.Parse(row.expire_time) - time);
            }
        });
    }

    // ---------------------------------------------------------------- city home

    [Fact]
    public void CityHomeIsBuiltFromTheBuildingListWithTheHudBalances()
    {
        NewPlayer();

        // A new city: the free hunter post stands on position 1, the six others wait in the list at position 0.
        Assert.Equal(7, CityManager.Instance.cityData.buildingList.Count);
        Assert.Equal(new[] { 1 }, CityManager.Instance.cityData.buildingList.Where(b => b.position > 0).Select(b => b.building_index));
        Assert.NotNull(Find("Manager/city/POSITION1/HUNTER_POST/BuildingPhase1"));
        Assert.Null(Find("Manager/city/POSITION2").transform.Find("CHURCH"));

        // The HUD: name, gold, El, and the stamina gauge full at 10 of 10.
        var user = Server(Me, u => u.data);
        Assert.Equal(user.name, Text(Hud + "/userExpeditionName"));
        Assert.Equal("1,000", Text(Hud + "/userGold"));
        Assert.Equal("0", Text(Hud + "/userCash"));
        Assert.Equal("10", Text(Hud + "/tpProgressBar/LabelCurrentValue"));
        Assert.Equal("10", Text(Hud + "/tpProgressBar/LabelMaxValue"));
        Assert.Equal(1f, Get<UISlider>(Hud + "/tpProgressBar").sliderValue);
        Assert.Equal("10", Text(Hud + "/UICityDevelop/LabelDevelopValue"));
    }

    [Fact]
    public void ResidentsWalkTheirPathsAndSpeakWhenTouched()
    {
        NewPlayer();
        // Phase 1 places Resident_1 and Resident_2 (AI Path Tool CityResident.xml); Resident_1 walks path 1 to its end.
        ResidentsFSM resident = Get<ResidentsFSM>("Manager/city/Resident_1");
        Assert.NotNull(Find("Manager/city/Resident_2"));
        Harness.Until(() => resident.isArrival);
        Assert.True(Vector3.Distance(new Vector3(200, 0, 200), resident.transform.localPosition) < 15f);

        // Touched, it speaks one of its lines for the city's phase.
        Harness.Send("Manager/city/Resident_1", "OnClick");
        Harness.Until(() => Enumerable.Range(1, 9).Any(n => Text(Hud + "/citizenDialogue/text") == LocalizeManager.Instance.GetCitizenString("MALE_1_" + n)));
        Assert.Equal(LocalizeManager.Instance.GetCitizenString("MALE"), Text(Hud + "/citizenDialogue/name"));
    }

    // ---------------------------------------------------------------- building menu

    [Fact]
    public void BuildingIsPlacedOnAFreePositionOperatedCancelledAndUpgraded()
    {
        NewPlayer();

        // The choice for an empty position: the standing hunter post is not offered; the church (500) is, the
        // training post (1500) is shown but cannot be started with 1,000 gold.
        Tap("POSITION2");
        Harness.Until(() => Find(Select) != null);
        Settle(2);
        Assert.False(Find(Select + "/UIListItemBuildingSelect1").activeSelf);
        Assert.True(Get<UIImageButton>(Select + "/UIListItemBuildingSelect5/startBuildButton").isEnabled);
        Assert.False(Get<UIImageButton>(Select + "/UIListItemBuildingSelect4/startBuildButton").isEnabled);
        Harness.Send(Select + "/UIListItemBuildingSelect5", "StartBuild");
        Harness.Until(() => Find("Manager/city/POSITION2/CHURCH") != null && CityManager.Instance.eventReceiveEnable);
        Assert.Equal(500, Server(Me, u => u.data.gold));
        Harness.Until(() => Text(Hud + "/userGold") == "500" && Text(Hud + "/UICityDevelop/LabelDevelopValue") == "15");

        // Operate: the church's operation and its three goods run on the server and in the timers.
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "Operate");
        Harness.Until(() => TimerController.Instance.GetOperateData(BuildingEnum.CHURCH) != null);
        Assert.Equal(new[] { 0, 1, 2, 3 }, Server(Me, u => u.continues.Where(r => r.section == "CHURCH_OPERATE").Select(r => r.index).ToArray()));
        Assert.InRange(TimerController.Instance.GetOperateData(BuildingEnum.CHURCH).remainingTime, 55, 60);

        // While it runs the menu refuses an upgrade; a cancel ends it.
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "Upgrade");
        WaitMessage(LocalizeManager.Instance.GetSystemString("SYSTEM_ERROR_MESSAGE_BUILDING_UPGRADE_PLAY_OPERATE"));
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "OperateCancel");
        Harness.Until(() => TimerController.Instance.GetOperateData(BuildingEnum.CHURCH) == null);
        Assert.Empty(Server(Me, u => u.continues));

        // With more gold and a marketplace for the city score (20), the church goes to level 2 and its phase-2 model.
        Change(Me, u => u.data.gold += 1000);
        FetchUserData();
        Build(3, 6, "MARKETPLACE");
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "Upgrade");
        Harness.Until(() => Server(Me, u => u.building.First(b => b.building_index == 5).level) == 2);
        Harness.Until(() => Shown("Manager/city/POSITION2/CHURCH/BuildingPhase2"));
        Assert.False(Shown("Manager/city/POSITION2/CHURCH/BuildingPhase1"));
        Assert.Equal(500, Server(Me, u => u.data.gold));
        Harness.Until(() => Text(Hud + "/userGold") == "500" && Text(Hud + "/UICityDevelop/LabelDevelopValue") == "25");
    }

    [Fact]
    public void BuildingAndUpgradeRulesRefuseWithTheirMessages()
    {
        NewPlayer();
        Build(2, 5, "CHURCH");

        // The menu itself checks the gold for the next level (500): with 400 it refuses and sends nothing.
        Change(Me, u => u.data.gold = 400);
        FetchUserData();
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "Upgrade");
        WaitMessage(LocalizeManager.Instance.GetSystemString("SYSTEM_ERROR_MESSAGE_BUILDING_UPGRADE_MONEY_SHORTAGE"));
        Assert.Equal(1, Server(Me, u => u.building.First(b => b.building_index == 5).level));

        // With the gold the server still wants the city score of level 2 (20; the city has 15).
        Change(Me, u => u.data.gold = 600);
        FetchUserData();
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "Upgrade");
        WaitMessage(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_CITY_SCORE"));
        Assert.Equal(600, Server(Me, u => u.data.gold));

        // Finishing an operation at once costs El (1 for the minute left); a new player has none.
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "Operate");
        Harness.Until(() => TimerController.Instance.GetOperateData(BuildingEnum.CHURCH) != null);
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "ImmediatelyComplete");
        Harness.Until(() => Find(Popup + "/UIPopupSocialConfirmWindow(Clone)") != null);
        Settle(2);
        Assert.Equal("1", Text(Popup + "/UIPopupSocialConfirmWindow(Clone)/cost"));
        Assert.Equal(new[] { "IMMEDIATE_COMMIT", "OPERATE_IMMEDIATE_COMMIT_CHECK_TEXT", "OPERATE_IMMEDIATELY_COMPLETE_COST" }.Select(LocalizeManager.Instance.GetSystemString),
            new[] { "title", "subText", "costMark" }.Select(l => Text(Popup + "/UIPopupSocialConfirmWindow(Clone)/" + l)));
        Harness.Send(Popup + "/UIPopupSocialConfirmWindow(Clone)", "YesButton");
        WaitMessage(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_CASH"));

        // With 3 El it ends now: the goods are ready and the El is spent.
        Change(Me, u => u.data.cash = 3);
        Harness.Until(() => Find(Menu) == null);
        OpenMenu("POSITION2/CHURCH");
        Harness.Send(Menu, "ImmediatelyComplete");
        Harness.Until(() => Find(Popup + "/UIPopupSocialConfirmWindow(Clone)") != null);
        Harness.Send(Popup + "/UIPopupSocialConfirmWindow(Clone)", "YesButton");
        Harness.Until(() => TimerController.Instance.GetOperateData(BuildingEnum.CHURCH)?.isComplete == true);
        Assert.Equal(2, Server(Me, u => u.data.cash));
        Harness.Until(() => Text(Hud + "/userCash") == "2");

        // An occupied position is refused by the server (a choice made from a stale list).
        Assert.Equal("POSITION_IN_USE", Post("/BuildingAdd", "building_index=6&position=2"));
    }

    // A request as the game's client makes it, on this device's session; the reason of a refusal, or "ok".
    static string Post(string endpoint, string form)
    {
        string result = null;
        var http = ClientManager.Instance.http.Request(endpoint);
        foreach (string pair in form.Split('&'))
            http.AddParam(pair.Split('=')[0], pair.Split('=')[1]);
        ClientManager.Instance.StartCoroutine(http.DoPostVoidFunction(text => result = "ok", (text, r) => result = r.reason));
        Harness.Until(() => result != null);
        return result;
    }

    // ---------------------------------------------------------------- timers and goods

    const string Goods = "Manager/city/POSITION2/OperateRewards/";

    [Fact]
    public void GoodsAppearWhenTheTimerRunsOutAndAreCollected()
    {
        NewPlayer();
        Build(2, 6, "MARKETPLACE");
        OpenMenu("POSITION2/MARKETPLACE");
        Harness.Send(Menu, "Operate");
        Harness.Until(() => TimerController.Instance.GetOperateData(BuildingEnum.MARKETPLACE) != null);
        Assert.Null(Find(Goods + "RewardFirst/RewardMarket1"));

        // A minute passes: the timers learn it from /ContinueList, the three goods appear with the action mark.
        Pass(Me, "MARKETPLACE_OPERATE", TimeSpan.FromSeconds(61));
        TimerController.Instance.CallContinueList();
        Harness.Until(() => Find(Goods + "RewardThird/RewardMarket1") != null);
        Assert.NotNull(Find(Goods + "RewardFirst/RewardMarket1"));
        Harness.Until(() => Find("Manager/uiSubObj/actionMark_MARKETPLACE") != null);

        // One tap collects one (100 gold into the balance and the HUD); the action mark collects the rest.
        Harness.Send(Goods + "RewardFirst", "OnClick");
        Harness.Until(() => Text(Hud + "/userGold") == "600");
        Assert.Equal(600, Server(Me, u => u.data.gold));
        Harness.Send("Manager/uiSubObj/actionMark_MARKETPLACE", "OnClick");
        Harness.Until(() => Text(Hud + "/userGold") == "800");
        Assert.Empty(Server(Me, u => u.continues));
        Harness.Until(() => Find("Manager/uiSubObj/actionMark_MARKETPLACE") == null && TimerController.Instance.GetOperateData(BuildingEnum.MARKETPLACE) == null);
    }

    [Fact]
    public void SpoiledGoodsGiveNothingUnlessKeptWithASocialPoint()
    {
        NewPlayer();
        Build(2, 7, "PUB");
        OpenMenu("POSITION2/PUB");
        Harness.Send(Menu, "Operate");
        Harness.Until(() => TimerController.Instance.GetOperateData(BuildingEnum.PUB) != null);
        Change(Me, u => u.data.sp = 5);
        FetchUserData();

        // Past the hour the goods keep: a tap opens the spoiled-goods popup instead of collecting.
        Pass(Me, "PUB_OPERATE", TimeSpan.FromSeconds(61 + 3600));
        TimerController.Instance.CallContinueList();
        Harness.Until(() => Find(Goods + "RewardThird/RewardPub1") != null);
        Settle(5);
        Harness.Send(Goods + "RewardFirst", "OnClick");
        Harness.Until(() => Find(Popup + "/UIPopupRewardObject(Clone)") != null);

        // Thrown away: nothing is given, the goods are gone.
        Harness.Send(Popup + "/UIPopupRewardObject(Clone)", "Expire");
        Harness.Until(() => Server(Me, u => u.continues.Count(r => r.index > 0)) == 2);
        Assert.Equal(5, Server(Me, u => u.data.sp));

        // Recovered for a social point: the goods are kept and collected (the pub gives a social point a goods).
        Harness.Until(() => Find(Popup + "/UIPopupRewardObject(Clone)") == null);
        Harness.Send(Goods + "RewardSecond", "OnClick");
        Harness.Until(() => Find(Popup + "/UIPopupRewardObject(Clone)") != null);
        Harness.Send(Popup + "/UIPopupRewardObject(Clone)", "Recovery");
        Harness.Until(() => Server(Me, u => u.continues.Count(r => r.index > 0)) == 1);
        Assert.Equal(5 - 1 + 1, Server(Me, u => u.data.sp));
    }

    // ---------------------------------------------------------------- help between two cities

    // Two players who are on each other's friend list (as accepting a request on the friends screen leaves them).
    static void Friends(int a, int b)
    {
        Change(a, u => u.friend.Add(b));
        Change(b, u => u.friend.Add(a));
    }

    static void ReloadCity()
    {
        CityManager city = CityManager.Instance;
        Application.LoadLevel("CityScene");
        Harness.Until(() => CityManager.Instance != null && CityManager.Instance != city);
        InCity();
    }

    [Fact]
    public void FriendsAreAskedForHelpAndOneAnswersByRestoringDefencePoints()
    {
        string friendPrefs = NewPlayer();
        int friend = Me;
        string friendName = ElhazData.userDataRenewal.data.name;
        string myPrefs = NewPlayer();
        int me = Me;
        Friends(me, friend);
        Build(2, 3, "DEFENSE_POST");
        Change(me, u => u.data.dp = 3);
        ReloadCity();

        // The defense post's menu asks the friends checked in the list.
        const string Ask = Popup + "/UIPopupSupportRequestFriendList";
        OpenMenu("POSITION2/DEFENSE_POST");
        Harness.Send(Menu, "RecoveryRequest");
        Harness.Until(() => Find(Ask + "/grid/SupportRequestFriend_" + friend) != null);
        Harness.Send(Ask + "/grid/SupportRequestFriend_" + friend, "Request", true);
        Harness.Send(Ask, "Request");
        Harness.Until(() => Find(Ask) == null);
        var request = Server(friend, u => u.action.Single());
        Assert.Equal("REQUEST_FROM_BUILDING_SUPPORT", request.section);
        Assert.Equal(me, request.other_user_index);
        Assert.Equal(Server(me, u => u.building.Single(b => b.building_index == 3).user_building_index), request.index);
        // Until answered, the friend is not offered again.
        Harness.Until(() => ElhazData.supportRequestFriendList.Single(f => f.user_index == friend).support_count == 1);

        // The friend's HUD marks the request; accepting it supports the post for a social point.
        Return(friendPrefs);
        Assert.True(Shown(Hud + "/newRequsetedMark"));
        const string Requested = Popup + "/UIPopupRequestedFriendList";
        Harness.Send(Hud, "Requseted");
        string row = Requested + "/grid/RequestedFriend" + request.user_action_index;
        Harness.Until(() => Find(row) != null);
        Assert.Equal(LocalizeManager.Instance.GetUIString("ACCEPT"), Text(row + "/buttonName"));
        Assert.NotEqual("ACCEPT", Text(row + "/buttonName"));
        Harness.Send(row, "Accept");
        Harness.Until(() => Shown(Requested + "/confirmWindow"));
        Harness.Send(Requested + "/confirmWindow", "OK");
        Harness.Until(() => Server(me, u => u.data.dp) == 8);
        Assert.Equal(9, Server(friend, u => u.data.sp));
        Harness.Until(() => Text(Requested + "/socialPoint") == "9");
        Harness.Until(() => !Shown(Hud + "/newRequsetedMark"));
        Assert.Contains("\"response\":1", Server(friend, u => u.action.Single().arguments));
        Assert.Equal("ALREADY_SUPPORTED", Post("/BuildingSupport", "user_building_index=" + request.index + "&user_action_index=" + request.user_action_index));

        // Back home, the post's support list names the friend.
        Return(myPrefs);
        Harness.Until(() => Text(Hud + "/dpProgressBar/LabelCurrentValue") == "8");
        OpenMenu("POSITION2/DEFENSE_POST");
        Harness.Send(Menu, "SupportList");
        const string Supporters = Popup + "/UIPopupSupportList(Clone)";
        Harness.Until(() => Find(Supporters + "/supportList") != null && Find(Supporters + "/supportList").GetComponentsInChildren<ListItemSupport>().Length > 0);
        Assert.Equal(friendName, Find(Supporters + "/supportList").GetComponentsInChildren<ListItemSupport>().Single().userName.text);
        Assert.False(Find(Supporters + "/supportListEmpty").activeSelf);
        // The supporter's profile comes from /userData.
        Harness.Send(Supporters, "ShowUserInfo", friend);
        Harness.Until(() => Find(Popup + "/UIPopupUserInfo(Clone)") != null);
        Assert.Equal(friendName, Text(Popup + "/UIPopupUserInfo(Clone)/userName"));
    }

    [Fact]
    public void VisitingAFriendsCitySupportsABuildingKeepsGoodsAndReturns()
    {
        // The friend's marketplace has finished: its goods wait to be collected.
        string friendPrefs = NewPlayer();
        int friend = Me;
        string friendName = ElhazData.userDataRenewal.data.name;
        Build(2, 6, "MARKETPLACE");
        OpenMenu("POSITION2/MARKETPLACE");
        Harness.Send(Menu, "Operate");
        Harness.Until(() => Server(friend, u => u.continues.Count) == 4);
        Pass(friend, "MARKETPLACE_OPERATE", TimeSpan.FromSeconds(61));

        NewPlayer();
        int me = Me;
        string myName = ElhazData.userDataRenewal.data.name;
        Friends(me, friend);

        // The friends screen's row leads to the friend's city: the friend's HUD, buildings and goods.
        string friends = OpenScene("FriendList", "PopupFriendScene");
        Harness.Until(() => Find(friends + "/uiFriendList/ScrollView/List").GetComponentsInChildren<ListItemFriend>().Length == 1);
        ListItemFriend row = Find(friends + "/uiFriendList/ScrollView/List").GetComponentsInChildren<ListItemFriend>().Single();
        row.SendMessage("GotoCity");
        InCity();
        Assert.Equal(friend, CityManager.Instance.cityData.userIndex);
        Assert.True(CityManager.Instance.isFriendCity);
        Assert.False(Shown(Hud));
        Assert.Equal(friendName, Text("Manager/friendUI/userExpeditionName"));
        Harness.Until(() => Shown("Manager/friendUI/friendRmoveBtn") && !Shown("Manager/friendUI/friendAddBtn"));
        Assert.NotNull(Find("Manager/city/POSITION2/MARKETPLACE"));
        Harness.Until(() => Find(Goods + "RewardFirst/RewardMarket1") != null);

        // The friend's hunter post is supported for a social point.
        Tap("POSITION1/HUNTER_POST");
        const string Support = Popup + "/UIPopupBuildingSupportRestoration(Clone)";
        Harness.Until(() => Find(Support) != null);
        Harness.Send(Support, "Support");
        Harness.Until(() => Server(friend, u => u.action.Any(a => a.section == "BUILDING_SUPPORT" && a.other_user_index == me && a.index == 1)));
        Assert.Equal(9, Server(me, u => u.data.sp));
        Harness.Until(() => CityManager.Instance.eventReceiveEnable);

        // The friend's goods are kept from spoiling for another point; the friend's trace names the goods.
        Harness.Send(Goods + "RewardFirst", "OnClick");
        Harness.Until(() => Find(Popup + "/UIPopupRewardSupport(Clone)") != null);
        Harness.Send(Popup + "/UIPopupRewardSupport(Clone)", "RewardSupport");
        Harness.Until(() => Server(friend, u => u.continues.Single(r => r.index == 1).support_user_index) == me);
        Assert.Equal(8, Server(me, u => u.data.sp));
        long goods = Server(friend, u => u.continues.Single(r => r.index == 1).user_continue_index);
        Assert.Equal(goods, Server(friend, u => u.action.Single(a => a.section == "OPERATE_SUPPORT").index));

        // Back home.
        Harness.Send("Manager/friendUI", "GotoMyCity");
        Harness.Until(() => CityManager.Instance != null && CityManager.Instance.cityData.userIndex == me);
        InCity();
        Assert.True(Shown(Hud));
        Assert.False(Shown("Manager/friendUI"));

        // The friend, hours later, sees who kept the goods (/userData) and still collects them.
        Pass(friend, "MARKETPLACE_OPERATE", TimeSpan.FromHours(2));
        Return(friendPrefs);
        string face = "Manager/uiSubObj/RewardThumbnail_RewardMarket1";
        Harness.Until(() => Find(face) != null);
        Harness.Send(face, "GetUserInfo");
        Harness.Until(() => Find(Popup + "/UIPopupUserInfo(Clone)") != null);
        Assert.Equal(myName, Text(Popup + "/UIPopupUserInfo(Clone)/userName"));
        Harness.Send(Goods + "RewardFirst", "OnClick");
        Harness.Until(() => Server(friend, u => u.data.gold) == 600);
    }

    // Another device wins an attack on the user: the battle it reports leaves the defender (side 2, place 1) at 0 health.
    static void WonAttack(int userIndex)
    {
        UserState rival;
        lock (Harness.Server.Store) rival = Harness.Server.Store.Create(Guid.NewGuid().ToString("N"), Harness.Server.Tables, Harness.Server.Settings);
        var form = new Dictionary<string, string> { ["user_index"] = userIndex.ToString(), ["piece_index"] = "0",
            ["timeline"] = Uri.EscapeDataString("[{\"p\":{\"p2\":[201],\"p8\":[0]}}]") };
        using var http = new HttpClient();
        foreach (string endpoint in new[] { "/BattlePvpCheck", "/BattlePvpProcess" })
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + Harness.Server.Port + "/game" + endpoint) { Content = new FormUrlEncodedContent(form) };
            request.Headers.Add("UDID", rival.udid);
            Assert.Contains("\"success\":true", http.Send(request).Content.ReadAsStringAsync().Result);
        }
    }

    [Fact]
    public void CollapsedBuildingIsRestoredForItsRepairCost()
    {
        NewPlayer();
        Build(2, 3, "DEFENSE_POST");
        // Three lost defences collapse the post (its level's max_collapse): it shows its ruin, and a tap offers restoring
        // instead of the menu.
        WonAttack(Me);
        WonAttack(Me);
        Assert.True(Server(Me, u => u.building.Single(b => b.building_index == 3).useable));
        WonAttack(Me);
        ReloadCity();
        Assert.True(Get<ObjectBuilding>("Manager/city/POSITION2/DEFENSE_POST").effectDestruction.activeSelf);
        const string Restore = Popup + "/UIPopupBuildingSupportRestoration(Clone)";
        Tap("POSITION2/DEFENSE_POST");
        Harness.Until(() => Find(Restore) != null);
        Assert.True(Shown(Restore + "/ButtonRestoration"));
        Assert.Equal(LocalizeManager.Instance.GetUIString("DEFENSE_POST"), Text(Restore + "/labelBuildingName"));
        Assert.Null(Find(Menu));

        // Level 1 repairs for 100 gold (Xml_BuildingLevel repair_item_index 1): with none the server refuses.
        Assert.Equal(0, Server(Me, u => u.data.gold));
        Harness.Send(Restore, "Restoration");
        WaitMessage(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_GOLD"));
        Assert.False(Server(Me, u => u.building.Single(b => b.building_index == 3).useable));

        Change(Me, u => u.data.gold = 150);
        Harness.Until(() => Find(Restore) == null);
        Tap("POSITION2/DEFENSE_POST");
        Harness.Until(() => Find(Restore) != null);
        Harness.Send(Restore, "Restoration");
        Harness.Until(() => !Get<ObjectBuilding>("Manager/city/POSITION2/DEFENSE_POST").effectDestruction.activeSelf);
        Assert.True(Server(Me, u => u.building.Single(b => b.building_index == 3).useable));
        Assert.Equal(50, Server(Me, u => u.data.gold));
        Harness.Until(() => Text(Hud + "/userGold") == "50");
        Assert.Equal("NOT_COLLAPSED", Post("/BuildingRestore", "building_index=3"));
    }

    [Fact]
    public void SupportWithoutSocialPointsOffersTheChargeForEl()
    {
        NewPlayer();
        int friend = Me;
        NewPlayer();
        int me = Me;
        Friends(me, friend);
        Change(me, u => u.data.sp = 0);
        FetchUserData();
        string friends = OpenScene("FriendList", "PopupFriendScene");
        Harness.Until(() => Find(friends + "/uiFriendList/ScrollView/List").GetComponentsInChildren<ListItemFriend>().Length == 1);
        Find(friends + "/uiFriendList/ScrollView/List").GetComponentsInChildren<ListItemFriend>().Single().SendMessage("GotoCity");
        InCity();

        // No social point: the support popup offers 5 points for 1 El (shop row 49) instead of supporting.
        const string Support = Popup + "/UIPopupBuildingSupportRestoration(Clone)";
        const string Charge = Popup + "/UIPopupSocialConfirmWindow(Clone)";
        Tap("POSITION1/HUNTER_POST");
        Harness.Until(() => Find(Support) != null);
        Harness.Send(Support, "Support");
        Harness.Until(() => Find(Charge) != null);
        Assert.Equal("1", Text(Charge + "/cost"));
        Harness.Send(Charge, "YesButton");
        WaitMessage(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_CASH"));
        Assert.Empty(Server(friend, u => u.action));

        Change(me, u => u.data.cash = 1);
        Harness.Until(() => Find(Charge) == null);
        Harness.Send(Support, "Support");
        Harness.Until(() => Find(Charge) != null);
        Harness.Send(Charge, "YesButton");
        Harness.Until(() => ElhazData.userDataRenewal.data.sp == 5);
        Assert.Equal(0, Server(me, u => u.data.cash));

        // With the points the support goes through.
        Harness.Send(Support, "Support");
        Harness.Until(() => Server(friend, u => u.action.Any(a => a.section == "BUILDING_SUPPORT" && a.other_user_index == me)));
        Assert.Equal(4, Server(me, u => u.data.sp));
    }

    [Fact]
    public void TrainingAreaLimitsAndFinishingNowForEl()
    {
        long card = FreeCard(NewPlayer());
        Change(Me, u => { u.data.gold = 2000; u.data.cash = 1; });
        FetchUserData();
        Build(2, 4, "TRAINING_POST");
        OpenMenu("POSITION2/TRAINING_POST");
        Harness.Send(Menu, "Enter");
        Harness.Until(() => Find(Training) != null && PopupSceneManger.Instance.isShowView && Area(2) != null);

        // Area 2 wants a level-2 post and one finished training: it shows locked (and says so) and a dropped card is not taken.
        Assert.True(Shown(Area(2) + "/unenableArea"));
        Assert.Equal(LocalizeManager.Instance.GetSystemString("TRAINING_LIMIT_TEXT"), Text(Area(2) + "/text/LabelText"));
        Harness.Drop(TrainingCards + card, Area(2) + "/trainingCardSlot", "SetCard");
        Settle(10);
        Assert.Null(Find(Popup + "/UIPopupSetTraining(Clone)"));
        Assert.Equal("TRAINING_LOCKED", Post("/TrainingAdd", "training_index=2&user_item_index=" + card));

        // Area 1, finished at once: one El for the ten minutes left; meanwhile the area takes no other card.
        Harness.Drop(TrainingCards + card, Area(1) + "/trainingCardSlot", "SetCard");
        Confirm("UIPopupSetTraining");
        Harness.Until(() => Server(Me, u => u.continues.Any(r => r.section == "TRAINING")) && TimerController.Instance.isTraining);
        Assert.Equal("TRAINING_RUNNING", Post("/TrainingAdd", "training_index=1&user_item_index=" + card));
        Assert.Equal("TRAINING_NOT_FINISHED", Post("/TrainingComplete", "training_index=1"));
        Harness.Until(() => Area(1) != null && Find(Area(1)).GetComponent<ListItemTraining>().remainingTimeData > 0);
        Harness.Send(Area(1), "ImmediateCommit");
        Harness.Until(() => Find(Popup + "/UIPopupTrainingSelect(Clone)") != null);
        Settle(2);
        Assert.Equal("1", Text(Popup + "/UIPopupTrainingSelect(Clone)/cost/LabelValue"));
        Assert.Equal(LocalizeManager.Instance.GetAdventureAreaString("TRAINING_AREA1"), Text(Popup + "/UIPopupTrainingSelect(Clone)/title"));
        Assert.Equal(LocalizeManager.Instance.GetSystemString("TRAINING_IMMEDIATE_COMMIT_CHECK_TEXT"), Text(Popup + "/UIPopupTrainingSelect(Clone)/cost/LabelText"));
        Assert.Equal(LocalizeManager.Instance.GetUIString("YES"), Text(Popup + "/UIPopupTrainingSelect(Clone)/cashButton/labelCashButton"));
        Harness.Send(Popup + "/UIPopupTrainingSelect(Clone)", "Ok");
        Harness.Until(() => Find(Popup + "/UIPopupTrainingComplete(Clone)") != null);
        Assert.Equal(0, Server(Me, u => u.data.cash));
        Assert.Equal(1, Server(Me, u => u.score[24]));
        Assert.Empty(Server(Me, u => u.continues));
    }

    // ---------------------------------------------------------------- training post

    const string Training = Scene + "/PopupBuildingTrainingScene(Clone)";
    const string TrainingCards = Training + "/cardListManager/draggablePanel/Grid/ListItemCard_";

    // A card in no team, which the training list offers (the leader stands in the hunter team): the mailbox's card
    // 10002, received, and the game started again on the device to load it.
    static long FreeCard(string prefs)
    {
        long post = Server(Me, u => u.itembox.First(b => b.item_index == 10002).user_item_box_index);
        Assert.Equal("ok", Post("/ItemBoxReceive", "user_item_box_index=" + post));
        Return(prefs);
        return Server(Me, u => u.item.Single(i => i.item_index == 10002).user_item_index);
    }

    // The training list's row of an area (rows are rebuilt whenever the timers change).
    static string Area(int trainingIndex)
    {
        foreach (ListItemTraining row in Find(Training + "/draggablePanel").GetComponentsInChildren<ListItemTraining>())
            if (row.trainingCardSlot.TrainingIndex == trainingIndex)
                return Training + "/draggablePanel/" + row.transform.parent.name + "/" + row.name;
        return null;
    }

    static void Confirm(string popup)
    {
        Harness.Until(() => Find(Popup + "/" + popup + "(Clone)") != null);
        Settle(2);
        Harness.Send(Popup + "/" + popup + "(Clone)", "Ok");
    }

    [Fact]
    public void TrainingPutsACardInAnAreaCancelsAndCompletes()
    {
        long card = FreeCard(NewPlayer());
        Change(Me, u => u.data.gold = 2000);
        FetchUserData();
        Build(2, 4, "TRAINING_POST");
        OpenMenu("POSITION2/TRAINING_POST");
        Harness.Send(Menu, "Enter");
        Harness.Until(() => Find(Training) != null && PopupSceneManger.Instance.isShowView && Area(1) != null);
        Assert.Equal("500", Text(Training + "/userGold"));

        // The card dropped on area 1 (600 s, 100 gold): confirmed, it trains.
        Harness.Drop(TrainingCards + card, Area(1) + "/trainingCardSlot", "SetCard");
        Confirm("UIPopupSetTraining");
        Harness.Until(() => Server(Me, u => u.continues.Any(r => r.section == "TRAINING" && r.index == 1)));
        Assert.Equal(400, Server(Me, u => u.data.gold));
        Assert.Equal(1, Server(Me, u => u.item.Single(i => i.user_item_index == card).training_index));
        Harness.Until(() => TimerController.Instance.isTraining && Text(Training + "/userGold") == "400");

        // Cancelled: the card comes back, half the gold too.
        Harness.Until(() => Area(1) != null);
        Harness.Send(Area(1), "Cancel");
        Harness.Until(() => Find(Popup + "/UIPopupTrainingSelect(Clone)") != null);
        Assert.Equal(LocalizeManager.Instance.GetUIString("TRAINING_CANCLE"), Text(Popup + "/UIPopupTrainingSelect(Clone)/normalButton/labelNormalButton"));
        Confirm("UIPopupTrainingSelect");
        Harness.Until(() => !Server(Me, u => u.continues.Any()) && !TimerController.Instance.isTraining);
        Assert.Equal(450, Server(Me, u => u.data.gold));

        // Again, and the ten minutes pass: completing gives the card the experience the area shows (100 x 1.1 at
        // post level 1, rounded up as the game counts it), its second level.
        Harness.Until(() => Area(1) != null);
        int shown = int.Parse(Text(Area(1) + "/exp/LabelExp"));
        Assert.InRange(shown, 110, 111);
        Harness.Drop(TrainingCards + card, Area(1) + "/trainingCardSlot", "SetCard");
        Confirm("UIPopupSetTraining");
        Harness.Until(() => Server(Me, u => u.continues.Any(r => r.section == "TRAINING")));
        // Fetched three seconds before the end, the training runs out in the city: the post shows its mark.
        Pass(Me, "TRAINING", TimeSpan.FromSeconds(597));
        TimerController.Instance.CallContinueList();
        Harness.Until(() => CityManager.Instance.uiSubObj.transform.Find("actionMark_TRAINING_POST") != null);
        Assert.True(TimerController.Instance.isOneMoreEndTraining);
        // The client counts whole seconds: the server's end is passed too before completing.
        Pass(Me, "TRAINING", TimeSpan.FromSeconds(4));
        Harness.Until(() => Area(1) != null);
        Settle(5);
        Harness.Send(Area(1), "Complete");
        Harness.Until(() => Find(Popup + "/UIPopupTrainingComplete(Clone)") != null);
        var trained = Server(Me, u => u.item.Single(i => i.user_item_index == card));
        Assert.Equal(2, trained.level);
        Assert.Equal(shown, trained.exp);
        Assert.Equal(0, trained.training_index);
        Assert.Equal(2, ElhazData.inventory.GetCardData(card).variableData.level);
        Assert.Equal("Lv. 2", Text(Popup + "/UIPopupTrainingComplete(Clone)/level/Up/LabelNextLevel"));
    }

    // ---------------------------------------------------------------- shop

    // The popup scene a HUD button opened, once its manager shows it.
    static string OpenScene(string hudButton, string prefabName)
    {
        Harness.Send(Hud, hudButton);
        string path = Scene + "/" + prefabName + "(Clone)";
        Harness.Until(() => Find(path) != null && PopupSceneManger.Instance.isShowView);
        Settle(10);
        return path;
    }

    static void Buy(string shop, int shopItemIndex)
    {
        Harness.Until(() => Find(shop + "/draggablePanel/shop_" + shopItemIndex) != null && Find(Popup + "/UIPopupConfirmWindow(Clone)") == null);
        Harness.Send(shop + "/draggablePanel/shop_" + shopItemIndex, "Buy");
        Harness.Until(() => Find(Popup + "/UIPopupConfirmWindow(Clone)") != null);
        Assert.Equal(LocalizeManager.Instance.GetUIString("BUY"), Text(Popup + "/UIPopupConfirmWindow(Clone)/button/ButtonYes/Label"));
        Harness.Until(() => Text(Popup + "/UIPopupConfirmWindow(Clone)/button/ButtonNo/Label") == LocalizeManager.Instance.GetUIString("CANCEL"));
        Harness.Send(Popup + "/UIPopupConfirmWindow(Clone)", "YesButton");
    }

    [Fact]
    public void ShopSellsForGoldAndElAndTheCashStoreLeavesItUnpaid()
    {
        NewPlayer();
        string shop = OpenScene("Shop", "PopupShopScene");
        Assert.Equal("1,000", Text(shop + "/userGold"));

        // The item tab: a stamina potion for 100 gold, into the inventory.
        Harness.Send(shop, "ItemTab");
        Buy(shop, 21);
        WaitMessage(LocalizeManager.Instance.GetSystemString("ITEM_BUY_SUCCESS"));
        Harness.Until(() => Text(shop + "/userGold") == "900");
        Assert.Equal(1, Server(Me, u => u.item.Single(i => i.item_index == 1044).quantity));
        Assert.Equal(1, ElhazData.inventory.GetItemData(1044).quantity);

        // The gold tab sells 1,000 gold for 10 El: refused without El, given with it.
        Harness.Send(shop, "GoldCharge");
        Buy(shop, 41);
        WaitMessage(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_CASH"));
        Assert.Equal(900, Server(Me, u => u.data.gold));
        Change(Me, u => u.data.cash = 10);
        Buy(shop, 41);
        Harness.Until(() => Text(shop + "/userGold") == "1,900" && Text(shop + "/userCash") == "0");

        // The El tab's products go to the store, whose stand-in answers unpaid: nothing is asked of the server or given.
        Harness.Send(shop, "CashCharge");
        Buy(shop, 101);
        WaitMessage(LocalizeManager.Instance.GetSystemString("PURCHASE_FAILED"));
        Assert.Equal(0, Server(Me, u => u.data.cash));
        Assert.Equal("PURCHASE_NOT_PAID", Post("/ItemBuy", "shop_item_index=101"));

        Harness.Send(shop, "Exit");
        Harness.Until(() => PopupSceneManger.Instance.popupScene == null && Shown("Manager/city"));

        // The trade shop is not open: the HUD's button says so, and the HUD still answers.
        Harness.Send(Hud, "TradeShop");
        WaitMessage(LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));

        // The special shop lists the package of Xml_SpecialShopReward with its three contents: a store product too.
        string special = OpenScene("SpecialShop", "PopupSpecialShopScene");
        string package = special + "/draggablePanel/UIListItemSpecialShop_401";
        Harness.Until(() => Find(package) != null);
        Assert.Equal(3, Find(package).GetComponentsInChildren<ListItemSpecialShopGetItem>().Length);
        Harness.Until(() => Find(Popup).GetComponentsInChildren<PopupErrorMesage>().Length == 0, 600);
        Harness.Send(package, "Buy");
        Harness.Until(() => Find(Popup + "/UIPopupConfirmWindow(Clone)") != null);
        Harness.Send(Popup + "/UIPopupConfirmWindow(Clone)", "YesButton");
        WaitMessage(LocalizeManager.Instance.GetSystemString("PURCHASE_FAILED"));
        Assert.Null(Server(Me, u => u.item.FirstOrDefault(i => i.item_index == 1044 && i.quantity > 1)));
    }

    // ---------------------------------------------------------------- session

    static Session MySession()
    {
        lock (Harness.Server.Store) return Harness.Server.Store.sessions.Values.First(s => s.user_index == Me);
    }

    [Fact]
    public void SessionPingsKeepsTheCityStayAndTimesOutIdleAndEscapeAsksToQuit()
    {
        NewPlayer();

        // In the city the battle session is off (/battleSessionRemove 0); /Ping goes every 60 s of game time.
        Assert.False(Server(Me, u => u.battle_session));
        int pings = MySession().pings;
        Assert.True(pings >= 1);
        float step = EngineHost.FrameStep;
        try
        {
            EngineHost.FrameStep = 1f;
            EngineHost.RealTimeFrames = false;
            Settle(61);
        }
        finally
        {
            EngineHost.FrameStep = step;
            EngineHost.RealTimeFrames = true;
        }
        Harness.Until(() => MySession().pings > pings, 200);

        // The connection deadline passes while clicks are recent: the stay is posted again with the seconds between them.
        ClientManager client = ClientManager.Instance;
        client.connectionTimeLimit = DateTime.Now.AddSeconds(-1);
        client.currentClickTimeLimit = client.connectionTimeLimit.AddSeconds(20);
        Harness.Until(() => Server(Me, u => u.battle_session_time_second) == 20);

        // Back from the background: /Pong answers reload when the user's rows changed meanwhile, and the city reloads.
        CityManager city = CityManager.Instance;
        Harness.Send("Client", "OnApplicationPause", false);
        Settle(60);
        Assert.Same(city, CityManager.Instance);
        Change(Me, u => u.revision++);
        Harness.Send("Client", "OnApplicationPause", false);
        Harness.Until(() => CityManager.Instance != city && CityManager.Instance != null);
        InCity();

        // Leaving the city for an adventure starts the battle session (/battleSessionAdd); the city ends it again.
        const string Map = Scene + "/PopupAdventureMapScene(Clone)";
        const string AreaInfo = Popup + "/UIPopupAreaInfo(Clone)";
        OpenMenu("POSITION1/HUNTER_POST");
        Harness.Send(Menu, "Enter");
        Harness.Until(() => Find(Map) != null && PopupSceneManger.Instance.isShowView);
        Settle(10);
        Transform area = Find(Map).GetComponentsInChildren<ObjectArea>().First().transform;
        Harness.Send(Map + "/" + area.parent.name + "/" + area.name, "AreaInfoDisplay");
        Harness.Until(() => Find(AreaInfo) != null);
        Settle(5);
        Harness.Send(AreaInfo, "GotoAdventure");
        Harness.Until(() => Application.loadedLevelName == "AdventureScene" && Server(Me, u => u.battle_session));
        FadeInOut.LoadLevel("CityScene", 0f, 0f, Color.black);
        InCity();
        Assert.False(Server(Me, u => u.battle_session));

        // A click after 20 idle minutes opens the reset popup.
        client.currentClickTimeLimit = DateTime.Now.AddSeconds(-1);
        EngineHost.Tap(null);
        Harness.Until(() => Find(Popup + "/UIPopupResetApplication(Clone)") != null, 30);

        // Escape: the quit prompt pauses the game; No resumes, Yes quits.
        EngineHost.PressKey(KeyCode.Escape);
        Harness.Until(() => Find("UI Root (2D)/Camera/UIPopup/UIPopupEscape(Clone)") != null, 30);
        Assert.Equal(0f, Time.timeScale);
        Harness.Send("UI Root (2D)/Camera/UIPopup/UIPopupEscape(Clone)", "NoEvent");
        Harness.Until(() => Find("UI Root (2D)/Camera/UIPopup/UIPopupEscape(Clone)") == null, 30);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(EngineHost.QuitRequested);
        EngineHost.PressKey(KeyCode.Escape);
        Harness.Until(() => Find("UI Root (2D)/Camera/UIPopup/UIPopupEscape(Clone)") != null, 30);
        Harness.Send("UI Root (2D)/Camera/UIPopup/UIPopupEscape(Clone)", "YesEvent");
        Assert.True(EngineHost.QuitRequested);

        // The reset popup's button starts the game again: CiScene, the patch check, the login menu.
        Harness.Send(Popup + "/UIPopupResetApplication(Clone)/ButtonOk", "OnClick");
        Harness.Until(() => Application.loadedLevelName == "LoginScene" && Find("Manager/LoginManu") is GameObject menu && menu.activeInHierarchy);
        // The new start has its own idle deadline: a tap on the login screen opens no second popup.
        EngineHost.Tap(null);
        Settle();
        Assert.True(UnityEngine.Object.FindObjectOfType<PopupResetApplication>() == null);
    }
}
