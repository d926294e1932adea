// Stand-in for NGUI 2.x UIButtonMessage, UIButtonSound, UICheckbox, UIImageButton, UISlider and UIPopupList: plain MonoBehaviours.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButtonSound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
	public float pitch = 1f;
}

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	// Optional references that NGUI leaves empty unless set (not filled with blank objects): a radio group
	// root, and the receiver of functionName (the checkbox's own object when none is set).
	[System.NonSerialized] public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	[System.NonSerialized] public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	// As NGUI: before Start only the state is kept; afterwards a change unchecks the other boxes of the
	// same radio group and tells the event receiver.
	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
		}
		else if (mChecked != state)
		{
			if (radioButtonRoot != null && state)
			{
				foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				{
					if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
				}
			}

			mChecked = state;

			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string disabledSprite;

	bool mEnabled = true;

	/// As NGUI, the button is enabled when its collider is; without a collider the last value set is kept.
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider col = collider;
			if (col != null) col.enabled = value;
			if (target != null)
			{
				string name = value ? normalSprite : disabledSprite;
				if (!string.IsNullOrEmpty(name)) target.spriteName = name;
			}
		}
	}
}

public class UISlider : MonoBehaviour
{
	public Transform foreground;

	float mValue = 1f;
	Transform mForeground;
	Vector3 mFullSize = Vector3.one;

	/// 0..1; as NGUI, the foreground's width is scaled to the value.
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp01(value);
			if (foreground == null) return;
			if (foreground != mForeground)
			{
				mForeground = foreground;
				mFullSize = foreground.localScale;
			}
			Vector3 scale = mFullSize;
			scale.x *= mValue;
			foreground.localScale = scale;
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	UIFont mFont;
	string mSelectedItem;

	public UIFont font { get { return mFont; } set { mFont = value; } }

	/// As NGUI, a new selection is shown on the text label and sent to the event receiver.
	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// A tap on a row of the opened list: that item becomes the selection.
	void Select(int row)
	{
		if (row >= 0 && row < items.Count) selection = items[row];
	}
}
