/*
 * Text-entry popup opened by MessageManager, either to write a board talk or to change the
 * player's say line. The caller sets noticeBoardType right after creating it; Start uses it to
 * pick the title, and WriteText uses it to pick which MessageManager method gets the text.
 */
using UnityEngine;

public class PopupNoticeBoard : MonoBehaviour
{
	public Localizer labelTitle;
	public UILabel writeText;
	public NoticeBoardType noticeBoardType;

	void Start () 
	{
		switch(noticeBoardType)
		{
			case NoticeBoardType.SAY_MODIFY :
				labelTitle.Key = "USER_COMMENT";
				break;
			case NoticeBoardType.BOARD_ADD :
				labelTitle.Key = "USER_MESSAGE_ADD";
				break;
		}
	}

	void WriteText()
	{
		if(noticeBoardType != NoticeBoardType.NONE)
		{
			if(ClientManager.Instance.CheckBannedWords(writeText.text) == false)
			{
				// Trimmed text must be non-blank and at most 100 characters, though the untrimmed
				// text is sent; text with banned words leaves the popup open with no message.
				if((writeText.text.Trim().Equals(string.Empty) == false) && (writeText.text.Trim().Length <= 100) )
				{
					switch(noticeBoardType)
					{
					case NoticeBoardType.SAY_MODIFY:
						PopupSceneManger.Instance.Manager<MessageManager>().SayModify(writeText.text);
						break;
					case NoticeBoardType.BOARD_ADD : 
						PopupSceneManger.Instance.Manager<MessageManager>().BoardAdd(writeText.text);
						break;
					}
					Close ();
				}
				else
				{
					PopupSceneManger.Instance.SystemErrorMessageOnUIPanel("FILL_OUT_INFOMATION");
				}
			}
		}
		else
		{
			Debug.LogError("NoticeBoardType is NONE!!");
		}
	}
	
	void Close()
	{
		Destroy(gameObject);
	}

}
