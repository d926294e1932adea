using UnityEngine;

/// <summary>
/// Object area.
/// </summary>
public class ObjectArea : MonoBehaviour
{
    /// <summary>
    /// The area name.
    /// </summary>
    public GameObject areaName;

    /// <summary>
    /// The area image button.
    /// </summary>
    public GameObject areaImageButton;

    /// <summary>
    /// The map area index.
    /// </summary>
    public int mapAreaIndex;

    /// <summary>
    /// The disable limit level.
    /// </summary>
    public UILabel disableLimitLevel;

    /// <summary>
    /// The easy clear.
    /// </summary>
    public GameObject easyClear;

    /// <summary>
    /// The normal clear.
    /// </summary>
    public GameObject normalClear;

    /// <summary>
    /// The hard clear.
    /// </summary>
    public GameObject hardClear;

    /// <summary>
    /// Gets or sets the index of the map area.
    /// </summary>
    /// <value>The index of the map area.</value>
    public int MapAreaIndex
    {
        get {
            return mapAreaIndex;
        }
        set {
            mapAreaIndex = value;
            areaImageButton.GetComponent<UIImageButton>().isEnabled = true;
            disableLimitLevel.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>

    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        areaImageButton = Function.FindChild(gameObject, "ButtonArea");
        disableLimitLevel = Function.FindChild(gameObject, "LabelLimitLevel").GetComponent<UILabel>();
        areaName = Function.FindChild(gameObject, "Tag");
        easyClear = Function.FindChild(gameObject, "ClearEasy");
        normalClear = Function.FindChild(gameObject, "ClearNormal");
        hardClear = Function.FindChild(gameObject, "ClearHard");

        var areaButton = areaImageButton.AddComponent<UIButtonMessage>();
        areaButton.target = gameObject;
        areaButton.functionName = "AreaInfoDisplay";

        areaImageButton.GetComponent<UIImageButton>().isEnabled = false;
        disableLimitLevel.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Gets or sets a value indicating whether to set area easy clear.
    /// </summary>
    /// <value><c>true</c> if to set area easy clear; otherwise, <c>false</c>.</value>
    public bool SetAreaEasyClear
    {
        set {
            easyClear.SetActive(value);
            normalClear.SetActive(!value);
            hardClear.SetActive(!value);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to set area Normal clear.
    /// </summary>
    /// <value><c>true</c> if to set area Normal clear; otherwise, <c>false</c>.</value>
    public bool SetAreaNormalClear
    {
        set {
            easyClear.SetActive(!value);
            normalClear.SetActive(value);
            hardClear.SetActive(!value);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to set area hard clear.
    /// </summary>
    /// <value><c>true</c> if to set area hard clear; otherwise, <c>false</c>.</value>
    public bool SetAreaHardClear
    {
        set {
            easyClear.SetActive(!value);
            normalClear.SetActive(!value);
            hardClear.SetActive(value);
        }
    }

    /// <summary>
    /// Areas the info display.
    /// </summary>
    private void AreaInfoDisplay()
    {
        PopupSceneManger.Instance.Manager<AdventureMapManager>().AreaInfoDisplay(mapAreaIndex);
    }
}
