using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using GameServer;
using UnityEngine;
using Xunit;

// The prologue and the city's story with its tutorial mask, a story replayed, the attack post's battle
// against another user of the server, and the battle log's replay and revenge, as a new player meets them.
public class StoryPvpJobTests
{
    const string Expedition = "UI Root (2D)/Camera/UIPopup/UIPopupExpedition(Clone)";
    const string AttackPost = "Manager/uiPopupScene/PopupAttackPostScene(Clone)";
    const string PvpResult = "Manager/uiPopup/UIPopupPvpBattleResult";
    const string BattleLogItem = "Manager/uiPopup/UIPopupBattleLog(Clone)/battleLogList/UIListItemBattleLog(Clone)";
    static int users;

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }

    static void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Frame(); }

    static string Unique(string name) { return name + (++users) + DateTime.Now.Ticks % 10000; }

    // Starts the device's game at CiScene; a new device agrees to the download, skips the first story and the terms.
    static void Start(bool newDevice)
    {
        Scenes.Load("CiScene");
        if (newDevice)
        {
            Harness.Until(() => Shown("Manager/popupNewPatch"));
            Harness.Send("Manager/popupNewPatch", "OkButton");
            Harness.Until(() => Shown("Manager/firstScenario"));
            Harness.Send("Manager/firstScenario", "SkipScenario");
        }
        Harness.Until(() => Application.loadedLevelName == "LoginScene");
        if (!newDevice)
            Harness.Until(() => Shown("Manager/LoginManu"));
    }

    // The error message popups shown under parent.
    static PopupErrorMesage[] Errors(string parent)
    {
        return Find(parent).GetComponentsInChildren<PopupErrorMesage>();
    }

    // A new device joins as a guest named name; new users start at story startScenario. Returns the server's user.
    static UserState Join(string name, int startScenario)
    {
        Harness.NewDevice();
        // A new start of the app: no attack or replay carried over from an earlier one.
        ElhazData.battlePvpUserData = new Packet2.UserData();
        ElhazData.battlePvpCheck = new Packet.BattlePvpCheck();
        ElhazData.battleLog = null;
        ElhazData.wishPieceIndex = 0;
        ElhazData.battleuUserActionIndex = 0;
        ElhazData.isScenarioPlaying = false;
        Settings settings = Harness.Server.Settings;
        int before = settings.StartScenario;
        settings.StartScenario = startScenario;
        try
        {
            Start(true);
            Harness.Until(() => Shown("Manager/accessTermsMenu"));
            EngineHost.Frame();
            Harness.Send("Manager/accessTermsMenu/checkboxAccessTerms", "OnClick");
            Harness.Send("Manager/accessTermsMenu/checkboxPersonalInformation", "OnClick");
            Harness.Send("Manager/accessTermsMenu", "OnAgreementCheck");
            Harness.Until(() => Shown("Manager/initLoginMenu"));
            Harness.Send("Manager", "MakeGuest");
            Harness.Send("Manager/guestLoginConfirm", "Ok");
            Harness.Until(() => Shown(Expedition));
        }
        finally
        {
            settings.StartScenario = before;
        }
        Find(Expedition + "/expeditionName").GetComponent<UILabel>().text = Unique(name);
        Harness.Send(Expedition, "SetExpedition");
        Harness.Until(() => Application.loadedLevelName == "PrologueScene" || Application.loadedLevelName == "CityScene", 1200);
        return Harness.Server.Store.ByUdid(PlayerPrefs.GetString("UDID"));
    }

    // Another user of the server, as a device would have made it, named and holding count of piece 6.
    static UserState Opponent(int pieces)
    {
        ServerHost s = Harness.Server;
        lock (s.Store)
        {
            UserState o = s.Store.Create("device-" + Guid.NewGuid().ToString("N"), s.Tables, s.Settings);
            o.data.name = Unique("Rival");
            o.data.piece6 = pieces;
            return o;
        }
    }

    // A game request of another device (by its UDID) to the server stand-in, as its client would post it.
    static JsonElement Post(UserState device, string endpoint, Dictionary<string, string> form)
    {
        using var http = new HttpClient();
        var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + Harness.Server.Port + "/game" + endpoint)
        {
            Content = new FormUrlEncodedContent(form.ToDictionary(kv => kv.Key, kv => Uri.EscapeDataString(kv.Value))),
        };
        request.Headers.Add("UDID", device.udid);
        return JsonDocument.Parse(http.Send(request).Content.ReadAsStringAsync().Result).RootElement;
    }

    // Taps through the story's lines until the text shows the line of key, then once more past it.
    static void Read(ScenarioManager story, string key)
    {
        UILabel text = Function.FindChild(story.textGroup, "LabelText").GetComponent<UILabel>();
        string line = LocalizeManager.Instance.GetScenarioString(key);
        Harness.Until(() => text.text == line && story.textGroup.activeSelf, 1200);
        Frames(30);
        Assert.Equal(line, text.text);      // the line stays until a tap
        EngineHost.Tap(null);
        Frames(3);
    }

    // The local battle runs without waiting for real time; returns when the result popup shows.
    static PopupPvpBattleResult Fight()
    {
        EngineHost.RealTimeFrames = false;
        try
        {
            Harness.Until(() => Find(PvpResult) != null, 200000);
        }
        finally
        {
            EngineHost.RealTimeFrames = true;
        }
        Frames(5);      // the popup lists its items once Init has run
        return Find(PvpResult).GetComponent<PopupPvpBattleResult>();
    }

    [Fact]
    public void PrologueTellsItsStoryGivesItsRewardAndOpensTheCity()
    {
        UserState u = Join("Prologue", 1);
        int gold = u.data.gold, cash = u.data.cash;
        Assert.Equal("PrologueScene", Application.loadedLevelName);
        ScenarioManager story = Find("Manager").GetComponent<ScenarioManager>();

        Read(story, "SCN1_TEXT1");
        Read(story, "SCN1_TEXT2");
        Harness.Until(() => story.rewardGroup.activeSelf, 600);

        // The server moved the story on and gave its reward set (206: 1000 gold, 50 El), which the reward list shows.
        Assert.Equal(2, u.data.current_scenario_index);
        Assert.Equal(gold + 1000, u.data.gold);
        Assert.Equal(cash + 50, u.data.cash);
        GameObject list = Function.FindChild(story.rewardGroup, "RewardList");
        Assert.Equal(new[] { "1000", "50" }, list.GetComponentsInChildren<ListItemReward>().Select(r => r.quantity.text));
        Assert.Equal("PrologueScene", Application.loadedLevelName);

        Harness.Send("Manager", "RewardClose");
        Harness.Until(() => Application.loadedLevelName == "CityScene", 600);
        Assert.Contains(ElhazData.userDataRenewal.complete, c => c.section == "SCENARIO" && c.index == 1 && c.complete_time != "");
    }

    [Fact]
    public void CityStoryLetsOneTapThroughItsMaskAndAStoryIsReplayed()
    {
        UserState u = Join("Story", 2);
        Assert.Equal("PrologueScene", Application.loadedLevelName);     // a story index of 1 to 6 passes the prologue
        Harness.Until(() => Application.loadedLevelName == "CityScene", 600);
        ScenarioManager story = Find("Manager").GetComponent<ScenarioManager>();
        PopupTutorialLayer mask = story.tutorialLayer.GetComponent<PopupTutorialLayer>();
        GameObject quest = Find("Manager/playerUI/QuestMark");

        Read(story, "SCN2_TEXT1");
        Read(story, "SCN2_TEXT2");
        Harness.Until(() => story.isTutorialLayerActive, 600);
        Assert.False(mask.baseBlock.gameObject.activeSelf);
        Assert.True(mask.layerGroup.activeSelf);

        // A tap on the mask's blocks goes nowhere; the one on the quest mark in the hole runs its button, once.
        EngineHost.Tap(mask.topBlock.gameObject);
        EngineHost.Tap(mask.leftBlock.gameObject);
        Frames(10);
        Assert.True(story.isTutorialLayerActive);
        Assert.Null(Find("Manager/uiPopup/UIPopupReplayScenario"));
        EngineHost.Tap(quest);
        Frames(3);
        Assert.False(story.isTutorialLayerActive);
        Assert.True(quest.collider.enabled);
        GameObject replay = Find("Manager/uiPopup/UIPopupReplayScenario");
        Assert.NotNull(replay);
        Harness.Until(() => !ElhazData.isScenarioPlaying && u.data.current_scenario_index == 3, 600);
        Assert.False(story.tutorialLayer.activeSelf);

        Assert.Equal(4, replay.GetComponent<PopupReplayScenario>().grid.transform.childCount);

        // The list opened again (it was built while the story still ran): the prologue row and the story just finished
        // can be replayed, the others show their condition.
        Harness.Send("Manager/uiPopup/UIPopupReplayScenario", "Close");
        Harness.Send("Manager/playerUI", "ScenarioQuest");
        Frames(3);
        replay = Find("Manager/uiPopup/UIPopupReplayScenario");
        Assert.Equal(4, replay.GetComponent<PopupReplayScenario>().grid.transform.childCount);
        string[] rows = { "ListItemReplayScenario_0", "ListItemReplayScenario_1", "ListItemReplayScenario_2", "ListItemReplayScenario_3" };
        ListItemReplayScenario[] items = rows.Select(r => Find("Manager/uiPopup/UIPopupReplayScenario/grid/" + r).GetComponent<ListItemReplayScenario>()).ToArray();
        Assert.Equal(new[] { true, false, true, false }, items.Select(i => i.replay.activeSelf));

        // Replay of story 2, skipped after its first line: no reward, no move, and the list comes back.
        int gold = u.data.gold;
        Harness.Send("Manager/uiPopup/UIPopupReplayScenario/grid/ListItemReplayScenario_2", "ReplayScenario");
        Assert.False(replay.activeSelf);
        UILabel text = Function.FindChild(story.textGroup, "LabelText").GetComponent<UILabel>();
        Harness.Until(() => text.text == LocalizeManager.Instance.GetScenarioString("SCN2_TEXT1") && story.textGroup.activeSelf, 600);
        Harness.Send("Manager", "SkipScenario");
        EngineHost.Tap(null);
        Harness.Until(() => replay.activeSelf && !ElhazData.isScenarioPlaying, 600);
        Assert.Equal(3, u.data.current_scenario_index);
        Assert.Equal(gold, u.data.gold);
        Assert.Single(u.complete, c => c.section == "SCENARIO" && c.index == 2);
    }

    [Fact]
    public void AttackPostPicksAnOpponentFightsAndTheServerDecides()
    {
        UserState rival = Opponent(3);
        UserState u = Join("Attacker", 0);
        Harness.Send("Manager/playerUI", "EnterAttackPost");
        Harness.Until(() => Find(AttackPost) != null && ElhazData.battlePvpUserData.user_index > 0, 600);

        // The relic piece 6: only the users holding it are offered; the first is shown with its defense team (an even match).
        Harness.Send(AttackPost, "PieceSelect", 6);
        Harness.Until(() => ElhazData.wishPieceIndex == 6 && Find(AttackPost + "/otherDeckInfo/LabelOtherUserName").GetComponent<UILabel>().text == rival.data.name, 600);
        Assert.Equal(rival.data.user_index, ElhazData.battlePvpUserData.user_index);
        Assert.Equal("59", Find(AttackPost + "/needAp").GetComponent<UILabel>().text);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("EQUALITY"), Find(AttackPost + "/labelMatchCompare").GetComponent<UILabel>().text);
        Assert.True(Find(AttackPost + "/pvpStart").GetComponent<UIImageButton>().isEnabled);

        // Attack points below the cost (50 + 3 x card cost 3): refused with the server's reason, nothing spent.
        u.data.ap = 58;
        Harness.Send(AttackPost, "PvpStart");
        Harness.Until(() => Errors("Manager/uiPopup").Length > 0, 300);
        Assert.Equal(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_AP"), Errors("Manager/uiPopup")[0].GetComponentInChildren<Localizer>().Key);
        Assert.Equal(58, u.data.ap);
        Assert.Equal("CityScene", Application.loadedLevelName);

        // A minute later 5 points have come back (63): the attack is accepted.
        u.ap_time = CityEndpoints.Stamp(CityEndpoints.Parse(u.ap_time).AddMinutes(-1));
        Harness.Send(AttackPost, "PvpStart");
        Harness.Until(() => Application.loadedLevelName == "AdventureScene", 600);
        Assert.Equal(new[] { 1, 2 }, ElhazData.battlePvpCheck.data.Select(c => c.forces));
        PopupPvpBattleResult result = Fight();

        // The outcome is the server's reading of the battle the client played; the piece moves only on a victory.
        BattleRow battle = Harness.Server.Store.battle.Last(b => b.offense_user_index == u.data.user_index);
        Assert.Equal(rival.data.user_index, battle.defense_user_index);
        Assert.Equal(PvpEndpoints.Outcome(battle.character, battle.timeline), battle.victory);
        Assert.Equal(battle.victory, ElhazData.battlePvpProcess.victory);
        Assert.Equal(battle.victory == 1, result.win.activeSelf);
        Assert.Equal(battle.victory == 1 ? 1 : 0, u.data.piece6);
        Assert.Equal(battle.victory == 1 ? 2 : 3, rival.data.piece6);
        Assert.Equal(4, u.data.ap);
        Assert.Equal(battle.victory == 1 ? 1 : 0, result.itemList.transform.childCount);
        Assert.Contains(ElhazData.userDataRenewal.action, a => a.index == battle.user_battle_index && a.other_user_index == rival.data.user_index);
        Assert.Contains(rival.action, a => a.index == battle.user_battle_index && a.section.StartsWith("BATTLE_PVP_FROM_"));

        // Back to the attack post, reopened on the same opponent.
        Harness.Send(PvpResult, "ReturnAttackPost");
        Harness.Until(() => Application.loadedLevelName == "CityScene" && Find(AttackPost) != null, 1200);
    }

    [Fact]
    public void BattleLogReplaysTheStoredBattleAndRevengeOpensTheAttackPost()
    {
        UserState u = Join("Defender", 0);
        string prefs = Environment.GetEnvironmentVariable("GAME_PREFS");
        int gold = u.data.gold;

        // While the player is away another user attacks: its client reports a battle its card (101) won in two blows.
        UserState rival = Opponent(0);
        EngineHost.Reset();
        Assert.True(Post(rival, "/BattlePvpCheck", new Dictionary<string, string> { ["user_index"] = u.data.user_index.ToString(), ["piece_index"] = "0" }).GetProperty("success").GetBoolean());
        string turn(int n) => "{\"d\":0,\"a\":5015,\"i\":" + n + ",\"c\":true,\"p\":{\"p1\":" + n + "}},";
        string blow(int n, int hp) => "{\"d\":0,\"a\":5008,\"i\":" + n + ",\"c\":true,\"p\":{\"p1\":101,\"p2\":\"[201]\",\"p3\":0,\"p4\":false,\"p5\":\"[false]\",\"p6\":\"[100]\",\"p7\":\"[200]\",\"p8\":\"[" + hp + "]\"}},";
        string timeline = "[" + turn(1) + blow(1, 100) + turn(2) + blow(2, 0) + "{\"d\":0,\"a\":5003,\"i\":2,\"c\":true,\"p\":{}}]";
        JsonElement reply = Post(rival, "/BattlePvpProcess", new Dictionary<string, string> { ["timeline"] = timeline });
        Assert.Equal(1, JsonDocument.Parse(reply.GetProperty("_d").GetString()).RootElement.GetProperty("victory").GetInt32());
        Assert.Equal(gold - gold / 10, u.data.gold);

        // The player comes back: the defense post's log shows the lost defense, its replay plays the stored blows.
        EngineHost.RealTimeFrames = true;
        EngineHost.LoadLevelHandler = Scenes.Load;
        Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
        Start(false);
        Harness.Send("Manager", "StartLogin");
        Harness.Until(() => Application.loadedLevelName == "CityScene", 1200);
        Frames(60);
        Harness.Send("Manager", "BattleLog", 3);
        Harness.Until(() => Find(BattleLogItem) != null, 60);
        ListItemBattleLog log = Find(BattleLogItem).GetComponent<ListItemBattleLog>();
        Harness.Until(() => log.userName.text == rival.data.name, 60);
        Assert.Equal("DEFENSE_FAILURE", log.battleResult.Key);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("DEFENSE_FAILURE"), log.battleResult.text);

        Harness.Send(BattleLogItem, "Replay");
        Harness.Until(() => Application.loadedLevelName == "AdventureScene", 600);
        Assert.Equal(5, ElhazData.battleLog.timeline.Count);
        PopupPvpBattleResult result = Fight();
        Assert.True(result.lose.activeSelf);
        Assert.Equal("MISSING_WEALTH", result.itemListLabel.Key);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("MISSING_WEALTH"), result.itemListLabel.text);
        Assert.Equal("200", result.playerTotalDamage.text);
        GameObject mine = AdventureManager.Instance.GetTargetToCharacterObject(TargetEnum.TEAM2_CHARACTER1);
        Assert.False(Function.FindChild(mine, "Character").activeSelf);       // the defender's card fell
        Assert.Equal("2", Find("Manager/battleTurn").GetComponent<UILabel>().text);

        // Revenge: from the log again, the attack post opens against the attacker, and its attack is a new battle.
        Harness.Send(PvpResult, "GotoCity");
        Harness.Until(() => Application.loadedLevelName == "CityScene", 1200);
        Frames(60);
        Harness.Send("Manager", "BattleLog", 3);
        Harness.Until(() => Find(BattleLogItem) != null, 60);
        Harness.Send(BattleLogItem, "GotoPvp");
        Harness.Until(() => Find("Manager/uiPopup/UIPopupGotoPvp(Clone)") != null, 600);
        Harness.Send("Manager/uiPopup/UIPopupGotoPvp(Clone)", "GotoPvp");
        Harness.Until(() => Find(AttackPost) != null && Find(AttackPost + "/otherDeckInfo/LabelOtherUserName").GetComponent<UILabel>().text == rival.data.name, 600);
        Assert.Equal(rival.data.user_index, ElhazData.battlePvpUserData.user_index);
        Harness.Send(AttackPost, "PvpStart");
        Harness.Until(() => Application.loadedLevelName == "AdventureScene", 600);
        Assert.Null(ElhazData.battleLog);
        Harness.Until(() => AdventureManager.Instance.isPlayBattle, 600);
    }

    [Fact]
    public void SkippedStoryStillEndsAndCompletes()
    {
        UserState u = Join("Skipper", 1);
        ScenarioManager story = Find("Manager").GetComponent<ScenarioManager>();
        UILabel text = Function.FindChild(story.textGroup, "LabelText").GetComponent<UILabel>();
        Harness.Until(() => text.text == LocalizeManager.Instance.GetScenarioString("SCN1_TEXT1"), 600);
        Assert.True(story.skipBtn.activeSelf);

        // The skip button: the line waiting for the tap ends, the other steps are skipped but the story's end runs.
        Harness.Send("Manager", "SkipScenario");
        EngineHost.Tap(null);
        Harness.Until(() => story.rewardGroup.activeSelf, 600);
        Assert.Equal(2, u.data.current_scenario_index);
        Assert.False(story.textGroup.activeSelf);
        Assert.False(story.tutorialLayer.activeSelf);
        Harness.Send("Manager", "RewardClose");
        Harness.Until(() => Application.loadedLevelName == "CityScene", 600);

        // The city's own story starts: the skipped one did not stay "playing".
        ScenarioManager city = Find("Manager").GetComponent<ScenarioManager>();
        UILabel cityText = Function.FindChild(city.textGroup, "LabelText").GetComponent<UILabel>();
        Harness.Until(() => cityText.text == LocalizeManager.Instance.GetScenarioString("SCN2_TEXT1"), 600);
    }
}
