/*
 * Runs the achievement and mission screen. On start it refreshes user data and scores from the
 * server, then asks for the player's completion list. An observer listener routes the resulting
 * list into AchievementListUpdateUI. That method joins the cached achievement definitions with the
 * completion records and scores, then sorts them. It creates one ListItemAchiev row per visible
 * entry in either the mission grid or the achievement grid, and shows a pending-reward count on
 * each tab. Row shortcut buttons call back into ShorCutFunc, which maps a link string to a city
 * screen.
 */
using Packet2;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One achievement or mission joined with the player's completion state; built only inside
/// AchievementListUpdateUI, where it is used for sorting and filtering before rows are created.
/// </summary>
class CAchievement
{
  /// <summary>
  /// Category and achievement index joined by an underscore, for example MISSION_7; it becomes the
  /// row GameObject's name.
  /// </summary>
  public string name = string.Empty;
  public bool isActive = false;
  public bool isMission = false;
  public bool isClear = false;
  public bool isAlreadyReceive = false;
  /// <summary>
  /// Player's current score for the achievement's referenced score index, or 0 when no score entry
  /// matches.
  /// </summary>
  public int value = 0;
  public long userCompleteIndex = 0;
  public Model.AchievementData data = null;

  /// <summary>
  /// True only once the reward is claimed, the goal is cleared and auto_hide is positive; such
  /// entries get no row. It reads data, so data must be set first.
  /// </summary>
  public bool isHide
  {
    get
    {
      return this.isAlreadyReceive && this.isClear && 0 < this.data.auto_hide;
    }
  }

  public CAchievement()
  {

  }
}

public class AchievementManager : MonoBehaviour
{
  public UILabel userCoin = null;
  public UILabel userGold = null;
  public UILabel userCash = null;
  public GameObject toolTip = null;
  public UICheckbox defaultTab = null;
  public UIDraggablePanel uiDraggablePanel = null;

  public UIGrid achievement = null;
  public UIGrid assignment = null;

  public UILabel achievementCount = null;
  public UILabel assignmentCount = null;

  private bool isInit = false;
  private GameObject uiListItemAchievObj = null;

  ObserverListener achieveListener = null;

  /// <summary>
  /// When user authentication succeeds, both grids are hidden and emptied so that no old rows show
  /// before the list arrives. The count badges are hidden in either case.
  /// </summary>
  void Awake()
  {
    if (Function.userAuthentication() == true)
    {
      if (this.achievement)
        this.achievement.gameObject.SetActive(false);
      if (this.assignment)
        this.assignment.gameObject.SetActive(false);

      if (this.achievement)
        Function.RemoveChilds(this.achievement.gameObject);
      if (this.assignment)
        Function.RemoveChilds(this.assignment.gameObject);
    }

    this.assignmentCount.transform.parent.gameObject.SetActive(false);
    this.achievementCount.transform.parent.gameObject.SetActive(false);

    // Pairs the CompleteList key with the AchievementListUpdateUI method on this object; OnDestroy
    // removes this same listener instance.
    this.achieveListener = new ObserverListener(this.gameObject, "CompleteList", "AchievementListUpdateUI");
    if (null != ObserverManager.Instance)
      ObserverManager.Instance.AddListner(this.achieveListener);
  }

  void OnDestroy()
  {
    if (null != ObserverManager.Instance)
      ObserverManager.Instance.RemoveListner(this.achieveListener);
  }

  // Use this for initialization
  IEnumerator Start()
  {
    this.uiListItemAchievObj = Resources.Load("Prefab/UI/ListItem/UIListItemAchiev") as GameObject;

    ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

    // Waits for /Update to finish before asking for scores.
    yield return StartCoroutine(ClientManager.Instance.http.Request("/Update").DoPost());

    // Not awaited. Inside the callback the score list is stored first and only then is the
    // completion list requested, because AchievementListUpdateUI reads these scores when it builds
    // rows.
    StartCoroutine(ClientManager.Instance.http.Request("/ScoreList").DoPostVoidFunction
    (
      delegate(string json)
      {
        ElhazData.userDataRenewal.score = Function.JsonDeserializeList<ScoreData>(json);
        StartCoroutine(DataRequest.Instance.RequestCompleteList("ACHIEVEMENT"));
      }
    ));

    this.UserDataUpdateUI(ElhazData.userDataRenewal.data);

    yield return null;
    PopupSceneManger.Instance.ViewPopupScene();

    // The tab handlers ignore calls until this flag is set, so the default tab is checked only
    // after it.
    this.isInit = true;

    this.defaultTab.isChecked = true;
  }

  void UserDataUpdateUI(object obj)
  {
    if (obj is UserData)
    {
      UserData data = obj as UserData;

      this.userCoin.text = Function.MonetaryUnit(data.coin);
      this.userGold.text = Function.MonetaryUnit(data.gold);
      this.userCash.text = Function.MonetaryUnit(data.cash);
    }
  }

