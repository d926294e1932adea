/*
 * Fills one friend row from a Packet2.UserData, either as a friend-list entry through SetListItem
 * with a button type or as a search result through the one-argument overload. Each overload first
 * sets which of the five action buttons are visible. It then starts a coroutine that copies the
 * name, guild text, match score, friend counts, a relative last-login label and a cached thumbnail
 * into the labels. The stored userIndex is the only state the button handlers read: each sends it
 * with its own BtnType to FriendManager, or writes it to ElhazData.otherUserData before loading
 * the city scene.
 */
using System;
using System.Collections;
using UnityEngine;
using CacheModel = Model;

[AddComponentMenu("ETC/UI/ListItem/ListItemFriend")]
public class ListItemFriend : MonoBehaviour
{
    /// <summary>
    /// Server index of the user shown on this row. It stays 0 until a SetListItem call fills it,
    /// and every button handler sends whatever value it holds.
    /// </summary>
    private int userIndex = 0;
	public UITexture userProfileThumbnail = null;
	public UILabel userName = null;
	public UILabel guildName = null;
	public UILabel lastLoginTime = null;
    public UILabel matchingPoint = null;
	public UILabel friendCount = null;
    public UILabel friendMaxCount = null;
	public GameObject requestCancelBtn = null;
	public GameObject acceptBtn = null;
	public GameObject rejectBtn = null;
	public GameObject friendAddBtn = null;
    public GameObject removeBtn = null;

    private void Awake()
    {
        // Default text for the login label. The relative-time branches below leave the label
        // untouched when none of them matches, so a fresh row then keeps this dash.
        lastLoginTime.text = "-";
    }

