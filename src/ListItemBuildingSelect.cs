/*
 * Sets up one building choice row and shows the building's price. A building whose position is
 * above 0 is hidden. Otherwise the row is enabled only when the player's gold and city score both
 * meet the cached building's price and required score. StartBuild passes the stored building_index
 * to the owning popup.
 */
using UnityEngine;
using CacheModel = Model;

[AddComponentMenu("ETC/UI/ListItem/ListItemBuildingSelect")]
public class ListItemBuildingSelect : MonoBehaviour
{
    public PopupBuildingSelect popupBuildingSelect = null;
    public GameObject enableBackground = null;
    public GameObject enableCondition = null;
    public GameObject disableBackground = null;
    public GameObject disableCondition = null;
    public GameObject startBuildButton = null;
    public UILabel labelCost = null;

    /// <summary>
    /// Starts as an empty BuildingData, so StartBuild before SetBuildingSelect sends its default
    /// index.
    /// </summary>
    private Packet2.BuildingData buildingData = new Packet2.BuildingData();

    public void SetBuildingSelect(Packet2.BuildingData buildingData)
    {
        this.buildingData = buildingData;

        Model.BuildingData buildModel = Cache.Building.GetData(buildingData.building_index);
        if ( null != buildModel )
        {
            this.labelCost.text = Function.MonetaryUnit(buildModel.price);
        }

        if ( 0 < buildingData.position )
            gameObject.SetActive(false);
        else
        {
            Model.BuildingData buildingInfo = Cache.Building.GetData(buildingData.building_index);
            // Both checks must pass. With price 500 and required score 50, gold 600 with score 40
            // disables the row, while gold 500 with score 50 enables it.
            if (null != buildingInfo && ElhazData.userDataRenewal.data.gold >= buildingInfo.price && 
                ElhazData.userDataRenewal.data.city_score >= buildingInfo.required_city_score)
            {
                SetEnable();
            }
            else
            {
                SetDisable();
            }
        }
    }

    /// <summary>
    /// The enabled and disabled states differ only in which background and condition pair shows and
    /// whether the button accepts presses.
    /// </summary>
    private void SetEnable()
    {
        this.enableBackground.SetActive(true);
        this.enableCondition.SetActive(true);
        this.disableBackground.SetActive(false);
        this.disableCondition.SetActive(false);

        this.startBuildButton.GetComponent<UIImageButton>().isEnabled = true;
    }

    private void SetDisable()
    {
        this.enableBackground.SetActive(false);
        this.enableCondition.SetActive(false);
        this.disableBackground.SetActive(true);
        this.disableCondition.SetActive(true);

        this.startBuildButton.GetComponent<UIImageButton>().isEnabled = false;
    }

    private void StartBuild()
    {
        popupBuildingSelect.ExecuteBuilding(this.buildingData.building_index);
    }
}
