/*
 * Drives a building action popup that offers support, restoration or a restoration request for one
 * building. Init records the building, labels it and chooses which buttons to show; the button
 * handlers then either call CityManager directly or post to the server through the shared http
 * client. Most paths turn city input off while they run and turn it back on in Close or on
 * failure, and the popup destroys itself once its action is handed off.
 */
using UnityEngine;
using System.Collections;
using Module;
using Packet;
using Model;

public class BuildingSupportRestoration : MonoBehaviour
{
	private BuildingEnum buildingEnum;
	
	public Localizer labelBuildingName;
	public UIGrid grid;
	
	public GameObject ButtonSupport;
	public GameObject ButtonRestoration;
	public GameObject ButtonRequest;
	
	private Object uiPopupSocialConfirmWindow;
	
	private void Awake()
	{
		ButtonSupport.SetActive(false);
		ButtonRestoration.SetActive(false);
		ButtonRequest.SetActive(false);
		
		uiPopupSocialConfirmWindow = Resources.Load("Prefab/UI/Popup/UIPopupSocialConfirmWindow");
	}
	
	/// <summary>
	/// Type 1 shows only the support button; type 2 shows restore and request and fills in the
	/// repair item icon and cost for the building's current level. Any other type leaves every
	/// button hidden.
	/// </summary>
	public void Init(BuildingEnum buildingEnum, int type)
	{
		this.buildingEnum = buildingEnum;
		labelBuildingName.Key = buildingEnum.ToString();
		switch(type)
		{
			case 1:
				ButtonSupport.SetActive(true);
				break;
			case 2:
				ButtonRestoration.SetActive(true);
				ButtonRequest.SetActive(true);
				// Looked up by building index and its current level, so the cost shown matches the
				// level the building is at now.
				BuildingLevelData buildingLevelData = Cache.BuildingLevel.GetData((int)buildingEnum, CityManager.Instance.cityData.GetBuildingData((int)buildingEnum).level);
				if(buildingLevelData != null)
				{
					GameObject icon = Function.FindChild(ButtonRestoration, "Icon");
					if(icon)
					{
						UITexture labelIcon = icon.GetComponent<UITexture>();
						if(labelIcon != null)
						{
							if(ElhazData.itemIcon.ContainsKey(buildingLevelData.repair_item_index))
							{
								labelIcon.mainTexture = ElhazData.itemIcon[buildingLevelData.repair_item_index] as Texture;
							}
						}
					}
					GameObject oLabel = Function.FindChild(ButtonRestoration, "LabelCharge");
					if(oLabel)
					{
						UILabel labelCost = oLabel.GetComponent<UILabel>();
						if(labelCost != null)
						{
							labelCost.text = buildingLevelData.repair_quantity.ToString();
						}
					}
				}
				break;
		}
		// Rearranges the grid after buttons are toggled, so only the visible ones take up slots.
		grid.Reposition();
		
		CityManager.Instance.eventReceiveEnable = false;
	}
	
	private void SupportList()
	{
		CityManager.Instance.SupportList((int)buildingEnum);
		Destroy(gameObject);
	}
	
	private void Support()
	{
		CityManager.Instance.EventReceive(false);
		
		// With social points above zero the support goes ahead; at zero or below, a confirm window
		// is shown instead, with ChargeSocialPoint as its callback.
		if(ElhazData.userDataRenewal.data.sp > 0)
		{
			StartCoroutine(SupportProcess());
		}
		else
		{
			PopupSceneManger.Instance.EventReceiveOnly2DActive();
			GameObject go = (GameObject)Instantiate(uiPopupSocialConfirmWindow);
			Function.AttachChild(CityManager.Instance.uiPopup, go, false);
			PopupSocialConfirmWindow socialConfirm = go.GetComponent<PopupSocialConfirmWindow>();
			socialConfirm.Init(1, 5, ChargeSocialPoint);
		}
	}
	
	private IEnumerator ChargeSocialPoint()
	{
		CityManager.Instance.EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		// Posts a purchase of the fixed shop item and waits for the reply; ChargeSuccess or
		// ChargeSocialPointFailure then clears the loading indicator.
		yield return StartCoroutine(ClientManager.Instance.http
			.Request("/ItemBuy")
			.AddParam("shop_item_index", "49")
			.DoPost(ChargeSuccess, ChargeSocialPointFailure));
	}
	
	private IEnumerator ChargeSocialPointFailure(string text, Packet2.Result result)
	{
		ClientManager.Instance.DestroyCommonLoading();
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		yield break;
	}
	
	private IEnumerator ChargeSuccess(string text)
	{
		// The user data refresh is started but not waited for, so the loading indicator and input
		// are restored before it finishes.
		StartCoroutine(DataRequest.Instance.RequestUserData());
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		yield break;
	}
	
	private IEnumerator SupportProcess()
	{
		CityManager.Instance.BuildingSupport((int)buildingEnum);
		Destroy(gameObject);
		yield break;
	}
	
	private IEnumerator Restoration()
	{
		CityManager.Instance.EventReceive(false);
		
		// The popup is destroyed only after the request and its callback have run, whether it
		// succeeded or failed.
		yield return StartCoroutine(ClientManager.Instance.http
			.Request("/BuildingRestore")
			.AddParam("building_index", ((int)buildingEnum).ToString())
			.DoPost( Success , Failure ));
		
		Destroy(gameObject);
	}
	
	private IEnumerator Success(string text)
	{
		CityManager.Instance.RestorationSuccess((int)buildingEnum);
		yield break;
	}

	
	private IEnumerator Failure( string text, Packet2.Result result )
	{
		ClientManager.Instance.DestroyCommonLoading();
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		// On failure city input is turned back on, since Restoration turned it off before posting.
		CityManager.Instance.EventReceive(true);
		yield break;
	}
	
	private void RestorationRequest()
	{
		CityManager.Instance.EventReceive(false);
		
		CityManager.Instance.OnSupportRequestFriendListPopup().Init(buildingEnum, gameObject);
	}
	
	private void Close()
	{
		CityManager.Instance.EventReceive(true);
		Destroy(gameObject);
	}
}
