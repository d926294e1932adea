/*
 * Chooses a piece and lists up to three PvP opponents for it. Start shows the match score and the
 * six piece counts, then runs PieceSelect with the last wished piece. PieceSelect sets the current
 * piece and its icon and calls PvpMatchListRefresh. That fetches candidates into
 * ElhazData.battlePvpUserList and builds rows through SetPvpMatchList. SelectPvpMatch saves the
 * chosen opponent and piece into ElhazData, waits for the manager, then closes the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupPvpMatchSelect : MonoBehaviour {
	
	public AttackPostManagerRenewal manager;
		
	public UILabel userMatchingPoint; // 유저의 매칭포인트	
	public List<UILabel> pieceCountList = new List<UILabel>();
	
	public UITexture selectPiece;
	public GameObject pvpMatchList;
	public GameObject popupPieceSelect;
	private int currentSelectPieceIndex;
	private Object uiListItemPvp;
	
	private void Start()
	{		
		uiListItemPvp = Resources.Load("Prefab/UI/ListItem/UIListItemPvp");    
		currentSelectPieceIndex = ElhazData.wishPieceIndex;
		
		//매칭 포인트
		userMatchingPoint.text = ElhazData.userDataRenewal.data.match_score.ToString();		
		
		// pieceCountList must hold at least six labels; label n-1 shows the count of piece n.
		pieceCountList[0].text = ElhazData.userDataRenewal.data.piece1.ToString();		
		pieceCountList[1].text = ElhazData.userDataRenewal.data.piece2.ToString();		
		pieceCountList[2].text = ElhazData.userDataRenewal.data.piece3.ToString();		
		pieceCountList[3].text = ElhazData.userDataRenewal.data.piece4.ToString();		
		pieceCountList[4].text = ElhazData.userDataRenewal.data.piece5.ToString();		
		pieceCountList[5].text = ElhazData.userDataRenewal.data.piece6.ToString();		
		
		StartCoroutine(PieceSelect(currentSelectPieceIndex));
	}

	private IEnumerator PvpMatchListRefresh(){
		Function.RemoveChilds(pvpMatchList);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		// Reset before the request, so the rows built below come only from this request's reply.
		ElhazData.battlePvpUserList = new List<Packet2.UserData>();		
		// A positive piece asks for category 3 filtered by piece_index, while piece 0 asks for
		// category 1 with no filter.
		if(currentSelectPieceIndex > 0)
		{
			yield return StartCoroutine(ClientManager.Instance.http.Request("/BattlePvpUserList").AddParam("category_index", "3").AddParam("piece_index", currentSelectPieceIndex.ToString()).DoPostVoidFunction(
			(json) => {			
				ElhazData.battlePvpUserList = Function.JsonDeserializeList<Packet2.UserData>(json);					
			})
			);
		}
		else
		{
			yield return StartCoroutine(ClientManager.Instance.http.Request("/BattlePvpUserList").AddParam("category_index", "1").DoPostVoidFunction(
			(json) => {					
				ElhazData.battlePvpUserList = Function.JsonDeserializeList<Packet2.UserData>(json);				
			})
			);
		}		
		
		yield return StartCoroutine(SetPvpMatchList(ElhazData.battlePvpUserList));		
			
		ClientManager.Instance.DestroyCommonLoading();
	}
	
	private IEnumerator SetPvpMatchList(List<Packet2.UserData> battlePvpUserList){
		int count = 0;
		// The grid is hidden while rows are added and repositioned once at the end.
		pvpMatchList.SetActive(false);
		for(int i = 0; i < battlePvpUserList.Count; i++){
			// Declared inside the loop, so each callback captures its own user.
			Packet2.UserData battlePvpUserData = battlePvpUserList[i];
			
			yield return StartCoroutine(ClientManager.Instance.http.Request("/TeamList").
					AddParam("user_index",battlePvpUserData.user_index.ToString()).
					AddParam("team_index", 3.ToString()). //battle 3 - 방어
					DoPostVoidFunction(
						(json) =>{
							List<Packet2.TeamData> Teamlist = Function.JsonDeserializeList<Packet2.TeamData>(json);
							
							GameObject o = Instantiate(uiListItemPvp) as GameObject;
							Function.AttachChild(pvpMatchList, o ,false);
							ListItemPvp pvpListItem = o.GetComponent<ListItemPvp>();
							pvpListItem.manager = this;						
							pvpListItem.battlePvpUserData = battlePvpUserData;												
							
							// count rises only inside the success callback, so the loop stops
							// after three built rows rather than three requests. For example, five
							// candidates that all answer produce rows for the first three only.
							count++;
					})
			);			
			
			if(count >= 3) break;
		}
		pvpMatchList.SetActive(true);
		pvpMatchList.GetComponent<UIGrid>().Reposition();		
	}
	
	public IEnumerator SelectPvpMatch(Packet2.UserData userData)
	{			
		ElhazData.battlePvpUserData = userData;
		ElhazData.wishPieceIndex = currentSelectPieceIndex;
		// Destroy has to wait for SetPieceSelect, because coroutines started on this component
		// stop when its GameObject is destroyed.
		yield return StartCoroutine(manager.SetPieceSelect(ElhazData.wishPieceIndex));
		Destroy(this.gameObject);	
	}
	
	private void ShowPieceSelect()
	{				
		// A non-empty collection complete_time blocks choosing a piece and offers YesEvent
		// instead, which opens the collection and closes this popup.
		if(!string.IsNullOrEmpty(ElhazData.collectionData.complete_time))
		{
			GameObject CWindow = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupConfirmWindow"); 
			GameObject obj = Instantiate(CWindow) as GameObject;
			Function.AttachChild(CityManager.Instance.uiPopup, obj);
			PopupConfirmWindow config = obj.GetComponent<PopupConfirmWindow>();		
			config.Init("RELIC_BOX", true, false, true);
			config.SetTitle(LocalizeManager.Instance.GetSystemString("CAN_NOT_SELECT_BOOTY"));
			config.text = LocalizeManager.Instance.GetSystemString("OBTAINED_RELIC_ATTACK04");
			config.headline = LocalizeManager.Instance.GetSystemString("CAN_NOT_SELECT_BOOTY_HEADLINE");	
			config.ButtonYesFunc = YesEvent;				
		}
		else
			popupPieceSelect.SetActive(true);
	}
	
	private IEnumerator YesEvent()
	{
		CityManager.Instance.Collection();
		Destroy(this.gameObject);
		yield break;
	}
		
	private void ClosePieceSelect()
	{
		popupPieceSelect.SetActive(false);
	}
	
	public IEnumerator PieceSelect(GameObject listItem)
	{		
		// The 16th character of the item's name is read as a digit, so names need at least 16
		// characters with a digit there. Values 7 to 9 fall back to piece 0, and for example a '3'
		// there selects piece 3.
		int pieceIndex = System.Convert.ToInt32(listItem.name.Substring(15, 1));
		if(pieceIndex > 6)
		{
			pieceIndex = 0;
		}		
		yield return StartCoroutine(PieceSelect(pieceIndex));
		ClosePieceSelect();
	}
	
	public IEnumerator PieceSelect(int pieceIndex)
	{
		currentSelectPieceIndex = pieceIndex;
		int itemIndex = 0;
		// Piece 0 uses item icon 1 and piece n uses icon 20 + n, so piece 4 shows icon 24.
		if(pieceIndex == 0)
		{
			itemIndex = 1; //무지개
		}
		else {			
			itemIndex = 20 + pieceIndex;
		}
		selectPiece.mainTexture = ElhazData.itemIcon[itemIndex] as Texture;		
		
		yield return StartCoroutine(PvpMatchListRefresh());
	}
	
	private void Close()
	{
		Destroy(this.gameObject);
	}
}
