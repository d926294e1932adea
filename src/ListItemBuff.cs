/*
 * Shows one active buff as an icon with a countdown and a tooltip that gives the buff's name and
 * description. Init supplies the effect data, and Start waits for it, then fills the tooltip and
 * icon and computes the end time again. Update ticks the remaining-time label. Once the buff
 * expires, Update removes it from CityManager's buff list and starts that manager's effect-set
 * check, a single time. A click hides every other buff's tooltip before showing this one.
 */
using System;
using UnityEngine;
using System.Collections;
using Packet2;

public class ListItemBuff : MonoBehaviour
{
	private int effectIndex;
	public GameObject tooltip;
	public UITexture buffIcon;
	private DateTime endTime;
	private bool isInfinite = false;
	private UILabel buffRemainingTime;
	private EffectSetData	effectSetData = null;

	private UILabel buffName;
	private UILabel buffText;
	private Transform textBackground;
	private UIPanel panel;
	
	/// <summary>
	/// Cleared once expiry is handled, so the removal and the check coroutine run only once.
	/// </summary>
	private bool isCheck = true;
	
	// Use this for initialization
	private IEnumerator Start ()
	{
		while (effectSetData == null) {
			yield return null;
		}
		ClientManager.Instance.Log("버프 생성:" + LocalizeManager.Instance.GetEffectString("T" + effectSetData.effect_set_index));

		buffRemainingTime = Function.FindChild (tooltip, "LabelRemainingTime").GetComponent<UILabel> ();
		
		// A total duration of 0 marks a buff with no end; otherwise this end time, counted from
		// when Start runs, replaces the one set in Init.
		if (effectSetData.total_duration_time.Equals (0) == true) {
			isInfinite = true;
		} else {
			endTime = System.DateTime.Now.AddSeconds (effectSetData.total_remaining_time);
		}
		
		SetBackground (LocalizeManager.Instance.GetEffectString ("N" + effectSetData.effect_set_index), LocalizeManager.Instance.GetEffectString ("T" + effectSetData.effect_set_index));
		SetIcon ();
	}
	
	public void Init (EffectSetData effectSetData)
	{
		this.effectSetData = effectSetData;
		effectIndex = effectSetData.effect_set_index;
		
		if (effectSetData.total_duration_time.Equals (0) == true) {
			isInfinite = true;
		} else {
			endTime = System.DateTime.Now.AddSeconds (effectSetData.total_remaining_time);
		}
	}
	
	private void SetIcon ()
	{
		// Icons are looked up by effect set index, and a missing key or a null texture leaves the
		// current icon.
		if (ElhazData.buffIcon.ContainsKey (effectIndex) == true) {
			Texture tmpTexture = ElhazData.buffIcon [effectIndex];
			
			if (null != tmpTexture) {
				buffIcon.GetComponent<UITexture> ().mainTexture = tmpTexture;
			}
		}	
	}

	// Update is called once per frame
	private void Update ()
	{
		DateTime nowTime = System.DateTime.Now;
		
		if (isCheck == true && isInfinite == false) {
			// Allows 0.3 seconds past the end time before the buff counts as expired.
			if (nowTime > endTime.AddSeconds(0.3f))
			{
				isCheck = false;
				CityManager.Instance.buffObjectList.Remove (effectIndex);
				StartCoroutine (CityManager.Instance.EffectSetListCheckProcess ());
				buffRemainingTime.text = "00 : 00 : 00";
			}
			else
			{
				buffRemainingTime.text = Function.GetRemainingTime(nowTime, endTime);
			}
			
		} else if (isCheck == true && isInfinite == true) {
			if (false == buffRemainingTime.text.Equals (string.Empty))
			{
				buffRemainingTime.text = string.Empty;
			}
		}
				 
		if (tooltip.activeSelf == true) {
			if (null != panel && 0 < panel.alpha) {
				if (null != buffName && null != buffText) {
					Vector3 bgVector = textBackground.localScale;
					float textScale = buffText.transform.localScale.x;
					float tmpTextWidth = buffName.relativeSize.x > buffText.relativeSize.x ? buffName.relativeSize.x : buffText.relativeSize.x;
					
					// Width is the wider label times the text scale plus 40, with a minimum of
					// 198: a widest label of 100 at scale 2 gives 240.
					if (tmpTextWidth * textScale <= 158){
						bgVector.x = 198;
					}else{
						bgVector.x = (tmpTextWidth * textScale) + 40;
					}				
					textBackground.localScale = bgVector;
				}
			}
		}
	}
	
	private IEnumerator OnClick ()
	{
		// A click during the show animation rewinds it instead of running the sequence again.
		if (tooltip.animation.isPlaying == true) {
			tooltip.animation.Rewind ();
		} else {
			
			foreach (GameObject buffObject in CityManager.Instance.buffObjectList.Values) {
				buffObject.GetComponent<ListItemBuff> ().tooltip.SetActive (false);
			}
						
			// Waits one frame after hiding all tooltips, this one included, before showing it.
			yield return null;
			
			tooltip.SetActive (true);
			tooltip.animation.Play ();
		}
	}

	private void OnEnable ()
	{
		// The tooltip starts hidden each time the item is enabled.
		tooltip.SetActive (false);
	}

	private void SetBackground (string name, string text)
	{
		buffName = Function.FindChild (tooltip, "LabelName").GetComponent<UILabel> ();
		buffName.text = name;
		
		buffText = Function.FindChild (tooltip, "LabelText").GetComponent<UILabel> ();
		buffText.text = text;
		
		textBackground = Function.FindChild (tooltip, "Background").transform;
		
		panel = tooltip.GetComponent<UIPanel> ();
	}
}