  /// <summary>
  /// Only a List&lt;CompleteData&gt; is handled. The loading overlay is removed and 2D event input
  /// restored even when the list is empty, but the grids are cleared and rebuilt only for a
  /// non-empty list.
  /// </summary>
  void AchievementListUpdateUI(object obj)
  {
    if (obj is List<CompleteData>)
    {
      ClientManager.Instance.DestroyCommonLoading();

      PopupSceneManger.Instance.EventReceiveOnly2DActive();

      List<CompleteData> list = obj as List<CompleteData>;
      if (null != list && 0 < list.Count)
      {
        Function.RemoveChilds(this.assignment.gameObject);
        Function.RemoveChilds(this.achievement.gameObject);

        //  data create
        List<CAchievement> achievementList = new List<CAchievement>();
        // Definitions with no matching completion record are skipped, so only achievements the
        // server reported get an entry.
        foreach (Model.AchievementData achievementData in Cache.Achievement.data)
        {
          if (null == achievementData)
            continue;

          var instance = list.Find(delegate(CompleteData d)
          {
            return d.index.Equals(achievementData.achievement_index);
          });

          if (null != instance)
          {
            var instance2 = ElhazData.userDataRenewal.score.Find(delegate(ScoreData d)
            {
              return d.score_index.Equals(achievementData.ref_score_index);
            });
            int value = null != instance2 ? instance2.score : 0;

            achievementList.Add
            (
              new CAchievement()
              {
                name = achievementData.category + "_" + instance.index,
                isActive = !string.IsNullOrEmpty(instance.active_time),
                isMission = achievementData.category.Equals("MISSION"),
                isClear = !string.IsNullOrEmpty(instance.complete_time),
                isAlreadyReceive = !string.IsNullOrEmpty(instance.response_time),
                value = value,
                userCompleteIndex = instance.user_complete_index,
                data = achievementData
              }
            );
          }
        }

        //  Sorting
        achievementList.Sort
        (
          delegate(CAchievement a, CAchievement b)
          {
            // Orders entries in three groups: cleared but unclaimed first, then not cleared, then
            // cleared and claimed last. Within a group, entries sort by ascending data.number. For
            // example, a claimed entry numbered 1, an uncleared one numbered 2 and a cleared
            // unclaimed one numbered 5 end up as 5, 2, 1.
            if (true == a.isClear && true == a.isAlreadyReceive)
            {
              if (true == b.isClear && true == b.isAlreadyReceive)
              {
                if (a.data.number < b.data.number)
                  return -1;
                else if (a.data.number.Equals(b.data.number))
                  return 0;
              }
              // Reached when a is claimed and b is not, or when b has the smaller number: a goes
              // after b.
              return 1;
            }
            else if (true == a.isClear)
            {
              if (true == b.isClear && true == b.isAlreadyReceive)
                return -1;
              else if (true == b.isClear)
              {
                if (a.data.number < b.data.number)
                  return -1;
                else if (a.data.number.Equals(b.data.number))
                  return 0;
                return 1;
              }
              return -1;
            }
            else
            {
              if (true == b.isClear && true == b.isAlreadyReceive)
                return -1;
              else if (true == b.isClear)
                return 1;

              if (a.data.number < b.data.number)
                return -1;
              else if (a.data.number.Equals(b.data.number))
                return 0;
              return 1;
            }
          }
        );

        //  UI instance
        int explanationCount = 0;
        int achievementCount = 0;
        for (int i = 0; achievementList.Count > i; i++)
        {
          CAchievement data = achievementList[i];
          // Inactive entries and hidden claimed ones get no row.
          if (true == data.isActive && false == data.isHide)
          {
            GameObject instance = UnityEngine.Object.Instantiate(this.uiListItemAchievObj) as GameObject;
            instance.name = data.name;

            // Missions go to the assignment grid, all others to the achievement grid.
            Function.AttachChild((data.isMission ? this.assignment : this.achievement).gameObject, instance, false);
            
            // Counts only rows whose reward is not yet claimed; explanationCount is the mission
            // tab's count.
            if (false == data.isClear || false == data.isAlreadyReceive)
            {
              if (true == data.isMission)
                explanationCount++;
              else
                achievementCount++;
            }

            ListItemAchiev itemInfo = instance.GetComponent<ListItemAchiev>();

            itemInfo.SetData
            (
              data.data,
              data.isClear,
              data.isAlreadyReceive,
              data.value,
              data.userCompleteIndex,
              ShorCutFunc
            );
          }
        }

        this.assignmentCount.text = explanationCount.ToString();
        this.achievementCount.text = achievementCount.ToString();

        // A tab's badge shows only when it has at least one unclaimed row.
        this.assignmentCount.transform.parent.gameObject.SetActive(0 < explanationCount);
        this.achievementCount.transform.parent.gameObject.SetActive(0 < achievementCount);

        this.assignment.Reposition();
        this.achievement.Reposition();
      }
    }
  }

