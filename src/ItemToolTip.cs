/*
 * Shows a timed tooltip under a given UI object, either as one label or as a name label above a
 * contents label. It sizes its background to the text every frame and closes itself after a fixed
 * delay. Each SetToolTip overload attaches the object, fills the labels through one of the SetData
 * methods, then calls SetToolTipTime to start the countdown. When a reward overload supplies a
 * draggable panel, Update also shifts the tooltip sideways so it stays inside that panel's clip
 * range. On timeout, Close runs OnClose, which plays the animation and then destroys the object
 * unless isDestroy is false.
 */
using UnityEngine;
using Packet2;
using System.Collections;

public class ItemToolTip : MonoBehaviour
{
	public Transform pivot;
	
	/// <summary>
	/// Seconds the tooltip stays open; Update compares this against whole elapsed seconds.
	/// </summary>
	private const float checkTime = 8;
	private const int padding = 12;
	
	/// <summary>
	/// Clip data in world units is taken from a draggable panel by the reward overload; clipWidth
	/// otherwise stays 0, which turns off the sideways clamp in Update.
	/// </summary>
	private float clipPosition = 0.0f;
	private float rootScale = 0.0f;
	private float clipWidth = 0.0f;
	private float clipSoftness = 0.0f;
	
	private long tickTime = 0;
	
	/// <summary>
	/// Set once Close starts, so Update doesn't start another close coroutine on every later frame.
	/// </summary>
	private bool isClose = false;
	private IEnumerator closeRoutine = null;
	private ListItemReward listItemReward = null;
	
	private UILabel labelText;
	private UILabel labelName;
	private UILabel labelContents;
	private Transform background;
	
	private bool isSingle = false;
	/// <summary>
	/// Local x scale of the reward item's Background child. It stays 1 unless a panel was supplied,
	/// and Update clamps only when the tooltip is wider than this.
	/// </summary>
	private float rewardChipCasle = 1;
	
	private Color color1 = new Color (237.0f / 255.0f, 187.0f / 255.0f, 25.0f / 255.0f);
	private Color color2 = new Color (215.0f / 255.0f, 215.0f / 255.0f, 212.0f / 255.0f);
	private Vector2 textSize = Vector2.one;
	
	private bool isDestroy = true;
	
	public void SetToolTip (string text, GameObject parent)
	{
		Function.AttachChild (parent, gameObject, false);
		SetData (text);
		
		SetToolTipTime ();
	}
	
	/// <summary>
	/// color2 is stored before delegating so that SetData applies it to the single label.
	/// </summary>
	public void SetToolTip (string text, GameObject parent, Color color)
	{
		this.color2 = color;
		SetToolTip(text, parent);
	}
	
	public void SetToolTip (string text, GameObject parent, Color color, Vector2 offset)
	{	
		SetToolTip(text, parent, color);
		// Applied after SetData, which puts the pivot 16 units up, so the caller's offset wins.
		pivot.localPosition = offset;
	}
	
	public void SetToolTip (string name, string text, GameObject parent)
	{
		SetToolTip (name, text, parent, true);
	}
	
	/// <summary>
	/// Passing false for isDestroy keeps the object after its close animation.
	/// </summary>
	public void SetToolTip (string name, string text, GameObject parent, bool isDestroy)
	{
		this.isDestroy = isDestroy;
		Function.AttachChild (parent, gameObject, false);
		SetData (name, text);
		SetToolTipTime ();
	}
	
	public void SetToolTip (string text1, string text2, GameObject parent, Color color1, Color color2)
	{
		this.color1 = color1;
		this.color2 = color2;
		SetToolTip (text1, text2, parent);
	}
	
