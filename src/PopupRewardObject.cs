/*
 * Popup offering recovery or destruction of expired goods. Init stores the three callbacks, titles
 * the popup with the localized building name and turns off city event reception. Recovery and
 * Expire run their callback and clear CloseFunc before closing, so the close callback does not
 * also fire. Close turns events back on and destroys the popup. OnDestroy calls any CloseFunc
 * still set, and swallows its exceptions, so destroying the popup another way still lets the
 * caller turn its collider back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupRewardObject : MonoBehaviour
{
    public GameObject labelTitle;
    public delegate void ButtonEvent();
    ButtonEvent RecoveryFunc;
    ButtonEvent DestructionFunc;
    ButtonEvent CloseFunc;
    BuildingEnum buildingEnum;
    int seed;

    public void OnDestroy()
    {
        try
        {
            if (CloseFunc != null)
                CloseFunc();

        }
        catch { }
    }

    public void Init(BuildingEnum buildingEnum, ButtonEvent RecoveryFunc, ButtonEvent DestructionFunc, ButtonEvent CloseFunc, int seed)
    {
        this.RecoveryFunc = RecoveryFunc;
        this.DestructionFunc = DestructionFunc;
        this.CloseFunc = CloseFunc;
        this.buildingEnum = buildingEnum;
        this.seed = seed;

        UILabel label = labelTitle.GetComponent<UILabel>();
        label.text = LocalizeManager.Instance.GetUIString(buildingEnum.ToString()) + " " + LocalizeManager.Instance.GetUIString("REWARD_OBJECT");

        CityManager.Instance.eventReceiveEnable = false;
    }
    void Recovery()
    {
        if (null != RecoveryFunc)
        {
            RecoveryFunc();
        }
        CloseFunc = null;
        Close();
    }
    void Expire()
    {
        if (null != DestructionFunc)
        {
            DestructionFunc();
        }
        CloseFunc = null;
        Close();
    }


    /// <summary>
    /// Turns city events off and opens the friend list popup with this building, seed and popup
    /// object.
    /// </summary>
    IEnumerator RecoveryRequest()
    {
        CityManager.Instance.EventReceive(false);

        CityManager.Instance.OnSupportRequestFriendListPopup().Init(buildingEnum, seed, this.gameObject);
        
        yield break;
    }
    void Close()
    {
        CityManager.Instance.EventReceive(true);
        if (null != CloseFunc)
        {
            CloseFunc();
            // Cleared after the call so the OnDestroy triggered by Destroy below does not run it a
            // second time.
            CloseFunc = null;
        }
        Destroy(this.gameObject);
    }
}
