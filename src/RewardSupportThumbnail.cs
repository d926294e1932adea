/*
 * Thumbnail for a user who supported goods. When clicking is enabled, it loads that user's data
 * from /userData behind a loading indicator and opens a user info popup with it. Init decides
 * whether the collider can be clicked.
 */
using UnityEngine;
public class RewardSupportThumbnail : MonoBehaviour
{
    public Collider coll;
    long supportUserIndex;
    public void Init(long supportUserIndex)
    {
        this.supportUserIndex = supportUserIndex;

        // Clickable only in the viewer's own city and only for a positive supporter index.
        coll.enabled = (CityManager.Instance.cityData.userIndex.Equals(ElhazData.userDataRenewal.data.user_index) && 0 < supportUserIndex) ? true : false;
    }

    private void GetUserInfo()
    {
        CityManager.Instance.EventReceive (false);
        ClientManager.Instance.GetCommonLoading (CityManager.Instance.uiPopup);
        StartCoroutine( ClientManager.Instance.http.Request ("/userData")
		               .AddParam ("user_index", supportUserIndex.ToString())
		               .DoPostVoidFunction(
			json => {
				// success
				UserInfoUpdateUI(Function.JsonDeserialize<Packet2.UserData>(json));
		}));
    }
    
    private void UserInfoUpdateUI(object obj)
    {
        // The loading indicator is removed and the popup opened only when the response
        // deserialized to UserData.
        if (obj is Packet2.UserData)
        {
			ClientManager.Instance.DestroyCommonLoading();
            CityManager.Instance.uiCamera2d.enabled = true;

            GameObject goMain = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupUserInfo");
            GameObject go = Instantiate(goMain) as GameObject;
            Function.AttachChild(CityManager.Instance.uiPopup, go);

            PopupUserInfo systemPopup = go.GetComponent<PopupUserInfo>();
            systemPopup.userData = obj as Packet2.UserData;
            systemPopup.userInfoDisplay();
        }
    }
}