	public void SetToolTip (ListItemReward listItemReward, ItemData itemData, UIDraggablePanel draggablePanel, GameObject parent)
	{		
		this.listItemReward = listItemReward;
		Function.AttachChild (parent, gameObject, false);
		// Equipment types read the equip string table and all other types read the item table; in
		// both, the key is N or T followed by the item index.
		switch ((ItemTypeEnum)Cache.Item.GetData (itemData.item_index).item_type_index) {
		case ItemTypeEnum.WEAPON:
		case ItemTypeEnum.ARMOR:
		case ItemTypeEnum.TABARD:
		case ItemTypeEnum.ELEMENTAL:
			SetData (LocalizeManager.Instance.GetEquipString ("N" + itemData.item_index), LocalizeManager.Instance.GetEquipString ("T" + itemData.item_index));
			break;
		default:
			SetData (LocalizeManager.Instance.GetItemString ("N" + itemData.item_index), LocalizeManager.Instance.GetItemString ("T" + itemData.item_index));
			break;
		}
				
		if (null != draggablePanel) {
			// A temporary object is placed at the panel's reset position under the panel's parent
			// to give the world x of the clip centre, and it is destroyed right after.
			GameObject tmpGameObject = new GameObject ();
			Function.AttachChild (draggablePanel.transform.parent.gameObject, tmpGameObject);
			tmpGameObject.transform.localPosition = draggablePanel.relativePositionOnReset;
			this.clipPosition = tmpGameObject.transform.position.x;
			Destroy (tmpGameObject);
			rootScale = draggablePanel.transform.root.localScale.x;
			// clipRange.z is the clip width in panel units, and multiplying by the root's x scale
			// puts it in world units like clipPosition.
			clipWidth = draggablePanel.panel.clipRange.z * rootScale;
			float tmpClipWidth = draggablePanel.panel.clipping.Equals (UIDrawCall.Clipping.SoftClip) == true ? draggablePanel.panel.clipSoftness.x : 0;
			clipSoftness = tmpClipWidth * rootScale;
			rewardChipCasle = listItemReward.transform.FindChild ("Background").localScale.x;
		}
		
		SetToolTipTime ();
	}
	
	/// <summary>
	/// Restarts the countdown: it cancels any close coroutine in progress, stops the animation and
	/// restores panel alpha to 1, so calling it on a closing tooltip keeps it open for another
	/// checkTime seconds.
	/// </summary>
	public void SetToolTipTime ()
	{
		isClose = false;
		tickTime = System.DateTime.Now.Ticks;
		if (null != closeRoutine) {
			StopCoroutine (closeRoutine);
			closeRoutine = null;
		}
		
		if (null != animation) {
			animation.Stop ();
		}
		
		UIPanel panel = GetComponent<UIPanel> ();
		if (null != panel) {
			panel.alpha = 1;
		}
	}
	
	/// <summary>
	/// Cancels the scale of every ancestor below the UIRoot, so the tooltip shows at root scale
	/// wherever it is attached.
	/// </summary>
	private void SetScale ()
	{		
		Transform parent = transform.parent;
		
		if (null != parent) {
			Vector3 tmpVector = Vector3.one;
			
			while (null == parent.GetComponent<UIRoot> ()) {
				// Accumulates the inverse scale: a parent at 2 with a grandparent at 1 under the
				// root gives a factor of 0.5.
				tmpVector = new Vector3 (tmpVector.x / parent.localScale.x, tmpVector.y / parent.localScale.y, tmpVector.z / parent.localScale.z);
				parent = parent.parent;
			}
			
			transform.localScale = new Vector3 (tmpVector.x * transform.localScale.x, tmpVector.y * transform.localScale.y, tmpVector.z * transform.localScale.z);
			
			Transform target = transform.GetChild (0);
			
			if (null != target) {
				target.localPosition = new Vector3 (target.localPosition.x / tmpVector.x, target.localPosition.y / tmpVector.y, target.localPosition.z / tmpVector.z);	
			}
		}
	}
	
	private void SetData (string text)
	{
		isSingle = true;
		SetScale ();
		
		labelText = Function.FindChild (gameObject, "LabelSingle").GetComponent<UILabel> ();
		background = Function.FindChild (gameObject, "Background").transform;
		labelText.color = color2;
		labelText.text = text;
		
		// The label's local scale is its glyph size, and Update multiplies relativeSize by it to
		// get the text size in local units.
		textSize = labelText.transform.localScale;
		
		pivot.localPosition = Vector3.up * 16;
	}
	
	private void SetData (string name, string text)
	{
		isSingle = false;
		SetScale ();
		
		labelName = Function.FindChild (gameObject, "LabelName").GetComponent<UILabel> ();
		labelContents = Function.FindChild (gameObject, "LabelContents").GetComponent<UILabel> ();
		background = Function.FindChild (gameObject, "Background").transform;
		labelName.color = color1;
		labelContents.color = color2;
		labelName.text = name;
		labelContents.text = text;
		// Anchoring the contents at bottom-left lets Update place them at the background's
		// lower-left and stack the name above them.
		labelContents.pivot = UIWidget.Pivot.BottomLeft;

		textSize = labelContents.transform.localScale;
	}
	
