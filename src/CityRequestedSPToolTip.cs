/*
 * Each frame, sizes a background to fit a text label plus fixed padding of 60 across and 104 down.
 * On the first frame it also pins the text at its top-left and places the title just above it.
 */
using UnityEngine;

public class CityRequestedSPToolTip : MonoBehaviour {
    public Transform background;
    public UILabel title;
    public UILabel text;

    bool isInit = false;

    void Update() {
        // The scale follows the label's rendered size. For example, relative width 10 at scale 16
        // gives 60 + 160 = 220.
        background.localScale = new Vector3(
            60 + text.transform.localScale.x * text.relativeSize.x,
            104 + text.transform.localScale.y * text.relativeSize.y,
            1
        );

        if (!isInit) {
            isInit = true;
            
            text.pivot = UIWidget.Pivot.TopLeft;
            title.pivot = UIWidget.Pivot.BottomLeft;
            // Runs once; the title's bottom-left sits 8 units above the text's top-left anchor.
            title.transform.localPosition = text.transform.localPosition + Vector3.up * 8;
        }
    }
}
