/*
 * Lists friends who can be summoned for a PvE battle, fetched from the server when the popup
 * starts. Start posts /BattlePveFriendList and stores the parsed list in ElhazData. It then builds
 * one list item per friend under the grid, and only after that sets isInit. IsSelect reports true
 * once a friend has been chosen after that load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Module;
using Packet;
using Packet2;

public class PopupSummonFriend : MonoBehaviour
{
    public UIGrid grid;
    private bool isInit = false;
    private bool isSelect = false;

    public GameObject emptyLabel;

    public List<ListItemSummonFriend> friendList = new List<ListItemSummonFriend>();

    public bool IsSelect
    {
        get
        {
            return this.isSelect && this.isInit;
        }
    }
    
    /// <summary>
    /// The empty label shows when the list is null or empty. Each item is named after the friend's
    /// user index and receives this popup through SetData.
    /// </summary>
    IEnumerator Start()
    {
        yield return StartCoroutine(ClientManager.Instance.http.Request("/BattlePveFriendList").DoPostVoidFunction((string json) =>
        {
            ElhazData.battlePveFriendList = Function.JsonDeserializeList<BattlePveUserData>(json);
        }));
        
        GameObject uiList = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemSummonFriend");

        if (null != ElhazData.battlePveFriendList)
        {
            if(ElhazData.battlePveFriendList.Count > 0)
            {
                emptyLabel.SetActive(false);
            }
            else
            {
                emptyLabel.SetActive(true);
            }

            for (int i = 0; i < ElhazData.battlePveFriendList.Count; ++i)
            {
                BattlePveUserData data = ElhazData.battlePveFriendList[i];

                GameObject uiFriend = Instantiate(uiList) as GameObject;
                Function.AttachChild(this.grid.gameObject, uiFriend);
                uiFriend.name = "SummonFriend_" + data.user_index;

                ListItemSummonFriend listItemSummonFriend = uiFriend.GetComponent<ListItemSummonFriend>();
                listItemSummonFriend.SetData(this, data);

                friendList.Add(listItemSummonFriend);
            }
        }
        else
        {
            emptyLabel.SetActive(true);
        }

        this.grid.Reposition();
        this.isInit = true;
    }

    /// <summary>
    /// Marks the selection and destroys the popup. IsSelect also requires isInit, so a selection
    /// made before the list loaded is not reported.
    /// </summary>
    private void SelectFriend()
    {
        this.isSelect = true;
        Destroy(this.gameObject);
    }
}
