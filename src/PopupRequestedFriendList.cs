/*
 * Lists incoming support requests along with the user's social points and handles accepting them.
 * Init fills the point labels from the cached user data and builds up to 50 request rows, each
 * given Accept as its callback. While the popup is enabled, an observer listener also calls
 * SetUserInfo by name on UserData updates. Accept runs a request directly for battles, asks
 * through the confirm window otherwise, or opens a purchase popup when no points are left; after a
 * confirmed request, endEvent rebuilds the rows and labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupRequestedFriendList : MonoBehaviour 
{
    [SerializeField]
    private UIDraggablePanel draggablePanel = null;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private PopupRequestedSupportFriend confirmWindow;
    [SerializeField]
    private UILabel socialPoint;
    [SerializeField]
    private UILabel maxSocialPoint;

    private bool isInit = false;

    private ObserverListener userDataListener = null;

    private void OnEnable()
    {
        // A new listener is created on each enable and removed on disable, and it names
        // SetUserInfo as the method to call.
        userDataListener = new ObserverListener(gameObject, "UserData", "SetUserInfo");
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.AddListner(userDataListener);
        }
    }

    private void OnDisable()
    {
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.RemoveListner(userDataListener);
        }
    }

    private void Awake()
    {
        confirmWindow.gameObject.SetActive(false);
    }

    public void Init()
    {
        if (null != CityManager.Instance)
        {
            CityManager.Instance.EventReceive(true);
            CityManager.Instance.EventReceive3D(false);

            // Init does nothing unless CityManager.Instance exists, and isInit is set only after
            // the labels and the list are filled.
            SetUserInfo(ElhazData.userDataRenewal.data);
            SetRequestList();
            isInit = true;
        }
    }

    private void SetUserInfo(System.Object obj)
    {
        // Anything other than UserData, including null, is ignored.
        if (obj is Packet2.UserData)
        {
            Packet2.UserData data = obj as Packet2.UserData;
            socialPoint.text = data.sp.ToString();
            maxSocialPoint.text = data.max_sp.ToString();
        }
    }

    private void SetRequestList()
    {
        CityManager.Instance.EventReceive(true);
        CityManager.Instance.EventReceive3D(false);

        // Only actions whose section contains REQUEST_FROM_ become rows, in list order, and at
        // most 50 are created; for example, 70 requests give 50 rows.
        List<Packet2.ActionData> actionList = ElhazData.userDataRenewal.action.FindAll(d => d.section.Contains("REQUEST_FROM_"));
        if (0 < actionList.Count)
        {
            var obj = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemRequestedFriend");
            int count = Mathf.Min(actionList.Count, 50);

            for (int i = 0; i < count; ++i)
            {
                var data = actionList[i];
                GameObject copy = (GameObject)Instantiate(obj);
                copy.name = "RequestedFriend" + data.user_action_index;
             
                Function.AttachChild(grid.gameObject, copy);
                ListItemRequestedFriend item = copy.GetComponent<ListItemRequestedFriend>();
                item.Init(data, Accept);
            }
            grid.Reposition();
        }
    }

    private void Close()
    {
        CityManager.Instance.EventReceive(true);
        Destroy(gameObject);
    }

    private void Accept(PopupRequestedSupportFriend.EVENT func, bool isBattle)
    {
        PopupSceneManger.Instance.EventReceive(false);

        // A battle request goes ahead even with 0 points; any other request needs sp above 0.
        if (0 < ElhazData.userDataRenewal.data.sp || isBattle)
        {
            StartCoroutine(RequestedSupport(func, isBattle));
        }
        else
        {
            ShortageSP();
        }
    }

    private IEnumerator RequestedSupport(PopupRequestedSupportFriend.EVENT func, bool isBattle)
    {
        if (!isBattle)
        {
            confirmWindow.gameObject.SetActive(true);

            CityManager.Instance.EventReceive(true);
            CityManager.Instance.EventReceive3D(false);

            // The confirm window receives func and endEvent; this coroutine ends here without
            // waiting for them.
            confirmWindow.OKkEvent = func;
            confirmWindow.OKkEndEvent = endEvent;
        }
        else
        {
            // For battles, the request coroutine runs to its end before this popup is destroyed.
            yield return StartCoroutine(func());
            CityManager.Instance.EventReceive(true);
            CityManager.Instance.EventReceive3D(false);
            Destroy(gameObject);
        }
    }

    private IEnumerator endEvent()
    {
        // Waits one frame after removing the rows before building new ones from the cached data.
        Function.RemoveChilds(grid.gameObject);
        yield return null;
        SetRequestList();
        SetUserInfo(ElhazData.userDataRenewal.data);
    }

    #region POPUP
    private void ShortageSP()
    {
        CityManager.Instance.EventReceive(true);
        CityManager.Instance.EventReceive3D(false);

        GameObject obj = Resources.Load("Prefab/UI/Popup/UIPopupSocialConfirmWindow") as GameObject;
        GameObject copy = Instantiate(obj) as GameObject;
        PopupSceneManger.Instance.AttachChildOnUIPanel(copy);
        PopupSocialConfirmWindow popup = copy.GetComponent<PopupSocialConfirmWindow>();
        popup.Init(1, 5, ChargeSocialPoint);
    }

    private IEnumerator ChargeSocialPoint()
    {
        PopupSceneManger.Instance.EventReceive(false);

        ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
        // Posts a purchase of shop item 49 to /ItemBuy and hands the outcome to Success or
        // Failure, both of which remove the loading indicator shown here.
        yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBuy").AddParam("shop_item_index", "49").DoPost(Success, Failure));
    }

    private IEnumerator Success(string text)
    {
        // Starts the user data refresh without waiting for it to finish.
        StartCoroutine(DataRequest.Instance.RequestUserData());

        ClientManager.Instance.DestroyCommonLoading();
        CityManager.Instance.EventReceive(true);
        CityManager.Instance.EventReceive3D(false);
        yield break;
    }

    private IEnumerator Failure(string text, Packet2.Result result)
    {
        ClientManager.Instance.DestroyCommonLoading();
        PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
        CityManager.Instance.EventReceive(true);
        CityManager.Instance.EventReceive3D(false);
        yield break;
    }

    private void ProgressBarTooltip(GameObject progressBar)
    {
        // Shows the Tooltip object that shares the progress bar's parent, rewinding its animation
        // if it is playing and otherwise playing it.
        GameObject tooltip = progressBar.transform.parent.FindChild("Tooltip").gameObject;
        tooltip.SetActive(true);
        if (tooltip.animation.isPlaying)
        {
            tooltip.animation.Rewind();
        }
        else
        {
            tooltip.animation.Play();
        }
    }
    #endregion
}
