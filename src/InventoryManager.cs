/*
 * Shows the player's inventory and coin, gold and cash, and runs item use. Start loads the
 * prefabs, fills the balances, builds a row for each held item, then shows the popup and sets
 * isInit, which gates UseItem and the navigation handlers. UseItem keeps the chosen item and opens
 * a confirm window whose yes button runs UseItemProcess. That coroutine posts /ItemUse, and on
 * success UseItemSuccess updates ElhazData.inventory and the matching row, then opens one gacha
 * popup per card or equipment reward group. Balances also refresh whenever the observer delivers
 * UserData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CacheModel = Model;

/// <summary>
/// 인벤토리(보관함) Manager
/// </summary>
public class InventoryManager : MonoBehaviour 
{
	public UIDraggablePanel draggablePanel = null;
	
	Object uiListItemInventory;
	Object uiPopupConfirmWindow;

	/// <summary>
	/// Item chosen in UseItem. The request and the success handler read it, and it is cleared once
	/// the request coroutine ends.
	/// </summary>
	Packet2.ItemData itemData;
	public UILabel userCoin = null;
	public UILabel userGold = null;
	public UILabel userCash = null;
	/// <summary>
	/// Rows are keyed by item_index, not user_item_index, so two held entries sharing an item_index
	/// make Add throw in GetItemList.
	/// </summary>
	private Dictionary<int, ListItemPackage> itemObject = new Dictionary<int, ListItemPackage>();

	public bool isInit = false;

	/// <summary>
	/// Copy of the used item's item_index, kept while the request runs so the success handler can
	/// find its row; it is reset to 0 afterwards.
	/// </summary>
	private int tempItemIndex = 0; 
    public GameObject toolTip = null;
	ObserverListener listener = null;

	void Awake()
	{
		// Listener built with the "UserData" key and the UserDataUpdateUI method name. It is added
		// here and removed in OnDestroy, each only when the observer manager exists.
		this.listener = new ObserverListener( gameObject, "UserData", "UserDataUpdateUI" );
        if (null != ObserverManager.Instance)
		    ObserverManager.Instance.AddListner(listener);
	}

	void OnDestroy()
	{
        if (null != ObserverManager.Instance)
		    ObserverManager.Instance.RemoveListner(listener);
	}

	IEnumerator Start()
	{
		//  팝업들 준비
		uiPopupConfirmWindow = Resources.Load("Prefab/UI/Popup/UIPopupConfirmWindow");

		//	리스트 아이템 준비
		uiListItemInventory = Resources.Load("Prefab/UI/ListItem/UIListItemPackage");

		//	유저 정보 초기화
		this.UserDataUpdateUI( ElhazData.userDataRenewal.data );

		//	아이템 정보 초기화
		yield return StartCoroutine( GetItemList() );

        PopupSceneManger.Instance.ViewPopupScene();
        this.isInit = true;
	}

	void UserDataUpdateUI( object obj )
	{
		// Ignores any payload that is not a UserData, so other messages leave the labels as they
		// are.
		if( obj is Packet2.UserData )
		{
			Packet2.UserData data = obj as Packet2.UserData;

            this.userCoin.text = Function.MonetaryUnit(data.coin);
            this.userGold.text = Function.MonetaryUnit(data.gold);
            this.userCash.text = Function.MonetaryUnit(data.cash);
		}
	}

	private IEnumerator GetItemList()
	{
		UIGrid grid = draggablePanel.GetComponentInChildren<UIGrid>();

		int count = 0;
		foreach( Packet2.ItemData itemData in ElhazData.inventory.item.Values )
		{
			// Entries with zero or negative quantity get no row.
			if( 0 < itemData.quantity )
			{
				GameObject listItemInventory = Instantiate(this.uiListItemInventory) as GameObject;
				listItemInventory.name = "item_" + itemData.user_item_index;
				Function.AttachChild( grid.gameObject, listItemInventory );
				
				ListItemPackage listItemPackage = listItemInventory.GetComponent<ListItemPackage>();
				listItemPackage.Init( itemData );

				itemObject.Add( itemData.item_index, listItemPackage );

				count++;
			}
		}

		grid.Reposition();

		draggablePanel.ResetPosition();
		// More than three rows allow horizontal dragging, and three or fewer lock the panel: 4
		// items give Vector3.right, 3 give Vector3.zero.
		draggablePanel.scale = ( (3 < count) ? Vector3.right : Vector3.zero );
		yield return null;
	}

	public void UseItem(Packet2.ItemData itemData)
	{
		// Does nothing until Start has finished building the list.
		if (this.isInit)
        {
            this.itemData = itemData;

            GameObject uiPopupConfirmWindow = Instantiate(this.uiPopupConfirmWindow) as GameObject;
            //    팝업이 붙을 곳에 부모를 붙임
            PopupSceneManger.Instance.AttachChildOnUIPanel(uiPopupConfirmWindow);
            PopupConfirmWindow popupConfirmWindow = uiPopupConfirmWindow.GetComponent<PopupConfirmWindow>();
            popupConfirmWindow.Init("USE", true);

            //	리스트 데이터에 따른 파라미터 변경
            popupConfirmWindow.SetTitle( LocalizeManager.Instance.GetItemString("N" + itemData.item_index) );
            popupConfirmWindow.text = LocalizeManager.Instance.GetSystemString("USE_ITEM_QUESTION");

            popupConfirmWindow.ButtonYesFunc = UseItemProcess;
		}
	}

    private IEnumerator UseItemProcess()
    {
        PopupSceneManger.Instance.EventReceive(false);
        ClientManager.Instance.GetCommonLoading( Function.Find("UIPopup") );

		this.tempItemIndex = itemData.item_index;
        // Waits for the post to finish while the callbacks handle success or failure. Loading and
        // input are restored afterwards in either case.
        yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemUse")
                                                            .AddParam("item_index", itemData.item_index.ToString())
                                                            .DoPost(new Module.Http.Success(UseItemSuccess), new Module.Http.Failure(RequestFailure)));

		this.tempItemIndex = 0;
        ClientManager.Instance.DestroyCommonLoading();
		this.itemData = null; 
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
    }

    private IEnumerator UseItemSuccess(string text)
    {
		Packet2.RewardResult rewardResult = Function.JsonDeserialize<Packet2.RewardResult>( text );

		bool isEmpty = false;
		// 유저 데이터 갱신
		StartCoroutine( DataRequest.Instance.RequestUserData() );

		//	인벤토리 수량 갱신
		if(ElhazData.inventory.item.ContainsKey(itemData.user_item_index) == true )
		{
			if(ElhazData.inventory.item[itemData.user_item_index].quantity == 1)
			{
				ElhazData.inventory.item.Remove(itemData.user_item_index);
				isEmpty = true;
			}
		}

		// 보상 아이템은 사용한 아이템이 다 떨어져도 넣는다 (상자의 카드).
		{
			int count = rewardResult.item.Count;
			for( int index = 0; index < count; index++ )
			{
				ElhazData.inventory.SetInventoryData(rewardResult.item[index]);
			}
		}
		
		//	성벽 체력 갱신
		StartCoroutine(CityManager.Instance.EffectSetListCheckProcess());

		// An emptied item's row is hidden rather than destroyed, and the grid is laid out again.
		// Otherwise the row's quantity is read back from the updated inventory entry.
		if( isEmpty == true )
		{
			if (this.itemObject.ContainsKey(this.tempItemIndex))
				this.itemObject[this.tempItemIndex].gameObject.SetActive(false);

			UIGrid grid = draggablePanel.GetComponentInChildren<UIGrid>();
			grid.Reposition();
		}
		else
			itemObject[itemData.item_index].SetQuantity(ElhazData.inventory.item[itemData.user_item_index].quantity);

		bool isGachaAction = false;
		if (( null != rewardResult ) && ( null != rewardResult.reward ) && ( 0 < rewardResult.reward.Count ))
		{
			Dictionary<ShopCategotyEnum, List<Packet2.RewardData> > rewardList = new Dictionary<ShopCategotyEnum, List<Packet2.RewardData> >();
			List<Packet2.RewardData> card = new List<Packet2.RewardData>();
			List<Packet2.RewardData> equip = new List<Packet2.RewardData>();

			int count = rewardResult.reward.Count;
			for ( int i = 0 ; i < count ; i ++)
			{
				Packet2.RewardData data = rewardResult.reward[i];
				// Each reward's type comes from the item cache. Cards and the four equipment types
				// are grouped, and any other type is left out of the gacha display.
				ItemTypeEnum itemType = (ItemTypeEnum) Cache.Item.GetData(data.index).item_type_index;

				switch ( itemType )
				{
				case ItemTypeEnum.CARD :
					card.Add( data );
					break;
				case ItemTypeEnum.WEAPON :
				case ItemTypeEnum.ARMOR :
				case ItemTypeEnum.TABARD :
				case ItemTypeEnum.ELEMENTAL :
					equip.Add( data );
					break;
				}
			}

			if( 0 < card.Count )
				rewardList.Add( ShopCategotyEnum.CARD, card );
			if( 0 < equip.Count )
				rewardList.Add( ShopCategotyEnum.EQUIP, equip );

			//Gacha 아이템상점 리스트 갱신
			StartCoroutine(ClientManager.Instance.http.Request("/ShopItemList")
				.DoPostVoidFunction((string json) => 
				                 {
					ElhazData.shopItemList = Function.JsonDeserializeList<Packet2.ShopItemData>(json);
				} ));

			foreach (ShopCategotyEnum key in rewardList.Keys)
			{
				GameObject gacha = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupGacha")) as GameObject;
				Function.AttachChild(CityManager.Instance.uiPopup, gacha );

				// Each group's gacha popup is awaited before the next one opens; the flag passed
				// is true only for the card group.
				yield return StartCoroutine( gacha.GetComponent<CardDrawManager>().RunGacha(rewardList[key], key.Equals(ShopCategotyEnum.CARD)));
			}

			isGachaAction = (0 < rewardList.Count);
		}

        // The plain "used" message appears only when no gacha ran, including when every reward was
        // of a type that is not grouped.
        if (false == isGachaAction)
             PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("USED_ITEM") /*"아이템 하나를 사용하였습니다."*/);

		yield return 0;
		draggablePanel.ResetPosition();
		// This check counts every inventory entry, not only those with positive quantity as
		// GetItemList does.
		draggablePanel.scale = ( (3 < ElhazData.inventory.item.Count)? Vector3.right : Vector3.zero );
    }

    private IEnumerator RequestFailure(string text, Packet2.Result result)
    {
        // 서버의 reason을 갖고 Localize에서 검색 후 알림 반환.
        PopupSceneManger.Instance.SystemErrorMessageOnUIPanel( LocalizeManager.Instance.GetServerSystemString(result.reason) );
        yield break;
    }

	private IEnumerator Option()
	{
		CityManager.Instance.Option();
		yield break;
	}

	private void Message()
	{
		if (this.isInit)
			CityManager.Instance.Message();
	}

	private void Shop()
	{
		if(isInit)	CityManager.Instance.Shop();
	}

	private void GoldCharge()
	{
		if(this.isInit) CityManager.Instance.Shop(3);
    }

	private void CashCharge()
	{
		if(this.isInit) CityManager.Instance.Shop(4);
    }

    private IEnumerator Help()
    {
        yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.INVENTORY));
    }

	private void Exit()
	{
		if (this.isInit) PopupSceneManger.Instance.CloseScene();
	}

    private void ProgressBarTooltip()
    {
        if (toolTip)
            CityManager.Instance.ProgressBarTooltip(toolTip);
    }
}
