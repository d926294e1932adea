/*
 * In Awake, swaps this object's UITexture image for the Korean or Japanese logo; for other
 * languages, or a missing texture or component, the image is left as is.
 */
using UnityEngine;

public class LocalLogo : MonoBehaviour
{
	
	void Awake()
	{
		Texture logo = null;
		switch (LocalizeManager.Instance.Language)
		{
		case LocalLanguage.Korean:
			logo = Resources.Load<Texture>("Texture/Etc/Logo/bi_elhaz_k");
			break;
		case LocalLanguage.Japanese:
			logo = Resources.Load<Texture>("Texture/Etc/Logo/bi_elhaz_j");
			break;
		}
		UITexture uiTexture = GetComponent<UITexture>();
		if (null != logo && null != uiTexture)
		{
			uiTexture.mainTexture = logo;
		}
	}
}
