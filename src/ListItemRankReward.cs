/*
 * Fills one rank-grade reward row and lets the player claim that reward. PopupRankManager first
 * calls the overload taking cache data, which draws the grade, the requirement and the reward with
 * the claim button disabled. It then calls the CompleteData overload when a server record for that
 * grade exists, which stores the record and may enable the button. GetRward posts the claim only
 * for a stored record, and Success and Failure both remove the loading overlay and restore 2D
 * input. The string overload fills a row from a fixed table instead.
 */
using UnityEngine;
using System.Collections;

public class ListItemRankReward : MonoBehaviour {

	public UISprite rankIconSprite; // UIListItemRankGradeIcon
	public UILabel rankGradeName; // UIListItemRankGradeNameLabel	
	public UISprite clear; // 보상클리어 UIListItemRankGradeIcon
	public UIImageButton getRewardButton; // 받기 버튼	
	public UILabel rewardBtnLabel; // 받기 버튼 Label
	
	public UILabel rewardText; // UIListItemRankGradeRequestBattlePointLabel
	public UITexture rewardThumbnail; // UIListItemRankGradeRewardThumbTexture
	public UILabel rewardQuantity; // UIListItemRankGradeRewardQuantityLabel
	
	private int userItemBoxIndex;
	private PopupRankManager manager;
	private Packet2.CompleteData data;
	
	/*
	 * 랭킹 보상 세팅	
	 */	
	public void SetRankReward(PopupRankManager manager, Model.RankGradeRewardData data)
	{		
		this.manager = manager;
		rankIconSprite.spriteName = "trophy_" + data.rank_grade_index;
		rankGradeName.text = LocalizeManager.Instance.GetUIString(System.Enum.GetName(typeof(RankGradeEnum), data.rank_grade_index));
		rewardText.text = LocalizeManager.Instance.GetSystemString("NEED_BATTLE_POINT_TEXT").Replace("%d", data.battle_point.ToString());
		rewardThumbnail.mainTexture = ElhazData.itemIcon[data.reward_item_index] as Texture;
		rewardQuantity.text = data.reward_quantity.ToString();				
		
		// Every row starts unclaimable and only the CompleteData overload turns the button back
		// on, so that overload has to run after this one.
		getRewardButton.isEnabled = false;
		rewardBtnLabel.color = Color.gray;
	}
	
	
	/*	 
	 * 랭킹 보상 세팅 - 서버
	 */	
	public void SetRankReward(Packet2.CompleteData data)
	{
		this.data = data;
		
		// A non-empty active_time means the grade was reached, so the clear sprite shows whether
		// or not the reward was already claimed.
		bool isComplete = !string.IsNullOrEmpty(data.active_time);
		if(isComplete){
			clear.spriteName = "reward_clear";
		}
		
		// Claimable means reached but with no complete_time; a row that was already claimed keeps
		// the grey disabled button set by the cache-data overload.
		if(isComplete && string.IsNullOrEmpty(data.complete_time)) {
			getRewardButton.isEnabled = true;
			rewardBtnLabel.color = new Color(0.898f, 0.776f, 0.619f);  //Key UI Color			
		}
	}
	
	
	//Defalut Setting!!!!!!!!!!!!!!!!!!!!!!!!!!!
	/*
	 * 랭킹 보상 세팅
	 */	
	public void SetRankReward(PopupRankManager manager, string rankGradeString, int userItemBoxIndex)
	{		
		// Enum.Parse throws if the string names no RankGradeEnum member.
		RankGradeEnum rankGrade = (RankGradeEnum)System.Enum.Parse(typeof(RankGradeEnum), rankGradeString);	
		this.userItemBoxIndex = userItemBoxIndex;
		this.manager = manager;
		rankIconSprite.spriteName = "trophy_" + (int)rankGrade;	
		rankGradeName.text = LocalizeManager.Instance.GetUIString(rankGrade.ToString());		
		// Grades outside the switch keep 0 points and quantity 10, while for example "RANK_GOLD"
		// gives 1800 points and 25. The same point thresholds decide the grade in
		// PopupRankManager.SetUserRankInfo.
		int battlePoint = 0;
		int quantity = 10;
		switch (rankGrade) {
		case RankGradeEnum.RANK_BRONZE: 
			battlePoint = 500;
			quantity = 15;
			break;
		case RankGradeEnum.RANK_SILVER: 
			battlePoint = 1000;
			quantity = 20;
			break;
		case RankGradeEnum.RANK_GOLD: 
			battlePoint = 1800;
			quantity = 25;
			break;
		case RankGradeEnum.RANK_DIAMOND: 
			battlePoint = 2600;
			quantity = 30;
			break;
		case RankGradeEnum.RANK_RARE: 
			battlePoint = 3600;
			quantity = 40;
			break;
		case RankGradeEnum.RANK_SPECIAL: 
			battlePoint = 4800;
			quantity = 50;			
			break;
		case RankGradeEnum.RANK_HERO: 
			battlePoint = 6000;
			quantity = 70;
			break;
		case RankGradeEnum.RANK_SUPER_HERO: 
			battlePoint = 8000;
			quantity = 90;
			break;
		case RankGradeEnum.RANK_LEGEND: 
			battlePoint = 10000;
			quantity = 150;
			break;
		default:
			break;
		}
		
		rewardText.text = LocalizeManager.Instance.GetSystemString("NEED_BATTLE_POINT_TEXT").Replace("%d", battlePoint.ToString());
		clear.spriteName = "reward_clear";
		rewardThumbnail.mainTexture = ElhazData.itemIcon[2] as Texture;
		rewardQuantity.text = quantity.ToString();		
	}	
	
	
	/*
	 * 보상 받기
	 */
	void GetRward(){
		
		// A row that never received a CompleteData record sends nothing and shows no loading;
		// otherwise data.index is sent as the tier.
		if(data != null){		
			CityManager.Instance.EventReceive(false);
			ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);					
			
			StartCoroutine(
				ClientManager.Instance.http.Request("/RankingRewardReceive").
				AddParam("tier",data.index.ToString()).
				DoPost(Success, Failure)
			);			
		}
		
	}	
	
	IEnumerator Success(string text)
	{
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("GAIN_REWARD"));						
		
		// The TIER list refresh is started without being waited on, so the button is greyed here
		// directly rather than from refreshed data.
		StartCoroutine(DataRequest.Instance.RequestCompleteList("TIER"));						
		
		getRewardButton.isEnabled = false;
		rewardBtnLabel.color = Color.gray;
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		
		yield break;
	}
	
	IEnumerator Failure(string text, Packet2.Result result)
	{
		// The button state is left unchanged here.
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();						

		yield break;
	}
}
