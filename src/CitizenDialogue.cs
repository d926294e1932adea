/*
 * Shows a citizen speech bubble. Init resets the panel, fills in icon, name and text, and starts
 * Run. Run measures the labels, plays the in animation and widens the background, then types the
 * text one character per frame. After three seconds it plays the out animation and hides the
 * object. Calling Init again stops the running sequence and starts over.
 */
using System.Collections;

using UnityEngine;

public class CitizenDialogue : MonoBehaviour
{
	/// <summary>
	/// Padding used both for the label margin and twice in the bubble width.
	/// </summary>
	private const int offset = 80;

	[SerializeField]
	private UITexture icon;

	[SerializeField]
	private Transform background;

	[SerializeField]
	private UILabel name;

	[SerializeField]
	private UILabel text;

	private float xScale;

	private bool isInit;

	private IEnumerator runRoutine;

	/// <summary>
	/// Takes the wider scaled label, at least 140 + 80, then adds 30 and 80: a text width of 300
	/// gives 300 + 110 = 410, and short text still gives 330.
	/// </summary>
	private float GetBackgroundSize()
	{
		float width = 0f;

		if (name.relativeSize.x < text.relativeSize.x)
		{
			width = (text.relativeSize.x * text.transform.localScale.x);
		}
		else
		{
			width = (name.relativeSize.x * name.transform.localScale.x);
		}

		float iconSize = 140f;
		int tagWidth = 30;

		return (Mathf.Max(iconSize + offset, width) + tagWidth + offset);
	}

	public void Init(Texture icon, string name, string text)
	{
		isInit = false;

		if (null != runRoutine)
		{
			StopCoroutine(runRoutine);
		}

		// Switching the object off and back on with alpha 0 restarts it hidden.
		gameObject.SetActive(false);
		GetComponent<UIPanel>().alpha = 0f;
		gameObject.SetActive(true);

		this.name.gameObject.SetActive(true);
		this.text.gameObject.SetActive(true);

		if (null != icon)
		{
			this.icon.mainTexture = icon;
		}

		this.icon.transform.localPosition = Vector3.back * 2;
		background.localScale = new Vector3(0, background.localScale.y);
		this.name.text = name;
		this.text.text = text;

		isInit = true;

		runRoutine = Run();
		StartCoroutine(runRoutine);
	}

	private IEnumerator Run()
	{
		if (!isInit)
		{
			yield break;
		}

		// One frame passes before the label sizes are measured.
		yield return null;

		xScale = GetBackgroundSize();

		float namePos = name.transform.localPosition.y;
		float textPos = text.transform.localPosition.y;

		// Left-aligns both labels from the bubble's left edge: a width of 410 puts them at x =
		// -205 + 80 = -125.
		name.transform.localPosition = new Vector3(-(xScale / 2) + offset, namePos, -12f);
		text.transform.localPosition = new Vector3(-(xScale / 2) + offset, textPos, -12f);

		text.gameObject.SetActive(false);
		name.gameObject.SetActive(false);

		GetComponent<UIPanel>().alpha = 1f;
		icon.gameObject.SetActive(true);
		animation.Play("UICitizenDialogue_In");
		
		while (animation.isPlaying)
		{
			yield return null;
		}

		float tempScal = 0;

		while (!tempScal.Equals(xScale))
		{
			// The background grows by xScale * 5 per second, so it opens in about 0.2 s at any
			// width; the clamp makes tempScal reach xScale exactly, which ends the loop.
			tempScal += xScale * Time.deltaTime * 5f;
			tempScal = Mathf.Clamp(tempScal, 0f, xScale);
			background.localScale = new Vector3(tempScal, background.localScale.y);
			icon.transform.localPosition = Vector3.left * (tempScal / 2);

			yield return null;
		}

		string textString = text.text;
		text.text = string.Empty;
		name.gameObject.SetActive(true);
		text.gameObject.SetActive(true);

		bool tagSwitch = false;
		string tag = string.Empty;

		// Text from '[' through ']' is collected and added whole when ']' arrives, so NGUI markup
		// tags never appear half-typed; other characters appear one per frame.
		foreach (char c in textString.ToCharArray())
		{
			if ('['.Equals(c))
			{
				tagSwitch = true;
			}

			if (tagSwitch)
			{
				tag += c;
			}
			else
			{
				text.text += c;

				// Releasing the mouse shows the full text at once.
				if (Input.GetMouseButtonUp(0))
				{
					text.text = textString;
					break;
				}

				yield return null;
			}

			if (']'.Equals(c))
			{
				tagSwitch = false;
				text.text += tag;
				tag = string.Empty;
			}
		}

		yield return new WaitForSeconds(3f);

		animation.Play("UICitizenDialogue_Out");

		while (animation.isPlaying)
		{
			yield return null;
		}

		gameObject.SetActive(false);
	}
}
