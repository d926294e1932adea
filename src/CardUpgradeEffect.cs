/*
 * Shows one or two name and texture pairs; each field is null-checked, so a prefab may leave any
 * of them unassigned.
 */
using UnityEngine;

public class CardUpgradeEffect : MonoBehaviour {
    public UILabel name_1 = null;
    public UILabel name_2 = null;
    public UITexture uiTexture_1 = null;
    public UITexture uiTexture_2 = null;

    public void SetData(string name, Texture texture)
    {
        if (null != name_1)
        {
            name_1.text = name;
        }

        if (null != uiTexture_1)
        {
            uiTexture_1.mainTexture = texture;
            // The texture object is hidden when no texture is given, so a null texture never shows
            // an empty frame.
            uiTexture_1.gameObject.SetActive(null != texture);
        }
    }

    public void SetData(string name_1, Texture texture_1, string name_2, Texture texture_2)
    {
        // Slot 1 is filled by the single-pair overload, so both overloads treat a null texture the
        // same way.
        SetData(name_1, texture_1);

        if (null != this.name_2)
        {
            this.name_2.text = name_2;
        }

        if (null != uiTexture_2)
        {
            uiTexture_2.mainTexture = texture_2;
            uiTexture_2.gameObject.SetActive(null != texture_2);
        }
    }

}