  /// <summary>
  /// Turns a row's link string into navigation. Links containing TRAVEL open the hunter post, and
  /// links containing _MENU open the building menu named by the rest of the link. A fixed set of
  /// names open their own screens. Screens that need a building show NOT_AVAILABLE when that
  /// building's position is not above 0.
  /// </summary>
  void ShorCutFunc(string link)
  {
    //  여행관련 관련
    if (link.Contains("TRAVEL") == true)
    {
      //  지역버튼 상황 처리하기
      if (ElhazData.GetBuildingData((int)BuildingEnum.HUNTER_POST).position > 0)
      {
        if (link.Equals("TRAVEL_LATEST") == true)
        {
          CityManager.Instance.HunterPost();
        }
        else
        {
          // The text after TRAVEL_ must be an integer, for example TRAVEL_12 gives 12; otherwise
          // int.Parse throws.
          int mapIndex = int.Parse(link.Replace("TRAVEL_", string.Empty));

          var mapArea = Cache.MapArea.data.Find(delegate(Model.MapAreaData data)
          {
            return data.map_index.Equals(mapIndex);
          });

          if (null != mapArea)
          {
            // The found area has this same index, so this only replaces an index of 0 or below
            // with 1. Without a match, the parsed number is passed on unchanged.
            mapIndex = 0 < mapArea.map_index ? mapArea.map_index : 1;
          }

          CityManager.Instance.HunterPost(mapIndex);
        }
      }
      else
        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));
    }
    //  일반메뉴 관련
    else if (link.Contains("_MENU") == true)
    {
      // Enum.Parse throws when the remaining text names no BuildingEnum member; for example,
      // SHOP_MENU needs a member named SHOP.
      BuildingEnum index = (BuildingEnum)Enum.Parse(typeof(BuildingEnum), link.Replace("_MENU", string.Empty));
      if (ElhazData.GetBuildingData((int)index).position > 0)
      {
        CityManager.Instance.BuildingMenu((int)index);
        // This branch closes the achievement scene after opening the menu. The other branches
        // leave it open, except the default case.
        this.Exit();
      }
      else
        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));
    }
    else
    {
      switch (link)
      {
        //  공성관련
        case "ATTACK_POST":
          if (ElhazData.GetBuildingData((int)BuildingEnum.ATTACK_POST).position > 0)
          {
            CityManager.Instance.AttackPost();
          }
          else
            ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));
          break;

        //  훈련소
        case "TRAINING_POST":
          if (ElhazData.GetBuildingData((int)BuildingEnum.TRAINING_POST).position > 0)
          {
            CityManager.Instance.TrainingPost();
          }
          else
            ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));
          break;

        //  상점
        case "SHOP":
          CityManager.Instance.Shop();
          break;

        //  장비관련
        case "MANAGEMENT":
          CityManager.Instance.Management();
          break;

        //  친구관련
        case "FRIENDS":
          CityManager.Instance.Friends();
          break;

        //  순위 관련
        case "RANK_BOARD":
          // The rank board is gated on the attack post building, not on a building of its own.
          if (ElhazData.GetBuildingData((int)BuildingEnum.ATTACK_POST).position > 0)
          {
            CityManager.Instance.RankInfo();
          }
          else
            ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));
          break;

        //  친구찾기
        case "FRIENDS_SEARCH":
          CityManager.Instance.Friends(true);
          break;

        // Any other link, including the empty string ShortCut sends for a missing link, just
        // closes this scene.
        default:
          this.Exit();
          break;
      }
    }
  }

  /// <summary>
  /// Tab checkbox handler, ignored before Start finishes. On check, the grid is laid out again and
  /// the drag panel is reset to its start.
  /// </summary>
  void AchievementTab(bool isCheck)
  {
    if (true == this.isInit)
    {
      this.achievement.gameObject.SetActive(isCheck);

      if (true == isCheck)
      {
        this.achievement.Reposition();
        this.uiDraggablePanel.ResetPosition();
      }
    }
  }

  /// <summary>
  /// Same as AchievementTab, for the mission grid.
  /// </summary>
  void AssignmentTab(bool isCheck)
  {
    if (true == this.isInit)
    {
      this.assignment.gameObject.SetActive(isCheck);

      if (true == isCheck)
      {
        this.assignment.Reposition();
        this.uiDraggablePanel.ResetPosition();
      }
    }
  }

  IEnumerator Option()
  {
    CityManager.Instance.Option();
    yield break;
  }

  void Message()
  {
    CityManager.Instance.Message();
  }

  void Shop()
  {
    CityManager.Instance.Shop();
  }

  void GoldCharge()
  {
    CityManager.Instance.Shop(3);
  }

  void CashCharge()
  {
    CityManager.Instance.Shop(4);
  }

  void Exit()
  {
    PopupSceneManger.Instance.CloseScene();
  }

  /// <summary>
  /// Does nothing when no tooltip object is assigned.
  /// </summary>
  void ProgressBarTooltip()
  {
    if (toolTip)
      CityManager.Instance.ProgressBarTooltip(this.toolTip);
  }
}
