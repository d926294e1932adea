// Stand-in for NGUI 2.x UIPanel, UIDrawCall (Clipping), UIDraggablePanel and UIScrollBar: plain MonoBehaviours, nothing drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}
}

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	Vector4 mClipRange = Vector4.zero;
	Vector2 mClipSoftness = new Vector2(40f, 40f);

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	/// Clipping rectangle in the panel's local space: x, y is the centre, z, w the size.
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
}

public class UIScrollBar : MonoBehaviour
{
	float mScroll = 0f;

	public float scrollValue { get { return mScroll; } set { mScroll = Mathf.Clamp01(value); } }
}

public class UIDraggablePanel : MonoBehaviour
{
	/// Axes the content may move along (NGUI's default lets it move on both).
	public Vector3 scale = Vector3.one;

	/// Where ResetPosition puts the content: 0 is the top-left edge, 1 the bottom-right one.
	public Vector2 relativePositionOnReset = Vector2.zero;

	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// Bounds of every widget under the panel, in the panel's local space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	/// Moves the content back to relativePositionOnReset, as NGUI's ResetPosition does.
	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y);
	}

	// NGUI's SetDragAmount: the panel's transform moves by as much as the clip range moves the other way,
	// so the clip window stays where it is on screen while the content slides under it.
	void SetDragAmount(float x, float y)
	{
		UIPanel p = panel;
		if (p == null) return;

		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 cr = p.clipRange;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;

		if (p.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= p.clipSoftness.x;
			right += p.clipSoftness.x;
			bottom -= p.clipSoftness.y;
			top += p.clipSoftness.y;
		}

		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		Vector3 pos = transform.localPosition;
		if (scale.x != 0f) pos.x += cr.x - ox;
		if (scale.y != 0f) pos.y += cr.y - oy;
		transform.localPosition = pos;

		if (scale.x != 0f) cr.x = ox;
		if (scale.y != 0f) cr.y = oy;
		p.clipRange = cr;
	}
}
