/*
 * Confirmation popup for equipping or removing equipment. Init fills the three labels and
 * SetChargeData reveals the cost row. Each button disables its collider, runs its optional event
 * to completion and then destroys the popup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 장비 장착 / 회수 확인 (Prefab/UI/Popup/UIPopupEquipmentConfirm)
/// </summary>
public class PopupEquipmentConfirm : MonoBehaviour
{
    public delegate IEnumerator ButtonEvent();
    public ButtonEvent ExecuteEvent = null;
    public ButtonEvent CancleEvent = null;

    public UILabel labelTitle;
    public UILabel labelWarning;
    public UILabel labelCheckText;

    /// <summary>
    /// 비용 (회수할 때만 표시)
    /// </summary>
    public GameObject charge;
    public UILabel labelChargeValue;
    public UILabel labelChargeText;

    public GameObject buttonYes;
    public GameObject buttonNo;

    void Awake()
    {
        // The cost row starts hidden, so it appears only if SetChargeData is called.
        charge.SetActive(false);
    }

    public void Init(string title, string warning, string checkText)
    {
        labelTitle.text = title;
        labelWarning.text = warning;
        labelCheckText.text = checkText;
    }

    public void SetChargeData(string value, string text)
    {
        charge.SetActive(true);
        labelChargeValue.text = value;
        labelChargeText.text = text;
    }

    IEnumerator YesButton()
    {
        buttonYes.collider.enabled = false;
        if (ExecuteEvent != null)
        {
            yield return StartCoroutine(ExecuteEvent());
        }
        Destroy(gameObject);
    }

    IEnumerator NoButton()
    {
        buttonNo.collider.enabled = false;
        // A No tap waits for CancleEvent, if set, before closing, just as Yes waits for
        // ExecuteEvent.
        if (CancleEvent != null)
        {
            yield return StartCoroutine(CancleEvent());
        }
        Destroy(gameObject);
    }
}
