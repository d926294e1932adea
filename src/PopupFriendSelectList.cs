/*
 * Builds a horizontally scrolling popup of friend chips from friendList. Start loads the chip
 * prefab and records the draggable panel's starting position and clip range, which GetFriendList
 * and GetGuildList restore before each rebuild. Both rebuilds block popup input while they work
 * and re-enable 2D input at the end. Close clears downloaded data, destroys the popup and unloads
 * unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Packet;

/// <summary>
/// 친구리스트 팝업 매니져
/// </summary>
public class PopupFriendSelectList : MonoBehaviour
{
    public GameObject listFriendChip;

    Object uiListItemFriendChipList;
    private UIDraggablePanel friendListUIDraggablePanel = null;
    private Vector3 initPos = Vector3.zero;
    private Vector4 initclipRange = Vector4.zero;

    /// <summary>
    /// Source for GetFriendList. Each FriendData holds both sides of a friendship, and the chip
    /// shows whichever side is not the current user.
    /// </summary>
    List<FriendData> friendList = new List<FriendData>();

    void Start()
    {
        this.uiListItemFriendChipList = Resources.Load("Prefab/UI/ListItem/UIListItemFriendChipList");

        // The chip container's parent must carry a UIDraggablePanel and a UIPanel, or Start throws
        // here.
        this.friendListUIDraggablePanel = this.listFriendChip.transform.parent.GetComponent<UIDraggablePanel>();
        this.initPos = this.friendListUIDraggablePanel.transform.localPosition;
        this.initclipRange = this.friendListUIDraggablePanel.GetComponent<UIPanel>().clipRange;

        StartCoroutine( GetFriendList() );
    }

    private IEnumerator GetFriendList()
    {
        PopupSceneManger.Instance.EventReceive(false);

        Function.RemoveChilds(listFriendChip);

        //	현재 사진리스트를 초기화
        friendListUIDraggablePanel.ResetPosition();
        // Restores the values cached in Start, so a rebuilt list starts unscrolled with its
        // original clip area.
        friendListUIDraggablePanel.transform.localPosition = initPos;
        friendListUIDraggablePanel.GetComponent<UIPanel>().clipRange = initclipRange;

        int count = friendList.Count;
        for (int index = 0; index < count; index++)
        {
            FriendData friendData = friendList[index];
            GameObject listItemFriendList = Instantiate(this.uiListItemFriendChipList) as GameObject;
            Function.AttachChild(listFriendChip, listItemFriendList);
            listItemFriendList.name = "ListItemFriendList" + friendData.user_friend_index;
            ListItemFriendChipList listItemFriendChipList = listItemFriendList.GetComponent<ListItemFriendChipList>();

            listItemFriendChipList.UserFriendIndex = friendData.user_friend_index;

            // When the current user is the requester, the invitee's name and thumbnail are shown,
            // and the next block handles the reverse. If neither index matches, the chip keeps its
            // prefab text; if both match, the second block's values are the ones left.
            if( friendData.user_index == ElhazData.userDataRenewal.data.user_index )
            {
                listItemFriendChipList.userName.text = friendData.invite_user_name;
                listItemFriendChipList.guildName.text = "미소속";

                // Each thumbnail load runs as its own coroutine, so the chips appear first and the
                // images fill in as each download finishes.
                StartCoroutine( SetThumbnail(listItemFriendChipList, friendData.invite_user_thumbnail) );
            }

            if( friendData.invite_user_index == ElhazData.userDataRenewal.data.user_index )
            {
                listItemFriendChipList.userName.text = friendData.user_name;
                listItemFriendChipList.guildName.text = "미소속";

                StartCoroutine( SetThumbnail(listItemFriendChipList, friendData.user_thumbnail) );
            }

        }

        //	캐릭터 리스트 정렬
        yield return 0;
        // Repositioning happens one frame after the chips are attached, so the table lays out the
        // new children.
        this.listFriendChip.GetComponent<UITable>().Reposition();

        ClientManager.Instance.SetFreezeUIDraggablePanel(friendListUIDraggablePanel, ClientManager.Direction.Horizontal);
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
    }

    private IEnumerator SetThumbnail(ListItemFriendChipList listItemFriendChipList, int userThumbnailIndex)
    {
        // For thumbnail index 12 the key is "Thumbnail_12". The same key is used to load and to
        // read, and a missing result reaches SetUserProfileThumbnail as null.
        string name = "Thumbnail_" + userThumbnailIndex;

        yield return StartCoroutine(Download.Instance.LoadData<Texture>(name));

        Texture thumbnail = Download.Instance.GetData(name) as Texture;
        listItemFriendChipList.SetUserProfileThumbnail( thumbnail );
    }

    /// <summary>
    /// Resets the panel and lays out an emptied table; no guild rows are created.
    /// </summary>
    private IEnumerator GetGuildList()
    {
        PopupSceneManger.Instance.EventReceive(false);

        Function.RemoveChilds(listFriendChip);

        //	현재 사진리스트를 초기화
        friendListUIDraggablePanel.ResetPosition();
        friendListUIDraggablePanel.transform.localPosition = initPos;
        friendListUIDraggablePanel.GetComponent<UIPanel>().clipRange = initclipRange;

        yield return 0;

        this.listFriendChip.GetComponent<UITable>().Reposition();

        ClientManager.Instance.SetFreezeUIDraggablePanel(friendListUIDraggablePanel, ClientManager.Direction.Horizontal);
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
    }

    private void Close()
    {
        // Download's list is cleared before unloading, so its cached thumbnails hold no references
        // from there.
        Download.Instance.DataListClear();
        Destroy(this.gameObject);
        Resources.UnloadUnusedAssets();
    }
}
