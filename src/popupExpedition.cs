/*
 * Name entry popup. The typed name is dropped when CheckNickNameBannedWordsAndSpecialWords returns
 * true; otherwise it goes to the LoginManager given to Init.
 */
using UnityEngine;

public class popupExpedition : MonoBehaviour
{
    public UILabel expeditionName;

	private LoginManager manager;

    public void Init(LoginManager manager)
    {
		this.manager = manager;
    }

	private void SetExpedition()
	{
		if (null != this.manager)
		{
			string expeditionName = this.expeditionName.text;

            if (ClientManager.Instance.CheckNickNameBannedWordsAndSpecialWords(expeditionName)) return;

            this.manager.SetExpedition(expeditionName);
		}
	}
}
