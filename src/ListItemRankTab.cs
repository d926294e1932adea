using UnityEngine;

/// <summary>
/// List item rank tab.
/// </summary>
public class ListItemRankTab : MonoBehaviour
{
    /// <summary>
    /// The manager.
    /// </summary>
    public PopupAreaInfo manager;

    /// <summary>
    /// The clear check box.
    /// </summary>
    public GameObject clearCheckBox;

    /// <summary>
    /// The normal check box.
    /// </summary>
    public GameObject normalCheckBox;

    /// <summary>
    /// The disable check box.
    /// </summary>
    public GameObject disableCheckBox;

    /// <summary>
    /// The star.
    /// </summary>
    public GameObject[] star = new GameObject[3];

    /// <summary>
    /// The able check box.
    /// </summary>
    public UICheckbox ableCheckBox;
    
    /// <summary>
    /// The complete data.
    /// </summary>
    public Packet2.CompleteData completeData;

    /// <summary>
    /// The map area detail data.
    /// </summary>
    public Model.MapAreaDetailData mapAreaDetailData;

    /// <summary>
    /// Sets the rank tab for disable.
    /// </summary>
    public void SetRankTabForDisable()
    {
        clearCheckBox.SetActive(false);
        normalCheckBox.SetActive(false);
        disableCheckBox.SetActive(true);
        ableCheckBox = null;
        for (int i = 0; i < star.Length; ++i)
        {
            star[i].SetActive(false);
        }
    }

    /// <summary>
    /// Sets the rank tab.
    /// </summary>
    public void SetRankTab(Packet2.CompleteData completeData)
    {
        this.completeData = completeData;

        mapAreaDetailData = Cache.MapAreaDetail.GetData(completeData.index);

        SetRankTabForDisable();
        if (null != mapAreaDetailData)
        {
            if (null == completeData.complete_time || string.Empty.Equals(completeData.complete_time))
            {
                clearCheckBox.SetActive(false);
                normalCheckBox.SetActive(true);
                disableCheckBox.SetActive(false);
                ableCheckBox = normalCheckBox.GetComponent<UICheckbox>();
            }
            else
            {
                clearCheckBox.SetActive(true);
                normalCheckBox.SetActive(false);
                disableCheckBox.SetActive(false);
                ableCheckBox = clearCheckBox.GetComponent<UICheckbox>();
            }

            Packet2.CompleteArgsData completeArgsData = Function.JsonDeserialize<Packet2.CompleteArgsData>(completeData.arguments.Trim());
            if (null != completeArgsData)
            {
                for (int i = 0; i < completeArgsData.rating; ++i)
                {
                    star[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Selects the area rank.
    /// </summary>
    private void SelectAreaRank()
    {
        if (null != ableCheckBox)
        {
            if (null != manager.currentAreaMapData &&
                manager.currentAreaMapData.map_area_detail_index == this.mapAreaDetailData.map_area_detail_index)
            {
                ableCheckBox.isChecked = true;
            }

            if (ableCheckBox.isChecked)
            {
                manager.SelectAreaRank(this.mapAreaDetailData.map_area_detail_index);
            }
        }
    }
}
