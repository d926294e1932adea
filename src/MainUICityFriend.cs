/*
 * Drives the user panel shown while visiting another user's city. It fills labels from a UserData,
 * animates a DP progress bar, and regenerates the visited user's DP over time. It also switches
 * the friend add/remove buttons and an invite mark, and shows citizen dialogue lines. Awake
 * registers an observer listener that OnDestroy removes. Update feeds DP changes through ChangeDp,
 * which either sets the bar directly or starts DpAnimation. Button handlers ignore multi-touch and
 * either forward to CityManager or run coroutines that post to the server and edit the shared
 * friend list in ElhazData.userDataRenewal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Packet2;

public class MainUICityFriend : MonoBehaviour
{
	/// <summary>
	/// Seconds between DP regeneration steps in Update.
	/// </summary>
	private const float dpOffsetTime = 60f;
	public GameObject dpProgressBar;
	public GameObject dpProgressBarDisable;
	public UITexture userProfileThumbnail;
	public UILabel userExpeditionName;
	public UILabel userGuildName;
	
	public UILabel userTalianCoin;
	public UILabel userSocialPoint;
	public UILabel userMaxSocialPoint;
	public UILabel userSay;
	
	public GameObject uiBuffList;
	public GameObject friendAddBtn;
	public GameObject friendRmoveBtn;
	public GameObject newFriendInviteMark;
	
	/// <summary>
	/// Set only at the end of Awake, so OnDisable touches citizenDialogue only after setup has run.
	/// </summary>
	bool isInit = false;
	
	public GameObject[] toolTips;
	
	/// <summary>
	/// preDp is the animation's start value, currDp its target and maxDp the bar's scale; ChangeDp
	/// updates all three before drawing.
	/// </summary>
	int preDp, currDp, maxDp;

	public CitizenDialogue citizenDialogue;
	
	private ObserverListener friendListener;
	
	/// <summary>
	/// Seconds accumulated toward the next DP step while the visited user's DP is below max.
	/// </summary>
	private float delayTime = 0f;

	private void OnDisable()
	{
		if (this.isInit == true)
		{
			this.citizenDialogue.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (null != ObserverManager.Instance)
			ObserverManager.Instance.RemoveListner(this.friendListener);
	}

	void Awake()
	{
		// Kept in a field so OnDestroy can remove the same listener instance it added here.
		this.friendListener = new ObserverListener(this.gameObject, "FriendList", "SetFriendsBtnActive");
		if (null != ObserverManager.Instance)
			ObserverManager.Instance.AddListner(this.friendListener);
		
		// Hidden first, then OnNewFriendInvite shows it if the current friend data holds a pending
		// entry.
		this.newFriendInviteMark.SetActive(false);
		OnNewFriendInvite();
		this.isInit = true;
	}

	void Update()
	{
		// Time only accumulates while dp differs from max_dp.
		if (false == ElhazData.otherUserData.data.max_dp.Equals(ElhazData.otherUserData.data.dp))
		{
			this.delayTime += Time.deltaTime;
			if (MainUICityFriend.dpOffsetTime <= this.delayTime)
			{
				// Subtracting rather than zeroing keeps the overshoot, e.g. a delay of 60.3 leaves
				// 0.3 toward the next step.
				this.delayTime -= MainUICityFriend.dpOffsetTime;
				// Skips the step when max_dp is 0, which would otherwise divide by zero in the
				// percentage below.
				if (0 < ElhazData.otherUserData.data.max_dp)
				{
					ElhazData.otherUserData.data.dp += 5;
					// Example: dp 98 with max 100 becomes 103, is clamped to 100, and dp_per
					// becomes 100.
					ElhazData.otherUserData.data.dp = Mathf.Clamp(ElhazData.otherUserData.data.dp, 0, ElhazData.otherUserData.data.max_dp);
					ElhazData.otherUserData.data.dp_per = (float)ElhazData.otherUserData.data.dp / (float)ElhazData.otherUserData.data.max_dp * 100;
					this.ChangeDp(ElhazData.otherUserData.data.dp, ElhazData.otherUserData.data.max_dp);
					if (true == ElhazData.otherUserData.data.max_dp.Equals(ElhazData.otherUserData.data.dp))
					{
						// Reset so a later drop below max waits a full 60 seconds before
						// regenerating.
						this.delayTime = 0;
					}
				}
			}
		}
	}

	public void SetUserData(UserData userData, bool isOwner)
	{
		// The owner call fills profile, name and DP; the other call fills only coin and social
		// points.
		if (isOwner == true)
		{
			// A max_dp of 0 means no DP: the disabled bar is shown and ChangeDp is skipped.
			bool isDpActive = (userData.max_dp > 0);
			this.dpProgressBar.SetActive(isDpActive);
			this.dpProgressBarDisable.SetActive(!isDpActive);
			if (isDpActive == true)
			{
				this.ChangeDp(userData.dp, userData.max_dp);
			}
			this.userExpeditionName.text = userData.name;
			
			// When the thumbnail key is missing, the previous texture stays.
			if ( ElhazData.cardThumbnail.ContainsKey(userData.thumbnail) )
			{
				Texture texture =  ElhazData.cardThumbnail[userData.thumbnail] as Texture;
				this.userProfileThumbnail.gameObject.GetComponent<UITexture>().mainTexture = texture;
			}

			this.userGuildName.text = LocalizeManager.Instance.GetSystemString("NON-PARTICIPATION");
			this.userSay.text = userData.say;
		}
		else
		{
			this.userTalianCoin.text = userData.coin.ToString();
			this.userSocialPoint.text = userData.sp.ToString();
			this.userMaxSocialPoint.text = userData.max_sp.ToString();
		}
	}

	public void SetFriendsBtnActive(object obj)
	{
		// Notifications with any other payload type are ignored.
		if (obj is List<UserData>)
		{
			bool isFriendCity = CityManager.Instance.isFriendCity;
			this.friendAddBtn.SetActive(!isFriendCity);
			this.friendRmoveBtn.SetActive(isFriendCity);
			
			OnNewFriendInvite();
		}
	}
	
	public void OnNewFriendInvite()
	{
		bool show = false;
		if (null != ElhazData.userDataRenewal.friend)
		{
			// Entries with friend_index 2 count as pending invites, including requests this panel
			// sends in FriendAddSuccess.
			show = 0 < ElhazData.userDataRenewal.friend.FindAll(d=>d.friend_index.Equals(2)).Count;
		}
		this.newFriendInviteMark.SetActive(show);
	}

	void FriendList()
	{
		// Each button handler does nothing while more than one finger touches the screen.
		if (1 < Input.touchCount) { return; }
		CityManager.Instance.Friends();
	}

	void GotoMyCity()
	{
		if (1 < Input.touchCount) { return; }
		CityManager.Instance.EventReceive(false);
		// Clears the visited user's data before loading the player's own city.
		ElhazData.otherUserData = new Packet2.UserInfo();
		FadeInOut.LoadLevel("CityScene", 0.8f, 0f, Color.black);
	}

	void Message()
	{
		if (1 < Input.touchCount) { return; }
		CityManager.Instance.Message();
	}

	void FriendAdd()
	{
		if (1 < Input.touchCount) { return; }
		StartCoroutine(this.FriendAddProcess(ElhazData.otherUserData.data.user_index));
	}

	void FriendRemove()
	{
		if (1 < Input.touchCount) { return; }
		// Removal only starts when the visited user is in the friend list.
		var friendData = ElhazData.userDataRenewal.friend.Find(data=>data.user_index.Equals(ElhazData.otherUserData.data.user_index));
		if (null != friendData)
			StartCoroutine(this.FriendRemoveProcess(friendData.user_index));
	}

	void Guild()
	{
		if (1 < Input.touchCount) { return; }
		CityManager.Instance.Guild();
	}

	void Option()
	{
		if (1 < Input.touchCount) { return; }
		CityManager.Instance.Option();
	}

	void ProgressBarTooltip(GameObject progressBar)
	{
		// Expects a child named "Tooltip" under the progress bar's parent.
		GameObject tooltip = progressBar.transform.parent.FindChild("Tooltip").gameObject;
		tooltip.SetActive(true);
		if (null != this.toolTips)
		{
			for (int i = 0; i < this.toolTips.Length; ++i)
			{
				// Hides every other tooltip so only this one stays visible.
				if (!this.toolTips[i].Equals(tooltip))
				{
					this.toolTips[i].SetActive(false);
				}
			}
		}
		// Rewinding a playing animation restarts it; otherwise it plays from the start.
		if (tooltip.animation.isPlaying == true)
		{
			tooltip.animation.Rewind();
		}
		else
		{
			tooltip.animation.Play();
		}
	}
	
	public void ChangeDp(int curr, int max)
	{
		// Animates only when the value changes and a previous max is known; the first call, with
		// maxDp still 0, draws the bar directly.
		if (!this.currDp.Equals(curr) && 0 < this.maxDp)
		{
			// Stopping by name only works because the animation is also started by name below.
			StopCoroutine("DpAnimation");
			this.preDp = this.currDp;
			this.currDp = curr;
			this.maxDp = max;
			StartCoroutine("DpAnimation");
		}
		else
		{
			this.preDp = this.currDp;
			this.currDp = curr;
			this.maxDp = max;
			Function.ProgressBar(this.dpProgressBar, curr, max, (float)curr / (float)max * 100.0f);
		}
	}
	IEnumerator DpAnimation()
	{
		// Speed scales with the distance, so each change takes about 0.2 seconds: 50 to 80 gives
		// offset 30, moving 150 units per second.
		int offset = this.currDp - this.preDp;
		int simbol = (0 < offset ? 1 : -1);
		float value = this.preDp;
		while (!value.Equals(this.currDp))
		{
			value += simbol * Time.deltaTime * Mathf.Abs(offset) * 5f;
			int max = Mathf.Max(this.currDp, this.preDp);
			int min = Mathf.Min(this.currDp, this.preDp);
			// Clamping lands value exactly on currDp, which ends the loop.
			value = Mathf.Clamp(value, (float)min, (float)max);
			float per = value / this.maxDp * 100;
			Function.ProgressBar(this.dpProgressBar, (int)value, this.maxDp, per);
			
			yield return null;
		}
		yield break;
	}

	public void ResidentDialogue(string modeID, int phase)
	{
		string charname = string.Empty;
		string dialogueKey = string.Empty;
		Texture dialogueTexture = null;
		// An unknown modeID leaves the names empty and the texture null.
		switch (modeID)
		{
		case "Resident1":
			charname = "MALE";
			dialogueKey = "MALE_" + phase;
			dialogueTexture = Resources.Load<Texture>("Texture/UI/citizen_1");
			break;
		case "Resident2":
			charname = "FEMALE";
			dialogueKey = "FEMALE_" + phase;
			dialogueTexture = Resources.Load<Texture>("Texture/UI/citizen_2");
			break;
		case "Resident3":
			charname = "GUARD";
			dialogueKey = "GUARD_" + phase;
			dialogueTexture = Resources.Load<Texture>("Texture/UI/citizen_3");
			break;
		}
		// The upper bound is exclusive, so the suffix is 1 to 9, e.g. "MALE_2_7".
		int randIndex = Random.Range(1, 10);
		dialogueKey = dialogueKey + "_" + randIndex;
		this.citizenDialogue.Init(dialogueTexture, LocalizeManager.Instance.GetCitizenString(charname), LocalizeManager.Instance.GetCitizenString(dialogueKey));
	}

	IEnumerator Help()
	{
		if (1 < Input.touchCount) { yield break; }
		yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.FRIEND_CITY));
	}

	IEnumerator FriendAddProcess(int userIndex)
	{
		// Input is blocked and a loading popup is shown until the request finishes; both are
		// undone at the end.
		CityManager.Instance.EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		// The request is sent only while fewer than 50 entries have friend_index 1; otherwise a
		// warning is shown instead.
		if (50 > ElhazData.userDataRenewal.friend.FindAll(d=>d.friend_index.Equals(1)).Count)
		{
			yield return StartCoroutine(ClientManager.Instance.http.Request("/FriendAdd")
			                            .AddParam("user_index", userIndex.ToString())
			                            .DoPost(this.FriendAddSuccess, this.Failure));
		}
		else
		{
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_BE_FULL_OF_FRIEND_COUNT"));
		}
		ClientManager.Instance.DestroyCommonLoading();

		CityManager.Instance.EventReceive(true);
	}

	IEnumerator FriendAddSuccess(string text)
	{
		// Replaces any existing entry for this user with the visited user's data, marked as a sent
		// request.
		var friendData = ElhazData.userDataRenewal.friend.Find(d=>d.user_index.Equals(ElhazData.otherUserData.data.user_index));
		if (null != friendData)
			ElhazData.userDataRenewal.friend.Remove(friendData);
		
		friendData = ElhazData.otherUserData.data;
		friendData.friend_index = 2;
		friendData.invite = "TO";
	
		ElhazData.userDataRenewal.friend.Add(friendData);
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("SEND_FRIEND_REQUSET"));
		yield break;
	}

	IEnumerator FriendRemoveProcess(int userIndex)
	{
		CityManager.Instance.EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		yield return StartCoroutine(ClientManager.Instance.http.Request("/FriendRemove")
		                            .AddParam("user_index", userIndex.ToString())
		                            .DoPost(this.FriendRemoveSuccess, this.Failure));
		ClientManager.Instance.DestroyCommonLoading();

		CityManager.Instance.EventReceive(true);
	}
	
	IEnumerator FriendRemoveSuccess(string text)
	{
		var friendData = ElhazData.userDataRenewal.friend.Find(d=>d.user_index.Equals(ElhazData.otherUserData.data.user_index));
		if (null != friendData)
			ElhazData.userDataRenewal.friend.Remove(friendData);
		
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("REMOVE_FRIEND"));
		
		// Refreshes the buttons and the invite mark the same way an observer notification would.
		this.SetFriendsBtnActive(ElhazData.userDataRenewal.friend);
		yield break;
	}

	IEnumerator Failure(string text, Packet2.Result result)
	{
		// Shows the localized text for the server's failure reason.
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		yield break;
	}
}
