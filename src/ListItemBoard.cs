/*
 * Fills one message-board row from a talk record and lets its speaker or the city's owner remove
 * it. Initialize must run first, because it stores the record that SetImage, ShowUserInfo and
 * TalkRemove read, sizes the bubble sprites to the wrapped text and tints them by author.
 */
using UnityEngine;
using System.Collections;

public class ListItemBoard : MonoBehaviour
{
	public UILabel userName;
	public UILabel userText;
	public UILabel writeTime;
	public UITexture userThumbnail;
	public GameObject backgroundImange;
	public GameObject textBackgroundImange;
	public GameObject removeButton;
	public Packet2.TalkData talkData = new Packet2.TalkData();

	public void Initialize(Packet2.TalkData talkData, bool isRemove){
		this.talkData = talkData;
		// StartCoroutine runs SetImage up to its first yield at once, so the thumbnail is assigned
		// before the rest of this method; a lookup that is not a Texture leaves the old one in
		// place.
		StartCoroutine(SetImage());

		Vector3 textScale = textBackgroundImange.transform.localScale;
		Vector3 backgroundScale = backgroundImange.transform.localScale;

		// With the remove button shown, the text width and its bubble both narrow by 220 to make
		// room for it.
		if (isRemove){
			removeButton.SetActive(true);
			userText.lineWidth = 730;
			textScale.x = 775f;
		}else{
			removeButton.SetActive(false);
			userText.lineWidth = 950;
			textScale.x = 995f;
		}

		userName.text = talkData.name;
		userText.text = talkData.text;
		writeTime.text = talkData.register_time.Substring(0, 19);

		// Bubbles grow only past two lines: at a relative height of 3 the text sprite becomes 135
		// tall and the row background 235.
		if (userText.GetComponent<UILabel>().relativeSize.y > 2f){
			textScale.y = userText.GetComponent<UILabel>().relativeSize.y * 45f;
			backgroundScale.y = userText.GetComponent<UILabel>().relativeSize.y * 45f + 100f;
		}

		textBackgroundImange.transform.localScale = textScale;
		backgroundImange.transform.localScale = backgroundScale;

		// A user who is also the city owner gets the first colour, since their own check comes
		// first.
		if (ElhazData.userDataRenewal.data.user_index.Equals(talkData.say_user_index)){
			textBackgroundImange.GetComponent<UISprite>().color = new Color(0.4f, 0.35f, 0.6f);
		}else if (CityManager.Instance.cityData.userIndex.Equals(talkData.say_user_index)){
			textBackgroundImange.GetComponent<UISprite>().color = new Color(0.6f, 0.34f, 0.4f);
		}else{
			textBackgroundImange.GetComponent<UISprite>().color = new Color(0.15f, 0.5f, 0.6f);
		}
	}

	private IEnumerator SetImage(){
		Texture texture = ElhazData.cardThumbnail[talkData.thumbnail] as Texture;
		if (texture != null){
			userThumbnail.mainTexture = texture;
		}
		yield break;
	}

	private void ShowUserInfo(){
		PopupSceneManger.Instance.Manager<MessageManager>().ShowUserInfo(talkData.say_user_index);
	}

	private void TalkRemove(){
		if (ElhazData.userDataRenewal.data.user_index.Equals(talkData.say_user_index) || ElhazData.userDataRenewal.data.user_index.Equals(CityManager.Instance.cityData.userIndex)){
			PopupSceneManger.Instance.Manager<MessageManager>().BoardRemove(talkData.user_talk_index);
		}
	}
}
