/*
 * Popup that lets a visiting friend support goods. Choosing support runs the support callback and
 * skips the close callback. Closing turns city events back on, runs CloseFunc and destroys the
 * popup; unlike PopupRewardObject, there is no OnDestroy hook here.
 */
using UnityEngine;

public class PopupRewardSupport : MonoBehaviour
{
    public GameObject labelTitle;
    public delegate void ButtonEvent();
    ButtonEvent RewardSupportFunc;
    ButtonEvent CloseFunc;

    public void Init(ButtonEvent RewardSupportFunc, ButtonEvent CloseFunc, BuildingEnum buildingEnum)
    {
        this.RewardSupportFunc = RewardSupportFunc;
        this.CloseFunc = CloseFunc;

        UILabel label = labelTitle.GetComponent<UILabel>();
        label.text = LocalizeManager.Instance.GetUIString(buildingEnum.ToString()) + " " + LocalizeManager.Instance.GetUIString("REWARD_OBJECT");

        CityManager.Instance.eventReceiveEnable = false;
    }

    void RewardSupport()
    {
        if (null != RewardSupportFunc)
        {
            RewardSupportFunc();
        }
        // Cleared so Close does not also run the caller's close handler after support has started.
        CloseFunc = null;
        Close();
    }

    void Close()
    {
        CityManager.Instance.eventReceiveEnable = true;
        if (null != CloseFunc)
        {
            CloseFunc();
        }
        Destroy(this.gameObject);
    }
}
