/*
 * Builds a confirm popup. Awake indexes the children of button by name and hides them all, so
 * Init, which relies on that map, must run after Awake. Init sizes and places the message layout,
 * hides the title, and shows either Yes/No or Ok. Each button handler disables its collider, runs
 * its optional coroutine delegate to the end, then destroys the popup. SetTitle shows a title
 * afterwards, and read-only properties expose shop item fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupCommonConfirmWindow : MonoBehaviour {
    /// <summary>
    /// Handlers return IEnumerator so the popup can wait for them as coroutines before it is
    /// destroyed.
    /// </summary>
    public delegate IEnumerator ButtonEvent();
    public ButtonEvent ButtonYesFunc = null;
    public ButtonEvent ButtonNoFunc = null;
    public ButtonEvent ButtonOkFunc = null;

	public GameObject background;

	public GameObject	typeMessage;

    UILabel messageText;

	UILabel itemText;

	UILabel price;

    readonly Vector3 typeIconScale = new Vector3(948, 710, 1);
	readonly Vector3 typeMessageScale = new Vector3(948, 490, 1);

    public GameObject button;
    /// <summary>
    /// Keyed by child object name; two children with the same name make Add throw in Awake.
    /// </summary>
    Dictionary<string, GameObject> buttonMap = new Dictionary<string, GameObject>();

    int quantity = 0;
    ShopCategotyEnum categotyEnum = ShopCategotyEnum.NULL;
    Packet.ShopItemData shopItemData;

    public string text { set { if (null != messageText) messageText.text = value; } }   
    public string explanation { set { if (null != itemText) itemText.text = value; } }
    
    public int shopItemIndex { get { return shopItemData.shop_item_index; } }
    public int ItemIndex { get { return shopItemData.item_index; } }
    public int Quantity { get { return quantity; } }
    public ShopCategotyEnum CategotyEnum { get { return categotyEnum; } }

    private void Awake()
    {
        for (int i = 0, max = button.transform.childCount; i < max; i++)
        {
            Transform child = button.transform.GetChild(i);
            buttonMap.Add(child.name, child.gameObject);
            child.gameObject.SetActive(false);
        }
    }

	public void Init()
    {
        Init(string.Empty);
    }

    public void Init(string buttonName)
    {
		Init(buttonName, false);
	}

	/// <summary>
	/// With the 948×490 message scale the title sits at y = 490/2 − 6 = 239, the object at −245 and
	/// the buttons at −(245 − 72) = −173.
	/// </summary>
	public void Init(string buttonName, bool isCheckButtonType)
    {
	    Vector3 baseMessage = Vector3.zero;
		baseMessage = typeMessageScale;
		typeMessage.SetActive(true);
		messageText = Function.FindChild(typeMessage, "LabelExplanation").GetComponent<UILabel>();
	    // The title stays hidden unless SetTitle is called after Init.
	    Function.FindChild(background, "Title").SetActive(false);

		Transform menu = Function.FindChild(background, "Menu").transform;
		menu.localScale = baseMessage;

		menu = Function.FindChild(background, "Title").transform;
		menu.transform.localPosition = new Vector3(0, baseMessage.y / 2 - 6, -2);

		menu = Function.FindChild(background, "Object").transform;
		menu.transform.localPosition = new Vector3(0, -(baseMessage.y / 2), -2);
		button.transform.localPosition = Vector2.up * -(baseMessage.y / 2 - 72);

		if (isCheckButtonType)
			SetCheckTypeButton();
		else
			SetChoiceTypeButton(buttonName);
    }

    void SetChoiceTypeButton(string buttonName)
    {
        buttonMap["ButtonYes"].SetActive(true);
        buttonMap["ButtonNo"].SetActive(true);
        // The Yes label's localization key is replaced; the parameterless Init passes an empty
        // key.
        buttonMap["ButtonYes"].GetComponentInChildren<Localizer>().Key = buttonName;
    }

	void SetCheckTypeButton()
	{
		buttonMap["ButtonOk"].SetActive(true);
    }

    IEnumerator YesButton()
    {
        // Disabling the collider first stops a second tap from starting the handler again while it
        // runs.
        buttonMap["ButtonYes"].collider.enabled = false;
        if (ButtonYesFunc != null)
        {
            yield return StartCoroutine(ButtonYesFunc());
        }
        Destroy(gameObject);
    }

    IEnumerator NoButton()
    {
        buttonMap["ButtonNo"].collider.enabled = false;
        if (ButtonNoFunc != null)
        {
            yield return StartCoroutine(ButtonNoFunc());
        }
        Destroy(gameObject);
    }

    IEnumerator OkButton()
    {
        buttonMap["ButtonOk"].collider.enabled = false;
        if (ButtonOkFunc != null)
        {
            yield return StartCoroutine(ButtonOkFunc());
        }
	    Destroy(gameObject);
	}

    public void SetTitle(string title)
    {
        // Call after Init, since Init hides the title.
        Function.FindChild(background, "Title").SetActive(true);
        Function.FindChild(background, "LabelTitle").GetComponent<UILabel>().text = title;
    }
}
