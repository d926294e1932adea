/*
 * Builds and drives a popup for one adventure map area. Start groups the completed detail entries
 * in mapAreaDetailList by difficulty mode and sums their star ratings. It then enables the level
 * buttons up to the highest mode and fills the rank tabs, area art, texts and star-bonus bar.
 * SelectAreaRank fills cost, boss, reward and entry text for a given detail index and sets
 * currentAreaMapData, which the start request later posts. Start and close actions pass through
 * EventController, whose controllerTrigger flag lets only one run at a time. A star-bonus claim
 * posts a request, reloads records and redraws the bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Model;
using Packet2;
using ItemData = Model.ItemData;

public class PopupAreaInfo : MonoBehaviour
{
	/// <summary>
	/// Guard read by EventController: false while a start or close action is running, so repeated
	/// clicks are dropped; TravelEnterFailure sets it back early.
	/// </summary>
	bool controllerTrigger = true;
	
	/// <summary>
	/// Completed detail entries for this area, assigned before Start runs; each entry's index is a
	/// map-area-detail index and its arguments hold JSON with a rating.
	/// </summary>
	public List<CompleteData> mapAreaDetailList;
	public UILabel			needTp;
	public UITexture		areaImage;
	public UILabel			areaName;
	public UILabel			areaText;
	public UILabel			entryCondition;
	public ListItemRankTab[]	rankTab;
	public UITexture		rewardPiece;
	public UISprite			rewardItem;
	public UITexture		bossMonster;
	
	public int				currentMapAreaIndex;
	public MapAreaDetailData	currentAreaMapData;
	/// <summary>
	/// Sum of the ratings of all completed details in this area, computed in Start and compared
	/// against the tier thresholds in SetStarBonus.
	/// </summary>
	public int 				currentStarPoint = 0;
	
	public UISlider			starBonusProgressBar;
	public AdventureMapManager manager;
	
	public UILabel currentLevel;
	public GameObject levelPopup;
	
	private Dictionary<int, int> mapAreaDetailRating = new Dictionary<int, int>(); 
	/// <summary>
	/// Completed entries grouped by difficulty mode (0 easy, 1 normal, 2 hard, as Start labels
	/// them); SetRankMenu reads one group per level.
	/// </summary>
	private Dictionary<int, List<CompleteData>> modeAreaDetailList = new Dictionary<int, List<CompleteData>>();
	
	/// <summary>
	/// Group of the level currently shown; SelectAreaRank only accepts detail indexes found in it.
	/// </summary>
	private List<CompleteData> activeRankList = new List<CompleteData>();
	public UIImageButton[] levelListItem = new UIImageButton[3];
	public GameObject[] bonusButton = new GameObject[3];
	
	private IEnumerator Start()
	{
		int mapAreaIndex = 0;
		int starPoint = 0;
		int maxLevel = 0;
		
		// Entries whose arguments deserialize to null add no stars, and Dictionary.Add throws if
		// the same detail index appears twice.
		for (int i = 0; i < mapAreaDetailList.Count; i++)
		{
			MapAreaDetailData baseData = Cache.MapAreaDetail.GetData(mapAreaDetailList[i].index);
			CompleteArgsData args = Function.JsonDeserialize<CompleteArgsData>(mapAreaDetailList[i].arguments);
			
			if (args != null)
			{
				starPoint += args.rating;
				mapAreaDetailRating.Add(mapAreaDetailList[i].index, args.rating);
			}
		
			// Taken from the first entry whose detail reports a positive map_area_index; later
			// entries do not change it.
			if (mapAreaIndex <= 0)
				mapAreaIndex = baseData.map_area_index;
		
			
			if (modeAreaDetailList.ContainsKey(baseData.mode))
			{
				modeAreaDetailList[baseData.mode].Add(mapAreaDetailList[i]);
			}
			else
			{
				List<CompleteData> list = new List<CompleteData>();
				list.Add(mapAreaDetailList[i]);
				modeAreaDetailList.Add(baseData.mode, list);
			}
			
			// maxLevel ends as the highest mode seen: for entries in modes 0 and 1 it is 1, so
			// Easy and Normal are enabled and the label reads NORMAL.
			if (maxLevel < baseData.mode)
				maxLevel = baseData.mode;
		}
		
		currentMapAreaIndex = mapAreaIndex;
		currentStarPoint = starPoint;
		
		
		// Modes above 2 match no branch and leave the buttons and label as they were.
		if (maxLevel.Equals(0))
		{
			levelListItem[0].isEnabled = true;
			levelListItem[1].isEnabled = false;
			levelListItem[2].isEnabled = false;
			currentLevel.text = LocalizeManager.Instance.GetUIString("EASY");
		}
		else if (maxLevel.Equals(1))
		{
			levelListItem[0].isEnabled = true;
			levelListItem[1].isEnabled = true;
			levelListItem[2].isEnabled = false;
			currentLevel.text = LocalizeManager.Instance.GetUIString("NORMAL");
		}
		else if (maxLevel.Equals(2))
		{
			levelListItem[0].isEnabled = true;
			levelListItem[1].isEnabled = true;
			levelListItem[2].isEnabled = true;
			currentLevel.text = LocalizeManager.Instance.GetUIString("HARD");
		}
		
		// The popup opens on the highest unlocked level.
		SetRankMenu(maxLevel);
		
		SetAreaImage(currentMapAreaIndex);
		
		MapAreaData area = Cache.MapArea.GetMapAreaData(currentMapAreaIndex);
		areaName.text = LocalizeManager.Instance.GetAdventureAreaString(area.name);
		areaText.text = LocalizeManager.Instance.GetAdventureAreaString(area.text);
		SetStarBonus();
		
		yield return null;
	}
	
	/// <summary>
	/// Shows one tab per detail defined for this area and level, in the cache's order. Tabs for
	/// completed details get their data and start unchecked, and the others are drawn disabled. The
	/// tab matching ElhazData.currentMapAreaIndex is checked if found, otherwise the last completed
	/// tab. rankTab needs at least as many entries as the area has details for the level.
	/// </summary>
	void SetRankMenu(int level)
	{
		ListItemRankTab selectTab = null;
		ListItemRankTab baseTab = null;
		
		List<MapAreaDetailData> areaList = Cache.MapAreaDetail.GetDataListForMode(currentMapAreaIndex,level);
		
		// Throws if Start grouped no completed entry under this level.
		activeRankList = modeAreaDetailList[level];
		
		for (int i = 0; i < areaList.Count; i++) 
		{
			rankTab[i].gameObject.SetActive(true);
			
			CompleteData data = activeRankList.Find(d => d.index.Equals(areaList[i].map_area_detail_index));
			if (data != null)
			{
				rankTab[i].SetRankTab(data);
				rankTab[i].ableCheckBox.isChecked = false;
				
				// A positive ElhazData.currentMapAreaIndex is compared with detail indexes to pick
				// the tab to preselect.
				if (ElhazData.currentMapAreaIndex > 0 && ElhazData.currentMapAreaIndex.Equals(areaList[i].map_area_detail_index))
					selectTab = rankTab[i];
				
				baseTab = rankTab[i];
			}
			else
			{
				rankTab[i].SetRankTabForDisable();
			}
		}
		
		
		if (selectTab != null)
		{
			if (selectTab.ableCheckBox != null)
				selectTab.ableCheckBox.isChecked = true;
		}
		else
		{
			if (baseTab.ableCheckBox != null)
				baseTab.ableCheckBox.isChecked = true;	
		}
		
		// Cleared so the preselection applies only to the first build of the tab list.
		ElhazData.currentMapAreaIndex = 0;
	}
	
	/// <summary>
	/// Looks up the detail in the active level's group, and unknown indexes do nothing. Otherwise
	/// it stores currentAreaMapData, unchecks every other tab that has a checkbox, and fills the TP
	/// cost, boss thumbnail, reward icon and entry text.
	/// </summary>
	public void SelectAreaRank(int mapAreaDetailIndex)
	{
		CompleteData data = activeRankList.Find(d => d.index.Equals(mapAreaDetailIndex));
		if (data != null)
		{
			currentAreaMapData = Cache.MapAreaDetail.GetData(data.index);
			
			for (int i = 0; i < rankTab.Length; i++)
			{
				if (rankTab[i].ableCheckBox != null)
				{
					if (rankTab[i].completeData.index != mapAreaDetailIndex)
						rankTab[i].ableCheckBox.isChecked = false;
				}
			}
			
			needTp.text = currentAreaMapData.need_tp.ToString();
			Texture bossMosterTexture = ElhazData.cardThumbnail[currentAreaMapData.find_boss_item_index] as Texture;
			bossMonster.mainTexture = bossMosterTexture;
			
			ItemData pieceInfo = Cache.Item.GetData( currentAreaMapData.find_piece_item_index );
			// Item types 4 to 7 are drawn from an atlas sprite named by item_index. WEAPON and
			// ARMOR choose the atlas, and other types keep the atlas already set. Any other type
			// shows the piece texture instead.
			if( pieceInfo.item_type_index.Equals(4) || pieceInfo.item_type_index.Equals(5) || 
			   pieceInfo.item_type_index.Equals(6) || pieceInfo.item_type_index.Equals(7) ){
				switch( (ItemTypeEnum)pieceInfo.item_type_index )
				{
					case ItemTypeEnum.WEAPON:
						rewardItem.atlas = ElhazData.itemWeapon;
						break;
					
					case ItemTypeEnum.ARMOR:
						rewardItem.atlas = ElhazData.itemArmor;
						break;
				}
				rewardItem.spriteName = pieceInfo.item_index.ToString();
				
				rewardPiece.gameObject.SetActive(false);
				rewardItem.gameObject.SetActive( true );
			}
			else
			{
				Texture itemTexture = ElhazData.itemIcon[currentAreaMapData.find_piece_item_index] as Texture;
				rewardPiece.mainTexture = itemTexture;

				rewardPiece.gameObject.SetActive(true);
				rewardItem.gameObject.SetActive(false);
			}
			
			entryCondition.text = LocalizeManager.Instance.GetAdventureAreaString(currentAreaMapData.entry_condition_text);
		}
	}
		
	/// <summary>
	/// Leaves the current texture when the area has no icon or the cached entry is not a Texture.
	/// </summary>
	public void SetAreaImage(int areaIndex)
	{
		if (ElhazData.areaIcon.ContainsKey(areaIndex))
		{
			Texture progressImage = ElhazData.areaIcon[areaIndex] as Texture;
			if( null != progressImage )
			{
				areaImage.mainTexture = progressImage;
			}
		}
	}
	
	/// <summary>
	/// Redraws the star progress bar and the four tier markers. Each marker sits at threshold /
	/// max_rating of a 770-wide bar: with max_rating 30 and a bronze threshold of 10 it lands at
	/// about 256.7. A tier counts as reached when currentStarPoint meets its threshold. A tier with
	/// a threshold of 0 is hidden.
	/// </summary>
	public void SetStarBonus()
	{
		const float maxWidth = 770;
		
		// 맵 지역 정보
		MapAreaData mapArea = Cache.MapArea.GetMapAreaData(currentMapAreaIndex);
		
		// 유저 이력 정보(이전에 획득한 star bonus 정보 참조)
		CompleteData complete = ElhazData.userDataRenewal.complete.Find(data=>data.section.Equals("MAPAREA") && data.index.Equals(currentMapAreaIndex));
		// Claimed tiers come from the user's MAPAREA completion record for this area, whose
		// arguments carry b, s, g and p; a positive value means claimed. The slider shows
		// currentStarPoint / max_rating, so 12 of 30 stars gives 0.4.
		CompleteArgsData args = Function.JsonDeserialize<CompleteArgsData>(complete.arguments);
		
		// 슬라이드 바 설정
		starBonusProgressBar.sliderValue = currentStarPoint.Equals(0) ? 0 : ((float)currentStarPoint/(float)mapArea.max_rating);
		
		// clear 체크 bool
		bool btnClearCheck = false;
		
		// star bonus 1 (bronze) ---------------------------------------------
		// 별 보상 포인트
		if (mapArea.b > 0) {
			float starBonusPoint = ((float)mapArea.b/(float)mapArea.max_rating);

			bonusButton[0].transform.localPosition = new Vector3((float)starBonusPoint*maxWidth, 0, 0);
			// enable, clear 여부 체크
			bool enableCheck = mapArea.b <= currentStarPoint;
			bool clearCheck = (args.b>0);
			
			// 모든 클리어 되었으면 클릭 비활성
			if (btnClearCheck) {
				bonusButton[0].GetComponent<StarBonusBtn>().SetStarBonusBtn(false, clearCheck);
			}
			// 아직 획득한 바 없으면 획득 가능 여부 check
			else {
				bonusButton[0].GetComponent<StarBonusBtn>().SetStarBonusBtn(enableCheck, clearCheck);
				// 갯수 이상 채우고 획득 안했으면 clear 처리
				if (enableCheck && !clearCheck) {
					btnClearCheck = true;
				}
			}
		}
		// star bonus 없으면 버튼 제거 
		else {
			bonusButton[0].SetActive(false);
		}
		
		
		// star bonus 2 (silver) ---------------------------------------------
		// 별 보상 포인트
		if (mapArea.s > 0) {
			float starBonusPoint = ((float)mapArea.s/(float)mapArea.max_rating);
			
			bonusButton[1].transform.localPosition = new Vector3((float)starBonusPoint*maxWidth, 0, 0);
			// enable, clear 여부 체크
			bool enableCheck = mapArea.s <= currentStarPoint;
			bool clearCheck = (args.s>0);
			
			// 모든 클리어 되었으면 클릭 비활성
			if (btnClearCheck) {
				// Once an earlier tier is reached but unclaimed, btnClearCheck stays true and
				// every later tier is drawn not clickable, so tiers are claimed in order. With 20
				// stars, bronze at 10 unclaimed and silver at 20, silver shows disabled until
				// bronze is claimed.
				bonusButton[1].GetComponent<StarBonusBtn>().SetStarBonusBtn(false, clearCheck);
			}
			// 아직 획득한 바 없으면 획득 가능 여부 check
			else {
				bonusButton[1].GetComponent<StarBonusBtn>().SetStarBonusBtn(enableCheck, clearCheck);
				// 갯수 이상 채우고 획득 안했으면 clear 처리
				if (enableCheck && !clearCheck) {
					btnClearCheck = true;
				}
			}
		}
		// star bonus 없으면 버튼 제거 
		else {
			bonusButton[1].SetActive(false);
		}
		
		
		// star bonus 3 (gold) ---------------------------------------------
		// 별 보상 포인트
		if (mapArea.g > 0) {
			float starBonusPoint = ((float)mapArea.g/(float)mapArea.max_rating);
			
			bonusButton[2].transform.localPosition = new Vector3((float)starBonusPoint*maxWidth, 0, 0);
			// enable, clear 여부 체크
			bool enableCheck = mapArea.g <= currentStarPoint;
			bool clearCheck = (args.g>0);
			
			// 모든 클리어 되었으면 클릭 비활성
			if (btnClearCheck) {
				bonusButton[2].GetComponent<StarBonusBtn>().SetStarBonusBtn(false, clearCheck);
			}
			// 아직 획득한 바 없으면 획득 가능 여부 check
			else {
				bonusButton[2].GetComponent<StarBonusBtn>().SetStarBonusBtn(enableCheck, clearCheck);
				// 갯수 이상 채우고 획득 안했으면 clear 처리
				if (enableCheck && !clearCheck) {
					btnClearCheck = true;
				}
			}
		}
		// star bonus 없으면 버튼 제거 
		else {
			bonusButton[2].SetActive(false);
		}
		
		
		// star bonus 4 (platinum) ---------------------------------------------
		// 별 보상 포인트
		if (mapArea.p > 0) {
			float starBonusPoint = ((float)mapArea.p/(float)mapArea.max_rating);
			
			bonusButton[3].transform.localPosition = new Vector3((float)starBonusPoint*maxWidth, 0, 0);
			// enable, clear 여부 체크
			bool enableCheck = mapArea.p <= currentStarPoint;
			bool clearCheck = (args.p>0);
			
			// 플래티넘 등급 보상 타입 분류
			StarBonusBtn.RewardTypeEnum rewardType = StarBonusBtn.RewardTypeEnum.El;
			// Platinum's icon follows the item type of the first entry in its reward set: 3 gives
			// El, 2 a high-grade card, 1 an EXP card. An empty set or any other type keeps El.
			List<RewardSetData> countData = Cache.RewardSet.GetData(mapArea.p_reward_set);
			if (countData.Count > 0) {
				int itemTypeIndex = Cache.Item.GetData(countData[0].index).item_type_index;
				if (itemTypeIndex.Equals(3))
					rewardType = StarBonusBtn.RewardTypeEnum.El;
				// 카드 2 -> HGRADE
				else if (itemTypeIndex.Equals(2)) 
					rewardType = StarBonusBtn.RewardTypeEnum.H_GRADE_CARD;
				// 소모품 1
				else if (itemTypeIndex.Equals(1)) 
					rewardType = StarBonusBtn.RewardTypeEnum.EXP_CARD;
			}
			
			// 모든 클리어 되었으면 클릭 비활성
			if (btnClearCheck) {
				bonusButton[3].GetComponent<StarBonusBtn>().SetStarBonusBtn(false, clearCheck, rewardType);
			}
			// 아직 획득한 바 없으면 획득 가능 여부 check
			else {
				bonusButton[3].GetComponent<StarBonusBtn>().SetStarBonusBtn(enableCheck, clearCheck, rewardType);
				// 갯수 이상 채우고 획득 안했으면 clear 처리
				if (enableCheck && !clearCheck) {
					btnClearCheck = true;
				}
			}
		}
		// star bonus 없으면 버튼 제거 
		else {
			bonusButton[3].SetActive(false);
		}
	}
	
	bool CheckPiece(int itemIndex)
	{
		return false;
	}
	
	/// 모험시작 버튼
	IEnumerator GotoAdventure()
	{
		// Routed through EventController so a second click while the start request runs is
		// ignored.
		yield return StartCoroutine(EventController(1));
	}
	
	/// <summary>
	/// Blocks popup input, then refuses to start when the card count or equip count has reached its
	/// maximum or team1 is empty. In that case it shows a warning, restores 2D input and destroys
	/// the popup. Otherwise it posts the selected detail index to /TravelEnter, so
	/// currentAreaMapData must already be set by SelectAreaRank.
	/// </summary>
	IEnumerator GotoAdventureProcess()
	{
        PopupSceneManger.Instance.EventReceive(false);
		int cardCount = ElhazData.inventory.card.Count;
		int maxCardCount = ElhazData.userDataRenewal.data.max_card_count;
		int equipCount = ElhazData.userDataRenewal.data.equip_count;
		int maxEquipCount = ElhazData.userDataRenewal.data.max_equip_count;
		
		if (maxCardCount <= cardCount)
		{
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("WARNNING_CARD_POSSESSION_QUANTITIES_LIMIT"));
			PopupSceneManger.Instance.EventReceiveOnly2DActive();
            Destroy(gameObject);
            yield break;
		}
		
		if (maxEquipCount <= equipCount)
		{
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("WARNNING_EQUIP_POSSESSION_QUANTITIES_LIMIT"));
			PopupSceneManger.Instance.EventReceiveOnly2DActive();
            Destroy(gameObject);
            yield break;
		}

		if (ElhazData.userDataRenewal.team1.Count > 0)
		{
			// Reset before the request; TravelEnterSuccess replaces the whole adventureEnter
			// object.
			ElhazData.adventureEnter.success = false;
			yield return StartCoroutine(ClientManager.Instance.http.Request("/TravelEnter")
						 .AddParam("map_area_detail_index",currentAreaMapData.map_area_detail_index.ToString())
						 .DoPost(TravelEnterSuccess, TravelEnterFailure));
		}
		else
		{
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("WARNNING_EMPTY_DECK"));
			PopupSceneManger.Instance.EventReceiveOnly2DActive();
            Destroy(gameObject);			
		}
	}
	
	/// <summary>
	/// Refreshes user data first, then stores the travel result and the chosen detail for the next
	/// scene and fades to AdventureScene over 0.8 seconds.
	/// </summary>
	IEnumerator TravelEnterSuccess(string text)
	{
		yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));
		
		ElhazData.adventureEnter = Function.JsonDeserialize<TravelResult>(text);
		ElhazData.currentMapAreaData = currentAreaMapData;
		FadeInOut.LoadLevel("AdventureScene", 0.8f, 0, Color.black);
		
		yield break;
	}
	
	IEnumerator TravelEnterFailure(string text, Result result)
	{
		// Reason 201 is handed to the map manager's CheckUseItem; other reasons show their
		// localized server message.
		if (result.reason.Equals("201"))
			manager.CheckUseItem();
		else
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));

		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		// This runs while EventController is still inside the start action with the flag cleared.
		// Setting it back lets Close's EventController call pass the guard and destroy the popup.
		controllerTrigger = true;
		Close();
		yield break;
	}
	
	void Close()
	{
		StartCoroutine(EventController(2));
	}
	
	/// <summary>
	/// Runs at most one action at a time: 1 starts the adventure and waits for the whole request, 2
	/// destroys the popup, and other values only toggle the flag.
	/// </summary>
	IEnumerator EventController(int eventIndex)
	{
		// 중복 클릭 방지
		if (!controllerTrigger)
			yield break;
		
		// 여기까지 왔으면 이벤트 발동
		controllerTrigger = false;
		
		switch (eventIndex)
		{
		// 모험시작
		case 1:
			yield return StartCoroutine(GotoAdventureProcess());
			break;
		// 닫기
		case 2:
            Destroy(gameObject);
			break;
		}
		
		// Also reached after Destroy in case 2, since Unity removes the object at the end of the
		// frame.
		controllerTrigger = true;
	}
	
	/// levell 선택
	void SelectLevelPopup()
	{
		levelPopup.SetActive(true);
	}
	
	/// <summary>
	/// Maps the clicked list item to its position in levelListItem, and an item not in the array
	/// falls back to level 0. It then updates the label, rebuilds the tabs for that level and hides
	/// the level popup.
	/// </summary>
	void SelectLevel(GameObject listItem)
	{
		// listItem 체크
		int level = 0;
		for (int i=0; i<levelListItem.Length; i++) {
			if (levelListItem[i].gameObject.Equals(listItem))
				level = i;
		}
		
		// level text update, 부가설명표시
		switch(level)
		{
		case 0:
			currentLevel.text = LocalizeManager.Instance.GetUIString("EASY");
			break;
		case 1:
			currentLevel.text = LocalizeManager.Instance.GetUIString("NORMAL");
			break;
		case 2:
			currentLevel.text = LocalizeManager.Instance.GetUIString("HARD");
			break;
		}
		
		// rank menu update
		SetRankMenu(level);
		
		levelPopup.SetActive(false);
	}
	
	/// <summary>
	/// The clicked object sits two levels below its StarBonusBtn. The button is drawn as claimed
	/// before the request is sent, and the request carries only the area index.
	/// </summary>
	IEnumerator GetStarBonus(GameObject btn)
	{
		StarBonusBtn starBonusBtnCpnt = btn.transform.parent.parent.GetComponent<StarBonusBtn>();
		int starGrade = (int)starBonusBtnCpnt.starGrade;
		starBonusBtnCpnt.SetStarBonusBtn(true, true);
		
		yield return StartCoroutine(ClientManager.Instance.http.Request("/TravelTierReward")
						 .AddParam("map_area_index", currentMapAreaIndex.ToString())
						 .DoPost(TravelTierRewardSuccess));
	}
	
	/// <summary>
	/// Shows the reward message, reloads the item box, then reloads the MAPAREA completion records
	/// before redrawing, so SetStarBonus reads the updated claim values.
	/// </summary>
	IEnumerator TravelTierRewardSuccess(string text) 
	{
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("GAIN_REWARD")); 
		
		// itembox 갱신
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBoxList")
		                         	.AddParam("user_index", ElhazData.userDataRenewal.data.user_index.ToString())
		                         	.DoPostVoidFunction((string json)=>{
					ElhazData.userDataRenewal.itembox = Function.JsonDeserializeList<ItemBoxData>(json);
				}));
				
		// 별 클리어 정보 갱신
		yield return StartCoroutine(DataRequest.Instance.RequestCompleteList(true, "MAPAREA"));
		SetStarBonus();
	}
}
