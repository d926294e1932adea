/*
 * Shows an effect through three NGUI widgets assigned in the inspector: a texture, a sprite and a
 * label. Each setter writes to and activates its widget only when given a non-null texture or a
 * non-empty string. None of them deactivates anything, so parts shown earlier stay visible.
 */
using UnityEngine;

public class EffectCommonScript : MonoBehaviour {

	public UITexture effectTexture;
	public UISprite effectSprite;
	public UILabel effectText;

	public void SetEffectTexture(Texture texture)
	{
		if (texture != null)
		{
			effectTexture.mainTexture = texture;
			effectTexture.gameObject.SetActive(true);
		}
	}

	public void SetEffectSprite(string spriteName)
	{
		// spriteName must not be null because Equals is called on it; string.Empty means leave the
		// sprite as it is.
		if (!spriteName.Equals(string.Empty))
		{
			effectSprite.spriteName = spriteName;
			effectSprite.gameObject.SetActive(true);
		}
	}

	public void SetEffectText(string text)
	{
		if (!text.Equals(string.Empty))
		{
			effectText.text = text;
			effectText.gameObject.SetActive(true);
		}
	}

	public void SetEffect(Texture texture, string text)
	{
		if (texture != null)
		{
			effectTexture.mainTexture = texture;
			effectTexture.gameObject.SetActive(true);
		}

		if (!text.Equals(string.Empty))
		{
			effectText.text = text;
			effectText.gameObject.SetActive(true);
		}
	}

	public void SetEffect(string spriteName, string text)
	{
		if (!spriteName.Equals(string.Empty))
		{
			effectSprite.spriteName = spriteName;
			effectSprite.gameObject.SetActive(true);
		}

		if (!text.Equals(string.Empty))
		{
			effectText.text = text;
			effectText.gameObject.SetActive(true);
		}
	}

}
