/*
 * Fills one row of the achievement list. AchievementManager instantiates the row and calls the
 * public SetData once, which fills the title, text, reward icon and count. That method then calls
 * the private SetData to set the clear mark, the buttons and the progress text. The shortcut
 * button passes the row's link to the callback given to SetData, and the reward button posts
 * /AchievementReceive with the stored completion index. On success the row refreshes user data and
 * scores and requests the completion list again; on failure it shows the server's reason.
 */
using Model;
using Packet2;
using System.Collections;
using UnityEngine;

public class ListItemAchiev : MonoBehaviour
{
  public UISprite achievTypeIcon = null;
  public UISprite clearMark = null;
  public UILabel labelAchievTitle = null;
  public UILabel labelExplanation = null;
  public UILabel labelRateValue = null;

  public UITexture itemIcon = null;
  public UITexture thumbnailIcon = null;

  public UILabel labelCount = null;
  public GameObject shotcutButton = null;
  public UIImageButton rewardButton = null;

  long userCompleteIndex = 0;
  /// <summary>
  /// Progress template: s1 is replaced by the current value and s2 by the goal.
  /// </summary>
  string strRateValue = "[9BEA08]s1[-]/s2";
  int maxValue = 0;
  string link = string.Empty;

  public long user_complete_index { get { return this.userCompleteIndex; } }

  public delegate void VOIDstr(string str);
  VOIDstr ShorCutFunc = null;

  /// <summary>
  /// The reward button is shown only once the goal is cleared, and is disabled after the reward is
  /// received; the shortcut button is shown only while not cleared. A cleared row shows the goal as
  /// its value: with goal 10 and score 4, an uncleared row fills s1 with 4 and a cleared one with
  /// 10.
  /// </summary>
  private void SetData(bool isClear, bool alreadyReceive, int value)
  {
    this.clearMark.spriteName = isClear ? "reward_clear" : "reward_dark";

    this.shotcutButton.SetActive(!isClear);
    this.rewardButton.gameObject.SetActive(isClear);

    this.rewardButton.isEnabled = !(true == isClear && true == alreadyReceive);

    int calcValue = true == isClear ? this.maxValue : value;
    string printValue = this.strRateValue.Replace("s1", calcValue.ToString());
    this.labelRateValue.text = printValue;
  }

  public void SetData(AchievementData achievementData, bool isClear, bool alreadyReceive, int value, long userCompleteIndex, VOIDstr ShorCutFunc)
  {
    this.itemIcon.gameObject.SetActive(false);
    this.thumbnailIcon.gameObject.SetActive(false);

    this.userCompleteIndex = userCompleteIndex;
    this.ShorCutFunc = ShorCutFunc;
    // A null definition leaves the link unchanged and shows empty texts, goal 0 and reward count
    // 0.
    var isNull = (null == achievementData);
    if (false == isNull)
      this.link = achievementData.link;

    this.maxValue = isNull ? 0 : achievementData.reached_value;
    // Written back into the field, so s2 is filled once per instance. It must happen before the
    // private SetData below uses the template.
    this.strRateValue = this.strRateValue.Replace("s2", this.maxValue.ToString());

    this.achievTypeIcon.spriteName = isNull ? "0" : achievementData.icon;
    this.SetData(isClear, alreadyReceive, value);
    this.labelAchievTitle.text = isNull ? string.Empty : achievementData.name;
    this.labelExplanation.text = isNull ? string.Empty : achievementData.text;

    if (false == isNull)
    {
      Model.ItemData itemData = Cache.Item.GetData(achievementData.reward_item_index);
      if (null != itemData)
      {
        // Cards and equipment show their texture in the thumbnail slot, and other items in the
        // item icon slot; either slot stays hidden if the texture is not cached.
        switch ((ItemTypeEnum)itemData.item_type_index)
        {
          // 카드의 경우 썸네일
          case ItemTypeEnum.CARD:
            if (ElhazData.cardThumbnail.ContainsKey(itemData.item_index))
            {
              this.thumbnailIcon.gameObject.SetActive(true);
              this.thumbnailIcon.mainTexture = ElhazData.cardThumbnail[itemData.item_index] as Texture;
            }
            break;

          // 장비류의 경우 썸네일
          case ItemTypeEnum.WEAPON:
          case ItemTypeEnum.ARMOR:
          case ItemTypeEnum.TABARD:
          case ItemTypeEnum.ELEMENTAL:
            if (ElhazData.itemIcon.ContainsKey(itemData.item_index))
            {
              this.thumbnailIcon.gameObject.SetActive(true);
              this.thumbnailIcon.mainTexture = ElhazData.itemIcon[itemData.item_index] as Texture;
            }
            break;

          // 그 외에는 아이템 아이콘
          default:
            if (ElhazData.itemIcon.ContainsKey(itemData.item_index))
            {
              this.itemIcon.gameObject.SetActive(true);
              this.itemIcon.mainTexture = ElhazData.itemIcon[itemData.item_index] as Texture;
            }
            break;
        }
      }
    }

    this.labelCount.text = (isNull ? 0 : achievementData.reward_quantity).ToString();
  }

  void ShortCut()
  {
    if (null != this.ShorCutFunc)
    {
      // A null link is sent as an empty string.
      this.link = string.IsNullOrEmpty(this.link) ? string.Empty : this.link;
      this.ShorCutFunc.Invoke(this.link);
    }
  }

  /// <summary>
  /// Blocks event input and shows loading while the reward is claimed; Success and Failure remove
  /// the loading overlay.
  /// </summary>
  void GetRward()
  {
    //  보상 받기
    PopupSceneManger.Instance.EventReceive(false);
    ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

    StartCoroutine(ClientManager.Instance.http.Request("/AchievementReceive")
      .AddParam("user_complete_index", this.userCompleteIndex.ToString())
      .DoPost(Success, Failure)
    );
  }

  IEnumerator Success(string text)
  {
    // Waits for /Update, then, as in AchievementManager.Start, stores the new scores before
    // requesting the completion list. This method does not restore 2D event input itself;
    // AchievementListUpdateUI does when it receives a list.
    yield return StartCoroutine(ClientManager.Instance.http.Request("/Update").DoPostVoidFunction());

    StartCoroutine(ClientManager.Instance.http.Request("/ScoreList").DoPostVoidFunction
    (
      delegate(string json)
      {
        ElhazData.userDataRenewal.score = Function.JsonDeserializeList<ScoreData>(json);
        StartCoroutine(DataRequest.Instance.RequestCompleteList("ACHIEVEMENT"));
      }
    ));

    PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("GAIN_REWARD"));
    ClientManager.Instance.DestroyCommonLoading();
  }

  IEnumerator Failure(string text, Result result)
  {
    // Shows the server's reason text, then removes loading and restores 2D event input.
    PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
    ClientManager.Instance.DestroyCommonLoading();

    PopupSceneManger.Instance.EventReceiveOnly2DActive();
    yield break;
  }
}
