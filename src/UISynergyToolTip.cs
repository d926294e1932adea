/*
 * Synergy tooltip that shows a name and description, sizes its background to the text, and mirrors
 * itself for enemy units. Awake saves the default scale and pivots so SetPosition can reset them
 * before applying the enemy mirror. Layout happens only in OnEnable, so SetData should be called
 * before the tooltip is activated. Update hides the tooltip once its animation stops playing.
 */
using UnityEngine;

public class UISynergyToolTip : MonoBehaviour {
	public Transform background;
	public UILabel name;
	public UILabel contents;
	
	ForcesEnum forces = ForcesEnum.ALLY;
	
	Color color1 = new Color(0.930f,0.730f,0.098f);
	Color color2 = new Color(0.84f,0.84f,0.83f);
	
	Vector3 defaultScale;
	UIWidget.Pivot namePivot;
	UIWidget.Pivot contentsPivot;
	
	void Awake()
	{
		defaultScale = transform.localScale;
		namePivot = name.pivot;
		contentsPivot = contents.pivot;
	}
	
	void OnEnable()
	{
		SetPosition();
	}
	
	public void SetData(string name , string contents, ForcesEnum forces)
	{
		this.name.text = name;
		this.contents.text = contents;
		this.name.color = color1;
		this.contents.color = color2;
		this.forces = forces;
	}
	
	/// <summary>
	/// Rewinds a running animation to the start instead of starting a second play.
	/// </summary>
	public void IsPlay()
	{
		if(animation.isPlaying)
			animation.Rewind();
		else
			animation.Play();
	}
	
	void SetPosition()
	{
		float sizeX = Mathf.Max(contents.relativeSize.x , name.relativeSize.x);
		// Width is the larger text width times the label scale plus a margin of 36, e.g. relative
		// size 10 at scale 20 gives 236.
		float width = sizeX * contents.transform.localScale.x + 36;
		
		background.localScale = new Vector2(width, 86);
		
		background.localEulerAngles = Vector3.zero;
		
		// Scale and pivots are reset first so an ally tooltip shown after an enemy one is not left
		// mirrored.
		transform.localScale = defaultScale;
		name.pivot = namePivot;
		contents.pivot = contentsPivot;
		
		int num = 1;
		if(forces.Equals(ForcesEnum.ENEMY))
		{
			// Flips the tooltip on x and turns the background half a turn so it opens to the other
			// side; num then moves the labels to the matching side.
			transform.localScale = new Vector3(-1f,1f,1f);
			background.localEulerAngles = Vector3.up * 180f;
			num = -1;
			name.pivot = UIWidget.Pivot.BottomRight;
			contents.pivot = UIWidget.Pivot.BottomRight;
		}
		
		name.transform.localPosition = new Vector3(num * 18.0f, -38.0f, -12f);
		contents.transform.localPosition = new Vector3(num * 18.0f, -74.0f, -12f);
	}
	
	void Update()
	{
		if(!animation.isPlaying)
			gameObject.SetActive(false);
	}
}
