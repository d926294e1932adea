/*
 * Builds a popup that lists friends who can be asked for support and sends the checked ones to the
 * server in one request. An Init overload sets type and value, and the shared private Init fills
 * the grid from the cached ElhazData.supportRequestFriendList. Each list item reports check
 * changes through SetRequstList, which keeps requestIndexList up to date. Request posts that list
 * with the key chosen by type, then always ends in Close, which restores the optional hidden
 * object and the city input flags and destroys the popup. While enabled, observer messages named
 * SupportRequestFriendList also reach SetFriendList.
 */
#region

using Module;
using Packet2;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class PopupSupportRequestFriendList : MonoBehaviour
{
    #region Fields

    [SerializeField] private UIGrid grid;
    [SerializeField] private UIDraggablePanel draggablePanel;
    /// <summary>
    /// Request kind: 1 means a battle user, 2 a user building and 3 a continuing goods slot. It
    /// picks the key sent in Request, and with 1 it also filters the friend list.
    /// </summary>
    private int type;
    /// <summary>
    /// Optional object that is hidden while the popup is open, destroyed after a request is posted,
    /// and otherwise shown again by Close.
    /// </summary>
    private GameObject hide;
    private Http RequestFunc;
    /// <summary>
    /// Set only when CityManager existed during Init; until then Request, Close and SetRequstList
    /// return at once.
    /// </summary>
    private bool isInit;
    private ObserverListener listener;
    /// <summary>
    /// User indexes of the checked friends; SetRequstList never adds an index that is already here.
    /// </summary>
    private List<int> requestIndexList = new List<int>();
    private string key = string.Empty;
    /// <summary>
    /// Index sent under key. For type 1 it is the battle user index, which SetFriendList also
    /// parses to skip that user.
    /// </summary>
    private string value = string.Empty;

    #endregion

    #region Unity Methods

    private void OnEnable()
    {
        // A new listener is made on every enable, and OnDisable removes that same instance.
        listener = new ObserverListener(gameObject, "SupportRequestFriendList", "SetFriendList");
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.AddListner(listener);
        }
    }

    private void OnDisable()
    {
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.RemoveListner(listener);
        }
    }

    #endregion

    #region Methods

    private void Init()
    {
        if (null != CityManager.Instance)
        {
            CityManager.Instance.EventReceive(true);
            CityManager.Instance.EventReceive3D(false);
            // SetFriendList only adds rows to the grid and never removes existing ones.
            SetFriendList(ElhazData.supportRequestFriendList);
            isInit = true;
        }
    }

    public void Init(int userIndex)
    {
        type = 1;
        value = userIndex.ToString();
        Init();
    }

    public void Init(BuildingEnum buildingEnum)
    {
        type = 2;
        // The user must own a building with this index; its user_building_index becomes the value.
        value = ElhazData.userDataRenewal.building.Find(d => d.building_index.Equals((int)buildingEnum)).user_building_index.ToString();
        Init();
    }

    public void Init(BuildingEnum buildingEnum, GameObject hide)
    {
        if (hide)
        {
            this.hide = hide;
            // The object is hidden before the list is built; Close or Request later shows it again
            // or destroys it.
            hide.SetActive(false);
        }
        Init(buildingEnum);
    }

    public void Init(BuildingEnum buildingEnum, int seed)
    {
        type = 3;
        // seed selects the entry in the operating data's goods list whose continue index is sent.
        value = TimerController.Instance.GetOperateData(buildingEnum).goods[seed].UserContinueIndex.ToString();
        Init();
    }

    public void Init(BuildingEnum buildingEnum, int seed, GameObject hide)
    {
        if (hide)
        {
            this.hide = hide;
            hide.SetActive(false);
        }
        Init(buildingEnum, seed);
    }

    #endregion

    #region Private Methods

    private void SetFriendList(object obj)
    {
        #region Argument Check

        // Null or any other type is ignored, so a malformed observer message adds nothing.
        if (!(obj is List<UserData>))
        {
            return;
        }

        #endregion

        List<UserData> data = obj as List<UserData>;

        GameObject go = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemSupportRequestFriend");

        for (int i = 0; i < data.Count; i++)
        {
            UserData user = data[i];
            // Only friends whose support_count is zero or less are listed.
            if (0 >= user.support_count)
            {
                #region Argument Check

                // For a battle request the friend being supported is left out; value is parsed
                // again for each friend.
                if (type.Equals(1))
                {
                    if (user.user_index.Equals(int.Parse(value)))
                    {
                        continue;
                    }
                }

                #endregion

                GameObject obj2 = Instantiate(go) as GameObject;
                obj2.name = "SupportRequestFriend_" + user.user_index;
                Function.AttachChild(grid.gameObject, obj2, false);
                ListItemSupportRequestFriend item = obj2.GetComponent<ListItemSupportRequestFriend>();
                // The item reports each check change back through SetRequstList.
                item.Init(SetRequstList, user);
            }
        }
    }

    private IEnumerator Request()
    {
        if (!isInit)
        {
            yield break;
        }

        // City input stays off while the request runs; Failure or Close turns it back on.
        CityManager.Instance.EventReceive(false);

        // With nothing checked, no request is sent and the popup just closes.
        if (0 < requestIndexList.Count)
        {
            ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

            string strUserIndex = string.Empty;

            foreach (int index in requestIndexList)
            {
                // Every index is followed by a comma, so 12 and 40 give "12,40,".
                strUserIndex += index + ",";
            }

            switch (type)
            {
                case 1:
                    key = "battle_user_index";
                    break;

                case 2:
                    key = "user_building_index";
                    break;

                case 3:
                    key = "user_continue_index";
                    break;
            }

            RequestFunc = ClientManager.Instance.http.Request("/SupportRequestOk")
                    .AddParam("support", type.ToString())
                    .AddParam("user_index_list", strUserIndex)
                    .AddParam(key, value);

            // Waits until Success or Failure has run; Close follows either way.
            yield return StartCoroutine(RequestFunc.DoPost(Success, Failure));

            if (hide)
            {
                Destroy(hide);
            }
        }

        StartCoroutine(Close());
    }

    private IEnumerator Success(string text)
    {
        // The cached friend list is refreshed in the background; the loading overlay is removed
        // without waiting for it.
        StartCoroutine(ClientManager.Instance.http.Request("/SupportRequestFriendList").DoPostVoidFunction(delegate (string json)
        {
            ElhazData.supportRequestFriendList = Function.JsonDeserializeList<UserData>(json);
        }));

        ClientManager.Instance.DestroyCommonLoading();
        yield break;
    }

    private IEnumerator Failure(string text, Result result)
    {
        ClientManager.Instance.DestroyCommonLoading();
        // The server's reason code is localized for the error popup, and input comes back before
        // Request goes on to Close.
        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        CityManager.Instance.EventReceive(true);
        yield break;
    }

    private void SetRequstList(bool isCheck, int index)
    {
        if (!isInit)
        {
            return;
        }

        // A checked index is added once; an index that is already in the list is removed.
        if (isCheck && !requestIndexList.Contains(index))
        {
            requestIndexList.Add(index);
        }
        else if (requestIndexList.Contains(index))
        {
            requestIndexList.Remove(index);
        }
    }

    private IEnumerator Close()
    {
        if (!isInit)
        {
            yield break;
        }

        // Input stays off for one frame while the hidden object is shown again, then is turned
        // back on.
        CityManager.Instance.EventReceive(false);

        if (hide)
        {
            hide.SetActive(true);
        }

        yield return null;

        CityManager.Instance.EventReceive(true);

        // When an object was hidden, 3D input stays off; for a battle request without one,
        // eventReceiveEnable is cleared instead.
        if (hide)
        {
            CityManager.Instance.EventReceive3D(false);
        }
        else if (type.Equals(1))
        {
            CityManager.Instance.eventReceiveEnable = false;
        }

        Destroy(gameObject);
    }

    #endregion
}
