/*
 * One friend row for a support request. Init stores the callback and user index and fills in the
 * name, guild and icon, and Request then forwards a check state together with that index.
 */
using UnityEngine;

public class ListItemSupportRequestFriend : MonoBehaviour 
{
    [SerializeField]
    private UILabel userName;
    [SerializeField]
    private UILabel userGuild;
    [SerializeField]
    private UITexture userIcon;

    private bool isInit = false;
    private REQUESTFUNC EventFunc = null;
    private int userIndex = 0;

    public delegate void REQUESTFUNC(bool isCheck, int index);

    public void Init(REQUESTFUNC EventFunc, Packet2.UserData data)
    {
        this.EventFunc = EventFunc;
        userIndex = data.user_index;
		userName.text = data.name;
        // A guild index of 0 or below shows the localized NON-PARTICIPATION string instead of a
        // number.
        userGuild.text = (0 < data.guild_index) ? data.guild_index.ToString() : LocalizeManager.Instance.GetSystemString("NON-PARTICIPATION");
        //for thumbnail image
        if (ElhazData.cardThumbnail.ContainsKey(data.thumbnail))
        {
			userIcon.mainTexture = ElhazData.cardThumbnail[data.thumbnail] as Texture;
        }
        isInit = true;
    }

    private void Request(bool isCheck)
    {
        // Calls before Init, or with a null callback, do nothing.
        if (isInit && EventFunc != null)
        {
            EventFunc(isCheck, userIndex);
        }
    }
}
