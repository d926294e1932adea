/*
 * Shows another player's name, friend counts, guild text and a downloaded thumbnail in a popup.
 * userData must be assigned before userInfoDisplay is called. GotoCity opens that player's city,
 * and Close re-enables city input, shows the parent object again and destroys the popup a frame
 * later.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

#region

using Packet2;

#endregion

public class PopupUserInfo : MonoBehaviour
{
    public UserData userData;
    public UILabel userName;
    public UILabel guild;
    public UILabel friendCount;
    public UILabel friendMaxCount;
    public GameObject userThumbnail;
    public GameObject parentObject;

    public void userInfoDisplay()
    {
        if (userData != null)
        {
            userName.text = userData.name;
            friendCount.text = userData.friend_count.ToString();
            friendMaxCount.text = userData.max_friend_count.ToString();
            // The guild label always shows the localized NON-PARTICIPATION text; userData is not
            // read for it.
            guild.text = LocalizeManager.Instance.GetSystemString("NON-PARTICIPATION");
            StartCoroutine(SetUserThumbnail());
        }
    }

    private IEnumerator SetUserThumbnail()
    {
        string name = "Thumbnail_" + userData.thumbnail;
        // Waits for the download before reading it; if no texture comes back, the current one is
        // kept.
        yield return StartCoroutine(Download.Instance.LoadData(name));
        Texture thumbnail = Download.Instance.GetData(name) as Texture;

        if (null != thumbnail)
        {
            userThumbnail.GetComponent<UITexture>().mainTexture = thumbnail;
        }
    }

    private void GotoCity()
    {
        // The target user index is written to shared ElhazData before the fade into CityScene.
        ElhazData.otherUserData.data.user_index = userData.user_index;
        FadeInOut.LoadLevel("CityScene", 0.8f, 0.0f, Color.black);
    }

    private IEnumerator Close()
    {
        CityManager.Instance.EventReceive(true);
        if (parentObject != null)
        {
            parentObject.SetActive(true);
        }

        // The popup is destroyed one frame after the parent is shown again.
        yield return null;

        Destroy(gameObject);
    }
}
