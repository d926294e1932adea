/*
 * Shows one reward entry with its quantity and a picture chosen by item type, and opens a tooltip
 * for it on click. SetItem stores the item data and index, then picks a card texture, a plain item
 * icon or an equipment atlas sprite. OnClick later reads the same item data to decide which kind
 * of tooltip to open. Before opening one, OnClick closes the tooltip of every sibling row under
 * the shared parent, and CloseToolTip clears the reference that isToolTipActive checks.
 */
using UnityEngine;

public class ListItemReward : MonoBehaviour 
{
    public UITexture itemIcon;
    public UITexture cardThumbnail;
    public UISprite equipThumbnail;
    public UILabel quantity;
    public GameObject quantityBackground;

    private Packet2.ItemData itemData;
    private int itemIndex = -1;
	private bool isToolTipInit = false;
	private Vector4 clipRange = Vector4.zero;
    public GameObject cardTooltipObject;
    public GameObject itemTooltipObject;

    /// <summary>
    /// Set only by OnClick and cleared by CloseToolTip; isToolTipActive is true while it holds an
    /// instance.
    /// </summary>
    private GameObject toolTip = null;
    private UIDraggablePanel draggablePanel;

    public bool isToolTipActive
    {
        get { return null != toolTip; }
    }

    public void SetItem(int itemIndex, int value)
    {
        SetItem(itemIndex, value, null);
    }

    /// <summary>
    /// A null draggablePanel leaves any previously stored panel in place. The quantity label is
    /// shown even when value is 0.
    /// </summary>
    public void SetItem(int itemIndex, int value, UIDraggablePanel draggablePanel)
    {
        itemData = new Packet2.ItemData(itemIndex);

        quantity.gameObject.SetActive(true);
        quantity.text = value.ToString();
        quantityBackground.SetActive(true);

		if(null != draggablePanel)
		{
			this.draggablePanel = draggablePanel;
		}

        this.itemIndex = itemIndex;

        bool isEquip = false;
        bool isCard = false;

        // The cached item type decides the branch: card, equipment (weapon, armor, tabard,
        // elemental), or any other item shown as a plain icon.
        Model.ItemData data = Cache.Item.GetData(itemData.item_index);
        switch ((ItemTypeEnum)data.item_type_index)
        {
            case ItemTypeEnum.WEAPON:
            case ItemTypeEnum.ARMOR:
            case ItemTypeEnum.TABARD:
            case ItemTypeEnum.ELEMENTAL:
                isEquip = true;
                break;
            case ItemTypeEnum.CARD:
                isCard = true;
                break;
        }

        Texture t = null;
        if (isCard)
        {
            // Starts from the default texture and swaps in the cached card thumbnail only when one
            // exists for this index.
            t = Resources.Load<Texture>("Texture/UI/0");
            if (ElhazData.cardThumbnail.ContainsKey(itemIndex))
            {
                t = ElhazData.cardThumbnail[itemIndex] as Texture;
            }
            if (null != t)
            {
                cardThumbnail.mainTexture = t;
            }

            cardThumbnail.gameObject.SetActive(true);
        }
        else if (!isEquip)
        {
            if (ElhazData.itemIcon.ContainsKey(itemIndex))
            { 
                t = ElhazData.itemIcon[itemIndex] as Texture;
            }
            if (null != t)
            {
                itemIcon.mainTexture = t;
            }

            itemIcon.gameObject.SetActive(true);
        }
        else 
        {
            // Only weapon and armor switch the atlas; tabard and elemental items keep whatever
            // atlas the sprite already has. The sprite name is the item index as text, e.g. 1203
            // gives "1203".
            switch ((ItemTypeEnum)data.item_type_index)
            {
                case ItemTypeEnum.WEAPON:
                    equipThumbnail.atlas = ElhazData.itemWeapon;
                    break;
                case ItemTypeEnum.ARMOR:
                    equipThumbnail.atlas = ElhazData.itemArmor;
                    break;
            }

            equipThumbnail.spriteName = itemData.item_index.ToString();
            equipThumbnail.gameObject.SetActive(true);
        }
    }

    private void SetImage(int itemIndex)
    {
		// Hides both textures first so that only the branch chosen below shows one; when itemData
		// is null, nothing more happens.
		cardThumbnail.gameObject.SetActive(false);
		itemIcon.gameObject.SetActive(false);

        if (null != itemData)
        {
			switch ((ItemTypeEnum)Cache.Item.GetData(itemData.item_index).item_type_index)
			{
			case ItemTypeEnum.CARD:
                {
					cardThumbnail.mainTexture = Resources.Load<Texture>("Texture/UI/0");
					if (ElhazData.cardThumbnail.ContainsKey(itemIndex))
					{
						cardThumbnail.mainTexture = ElhazData.cardThumbnail[itemIndex] as Texture;
					}

					cardThumbnail.gameObject.SetActive(true);
				}
				break;
            case ItemTypeEnum.WEAPON:
            case ItemTypeEnum.ARMOR:
            case ItemTypeEnum.TABARD:
			case ItemTypeEnum.ELEMENTAL:
				{
					if (ElhazData.itemIcon.ContainsKey(itemIndex))
					{
						cardThumbnail.mainTexture = ElhazData.itemIcon[itemIndex] as Texture;
					}

					cardThumbnail.gameObject.SetActive(true);
				}
				break;

			default:
                {
					if (ElhazData.itemIcon.ContainsKey(itemIndex))
					{
						itemIcon.mainTexture = ElhazData.itemIcon[itemIndex] as Texture;
						itemIcon.gameObject.SetActive(true);
					}
				}
                break;
			}
		}
    }

    private void OnClick()
    {
        // The quantity label is parsed as an integer, so only a positive count opens a tooltip.
        if (null != quantity && 0 < int.Parse(quantity.text))
        {
            GameObject container = transform.parent.gameObject;
            int count = container.transform.childCount;
            for (int i = 0; i < count; ++i)
            {
                var listItem = container.transform.GetChild(i).GetComponent<ListItemReward>();
                if (listItem.isToolTipActive)
                {
                    listItem.CloseToolTip();
                }
            }

            ItemTypeEnum type = (ItemTypeEnum)Cache.Item.GetData(itemData.item_index).item_type_index;
            switch (type)
            {
                case ItemTypeEnum.CARD:
                    // Card tooltips are attached under the UIPopup object, while other tooltips
                    // receive this row, its panel and its game object through SetToolTip.
                    toolTip = Instantiate(cardTooltipObject) as GameObject;
                    CardToolTip cardToolTip = toolTip.GetComponent<CardToolTip>();
                    cardToolTip.SetToolTip(itemData);
                    GameObject popup = Function.Find("UIPopup");
                    Function.AttachChild(popup, toolTip, false);
                    break;

                default:
                    toolTip = Instantiate(itemTooltipObject) as GameObject;
                    ItemToolTip itemToolTip = toolTip.GetComponent<ItemToolTip>();
                    itemToolTip.SetToolTip(this, itemData, draggablePanel, gameObject);
                    break;
            }

            Vector3 pos = toolTip.transform.position;
            // Keeps the tooltip's x and y but sets its z one unit below this row's z.
            toolTip.transform.position = new Vector3(pos.x, pos.y, gameObject.transform.position.z - 1.0f);
        }
    }

    private void CloseToolTip()
    {
        if (null != toolTip)
        {
            Destroy(toolTip);
            toolTip = null;
        }
    }
}
