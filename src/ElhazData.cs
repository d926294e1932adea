/*
 * A static store for the client's game state. It holds the player, other users, the shop,
 * rankings, battle and adventure results, and asset lookup tables. Each Set* coroutine
 * deserializes one JSON text with JsonFx into one field and ends at once, so all its work happens
 * on the first step. SetUserData and SetBuildingData apply change records to userDataRenewal,
 * chosen by the record's u character ('C', 'U' or 'D'). Their isCity overloads then hand the same
 * objects to CityManager's city data. SetInventory rebuilds the typed inventory from
 * userDataRenewal.item. UserInfo, PlayerData, CityData and CityUserData group one user's packets,
 * and the city classes keep references to lists owned by the user objects they are built from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System;
 
public static class ElhazData
{
    //DeviceToken
    public static string deviceToken = string.Empty;
    public static int platformType = 99;
    public static float gameSpeed = 1.0f;

	//UserData
	/// <summary>
	/// Gets or sets the user data.
	/// </summary>
	/// <value>The user data.</value>
	public static Packet2.UserInfo userDataRenewal = new Packet2.UserInfo();

	/// <summary>
	/// Gets or sets the inventory.
	/// </summary>
	/// <value>The inventory.</value>
    public static Inventory inventory = new Inventory();
	
    /// <summary>
    /// 타인 유저 데이터
    /// </summary>
    public static Packet2.UserInfo otherUserData = new Packet2.UserInfo();
    
    /// <summary>
    /// 저장된 상점 정보리스트
    /// </summary>
    public static List<Packet2.ShopItemData> shopItemList = new List<Packet2.ShopItemData>();
    
    /// <summary>
    /// 상점 정보리스트
    /// </summary>
    public static List<Packet2.ShopItemData> totalShopItemList = new List<Packet2.ShopItemData>();
    
    /// <summary>
    /// 랭킹 보상정보
    /// </summary>
    public static Packet2.RankingAboutData rankingAbout = new Packet2.RankingAboutData();
    public static Packet2.RankingData rankingData = new Packet2.RankingData();
    /// <summary>
    /// 저장된 랭킹 정보리스트
    /// </summary>
    public static List<Packet2.RankingData> rankingList = new List<Packet2.RankingData>();

    /// <summary>
    /// 저장된 친구 랭킹 정보리스트
    /// </summary>
    public static List<Packet2.RankingData> friendsRankingList = new List<Packet2.RankingData>();

    /// <summary>
    /// 상점 상세정보
    /// </summary>
    public static Packet2.ShopItemData shopItemData = new Packet2.ShopItemData();
    /// <summary>
    /// 전투 친구 목록
    /// </summary>
    public static List<Packet2.BattlePveUserData> battlePveFriendList = new List<Packet2.BattlePveUserData>();
    /// <summary>
    /// 지원 요청 친구 목록
    /// </summary>
    public static List<Packet2.UserData> supportRequestFriendList = new List<Packet2.UserData>();
    /// <summary>
    /// 전투 유저 목록
    /// </summary>
    public static List<Packet2.UserData> battlePvpUserList = new List<Packet2.UserData>();
   
    public static BuildingEnum enterBuildingEnum = BuildingEnum.NONE;

    //변수값 사전
    public static Hashtable variable = new Hashtable();

    //캐릭터 모델 경로 모음
    public static CharacterModel characterModel = new CharacterModel();

    //캐릭터 효과 타입 모음
    public static Hashtable characterEffectType = new Hashtable();

    //스테이지 경로
    public static Stage stage = new Stage();

    //카드 썸네일
    public static Hashtable cardThumbnail = new Hashtable();

    //아이템 아이콘
    public static Hashtable itemIcon = new Hashtable();

    //무기 아이템 아틀라스
    public static UIAtlas itemWeapon = new UIAtlas();

    //방어구 아이템 아틀라스
    public static UIAtlas itemArmor = new UIAtlas();

    //버프아이템 아이콘
    public static Dictionary<int, Texture> buffIcon = new Dictionary<int, Texture>();

    //모험 맵 오브젝트
    public static Dictionary<int, GameObject> adventureMapObj = new Dictionary<int, GameObject>();

    //모험 맵 지역 오브젝트
    public static Dictionary<int, Texture> areaIcon = new Dictionary<int, Texture>();

    /// <summary>
    /// Holds the last server Result. SetResult replaces the whole object, so any reference someone
    /// kept to the previous Result does not see the new values.
    /// </summary>
    public static Packet2.Result result = new Packet2.Result();

    /// <summary>
    /// Stays null until something assigns it, so readers must check for null before use.
    /// </summary>
    public static AttackPostUserData prePvpUserData = null;
	//모험 첫번째 전투 결과
	public static Packet2.TravelResult adventureEnter = new Packet2.TravelResult();
	
	/// <summary>
	/// 모험 도중결과
	/// </summary>
    public static Packet2.TravelResult adventureProcess = new Packet2.TravelResult();
	
	/// <summary>
	/// 모험 최종결과
	/// </summary>
    public static Packet2.TravelResult adventureVictory = new Packet2.TravelResult();

    public static long battleuUserActionIndex = 0;

    /// <summary>
    /// Maps SelectionTypeTutorialEnum values to the int saved in PlayerPrefs.
    /// InitSelectionTypeTutorial fills it.
    /// </summary>
    public static Hashtable selectionTypeTutorial = new Hashtable();

	/// <summary>
	/// Has no initializer, so it is null until a setter runs.
	/// </summary>
	public static Model.MapAreaDetailData currentMapAreaData { get; set; }
    public static int currentMapAreaIndex = 0;
    
	/// <summary>
	/// 셋 결과.
	/// </summary>
	/// <returns>The result.</returns>
	/// <param name="text">Text.</param>
    public static IEnumerator SetResult(string text) {
        // Swaps in a new Result instead of filling the existing one. The coroutine ends after this
        // single step.
        result = JsonReader.Deserialize <Packet2.Result>(text);
        yield break;
    }

    public static bool isScenarioPlaying = false;

    public static Packet.UserData userData = new Packet.UserData();
    public static Packet.CollectionData collectionData = new Packet.CollectionData();
    public static Packet.FriendSearchList friendSearchList = new Packet.FriendSearchList();
    public static Packet2.ItemData itemData = new Packet2.ItemData();

    //유저 데이터
    public static PlayerData userInfo = new PlayerData();

    #region 전투
    public static int wishPieceIndex = 0;
    public static Packet.BattlePvpCheck battlePvpCheck = new Packet.BattlePvpCheck();
    public static Packet.BattlePvpProcess battlePvpProcess = new Packet.BattlePvpProcess();
    /// <summary>
    /// Same one-step pattern as SetResult: the field is replaced, not updated in place.
    /// </summary>
    public static IEnumerator SetBattlePvpCheck(string text)
    {
        battlePvpCheck = JsonReader.Deserialize<Packet.BattlePvpCheck>(text);
        yield break;
    }
    public static IEnumerator SetBattlePvpProcess(string text)
    {
        battlePvpProcess = JsonReader.Deserialize<Packet.BattlePvpProcess>(text);
        yield break;
    }

    //PVE 확인
    public static Packet.BattlePvpCheck battlePveCheck = new Packet.BattlePvpCheck();
    
	/// <summary>
	/// 전투 유저 데이터.
	/// </summary>
	public static Packet2.UserData battlePvpUserData = new Packet2.UserData();
	
	public static Packet.BattleLog battleLog = new Packet.BattleLog();

    public static IEnumerator SetBattleLog(string text)
    {
        battleLog = JsonReader.Deserialize<Packet.BattleLog>(text);
        yield break;
    }
    #endregion

    public static Module.ObData<Packet.ShopItemList> shopItemListOb = new Module.ObData<Packet.ShopItemList>(new Packet.ShopItemList());

    /// <summary>
    /// 가입 요청 리스트
    /// </summary>
    public static Module.ObData<Packet.RequestList> requestedListOb = new Module.ObData<Packet.RequestList>(new Packet.RequestList());
    public static Module.ObData<Packet.RequestFriendList> requestFriendListOb = new Module.ObData<Packet.RequestFriendList>(new Packet.RequestFriendList());

    //픽업참여 타인정보 확인
    public static UserInfo otherUserInfo = new UserInfo();

    public static IEnumerator SetAdventureEnter(string text)
    {
		adventureEnter = JsonReader.Deserialize<Packet2.TravelResult>(text);
        yield break;
    }
    public static IEnumerator SetAdventureVictory(string text)
    {
		adventureVictory = JsonReader.Deserialize<Packet2.TravelResult>(text);
        yield break;
    }

    /// <summary>
    /// Reads each saved value from PlayerPrefs under the enum member's name, with 0 when none was
    /// ever saved. Existing keys are overwritten, so calling this again refreshes the table. If two
    /// names share one enum value, the later name's value is the one kept.
    /// </summary>
    public static void InitSelectionTypeTutorial()
    {
        string[] names = Enum.GetNames(typeof(SelectionTypeTutorialEnum));
        int length = names.Length;
        for(int i = 0; i < length; i++)
        {
            int result = PlayerPrefs.GetInt(names[i], 0);
            if(!selectionTypeTutorial.ContainsKey((SelectionTypeTutorialEnum)Enum.Parse(typeof(SelectionTypeTutorialEnum), names[i])))
            {
                selectionTypeTutorial.Add((SelectionTypeTutorialEnum)Enum.Parse(typeof(SelectionTypeTutorialEnum), names[i]), result);
            }
            else
            {
                selectionTypeTutorial[(SelectionTypeTutorialEnum)Enum.Parse(typeof(SelectionTypeTutorialEnum), names[i])] = result;
            }
        }
    }

	/// <summary>
	/// 건물 데이터 가져오기.
	/// </summary>
	/// <returns>The building data.</returns>
	/// <param name="buildingIndex">Building index.</param>
	public static Packet2.BuildingData GetBuildingData(int buildingIndex)
	{
		// List.Find returns the first building whose building_index matches. When none matches it
		// returns the element type's default value.
		return userDataRenewal.building.Find((Packet2.BuildingData data) => {return data.building_index == buildingIndex;});
	}
	
	/// <summary>
	/// 상성 데이터 가져오기.
	/// </summary>
	/// <returns>The score data.</returns>
	/// <param name="scoreIndex">Score index.</param>
	public static Packet2.ScoreData GetScoreData(int scoreIndex)
	{
		return userDataRenewal.score.Find((Packet2.ScoreData data) => {return data.score_index == scoreIndex;});
	}
	
	/// <summary>
	/// 인벤토리 셋팅.
	/// </summary>
	public static void SetInventory()
	{
		// The clear and refill only happen when the server list has items. With an empty list the
		// inventory keeps whatever it held before.
		if(userDataRenewal.item.Count > 0)
		{
			inventory.Clear();
			for(int i = 0 ; i < userDataRenewal.item.Count ; i++)
			{
				Packet2.ItemData item = userDataRenewal.item[i];
				// The item type comes from the cached item table, looked up by item_index. Each
				// owned item is then filed under its user_item_index.
				Model.ItemData data = Cache.Item.GetData(item.item_index);
				int itemTypeIndex = data.item_type_index;
				// Item types not listed here, including CARD, are skipped in this pass.
				// Dictionary.Add throws ArgumentException if two items share a user_item_index
				// within one dictionary.
				switch (itemTypeIndex)
				{
				case (int)ItemTypeEnum.ITEM://소모품
					inventory.item.Add(item.user_item_index, item);
					break;
				case(int)ItemTypeEnum.WEAPON://무기
					inventory.weapon.Add(item.user_item_index, item);
					break;
				case(int)ItemTypeEnum.ARMOR://방어구
					inventory.armor.Add(item.user_item_index, item);
					break;
				case(int)ItemTypeEnum.TABARD:
					inventory.tabard.Add(item.user_item_index, item);
					break;
				case(int)ItemTypeEnum.ELEMENTAL:
					inventory.elemental.Add(item.user_item_index, item);
					break;
				}
			}
		}
		
		// A second pass over the same list that picks out only CARD items and wraps each in a
		// CardData. A duplicate user_item_index here also makes Add throw.
		if(userDataRenewal.item.Count > 0)
		{
			for(int i = 0 ; i < userDataRenewal.item.Count ; i++)
			{
				Packet2.ItemData item = userDataRenewal.item[i];
				Model.ItemData data = Cache.Item.GetData(item.item_index);
				int itemTypeIndex = data.item_type_index;
				if(itemTypeIndex.Equals((int)ItemTypeEnum.CARD))
				{
					inventory.card.Add(item.user_item_index, new CardData(item));
				}
			}
		}
	}
	
	/// <summary>
	/// 유저 데이터 셋팅.
	/// </summary>
	/// <param name="userData">User data.</param>
	public static void SetUserData(Packet2.UserData userData)
	{
		// 'C' and 'U' both store the given object by reference, and 'D' resets to an empty
		// UserData. Any other character leaves the current data unchanged.
		switch(userData.u)
		{
		case 'C':
		case 'U':
			ElhazData.userDataRenewal.data = userData;
			break;
		case 'D':
			ElhazData.userDataRenewal.data = new Packet2.UserData();
			break;
		}
	}

	/// <summary>
	/// 유저 데이터 셋팅.
	/// </summary>
	/// <param name="userData">User data.</param>
	/// <param name="isCity">If set to <c>true</c> is city.</param>
	public static void SetUserData(Packet2.UserData userData, bool isCity)
	{
		SetUserData(userData);
		if(isCity)
		{
			// After this, CityManager's city data and userDataRenewal hold the same UserData
			// object until either one is reassigned.
			CityManager.Instance.cityData.data = ElhazData.userDataRenewal.data;
		}
	}
	
	/// <summary>
	/// 건물 데이터 셋팅.
	/// </summary>
	/// <param name="buildingData">Building data.</param>
	public static void SetBuildingData(Packet2.BuildingData buildingData)
	{
		// 'C' appends without checking for an existing building_index. For 'U' and 'D', an index
		// that is not in the list makes FindIndex return -1, so the indexer or RemoveAt throws
		// ArgumentOutOfRangeException. Other characters change nothing.
		switch(buildingData.u)
		{
		case 'C':
			ElhazData.userDataRenewal.building.Add(buildingData);
			break;
		case 'U':
			ElhazData.userDataRenewal.building[ElhazData.userDataRenewal.building.FindIndex((Packet2.BuildingData data) => {return data.building_index == buildingData.building_index;})] = buildingData;
			break;
		case 'D':
			ElhazData.userDataRenewal.building.RemoveAt(ElhazData.userDataRenewal.building.FindIndex((Packet2.BuildingData data) => {
				return data.building_index == buildingData.building_index;}));
			break;
		}
	}
	/// <summary>
	/// 건물 데이터 셋팅.
	/// </summary>
	/// <param name="buildingData">Building data.</param>
	/// <param name="isCity">If set to <c>true</c> is city.</param>
	public static void SetBuildingData(Packet2.BuildingData buildingData, bool isCity)
	{
		SetBuildingData(buildingData);
		if(isCity)
		{
			// Assigns the same list instance. Later calls without isCity therefore still show up
			// in the city's building list, as long as neither side reassigns it.
			CityManager.Instance.cityData.buildingList = ElhazData.userDataRenewal.building;
		}
	}
}

/// <summary>
/// Groups one user's server packets. PlayerData extends it for the local player, and otherUserInfo
/// uses it for someone else.
/// </summary>
public class UserInfo
{
    public int userIndex { get; set; }
    public Packet.UserData userData = new Packet.UserData();
    public Module.ObData<Packet.UserData> userDataOb = new Module.ObData<Packet.UserData>(new Packet.UserData());
    public Packet.TeamListAll teamListAll = new Packet.TeamListAll();
    public Module.ObData<Packet.BuildingList> buildingListOb = new Module.ObData<Packet.BuildingList>(new Packet.BuildingList());
    public Module.ObData<Packet.FriendList> friendListOb = new Module.ObData<Packet.FriendList>(new Packet.FriendList());
    /// <summary>
    /// 지원 리스트
    /// </summary>
    public Packet.TraceList supportList = new Packet.TraceList();

    public Module.ObData<Packet.TalkList> talkListOb = new Module.ObData<Packet.TalkList>(new Packet.TalkList());

    public Packet.CardDictionary cardDictionary = new Packet.CardDictionary();
    public Module.ObData<Packet.EffectSetList> effectSetListOb = new Module.ObData<Packet.EffectSetList>(new Packet.EffectSetList());

	#region 랭킹
    public Packet.RankingData rankingData = new Packet.RankingData();
    public Packet.RankingInfo rankingInfo = new Packet.RankingInfo();
    public Packet.RankingList totalRankingList = new Packet.RankingList();
    public Packet.RankingList friendRankingList = new Packet.RankingList();
    public Module.ObData<Packet.RankGradeRewardList> rankGradeRewardListOb = new Module.ObData<Packet.RankGradeRewardList>(new Packet.RankGradeRewardList());
    public Packet.RankWeekRewardList rankWeekRewardList = new Packet.RankWeekRewardList();
    #endregion

    /// <summary>
    /// Resets only the index and the user data. The building, friend, ranking and other lists are
    /// left as they are.
    /// </summary>
    public void UserDataClear()
    {
        userIndex = 0;
        userDataOb.Data = new Packet.UserData();
    }
    /// <summary>
    /// Copies user_index from the freshly deserialized data, so userIndex always matches
    /// userDataOb.Data after this runs.
    /// </summary>
    public IEnumerator SetUserData(string text)
    {
        userDataOb.Data = JsonReader.Deserialize<Packet.UserData>(text);
        userIndex = userDataOb.Data.user_index;
        yield break;
    }
}

/// <summary>
/// Adds the local player's own lists to UserInfo: training, scores, inventory, notifications,
/// friends, achievements, post traces and mail.
/// </summary>
public class PlayerData : UserInfo
{
    //푸쉬 메시지 인덱스
    public int notificationIdx = 0;
    public Module.ObData<Packet.TrainingList> trainingListOb = new Module.ObData<Packet.TrainingList>(new Packet.TrainingList());
    public Packet.ScoreList scoreList = new Packet.ScoreList();
    public Hashtable mapAreaListTable = new Hashtable();

    /// <summary>
    /// 인벤토리
    /// </summary>
    public Inven inventory = new Inven();
    /// <summary>
    /// A separate Inven instance from the inventory field above. Writing to one does not change the
    /// other.
    /// </summary>
    public Module.ObData<Inven> inventoryOb = new Module.ObData<Inven>(new Inven());
    //알림 정보 리스트
    public Module.ObData<Packet.NotificationiList> notificationListOb = new Module.ObData<Packet.NotificationiList>(new Packet.NotificationiList());

    /// <summary>
    /// 친구 요청
    /// </summary>
    public Module.ObData<Packet.FriendList> friendRequestListOb = new Module.ObData<Packet.FriendList>(new Packet.FriendList());
    /// <summary>
    /// 친구 초대
    /// </summary>
    public Module.ObData<Packet.FriendList> friendInviteListOb = new Module.ObData<Packet.FriendList>(new Packet.FriendList());
    /// <summary>
    /// 업적
    /// </summary>
    public Module.ObData<Packet.CompleteList> achievementListOb = new Module.ObData<Packet.CompleteList>(new Packet.CompleteList());

    /// <summary>
    /// 공격 스팟 리스트
    /// </summary>
    public Packet.TraceList attackPostTraceList = new Packet.TraceList();
    
    /// <summary>
    /// 방어 스팟 리스트
    /// </summary>
    public Packet.TraceList defencePostTraceList = new Packet.TraceList();

    /// <summary>
    /// 우편함
    /// </summary>
    public Module.ObData<Packet.ItemBoxList> postListOb = new Module.ObData<Packet.ItemBoxList>(new Packet.ItemBoxList());

    public PlayerData()
    {

    }

    public Module.ObData<List<Packet.MapData>> mapListOb = new Module.ObData<List<Packet.MapData>>(new List<Packet.MapData>());
}

/// <summary>
/// A city view built from the older Packet types, keyed by userIndex.
/// </summary>
public class CityData
{
	/// <summary>
	/// 도시 유저 고유번호.
	/// </summary>
	/// <value>The user index.</value>
	public int userIndex { get; set; }
	/// <summary>
	/// 건물 리스트.(Packet.BuildingList)
	/// </summary>
	public Packet.BuildingList buildingList = new Packet.BuildingList();
	/// <summary>
	/// 영향 집합,리스트 (Packet.EffestSetList)
	/// </summary>
	public Packet.EffectSetList effestSetList = new Packet.EffectSetList();
	/// <summary>
	/// 도시 데이터 (Packet.CityData)
	/// </summary>
	public Packet.CityData data = new Packet.CityData();
	
	public CityData()
	{
		
	}
	
	public CityData(UserInfo userInfo)
	{
		userIndex = userInfo.userIndex;
		// Takes the building list object that exists at construction time. Later assignments to
		// buildingListOb.Data are not seen here.
		buildingList = userInfo.buildingListOb.Data;
	}

	/// <summary>
	/// 건물 데이터를 가져옴.
	/// </summary>
	/// <returns>The building data.</returns>
	/// <param name="buildingindex">Buildingindex.</param>
	public Packet.BuildingData GetBuildingData(int buildingindex)
	{
		// Returns the first match, or the element type's default when no building has that index.
		return buildingList.data.Find((Packet.BuildingData data) => {
			return data.building_index == buildingindex; 
		});
	}
}

public class CityUserData
{
	/// <summary>
	/// 도시 유저 고유번호.
	/// </summary>
	/// <value>The user index.</value>
	public int userIndex { get; set; }
	
	/// <summary>
	/// 건물 리스트. (리스트)
	/// </summary>
	public List<Packet2.BuildingData> buildingList = new List<Packet2.BuildingData>();
	
	/// <summary>
	/// 영향 집합, 리스트(리스트)
	/// </summary>
	public List<Packet2.EffectSetData> effectSetList = new List<Packet2.EffectSetData>();
	
	/// <summary>
	/// 도시 데이터 (Packet.CityData)
	/// </summary>
	public Packet2.UserData data = new Packet2.UserData();
	
	public CityUserData()
	{
		
	}
	
	/// <summary>
	/// Keeps the same data and list instances as userInfo. Adds and removes made later to
	/// userInfo.building or userInfo.effect are therefore visible here.
	/// </summary>
	public CityUserData(Packet2.UserInfo userInfo)
	{
		data = userInfo.data;
		userIndex = userInfo.data.user_index;
		buildingList = userInfo.building;
		effectSetList = userInfo.effect;
	}
	
	/// <summary>
	/// 건물 데이터를 가져옴.
	/// </summary>
	/// <returns>The building data.</returns>
	/// <param name="buildingindex">Buildingindex.</param>
	public Packet2.BuildingData GetBuildingData(int buildingindex)
	{
		// Returns the first building with that index, or the element type's default when none
		// matches.
		return buildingList.Find((Packet2.BuildingData data) => {
			return data.building_index == buildingindex; 
		});
	}
}