	private void Close ()
	{
		isClose = true;
		// The enumerator is kept so that SetToolTipTime can stop it if the tooltip is reused
		// before the close finishes.
		closeRoutine = OnClose ();
		StartCoroutine (closeRoutine);
	}
	
	private IEnumerator OnClose ()
	{
		if (null != animation) {
			animation.Play ();
		
			while (animation.isPlaying) {
				yield return null;
			}
		}
		
		if (isDestroy == true) {
			Destroy (gameObject);
		}
		
		yield break;
	}
	
	private void Update ()
	{
		// Ticks are 100 ns, so dividing by 10,000,000 gives seconds; the long division drops the
		// fraction, so 8.9 s counts as 8.
		float tmpTickTime = (System.DateTime.Now.Ticks - tickTime) / 10000000;
		
		if (isClose == false && tmpTickTime >= checkTime) {
			Close ();	
		}
		
		
		float tmpWidth = rootScale;
		
		if (null != background) {
			
			UISprite sprite = background.GetComponent<UISprite> ();
			if (null != sprite) {
				sprite.pivot = UIWidget.Pivot.Bottom;
			}
			
			Vector2 bgSize = isSingle == true ? labelText.relativeSize : labelContents.relativeSize;
			float sizeY = bgSize.y * textSize.y;
			float sizeX = bgSize.x * textSize.x;
			float sizeT = 0;
			
			if (isSingle == true) {
				// Caps the wrap width at 960 local units, then measures again because wrapping
				// changes the label's size.
				labelText.lineWidth = Mathf.RoundToInt (Mathf.Min (sizeX, 960));
				bgSize = labelText.relativeSize;
				sizeY = bgSize.y * textSize.y;
				sizeX = bgSize.x * textSize.x;
			} else {
				// The name label's y scale serves as its line height, and the width becomes the
				// wider of the two labels.
				sizeT = labelName.transform.localScale.y;
				sizeX = Mathf.Max (sizeX, labelName.relativeSize.x * sizeT);
			}
			
			sizeX = Mathf.Max (sizeX, 150);			
				
			// Example: a single label measuring 200 by 30 gives a background of 224 by 54, while a
			// label 100 wide is first raised to 150 and gives 174.
			background.localScale = new Vector3 (sizeX + (padding * 2), sizeY + sizeT + (padding * (isSingle == true ? 2 : 3)), 1);

			if (isSingle == true) {
				if (null != sprite) {
					sprite.pivot = UIWidget.Pivot.Center;
				}
				
				labelText.transform.localPosition = background.localPosition + Vector3.back * 10;
			} else {
				
				// The contents sit at the background's left edge, one padding above its bottom,
				// and the name sits one contents height plus padding higher.
				labelContents.transform.localPosition = new Vector3 (-(sizeX / 2), padding, -10);
				labelName.transform.localPosition = labelContents.transform.localPosition + Vector3.up * (sizeY + padding);
			}
			
			tmpWidth = background.localScale.x;
		}
		
		// Runs only when a panel was supplied and the tooltip is wider than the reward item's
		// background.
		if (0 != clipWidth && rewardChipCasle < tmpWidth) {
			float tmpPosition = null != listItemReward ? listItemReward.transform.position.x : 0;
			// Both spans are world-space x ranges: the tooltip is centred on the reward item, and
			// the clip range is centred on clipPosition.
			Vector2 tmpLeftVector = new Vector2 (tmpPosition - ((tmpWidth * rootScale) / 2), tmpPosition + ((tmpWidth * rootScale) / 2));
			Vector2 tmpRightVector = new Vector2 (clipPosition - (clipWidth / 2), clipPosition + (clipWidth / 2));
			
			// x = left y = right
			
			int tmp = 1;
			
			// A tooltip sticking out on the left snaps to the clip's left edge and is pushed
			// right; one sticking out on the right mirrors this with tmp = -1.
			if (tmpLeftVector.x < tmpRightVector.x) {
				tmp = 1;
				tmpPosition = tmpRightVector.x;
				
			} else if (tmpLeftVector.y > tmpRightVector.y) {
				tmp = -1;
				tmpPosition = tmpRightVector.y;
			
			} else {	
				// If the tooltip fits, it returns to its parent's origin, 12 units forward.
				transform.localPosition = new Vector3 (0, 0, -12);
				return;
			}
			
			transform.position = new Vector3 (tmpPosition, transform.position.y, transform.position.z);
			transform.localPosition += Vector3.right * ((tmpWidth / 2) + clipSoftness + 12) * tmp;
		}		
	}
}
