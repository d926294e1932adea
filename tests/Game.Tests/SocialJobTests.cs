using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The city's social, item and card jobs as a new player meets them, against the server stand-in.
public class SocialJobTests
{
    const string Popup = "Manager/uiPopup";
    // The scene's NGUI popup layer, which the code also finds by name (Function.Find("UIPopup")).
    const string UIPopup = "UI Root (2D)/Camera/UIPopup";
    const string Scene = "Manager/uiPopupScene";

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }

    static T Get<T>(string path) where T : Component
    {
        GameObject go = Find(path);
        Assert.True(go != null, "no object " + path);
        return go.GetComponent<T>();
    }

    static string Text(string path) { return Get<UILabel>(path).text; }

    static GameServer.UserState Server(int userIndex) { return Harness.Server.Store.ByIndex(userIndex); }

    static GameServer.UserState Me { get { return Server(ElhazData.userDataRenewal.data.user_index); } }

    static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 6); }

    // A new player: patch, terms, guest account, a name, into the city. Returns the device's prefs folder.
    static string NewPlayer(string name)
    {
        ElhazData.otherUserData = new Packet2.UserInfo();
        string prefs = Harness.NewPlayer(name);
        InCity();
        return prefs;
    }

    // The same device starts again: no download, the login menu, into the city.
    static void Return(string prefs)
    {
        ElhazData.otherUserData = new Packet2.UserInfo();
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

    // Runs some frames: a reply arrives and the client's handlers run.
    static void Settle(int frames = 60)
    {
        EngineHost.RunUntil(() => false, frames);
    }

    // The popup scene a HUD button opened, once its manager shows it.
    static string OpenScene(string hudButton, string prefabName)
    {
        Harness.Send("Manager/playerUI", hudButton);
        string path = Scene + "/" + prefabName + "(Clone)";
        Harness.Until(() => Find(path) != null && PopupSceneManger.Instance.isShowView);
        Settle(10);
        return path;
    }

    // The screen's exit: the city again once the closed scene is gone (its Destroy takes effect at the frame's end).
    static void CloseScene()
    {
        GameObject closed = PopupSceneManger.Instance.popupScene;
        PopupSceneManger.Instance.CloseScene();
        Harness.Until(() => PopupSceneManger.Instance.popupScene == null && closed == null);
    }

    // The key of the newest message popup (under the city's popup parent or the scene's UIPopup).
    static string LastMessage()
    {
        PopupErrorMesage message = Rows<PopupErrorMesage>(Popup).Concat(Rows<PopupErrorMesage>(UIPopup)).OrderBy(m => m.GetInstanceID()).LastOrDefault();
        Assert.True(message != null, "no message shown");
        return message.GetComponentInChildren<Localizer>().Key;
    }

    // The components under an object (never GetComponentInChildren: a blank object answers it by adding one).
    static IEnumerable<T> Rows<T>(string list) where T : Component
    {
        return Find(list).GetComponentsInChildren<T>();
    }

    // ---------------------------------------------------------------- friends

    const string FriendScene = Scene + "/PopupFriendScene(Clone)";
    const string FriendList = FriendScene + "/uiFriendList/ScrollView/List";
    const string SearchList = FriendScene + "/uiFriendSearch/ScrollView/List";

    // The tab checkboxes as the radio group leaves them: only the given one checked.
    static void FriendTab(string checkbox, string handler)
    {
        foreach (string tab in new[] { "checkboxFriendList", "checkboxFriendRequest", "checkboxFriendInvite", "checkboxFriendSearch" })
            Get<UICheckbox>(FriendScene + "/" + tab).isChecked = tab == checkbox;
        Harness.Send(FriendScene, handler);
        Settle(5);
    }

    static string[] FriendNames()
    {
        return Rows<ListItemFriend>(FriendList).Select(r => r.userName.text).ToArray();
    }

    [Fact]
    public void FriendsAreSearchedAskedAcceptedAndRemovedBetweenTwoPlayers()
    {
        string bob = Unique("Bob"), alice = Unique("Ali");
        string bobPrefs = NewPlayer(bob);
        int bobIndex = ElhazData.userDataRenewal.data.user_index;

        NewPlayer(alice);
        OpenScene("FriendList", "PopupFriendScene");
        FriendTab("checkboxFriendSearch", "ShowFriendSearch");
        Get<UILabel>(FriendScene + "/searchName").text = bob.Substring(0, 5);
        Harness.Send(FriendScene, "GetFriendSearchList");
        Harness.Until(() => Find(SearchList + "/SearchList_" + bobIndex) != null);
        Assert.Equal(bob, Get<ListItemFriend>(SearchList + "/SearchList_" + bobIndex).userName.text);
        Harness.Send(SearchList + "/SearchList_" + bobIndex, "FriendAdd");
        Harness.Until(() => ElhazData.userDataRenewal.friend.Any(f => f.user_index == bobIndex));
        Settle();
        Assert.Equal(LocalizeManager.Instance.GetSystemString("SEND_FRIEND_REQUSET"), LastMessage());
        Packet2.UserData sent = ElhazData.userDataRenewal.friend.Single();
        Assert.Equal((2, "TO"), (sent.friend_index, sent.invite));
        // The refreshed search no longer offers Bob.
        Assert.Null(Find(SearchList + "/SearchList_" + bobIndex));
        FriendTab("checkboxFriendRequest", "GetFriendRequestList");
        Assert.Equal(new[] { bob }, FriendNames());

        // Bob sees the request among the received ones and accepts it.
        Return(bobPrefs);
        OpenScene("FriendList", "PopupFriendScene");
        FriendTab("checkboxFriendInvite", "GetFriendInviteList");
        Assert.Equal(new[] { alice }, FriendNames());
        Harness.Send(FriendList + "/UIListItemFriendList(Clone)", "FriendAccept");
        Settle();
        Assert.Equal(LocalizeManager.Instance.GetSystemString("ACCEPT_FRIEND_REQUSET"), LastMessage());
        Assert.Empty(FriendNames());
        Assert.Equal("1", Text(FriendScene + "/userFriendCount"));

        // The next list shows Alice as a friend; removing her empties it, and the list after shows no one.
        CloseScene();
        OpenScene("FriendList", "PopupFriendScene");
        FriendTab("checkboxFriendList", "GetFriendList");
        Assert.Equal(new[] { alice }, FriendNames());
        Assert.Equal("1", Text(FriendScene + "/userFriendCount"));
        Harness.Send(FriendList + "/UIListItemFriendList(Clone)", "FriendRemove");
        Settle();
        Assert.Empty(FriendNames());
        CloseScene();
        OpenScene("FriendList", "PopupFriendScene");
        Assert.Empty(ElhazData.userDataRenewal.friend);
    }

    [Fact]
    public void EmptyFriendSearchWarnsAndOffersEveryoneAndAnUnknownNameFindsNoOne()
    {
        NewPlayer(Unique("Oth"));
        int other = ElhazData.userDataRenewal.data.user_index;
        NewPlayer(Unique("Sea"));
        OpenScene("FriendList", "PopupFriendScene");
        FriendTab("checkboxFriendSearch", "ShowFriendSearch");
        Harness.Send(FriendScene, "GetFriendSearchList");
        Harness.Until(() => Find(SearchList + "/SearchList_" + other) != null);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("INPUT_SEARCH_WORD"), LastMessage());
        Assert.Equal(Harness.Server.Store.users.Count(u => u.data.name != "") - 1, Rows<ListItemFriend>(SearchList).Count());

        Get<UILabel>(FriendScene + "/searchName").text = "nobody" + Guid.NewGuid().ToString("N");
        Harness.Send(FriendScene, "GetFriendSearchList");
        Settle(2);
        // The button comes back with the reply: an empty list.
        Harness.Until(() => Get<UIImageButton>(FriendScene + "/friendSearchBtn").isEnabled);
        Assert.Empty(Rows<ListItemFriend>(SearchList));
    }

    // ---------------------------------------------------------------- message board and mailbox

    const string MessageScene = Scene + "/PopupMessageScene(Clone)";
    const string BoardList = MessageScene + "/boardGroup/BoardPanel/boardList";
    const string PostList = MessageScene + "/postGroup/PostPanel/postList";
    const string NoticeBoard = Popup + "/UIPopupNoticeBoard(Clone)";

    // The write popup of the board (ShowBoardWrite) or of the profile line (ShowSayModify): types the text and sends it.
    static void Write(string show, string text)
    {
        Harness.Send(MessageScene, show);
        Harness.Until(() => Find(NoticeBoard) != null);
        // Its title: the board's write or the profile line's comment.
        Harness.Until(() => Text(NoticeBoard + "/labelTitle") == LocalizeManager.Instance.GetSystemString(show == "ShowBoardWrite" ? "USER_MESSAGE_ADD" : "USER_COMMENT"));
        Get<UILabel>(NoticeBoard + "/writeText").text = text;
        Harness.Send(NoticeBoard, "WriteText");
        Settle();
    }

    static string[] BoardTexts()
    {
        return Rows<ListItemBoard>(BoardList).Select(r => r.userText.text).ToArray();
    }

    [Fact]
    public void BoardMessageIsPostedAndRemovedAndTheProfileLineChanged()
    {
        string name = Unique("Wri");
        NewPlayer(name);
        OpenScene("Message", "PopupMessageScene");
        Harness.Send(MessageScene, "SetBoardList");
        Assert.Empty(BoardTexts());

        Write("ShowBoardWrite", "Hello board");
        Assert.Equal(new[] { "Hello board" }, BoardTexts());
        ListItemBoard row = Rows<ListItemBoard>(BoardList).Single();
        Assert.Equal(name, row.userName.text);
        Assert.True(row.removeButton.activeSelf);
        Assert.Equal("Hello board", Me.talk.Single().text);

        Harness.Send(BoardList + "/" + row.name, "TalkRemove");
        Settle();
        Assert.Empty(BoardTexts());
        Assert.Empty(Me.talk);

        Write("ShowSayModify", "Hunting every day");
        Assert.Equal("Hunting every day", Text(MessageScene + "/boardUserSay"));
        Assert.Equal("Hunting every day", ElhazData.userDataRenewal.data.say);
        Assert.Equal("Hunting every day", Me.data.say);
    }

    [Fact]
    public void BoardTextWithABannedWordOrOver100CharactersIsRefusedBeforeAnyRequest()
    {
        NewPlayer(Unique("Ban"));
        OpenScene("Message", "PopupMessageScene");
        Harness.Send(MessageScene, "SetBoardList");
        Write("ShowBoardWrite", "you badword");
        PopupSystemMessage banned = Rows<PopupSystemMessage>(UIPopup).SingleOrDefault();
        Assert.True(banned != null, "no caution popup");
        Assert.Equal("INPUT_CAUTION_BOARD_CHARACTER", banned.text.Key);
        Assert.True(Shown(NoticeBoard));
        // So is a text over 100 characters, with the popup's own message.
        Get<UILabel>(NoticeBoard + "/writeText").text = new string('a', 120);
        Harness.Send(NoticeBoard, "WriteText");
        Settle();
        Assert.Equal("FILL_OUT_INFOMATION", LastMessage());
        Assert.True(Shown(NoticeBoard));
        Assert.Empty(Me.talk);
    }

    static string PostRow(int itemIndex)
    {
        return PostList + "/ListItemPost" + ElhazData.userDataRenewal.itembox.First(b => b.item_index == itemIndex).user_item_box_index;
    }

    [Fact]
    public void MailboxPostsAreClaimedOneByOneAndAllAtOnce()
    {
        NewPlayer(Unique("Mai"));
        var me = Me;
        int gold = me.data.gold, cards = ElhazData.inventory.card.Count;
        OpenScene("Message", "PopupMessageScene");
        Harness.Send(MessageScene, "SetPostList");
        Assert.Equal(7, Rows<ListItemPost>(PostList).Count());
        Assert.Equal("7", Text(MessageScene + "/PostBadge/postCount"));

        // One post: the gold.
        string goldRow = PostRow(1);
        Harness.Send(goldRow, "PostGain", Find(goldRow));
        Harness.Until(() => Rows<ListItemPost>(PostList).Count() == 6);
        Settle();
        Assert.Equal("GET_LETTER", LastMessage());
        Assert.Equal(gold + 1000, me.data.gold);
        Assert.Equal(gold + 1000, ElhazData.userDataRenewal.data.gold);
        Assert.Equal("6", Text(MessageScene + "/PostBadge/postCount"));

        // A card: the card-draw reveal plays and closes on a tap; the card is in the inventory.
        string cardRow = PostRow(10001);
        Harness.Send(cardRow, "PostGain", Find(cardRow));
        Harness.Until(() => Rows<CardDrawManager>(Popup).Any());
        Harness.Until(() => { EngineHost.Tap(null); return !Rows<CardDrawManager>(Popup).Any(); }, 600);
        Harness.Until(() => Rows<ListItemPost>(PostList).Count() == 5);
        Assert.Equal(cards + 1, ElhazData.inventory.card.Count);
        Assert.Equal(cards + 1, me.item.Count(it => it.item_index / 10000 == 1));

        // All the El posts at once: the confirm window shows the sum, the balance grows by it.
        int cash = me.data.cash;
        Harness.Send(MessageScene, "ReceiveCash");
        UILabel sum = Get<PostReceiveMoneyConfirmWindow>(MessageScene + "/postCW").money;
        Harness.Until(() => sum.text != "");
        Assert.Equal(Function.MonetaryUnit(30), sum.text);
        Assert.True(Shown(MessageScene + "/postCW"));
        Harness.Until(() => ElhazData.userDataRenewal.data.cash == cash + 30);
        Assert.Equal(cash + 30, me.data.cash);
        Harness.Until(() => Rows<ListItemPost>(PostList).Count() == 4);

        // Nothing left to claim of it: the refusal's message.
        Harness.Send(MessageScene, "ReceiveCash");
        Settle();
        Assert.Equal(LocalizeManager.Instance.GetServerSystemString("NOT_FOUND_POST"), LastMessage());
        Assert.Equal(cash + 30, me.data.cash);
    }

    // ---------------------------------------------------------------- inventory

    const string InventoryScene = Scene + "/PopupInventoryScene(Clone)";

    // Claims the mailbox post of an item (the welcome gifts), then closes the message screen.
    static void ClaimPost(int itemIndex)
    {
        OpenScene("Message", "PopupMessageScene");
        Harness.Send(MessageScene, "SetPostList");
        string row = PostRow(itemIndex);
        Harness.Send(row, "PostGain", Find(row));
        // A card or equipment post plays the reveal first, which a tap closes; then the row goes.
        Harness.Until(() => { EngineHost.Tap(null); return Find(row) == null; });
        Settle();
        CloseScene();
    }

    [Fact]
    public void CardBoxIsUsedFromTheInventoryAndItsCardRevealed()
    {
        NewPlayer(Unique("Inv"));
        ClaimPost(1045);
        var me = Me;
        long box = me.item.Single(it => it.item_index == 1045).user_item_index;
        Assert.Equal(1, ElhazData.inventory.item[box].quantity);
        int cards = ElhazData.inventory.card.Count;

        OpenScene("Inventory", "PopupInventoryScene");
        string row = InventoryScene + "/draggablePanel/item_" + box;
        Assert.Equal("1", Get<ListItemPackage>(row).goodsCount.text);
        Harness.Send(row, "Use");
        string confirm = Popup + "/UIPopupConfirmWindow(Clone)";
        Harness.Until(() => Find(confirm) != null);
        Harness.Send(confirm, "YesButton");
        Harness.Until(() => Rows<CardDrawManager>(Popup).Any());
        Harness.Until(() => { EngineHost.Tap(null); return !Rows<CardDrawManager>(Popup).Any(); }, 600);
        Settle();

        // The box is used up (its row hidden) and the card it gave is the player's, on both sides.
        Assert.False(Find(row).activeSelf);
        Assert.False(ElhazData.inventory.item.ContainsKey(box));
        Assert.DoesNotContain(me.item, it => it.item_index == 1045);
        Assert.Equal(cards + 1, ElhazData.inventory.card.Count);
        Assert.Equal(cards + 1, me.item.Count(it => it.item_index / 10000 == 1 || it.item_index / 10000 == 2));
    }

    // ---------------------------------------------------------------- card dictionary

    [Fact]
    public void CardDictionaryLightsTheCardsThePlayerHas()
    {
        NewPlayer(Unique("Dic"));
        ClaimPost(10002);
        string scene = Scene + "/PopupCardDictionaryScene(Clone)";
        Harness.Send("Manager/playerUI", "CardDictionary");
        Harness.Until(() => Find(scene) != null && PopupSceneManger.Instance.isShowView);
        var cards = Find(scene).GetComponent<CardDictionaryManager>().cardItemList;
        Harness.Until(() => cards.Count > 0 && cards[10002].thumbnail.GetComponent<UITexture>().color == Color.white);
        // Every card of a race in Xml_Race has its place; the two the player has are lit, the others grey.
        Assert.Equal(Cache.Item.data.Count(d => d.item_type_index == 1 && Cache.Race.data.Any(r => r.race_index == d.race_index)), cards.Count);
        foreach (var pair in cards)
            Assert.Equal(pair.Key == 10001 || pair.Key == 10002 ? Color.white : Color.gray, pair.Value.thumbnail.GetComponent<UITexture>().color);
    }

    // ---------------------------------------------------------------- achievements

    const string AchievementScene = Scene + "/PopupAchievementScene(Clone)";
    const string AchievementList = AchievementScene + "/uiDraggablePanel/achievement";

    [Fact]
    public void AchievementIsReachedReceivedAndItsShortcutOpensTheScreen()
    {
        NewPlayer(Unique("Ach"));
        int cash = Me.data.cash;
        OpenScene("CardAchievement", "PopupAchievementScene");
        Harness.Until(() => Find(AchievementList + "/ACHIEVEMENT_5") != null);
        // The default tab (what its checkbox tells the screen once checked).
        Harness.Send(AchievementScene, "AchievementTab", true);
        // The first day is reached (its reward can be taken); the first friend is not (its shortcut shows).
        ListItemAchiev firstDay = Get<ListItemAchiev>(AchievementList + "/ACHIEVEMENT_5");
        ListItemAchiev firstFriend = Get<ListItemAchiev>(AchievementList + "/ACHIEVEMENT_4");
        Assert.True(firstDay.rewardButton.gameObject.activeSelf && firstDay.rewardButton.isEnabled);
        Assert.False(firstFriend.rewardButton.gameObject.activeSelf);
        Assert.True(firstFriend.shotcutButton.activeSelf);
        // The badge counts the achievements not done yet (reached and taken is done).
        Assert.Equal("4", Text(AchievementScene + "/AchievementTab/achievementCount"));

        Harness.Send(AchievementList + "/ACHIEVEMENT_5", "GetRward");
        Harness.Until(() => Me.data.cash == cash + 10);
        Settle();
        Assert.Equal(LocalizeManager.Instance.GetSystemString("GAIN_REWARD"), LastMessage());
        // The list after the refresh: taken, its button off, nothing left to take.
        ListItemAchiev taken = Get<ListItemAchiev>(AchievementList + "/ACHIEVEMENT_5");
        Assert.False(taken.rewardButton.isEnabled);
        Assert.Equal("3", Text(AchievementScene + "/AchievementTab/achievementCount"));
        Assert.NotEqual("", Me.complete.Single(c => c.section == "ACHIEVEMENT" && c.index == 5).response_time);

        Harness.Send(AchievementList + "/ACHIEVEMENT_4", "ShortCut");
        Harness.Until(() => Find(Scene + "/PopupFriendScene(Clone)") != null);
    }

    // ---------------------------------------------------------------- ranking

    [Fact]
    public void RankingShowsThePlayersAndItsTierRewardIsReceivedOnce()
    {
        string name = Unique("Ran");
        NewPlayer(name);
        // A player whose battles brought the battle score to 600: the first tier (500) is reached.
        Me.data.battle_score = 600;
        int gold = Me.data.gold;
        Harness.Send("Manager", "RankInfo");
        string scene = Scene + "/PopupRankScene(Clone)";
        Harness.Until(() => Find(scene) != null && PopupSceneManger.Instance.isShowView);
        Settle(5);
        Assert.Contains(ElhazData.rankingList, r => r.name == name);
        Assert.Equal(Harness.Server.Store.users.Count(u => u.data.name != ""), Rows<ListItemRank>(scene + "/itemListDraggablePanel/TotalRank").Count());
        Assert.Equal("600", Text(scene + "/battlePoint"));

        Harness.Send(scene, "RankRewardTab");
        ListItemRankReward[] tiers = Rows<ListItemRankReward>(scene + "/itemListDraggablePanel/RankReward").ToArray();
        Assert.Equal(9, tiers.Length);
        Assert.Equal(new[] { true, false }, tiers.Take(2).Select(t => t.getRewardButton.isEnabled));
        // Each row names the battle points its tier needs.
        Assert.Equal(Cache.RankGradeReward.data.Select(r => r.battle_point.ToString()), tiers.Select(t => new string(t.rewardText.text.Where(char.IsDigit).ToArray())));
        tiers[0].gameObject.SendMessage("GetRward");
        Harness.Until(() => Me.data.gold == gold + 500);
        Settle();
        Assert.Equal(LocalizeManager.Instance.GetSystemString("GAIN_REWARD"), LastMessage());
        Assert.False(tiers[0].getRewardButton.isEnabled);
        Assert.NotEqual("", ElhazData.userDataRenewal.complete.Single(c => c.section == "TIER" && c.index == 1).complete_time);
    }

    // ---------------------------------------------------------------- options

    const string Option = Popup + "/UIPopupOption";

    [Fact]
    public void OptionsAreStoredAndShownAgainAfterTheNextLogin()
    {
        string prefs = NewPlayer(Unique("Opt"));
        Harness.Send("Manager/playerUI", "Option");
        Harness.Until(() => Find(Option) != null);
        Settle(2);
        Assert.True(Get<UICheckbox>(Option + "/operateComplete").isChecked);
        // The player turns off the operation and training notices and the event notice.
        foreach (var (box, handler) in new[] { ("operateComplete", "OperateComplete"), ("trainingEnd", "TrainingEnd"), ("eventNotice", "EventNotice") })
        {
            Harness.Send(Option + "/" + box, "OnClick");
            Harness.Send(Option, handler, Get<UICheckbox>(Option + "/" + box).isChecked);
        }
        Harness.Send(Option, "Close");
        Harness.Until(() => Find(Option) == null);
        Assert.Contains("\"operate\":0", Me.data.config);

        Return(prefs);
        Harness.Send("Manager/playerUI", "Option");
        Harness.Until(() => Find(Option) != null);
        Settle(2);
        Assert.Equal(new[] { true, false, true, false, false },
            new[] { "supportRequset", "operateComplete", "attacked", "trainingEnd", "eventNotice" }.Select(b => Get<UICheckbox>(Option + "/" + b).isChecked));
    }

    [Fact]
    public void LogoutGoesBackToTheFirstScene()
    {
        string prefs = NewPlayer(Unique("Out"));
        var me = Me;
        Harness.Send("Manager/playerUI", "Logout");
        Harness.Until(() => Application.loadedLevelName == "CiScene");
        Assert.NotEqual("", me.data.last_logout_time);

        // The options popup's log out does the same.
        Return(prefs);
        me.data.last_logout_time = "";
        Harness.Send("Manager/playerUI", "Option");
        Harness.Until(() => Find(Option) != null);
        Harness.Send(Option, "LogOut");
        Harness.Until(() => Application.loadedLevelName == "CiScene");
        Assert.NotEqual("", me.data.last_logout_time);
    }

    // ---------------------------------------------------------------- thumbnail

    [Fact]
    public void ProfileThumbnailBecomesAnotherOwnedCard()
    {
        NewPlayer(Unique("Thu"));
        ClaimPost(10002);
        Assert.Equal(10001, ElhazData.userDataRenewal.data.thumbnail);
        Harness.Send("Manager/playerUI", "ThumbnailModify");
        string popup = Popup + "/UIPopupThumbnailModify(Clone)";
        Harness.Until(() => Find(popup) != null);
        Settle(2);
        ListItemCardThumbnail card = Rows<ListItemCardThumbnail>(popup).Single(t => t.ItemIndex == 10002);
        card.gameObject.SendMessage("OnClick");
        Harness.Send(popup, "ThumbnailModify");
        Harness.Until(() => Find(popup) == null);
        Harness.Until(() => ElhazData.userDataRenewal.data.thumbnail == 10002);
        Assert.Equal(10002, Me.data.thumbnail);
    }

    // ---------------------------------------------------------------- deck

    const string DeckScene = Scene + "/PopupBuildingDeckScene(Clone)";

    // The hunter post's menu, then its deck button.
    static void OpenDeck()
    {
        Harness.Send("Manager", "BuildingMenu", 1);
        string menu = Popup + "/UIPopupBuildingMenu(Clone)";
        Harness.Until(() => Find(menu) != null);
        Harness.Send(menu, "DeckEdit");
        Harness.Until(() => Find(DeckScene) != null && PopupSceneManger.Instance.isShowView);
        Harness.Until(() => Find(DeckScene + "/buildingInfo").activeSelf);
    }

    static ListItemCardDeck Slot(int position) { return Get<ListItemCardDeck>(DeckScene + "/menu/CardSlot/Slot" + position); }

    // A card dragged from the list and dropped on a slot: the drop hands the slot the card's data.
    static void Drop(long userItemIndex, int position)
    {
        Harness.Drop(DeckCards + "/ListItemCard_" + userItemIndex, DeckScene + "/menu/CardSlot/Slot" + position, "CardInsert");
        Settle(5);
    }

    [Fact]
    public void DeckIsEditedSavedAndShownAgain()
    {
        NewPlayer(Unique("Dec"));
        ClaimPost(10002);
        var me = Me;
        long leader = me.data.leader, second = me.item.Single(it => it.item_index == 10002).user_item_index;
        OpenDeck();
        Assert.Equal(leader, Slot(1).user_item_index);
        Assert.Equal(0, Slot(2).user_item_index);
        // A new hunter post's bonus is its level's (100%).
        Assert.Equal("100%", Text(DeckScene + "/buildingInfo/Attack/LabelValue"));

        Drop(second, 2);
        Assert.Equal(second, Slot(2).user_item_index);
        Assert.Equal("2", Text(DeckScene + "/menu/Deck/RegistCardCount/LabelRegistCardCount"));
        Assert.Equal("6", Text(DeckScene + "/menu/Deck/Cost/LabelCurrentCost"));
        Harness.Send(DeckScene, "Exit");
        Harness.Until(() => PopupSceneManger.Instance.popupScene == null);
        Assert.Equal(new[] { (leader, 1), (second, 2) }, me.team.Where(t => t.team_index == 1).OrderBy(t => t.position).Select(t => (t.user_item_index, t.position)));
        Assert.Equal(2, ElhazData.userDataRenewal.team1.Count);

        // Shown again as saved.
        Settle(5);
        OpenDeck();
        Assert.Equal(leader, Slot(1).user_item_index);
        Assert.Equal(second, Slot(2).user_item_index);

        // The attack post's deck holds the leader too (it stands in each post's team): saved, back to the attack post.
        Harness.Send(DeckScene, "Exit");
        Harness.Until(() => PopupSceneManger.Instance.popupScene == null);
        string attackPost = OpenScene("EnterAttackPost", "PopupAttackPostScene");
        Harness.Send(attackPost, "DeckSetting");
        Harness.Until(() => Find(DeckScene) != null && PopupSceneManger.Instance.isShowView);
        Settle(10);
        Assert.Equal(leader, Slot(1).user_item_index);
        Harness.Send(DeckScene, "Exit");
        Harness.Until(() => Find(attackPost) != null && Find(DeckScene) == null);
    }

    [Fact]
    public void DeckRefusesASecondCardOfTheSameGroupAndAnEmptyDeck()
    {
        NewPlayer(Unique("Grp"));
        ClaimPost(10001);
        var me = Me;
        long copy = me.item.Single(it => it.item_index == 10001 && it.user_item_index != me.data.leader).user_item_index;
        OpenDeck();
        Drop(copy, 2);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("DONT_SET_DECK_CARD"), LastMessage());
        Assert.Equal(0, Slot(2).user_item_index);

        // Every card taken out: the deck is not saved.
        Harness.Send(DeckScene + "/menu/CardSlot/Slot1", "Remove");
        Settle(5);
        Harness.Send(DeckScene, "Exit");
        Settle();
        Assert.Equal(LocalizeManager.Instance.GetServerSystemString("250"), LastMessage());
        Assert.NotNull(PopupSceneManger.Instance.popupScene);
        Assert.Single(me.team, t => t.team_index == 1);
    }

    // ---------------------------------------------------------------- card list and card info

    const string DeckCards = DeckScene + "/cardListManager/draggablePanel/Grid";

    // Taps a card of the deck screen (in its list, or in a deck slot): its info popup (the card tooltip) once /ItemData
    // answered.
    static CardToolTip CardInfo(long userItemIndex)
    {
        Component card = (Component)Rows<ListItemCard>(DeckCards).SingleOrDefault(r => r.itemData.variableData.user_item_index == userItemIndex)
            ?? Rows<ListItemCardDeck>(DeckScene + "/menu/CardSlot").Single(r => r.user_item_index == userItemIndex);
        card.gameObject.SendMessage("OnClick");
        Harness.Until(() => Rows<CardToolTip>(UIPopup).Any());
        Settle(5);
        return Rows<CardToolTip>(UIPopup).Single();
    }

    [Fact]
    public void CardListShowsTheCardsAndACardsInfoLocksIt()
    {
        NewPlayer(Unique("Crd"));
        ClaimPost(10002);
        var me = Me;
        OpenDeck();
        // The list holds every card of the player.
        Assert.Equal(me.item.Where(it => it.item_index / 10000 == 1).Select(it => it.user_item_index).OrderBy(i => i),
            Rows<ListItemCard>(DeckCards).Select(r => r.itemData.variableData.user_item_index).OrderBy(i => i));

        long card = me.item.Single(it => it.item_index == 10002).user_item_index;
        CardToolTip info = CardInfo(card);
        Assert.Contains(LocalizeManager.Instance.GetCardString("N10002"), info.cardName.text);
        Assert.Equal(LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " 1", info.cardLevel.text);
        Assert.Equal(LocalizeManager.Instance.GetUIString("HUNTER"), info.cardJob.text);
        Assert.True(info.menu.activeSelf);
        Assert.False(info.lockObj.activeSelf);

        info.gameObject.SendMessage("Lock");
        Harness.Until(() => info.lockObj.activeSelf);
        Assert.Equal(1, me.item.Single(it => it.user_item_index == card).is_lock);
        Assert.Equal(1, ElhazData.inventory.GetCardData(card).variableData.is_lock);

        // The list's sort choice, by health (its fourth row): the leader (200) before the newer card (160).
        Harness.Send(DeckScene + "/cardListManager/popupList", "Select", 3);
        Assert.Equal(4, PlayerPrefs.GetInt("CardSortSelected"));
        Assert.Equal(LocalizeManager.Instance.GetUIString("SORT_HEALTH"), Get<UIPopupList>(DeckScene + "/cardListManager/popupList").selection);
        Assert.NotEqual("SORT_HEALTH", Get<UIPopupList>(DeckScene + "/cardListManager/popupList").selection);
        Assert.Equal(new[] { me.data.leader, card }, Rows<ListItemCard>(DeckCards).Select(r => r.itemData.variableData.user_item_index));
        // Its first job tab, the knights: only the leader.
        Harness.Send(DeckScene + "/cardListManager/sortTab[0]", "OnClick");
        Assert.Equal(new[] { me.data.leader }, Rows<ListItemCard>(DeckCards).Select(r => r.itemData.variableData.user_item_index));
        // The flip button shows the list in its full-size panel.
        Harness.Send(DeckScene + "/cardListManager/sortBar/ButtonFlip", "OnClick");
        Assert.True(Shown(DeckScene + "/cardListManager/fullSizDraggablePanel"));
        Assert.Equal(new[] { me.data.leader }, Rows<ListItemCard>(DeckScene + "/cardListManager/fullSizDraggablePanel/Grid").Select(r => r.itemData.variableData.user_item_index));
    }

    // ---------------------------------------------------------------- upgrade, promotion, awakening

    // The info popup's Upgrade, Promotion or WakeUp button: the upgrade popup for that card.
    static PopupUpgradeManger OpenUpgrade(CardToolTip info, string button)
    {
        info.gameObject.SendMessage(button);
        Harness.Until(() => Rows<PopupUpgradeManger>(UIPopup).Any(p => p.dropType != CardDropTypeEnum.NONE));
        return Rows<PopupUpgradeManger>(UIPopup).Single(p => p.dropType != CardDropTypeEnum.NONE);
    }

    const string UpgradeSlot = "upgradeInfo/Slot/1/card";
    const string Upgrade = UIPopup + "/UIPopupUpgrade(Clone)";
    const string UpgradeCards = Upgrade + "/cardListManager/draggablePanel/Grid/ListItemCard_";

    // A material card of the popup's list dropped on its first upgrade slot (on its material slot for a promotion or
    // awakening), then the button and the cost confirmation.
    static void Mix(PopupUpgradeManger popup, long material, string button)
    {
        string slot = popup.dropType == CardDropTypeEnum.CARD_UPGRADE_OFFER ? UpgradeSlot : "PromotionInfo/MaterialSlot";
        Harness.Drop(UpgradeCards + material, Upgrade + "/" + slot, "SetData");
        popup.gameObject.SendMessage(button);
        Harness.Until(() => Rows<PopupCardManagementConfirm>(Popup).Any());
        Rows<PopupCardManagementConfirm>(Popup).Single().gameObject.SendMessage("YesButton");
    }

    [Fact]
    public void CardIsUpgradedWithAnotherCardForGold()
    {
        NewPlayer(Unique("Upg"));
        ClaimPost(10002);
        var me = Me;
        long leader = me.data.leader, material = me.item.Single(it => it.item_index == 10002).user_item_index;
        int gold = me.data.gold;
        OpenDeck();
        PopupUpgradeManger popup = OpenUpgrade(CardInfo(leader), "Upgrade");
        // A material in the slot shows its price; the slot's close takes it out again.
        Harness.Drop(UpgradeCards + material, Upgrade + "/" + UpgradeSlot, "SetData");
        Assert.Equal("50", popup.transform.Find("upgradeInfo/LabelPrice").GetComponent<UILabel>().text);
        popup.transform.Find(UpgradeSlot + "/closeButton").gameObject.SendMessage("OnClick");
        Assert.Equal("0", popup.transform.Find("upgradeInfo/LabelPrice").GetComponent<UILabel>().text);
        Mix(popup, material, "SelectUpgrade");
        // The result plays, titled, with the card's info; a tap closes it.
        Harness.Until(() => Rows<PopupCardUpgradeResult>(UIPopup).Any(r => r.resultTitle.text == LocalizeManager.Instance.GetSystemString("UPGRADE")), 1200);
        Assert.Equal(LocalizeManager.Instance.GetUIString("KNIGHT"), Rows<PopupCardUpgradeResult>(UIPopup).Single().resultTooltip.cardJob.text);
        Harness.Until(() => { EngineHost.Tap(null); return popup == null; }, 1200);
        Settle();

        // Grade-1 material: 50 gold, exp 3 x 20 + 30 + 100 = 190 (level 2), soul 8 + 1; the material is gone.
        ItemRowAssert(me.item.Single(it => it.user_item_index == leader), level: 2, exp: 190, soul: 9);
        Assert.DoesNotContain(me.item, it => it.user_item_index == material);
        Assert.False(ElhazData.inventory.card.ContainsKey(material));
        Assert.Equal(2, ElhazData.inventory.GetCardData(leader).variableData.level);
        Assert.Equal(gold - 50, me.data.gold);
        Harness.Until(() => ElhazData.userDataRenewal.data.gold == gold - 50);
        Assert.Contains(10002, me.card_book);
    }

    static void ItemRowAssert(GameServer.ItemRow row, int level, int exp, int soul)
    {
        Assert.Equal((level, exp, soul), (row.level, row.exp, row.soul));
    }

    [Fact]
    public void PromotionNeedsItsGoldAwakeningTakesACopyAndAnotherCardPromotesToTheNextGrade()
    {
        NewPlayer(Unique("Awk"));
        ClaimPost(10001);
        ClaimPost(10002);
        ClaimPost(30001);
        var me = Me;
        long leader = me.data.leader, copy = me.item.Single(it => it.item_index == 10001 && it.user_item_index != leader).user_item_index;
        // A level-1 copy is no material: the popup's list offers none, and says so. At max level and soul, a player who
        // spent all but 100 gold is refused the promotion's 781 gold (a normal card).
        me.data.gold = ElhazData.userDataRenewal.data.gold = 100;
        OpenDeck();
        CardToolTip info = CardInfo(leader);
        PopupUpgradeManger popup = OpenUpgrade(info, "Promotion");
        Assert.False(Harness.Drags(UpgradeCards + copy));
        Assert.Equal(LocalizeManager.Instance.GetSystemString("CARD_PROMOTION__IMPOSSIBLE_TEXT"), Text(Upgrade + "/impossibleText"));
        Assert.Equal(LocalizeManager.Instance.GetSystemString("PROMOTION"), Text(Upgrade + "/title"));
        Assert.Equal(LocalizeManager.Instance.GetSystemString("CARD_PROMOTION_PLAY"), Text(Upgrade + "/PromotionInfo/ButtonPromotion/Label"));
        popup.gameObject.SendMessage("Exit");
        Harness.Until(() => popup == null);
        // A material at max level and soul, on the server and as the client holds it.
        void AtMax(long card)
        {
            var row = me.item.Single(it => it.user_item_index == card);
            (row.level, row.soul) = (10, row.max_soul);
            var shown = ElhazData.inventory.GetCardData(card).variableData;
            (shown.level, shown.soul) = (10, shown.max_soul);
        }
        AtMax(copy);
        popup = OpenUpgrade(info, "Promotion");
        Mix(popup, copy, "SelectUpgrade");
        Settle();
        Assert.Equal(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_GOLD"), LastMessage());
        Assert.Equal(10001, me.item.Single(it => it.user_item_index == leader).item_index);
        Assert.Contains(me.item, it => it.user_item_index == copy);
        popup.gameObject.SendMessage("Exit");
        Harness.Until(() => popup == null);

        // Awakening costs nothing: the copy is used, the card's awake rises by one.
        popup = OpenUpgrade(info, "WakeUp");
        Mix(popup, copy, "SelectUpgrade");
        Harness.Until(() => { EngineHost.Tap(null); return popup == null; }, 1200);
        Assert.Equal(1, me.item.Single(it => it.user_item_index == leader).awake);
        Assert.DoesNotContain(me.item, it => it.user_item_index == copy);
        Assert.Equal(100, me.data.gold);
        Assert.Equal(1, ElhazData.inventory.GetCardData(leader).variableData.awake);

        // Another card of its grade at max level and soul, wearing a weapon: the expected card is "???" with no awake;
        // the card becomes one of the next grade with the higher awake plus one, and the weapon is free again.
        long other = me.item.Single(it => it.item_index == 10002).user_item_index;
        AtMax(other);
        var weapon = me.item.First(it => it.item_index == 30001);
        (me.item.Single(it => it.user_item_index == other).equip1, weapon.is_lock) = (weapon.user_item_index, 1);
        me.data.gold = 1000;
        popup = OpenUpgrade(info, "Promotion");
        Mix(popup, other, "SelectUpgrade");
        Assert.Equal("???", Text(Upgrade + "/PromotionInfo/MaterialSlot/SetImage/name"));
        Assert.False(Shown(Upgrade + "/PromotionInfo/MaterialSlot/SetImage/awakeInfo/awake"));
        Harness.Until(() => { EngineHost.Tap(null); return popup == null; }, 1200);
        Assert.Equal(2, Cache.Item.GetData(me.item.Single(it => it.user_item_index == leader).item_index).grade_index);
        Assert.Equal(2, me.item.Single(it => it.user_item_index == leader).awake);
        Assert.DoesNotContain(me.item, it => it.user_item_index == other);
        Assert.Equal(0, weapon.is_lock);
        Assert.Equal(1000 - 781, me.data.gold);
    }

    // ---------------------------------------------------------------- equipment, gear on a card

    const string ManagementScene = Scene + "/PopupCardManagementScene(Clone)";

    // A card or an equipment of the card management screen's lists dropped on one of its slots.
    static void DropOn(string slot, string row)
    {
        Harness.Drop(ManagementScene + row, ManagementScene + slot, "SetData");
        Settle(2);
    }

    const string ManagementCards = "/cardListManager/draggablePanel/Grid/ListItemCard_";
    const string ManagementEquipment = "/equipmentListManager/draggablePanel/Grid/ListItemEquipment_";

    static void Confirm()
    {
        Harness.Until(() => Rows<PopupEquipmentConfirm>(Popup).Any());
        Rows<PopupEquipmentConfirm>(Popup).Single().gameObject.SendMessage("YesButton");
        Harness.Until(() => !Rows<PopupEquipmentConfirm>(Popup).Any());
        Settle(10);
    }

    [Fact]
    public void WeaponIsPutOnACardAndTakenOffForItsCost()
    {
        NewPlayer(Unique("Eqp"));
        ClaimPost(30001);
        var me = Me;
        long leader = me.data.leader;
        long weapon = me.item.First(it => it.item_index == 30001).user_item_index;
        OpenScene("Management", "PopupCardManagementScene");
        // The leader (in the hunter team) is chosen as any card.
        DropOn("/cardSlot", ManagementCards + leader);

        // The wrong part (the weapon on the armour slot) is refused by the slot itself.
        DropOn("/equipmentDrop[1]", ManagementEquipment + weapon);
        Assert.Equal(LocalizeManager.Instance.GetSystemString("WRONG_EQUIP_PART"), LastMessage());

        DropOn("/equipmentDrop[0]", ManagementEquipment + weapon);
        Confirm();
        Assert.Equal(weapon, me.item.Single(it => it.user_item_index == leader).equip1);
        Assert.Equal(1, me.item.Single(it => it.user_item_index == weapon).is_lock);
        Assert.Equal(weapon, ElhazData.inventory.GetCardData(leader).variableData.equip1);
        Assert.Equal(1, ElhazData.inventory.weapon[weapon].is_lock);
        // The card's damage counts the weapon's.
        Assert.Equal(Cache.Item.GetData(10001).damage + Cache.Item.GetData(30001).damage, ElhazData.inventory.GetCardData(leader).damage);

        // Taking it off costs 20 gold (a normal weapon): refused without it, done with it.
        int gold = me.data.gold;
        me.data.gold = 10;
        Harness.Send(ManagementScene + "/equipmentSlot[0]/closeButton", "OnClick");
        Confirm();
        Assert.Equal(LocalizeManager.Instance.GetServerSystemString("NOT_ENOUGH_GOLD"), LastMessage());
        Assert.Equal(weapon, me.item.Single(it => it.user_item_index == leader).equip1);
        me.data.gold = gold;
        Harness.Send(ManagementScene + "/equipmentSlot[0]/closeButton", "OnClick");
        Confirm();
        Assert.Equal(0, me.item.Single(it => it.user_item_index == leader).equip1);
        Assert.Equal(0, me.item.Single(it => it.user_item_index == weapon).is_lock);
        Assert.Equal(0, ElhazData.inventory.GetCardData(leader).variableData.equip1);
        Assert.Equal(0, ElhazData.inventory.weapon[weapon].is_lock);
        Assert.Equal(gold - 20, me.data.gold);

        // Its exit returns to the city, and the HUD opens it again.
        GameObject screen = Find(ManagementScene);
        Harness.Send(ManagementScene, "Exit");
        Harness.Until(() => PopupSceneManger.Instance.popupScene == null && screen == null);
        OpenScene("Management", "PopupCardManagementScene");
    }

    [Fact]
    public void WeaponIsUpgradedWithAnotherWeapon()
    {
        string prefs = NewPlayer(Unique("Fus"));
        ClaimPost(30001);
        var me = Me;
        long[] weapons = me.item.Where(it => it.item_index == 30001).Select(it => it.user_item_index).ToArray();
        int gold = me.data.gold;
        // The weapon worn by the leader, its slot tapped, the other weapon on the popup's material slot.
        OpenScene("Management", "PopupCardManagementScene");
        DropOn("/cardSlot", ManagementCards + me.data.leader);
        DropOn("/equipmentDrop[0]", ManagementEquipment + weapons[0]);
        Confirm();
        Harness.Send(ManagementScene + "/equipmentSlot[0]", "OnClick");
        Harness.Until(() => Rows<PopupUpgradeManger>(UIPopup).Any());
        PopupUpgradeManger popup = Rows<PopupUpgradeManger>(UIPopup).Single();
        // The popup's equipment sort, by grade (its fourth row), is kept for the management screen.
        Harness.Send(Upgrade + "/equipmentListManager/popupList", "Select", 3);
        string sort = Get<UIPopupList>(Upgrade + "/equipmentListManager/popupList").selection;
        Harness.Drop(Upgrade + "/equipmentListManager/draggablePanel/Grid/ListItemEquipment_" + weapons[1], Upgrade + "/upgradeInfo/Slot/1/equipment", "SetData");
        popup.gameObject.SendMessage("SelectUpgrade");
        Harness.Until(() => Rows<PopupCardManagementConfirm>(Popup).Any());
        PopupCardManagementConfirm confirm = Rows<PopupCardManagementConfirm>(Popup).Single();
        Assert.Equal((LocalizeManager.Instance.GetSystemString("UPGRADE"), LocalizeManager.Instance.GetSystemString("EQUIP_UPGRADE_CHECK_TEXT")), (confirm.title.text, confirm.text.text));
        confirm.gameObject.SendMessage("YesButton");
        // The upgrade plays and waits for a touch, showing the weapon's part and job; the popup stays for the next
        // upgrade of the same weapon.
        EquipUpgradeEffect result = null;
        Harness.Until(() => (result = Rows<EquipUpgradeEffect>(UIPopup).FirstOrDefault(e => !string.IsNullOrEmpty(e.limitPart.text))) != null, 1200);
        Assert.Equal((LocalizeManager.Instance.GetUIString("WEAPON"), LocalizeManager.Instance.GetUIString("KNIGHT")), (result.limitPart.text, result.limitJob.text));
        Assert.NotEqual("WEAPON", result.limitPart.text);
        Harness.Until(() => { EngineHost.Tap(null); return me.item.All(it => it.user_item_index != weapons[1]) && ElhazData.itemData != null && ElhazData.itemData.level == 2; }, 1200);
        Settle();

        // Same grade: 100 exp, level 2 (80); 25 gold; the material is gone.
        var upgraded = me.item.Single(it => it.user_item_index == weapons[0]);
        Assert.Equal((2, 100), (upgraded.level, upgraded.exp));
        Assert.Equal(gold - 25, me.data.gold);
        Assert.False(ElhazData.inventory.weapon.ContainsKey(weapons[1]));
        Assert.Equal(2, ElhazData.inventory.weapon[weapons[0]].level);

        // The next start's management screen shows the same sort.
        Return(prefs);
        OpenScene("Management", "PopupCardManagementScene");
        Assert.Equal(LocalizeManager.Instance.GetUIString("SORT_GRADE"), sort);
        Assert.Equal(sort, Get<UIPopupList>(ManagementScene + "/equipmentListManager/popupList").selection);
    }
}
