// Stand-in for NGUI 2.x UIWidget, UILabel, UISprite, UITexture, UIAtlas and UIFont: plain MonoBehaviours, nothing drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	int mDepth = 0;
	Texture mTexture;
	Material mMat;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public virtual Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			mTexture = value;
			if (mMat != null) mMat.mainTexture = value;
		}
	}

	// NGUI makes the widget's material on demand (UITexture's own one once a texture is known).
	public virtual Material material
	{
		get
		{
			if (mMat == null)
			{
				mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
				mMat.mainTexture = mTexture;
			}
			return mMat;
		}
		set { mMat = value; }
	}

	/// Size in units of the widget's scale; NGUI's default is one unit.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// Offset of the pivot as a fraction of the size (NGUI's pivotOffset): x from the left, y from the top.
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}
}

public class UILabel : UIWidget
{
	static readonly Regex mSymbols = new Regex(@"\[[0-9a-fA-F]{6}\]|\[-\]");

	string mText = "";
	UIFont mFont;
	int mLineWidth = 0;

	public string text
	{
		get { return mText; }
		set { mText = string.IsNullOrEmpty(value) ? "" : value; }
	}

	public UIFont font { get { return mFont; } set { mFont = value; } }

	/// Maximum width in pixels before the text wraps; 0 means no wrapping.
	public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }

	/// Printed size in units of the font size, as NGUI measures it: y is the number of lines, x the widest
	/// line (glyph width taken as half the size for narrow characters, the full size for wide ones).
	public override Vector2 relativeSize
	{
		get
		{
			if (string.IsNullOrEmpty(mText)) return Vector2.one;

			float scale = transform != null ? Mathf.Abs(transform.localScale.x) : 1f;
			float maxWidth = (mLineWidth > 0 && scale > 0f) ? mLineWidth / scale : float.MaxValue;
			float widest = 0f;
			int lines = 0;

			foreach (string line in mSymbols.Replace(mText, "").Split('\n'))
			{
				float width = 0f;
				lines++;
				foreach (char c in line)
				{
					float w = c < 0x1100 ? 0.5f : 1f;
					if (width > 0f && width + w > maxWidth)
					{
						widest = Mathf.Max(widest, width);
						width = 0f;
						lines++;
					}
					width += w;
				}
				widest = Mathf.Max(widest, width);
			}
			return new Vector2(Mathf.Max(widest, 1f), lines);
		}
	}
}

public class UISprite : UIWidget
{
	UIAtlas mAtlas;
	string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIWidget
{
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}
