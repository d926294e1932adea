/*
 * Each frame, resizes the background to the label's scaled size plus 60 across and 104 down.
 */
using UnityEngine;

public class CityToolTip : MonoBehaviour {
	public Transform background;
	public UILabel text;

	void Update () {
		background.localScale = new Vector3(
			60 + text.transform.localScale.x * text.relativeSize.x,
			104 + text.transform.localScale.y * text.relativeSize.y,
			1
		);
	}
}