	/// <summary>
	/// Copies the packet into a FriendUserData and fills the labels from that copy. The body has no
	/// yield before its end, so when started with StartCoroutine it runs to completion inside the
	/// SetListItem call.
	/// </summary>
	private IEnumerator SetFriendData(Packet2.UserData friendData)
    {
        FriendUserData friendUserData = new FriendUserData();
        friendUserData.index = friendData.user_index;
        friendUserData.thumbnail = friendData.thumbnail;
        friendUserData.name = friendData.name;
        // The guild name is never read from the packet; it is always the localized
        // non-participation text.
        friendUserData.guild_name = LocalizeManager.Instance.GetSystemString("NON-PARTICIPATION");
        friendUserData.user_last_update_time = friendData.last_login_time;
        friendUserData.match_point = friendData.match_score;
        friendUserData.friends_count = friendData.friend_count;
        friendUserData.max_friends_count = friendData.max_friend_count;
		this.userIndex = friendUserData.index;
		this.userName.text = friendUserData.name;
		this.guildName.text = LocalizeManager.Instance.GetUIString("AFFILIATED_GUILD") + " - " +friendUserData.guild_name;
		if (String.IsNullOrEmpty(friendUserData.user_last_update_time))
		{
			this.lastLoginTime.text = "-";
		}
		else
		{
			DateTime currentDate = DateTime.Now;
			// Only the first 19 characters are parsed, so the value must begin with the pattern's
			// 19-character form; a shorter string or any other layout throws. The parsed time is
			// then compared against local time.
			DateTime loginDate = DateTime.ParseExact(friendUserData.user_last_update_time.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", null);
			TimeSpan dateDiff = currentDate - loginDate;

			// Only the largest nonzero unit is shown: a gap of 2 days 5 hours gives "2" plus
			// DAYS_AGO, and 0 days 3 hours 40 minutes gives "3" plus HOURS_AGO. A gap under one
			// second, or a login time later than now, matches no branch and leaves the previous
			// text.
			if( 0 < dateDiff.Days )
			{
				this.lastLoginTime.text = dateDiff.Days + LocalizeManager.Instance.GetSystemString("DAYS_AGO");
			}
			else if( 0 < dateDiff.Hours )
			{
				this.lastLoginTime.text = dateDiff.Hours + LocalizeManager.Instance.GetSystemString("HOURS_AGO");
			}
			else if( 0 < dateDiff.Minutes )
			{
				this.lastLoginTime.text = dateDiff.Minutes + LocalizeManager.Instance.GetSystemString("MINUTES_AGO");
			}
			else if( 0 < dateDiff.Seconds )
			{
				this.lastLoginTime.text = dateDiff.Seconds + LocalizeManager.Instance.GetSystemString("SECONDS_AGO");
			}
		}
		this.matchingPoint.text = friendUserData.match_point.ToString();
		this.friendCount.text = friendUserData.friends_count.ToString();
        this.friendMaxCount.text = friendUserData.max_friends_count.ToString();
		// The thumbnail key selects a cached entry. A missing key or a value that is not a Texture
		// keeps whatever texture the row already has.
		if (ElhazData.cardThumbnail.ContainsKey(friendUserData.thumbnail))
		{
			Texture thumbnail = ElhazData.cardThumbnail[friendUserData.thumbnail] as Texture;
			if (null != thumbnail)
			{
				this.userProfileThumbnail.GetComponent<UITexture>().mainTexture = thumbnail;
			}
		}
		yield break;
    }

    /// <summary>
    /// Does the same fill as SetFriendData, but straight from the packet and with a fixed " - NONE"
    /// guild suffix instead of localized text. The thumbnail is set before the login label.
    /// </summary>
    private IEnumerator SetFriendSearchData(Packet2.UserData friendSearchData)
    {
        this.userIndex = friendSearchData.user_index;
        this.userName.text = friendSearchData.name;
        this.guildName.text = LocalizeManager.Instance.GetUIString("AFFILIATED_GUILD")+" - NONE";
        this.matchingPoint.text = friendSearchData.match_score.ToString();
        this.friendCount.text = friendSearchData.friend_count.ToString();
        this.friendMaxCount.text = friendSearchData.max_friend_count.ToString();
        if (ElhazData.cardThumbnail.ContainsKey(friendSearchData.thumbnail))
        {
            Texture thumbnail = ElhazData.cardThumbnail[friendSearchData.thumbnail] as Texture;
            if (null != thumbnail)
            {
                this.userProfileThumbnail.GetComponent<UITexture>().mainTexture = thumbnail;
            }
        }
        if (String.IsNullOrEmpty(friendSearchData.last_login_time))
        {
            this.lastLoginTime.text = "-";
        }
        else
        {
            DateTime currentDate = DateTime.Now;
            DateTime loginDate = DateTime.ParseExact(friendSearchData.last_login_time.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", null);
            TimeSpan dateDiff = currentDate - loginDate;

            if (0 < dateDiff.Days)
            {
                this.lastLoginTime.text = dateDiff.Days + LocalizeManager.Instance.GetSystemString("DAYS_AGO");
            }
            else if (0 < dateDiff.Hours)
            {
                this.lastLoginTime.text = dateDiff.Hours + LocalizeManager.Instance.GetSystemString("HOURS_AGO");
            }
            else if (0 < dateDiff.Minutes)
            {
                this.lastLoginTime.text = dateDiff.Minutes + LocalizeManager.Instance.GetSystemString("MINUTES_AGO");
            }
            else if (0 < dateDiff.Seconds)
            {
                this.lastLoginTime.text = dateDiff.Seconds + LocalizeManager.Instance.GetSystemString("SECONDS_AGO");
            }
        }
        yield break;
    }

	/// <summary>
	/// Shows exactly one set of buttons per type. REMOVE shows remove, INVITE shows cancel-request,
	/// INVITED shows accept and reject, and any other value shows only the add button.
	/// </summary>
	private void SetListItemDisplay(BtnListItemType listItemType)
	{
		switch (listItemType)
		{
			case BtnListItemType.REMOVE:
            acceptBtn.SetActive(false);
            friendAddBtn.SetActive(false);
            rejectBtn.SetActive(false);
            removeBtn.SetActive(true);
            requestCancelBtn.SetActive(false);
			break;
			case BtnListItemType.INVITE:
            acceptBtn.SetActive(false);
            friendAddBtn.SetActive(false);
            rejectBtn.SetActive(false);
            removeBtn.SetActive(false);
            requestCancelBtn.SetActive(true);
			break;
			case BtnListItemType.INVITED:
            acceptBtn.SetActive(true);
            friendAddBtn.SetActive(false);
            rejectBtn.SetActive(true);
            removeBtn.SetActive(false);
            requestCancelBtn.SetActive(false);
			break;
			default:
            acceptBtn.SetActive(false);
            friendAddBtn.SetActive(true);
            rejectBtn.SetActive(false);
            removeBtn.SetActive(false);
            requestCancelBtn.SetActive(false);
			break;
		}
	}
	
	public void SetListItem(BtnListItemType listItemType, Packet2.UserData friendData)
    {
        this.SetListItemDisplay(listItemType);
        StartCoroutine(this.SetFriendData(friendData));
    }
    
    public void SetListItem(Packet2.UserData friendSearchData)
    {
        // The literal 0 is converted to BtnListItemType. Whichever case that value matches decides
        // the buttons, and if it matches none, the default shows only the add button.
        this.SetListItemDisplay(0);
        StartCoroutine(this.SetFriendSearchData(friendSearchData));
    }
	
	private void GotoCity()
	{
		// Turns off popup event handling, then stores this row's index in the shared otherUserData
		// before the scene load starts.
		PopupSceneManger.Instance.EventReceive(false);
		ElhazData.otherUserData.data.user_index = this.userIndex;
        FadeInOut.LoadLevel("CityScene", 0.8f, 0.0f, Color.black);
	}

	private void FriendAdd()
	{
		// The request, accept, cancel, reject and remove handlers differ only in the BtnType they
		// pass; each gives FriendManager this row's userIndex.
		PopupSceneManger.Instance.Manager<FriendManager>().OnButtonEvent(FriendManager.BtnType.REQUEST, this.userIndex);
	}

	private void FriendAccept()
	{
		PopupSceneManger.Instance.Manager<FriendManager>().OnButtonEvent(FriendManager.BtnType.ACCEPT, this.userIndex);
	}

	private void FriendRequestCancel()
	{
		PopupSceneManger.Instance.Manager<FriendManager>().OnButtonEvent(FriendManager.BtnType.CANCEL, this.userIndex);
	}

	private void FriendReject()
	{
		PopupSceneManger.Instance.Manager<FriendManager>().OnButtonEvent(FriendManager.BtnType.REJECT,  this.userIndex);
	}

    private void FriendRemove()
    {
        PopupSceneManger.Instance.Manager<FriendManager>().OnButtonEvent(FriendManager.BtnType.REMOVE, this.userIndex);
    }
}
