/*
 * Scene change behind a full-screen fade. LoadLevel makes a FadeInOut on a new GameObject kept
 * across the load: it covers the screen with the color over fadeOut seconds of game time, loads
 * the scene, uncovers it over fadeIn seconds and then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class FadeInOut : MonoBehaviour
{
	private Texture2D overlay;
	private Color color = Color.black;
	private float alpha = 0f;

	public static void LoadLevel(string scene, float fadeOut, float fadeIn, Color color)
	{
		GameObject go = new GameObject("FadeInOut");
		DontDestroyOnLoad(go);

		FadeInOut fade = go.AddComponent<FadeInOut>();
		fade.color = color;
		fade.StartCoroutine(fade.Fade(scene, fadeOut, fadeIn));
	}

	private IEnumerator Fade(string scene, float fadeOut, float fadeIn)
	{
		// 화면을 덮는다
		float time = 0f;
		while (time < fadeOut)
		{
			alpha = Mathf.Clamp01(time / fadeOut);
			yield return null;
			time += Time.deltaTime;
		}
		alpha = 1f;

		Application.LoadLevel(scene);
		// 씬 교체는 프레임 끝에 일어난다
		yield return null;

		// 화면을 다시 연다
		time = 0f;
		while (time < fadeIn)
		{
			alpha = 1f - Mathf.Clamp01(time / fadeIn);
			yield return null;
			time += Time.deltaTime;
		}
		alpha = 0f;

		Destroy(gameObject);
	}

	void OnGUI()
	{
		if (alpha <= 0f)
			return;

		if (null == overlay)
		{
			overlay = new Texture2D(1, 1);
			overlay.SetPixel(0, 0, Color.white);
			overlay.Apply();
		}

		Color before = GUI.color;
		GUI.depth = -1000;
		GUI.color = new Color(color.r, color.g, color.b, color.a * alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), overlay);
		GUI.color = before;
	}
}
