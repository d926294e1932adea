/*
 * Lays out an error label beside its icon on enable: the label starts at half the icon's width,
 * then the icon's right edge goes 30 units left of the label's left edge.
 */
using UnityEngine;

public class PopupErrorMesage : MonoBehaviour {
	[SerializeField] private Localizer text;
	[SerializeField] private UITexture  texture;

	public void SetString(string text) { this.text.Key = text; }
	
	void OnEnable() {
		float halfSize = texture.transform.localScale.x / 2f;
		
		text.UILabel.pivot = UIWidget.Pivot.Center;
		text.transform.localPosition = new Vector3(halfSize, 0f, -12f);
		text.UILabel.pivot = UIWidget.Pivot.Left;
		
		float subSize = text.transform.localPosition.x - 30f;
		
		texture.pivot = UIWidget.Pivot.Right;
		texture.transform.localPosition = new Vector3(subSize, 0f, -2f);
	}
}
