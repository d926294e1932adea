/*
 * Shows a synergy icon and sets up its tooltip from an effect-set index, taken from a GroupData or
 * passed in directly. The icon changes only if the buff icon map has that index. The tooltip texts
 * are effect strings keyed "N" and "T" plus the index.
 */
using UnityEngine;

using Model;

public class ListItemSynergy : MonoBehaviour {
	public UITexture synergyIcon;
	public UISynergyToolTip toolTip;
	
	private GroupData synergyData;

	public void SetSynergy(GroupData synergyData, ForcesEnum forces){
		this.synergyData = synergyData;
		int effect_Index = synergyData.effect_set_index;
		if(ElhazData.buffIcon.ContainsKey(effect_Index)){
			synergyIcon.mainTexture = ElhazData.buffIcon[effect_Index];
		}
		toolTip.SetData(LocalizeManager.Instance.GetEffectString("N"+effect_Index), LocalizeManager.Instance.GetEffectString("T"+effect_Index), forces);
	}
	public void SetSynergy(int effectSetIndex, ForcesEnum forces){
		if(ElhazData.buffIcon.ContainsKey(effectSetIndex)){
			synergyIcon.mainTexture = ElhazData.buffIcon[effectSetIndex];
		}
		toolTip.SetData(LocalizeManager.Instance.GetEffectString("N"+effectSetIndex), LocalizeManager.Instance.GetEffectString("T"+effectSetIndex), forces);
	}
	/// <summary>
	/// 클릭시 툴팁 띄우기, 이전에 열린 툴팁 닫기.
	/// </summary>
	void OnClick(){
		// Hiding the previously recorded tooltip before recording this one keeps only one of these
		// tooltips open at a time.
		if(AdventureManager.Instance.synergyToolTip != null){
			AdventureManager.Instance.synergyToolTip.SetActive(false);
		}
		AdventureManager.Instance.synergyToolTip = this.toolTip.gameObject;
		toolTip.IsPlay();
		toolTip.gameObject.SetActive(true);
	}
}
