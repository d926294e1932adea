/*
 * Confirmation popup for an upgrade, promotion or awakening cost. SetChargeConfirm fills the
 * localized title, question and cost, and both buttons close the popup, yes only after
 * ExecuteEvent has run to completion.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 강화 / 승급 / 각성 비용 확인 (Prefab/UI/Popup/UIPopupCardManagementConfirm)
/// </summary>
public class PopupCardManagementConfirm : MonoBehaviour
{
    public delegate IEnumerator ButtonEvent();
    public ButtonEvent ExecuteEvent = null;

    public Localizer title;
    public Localizer text;
    public UILabel labelCost;

    public GameObject buttonYes;
    public GameObject buttonNo;

    /// <summary>
    /// isCard : 카드(true) / 장비(false)
    /// </summary>
    public void SetChargeConfirm(string cost, CardManagementTypeEnum type, bool isCard)
    {
        // isCard only changes the upgrade question. A type not listed leaves both keys as they
        // were, though the cost label is still set.
        switch (type)
        {
            case CardManagementTypeEnum.CARD_UPGRADE:
                title.Key = "UPGRADE";
                text.Key = isCard ? "CARD_UPGRADE_CHECK_TEXT" : "EQUIP_UPGRADE_CHECK_TEXT";
                break;
            case CardManagementTypeEnum.CARD_PROMOTION:
                title.Key = "PROMOTION";
                text.Key = "CARD_PROMOTION_CHECK_TEXT";
                break;
            case CardManagementTypeEnum.CARD_AWAKE:
                title.Key = "WAKE_UP";
                text.Key = "CARD_AWAKE_CHECK_TEXT";
                break;
        }

        labelCost.text = cost;
    }

    IEnumerator YesButton()
    {
        // Disabling the collider first stops a second tap from starting ExecuteEvent again while
        // it runs.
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
        Destroy(gameObject);
        yield break;
    }
}
