/*
 * Lets the player pick one of seven city buildings to place at a chosen position. Start maps each
 * building kind to its list item and fills the items from the city's building list.
 * ExecuteBuilding hands the choice to the city manager and closes the popup. City event receiving
 * stays off from Start until Close turns it back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupBuildingSelect : MonoBehaviour {

	public GameObject			selectedPosition;

	public UILabel				cityDevelopMark;
	public UILabel				cityDevelopValue;


	/// <summary>
	/// Keyed by the int value of a building kind and holding that kind's list item, so the
	/// building_index in city data can look up its item directly.
	/// </summary>
	private Dictionary<int, GameObject> buildingSelectList = new Dictionary<int, GameObject>();


	void Start () {
		CityManager.Instance.eventReceiveEnable = false;

		cityDevelopMark.text = LocalizeManager.Instance.GetUIString("CITY_DEVELOP_PROGRESS") + " :";
		cityDevelopValue.text = ElhazData.userDataRenewal.data.city_score.ToString();

		// Child item numbers do not follow the key order; for example ATTACK_POST uses item 2 and
		// DEFENSE_POST uses item 3.
		buildingSelectList.Add((int)BuildingEnum.HUNTER_POST		, Function.FindChild(gameObject, "UIListItemBuildingSelect1"));
		buildingSelectList.Add((int)BuildingEnum.DEFENSE_POST	, Function.FindChild(gameObject, "UIListItemBuildingSelect3"));
		buildingSelectList.Add((int)BuildingEnum.TRAINING_POST		, Function.FindChild(gameObject, "UIListItemBuildingSelect4"));
		buildingSelectList.Add((int)BuildingEnum.ATTACK_POST, Function.FindChild(gameObject, "UIListItemBuildingSelect2"));
		buildingSelectList.Add((int)BuildingEnum.CHURCH		, Function.FindChild(gameObject, "UIListItemBuildingSelect5"));
		buildingSelectList.Add((int)BuildingEnum.MARKETPLACE	, Function.FindChild(gameObject, "UIListItemBuildingSelect6"));
		buildingSelectList.Add((int)BuildingEnum.PUB		, Function.FindChild(gameObject, "UIListItemBuildingSelect7"));

		foreach (Packet2.BuildingData building in CityManager.Instance.cityData.buildingList) {
			// Each building_index in the city data must be one of the seven keys above, or the
			// dictionary lookup throws.
			buildingSelectList[building.building_index].GetComponent<ListItemBuildingSelect>().SetBuildingSelect(building);
		}
	}


	public void ExecuteBuilding(int buildingIndex) {
		CityManager.Instance.SetBuildingPosition(buildingIndex, selectedPosition);
		Close();
	}


	void Close() {
		CityManager.Instance.eventReceiveEnable = true;
		Destroy(gameObject);
	}
}
