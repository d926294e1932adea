/*
 * A UI slot that holds one item, shows its icon and reports changes to a target object by
 * SendMessage, using method names set in the inspector. Awake hides the icon and close button and
 * caches the target's PopupUpgradeManger. SetData checks the item against that manager, empties
 * any previous item through Close, stores the new one and starts SetImage. OnClick passes the slot
 * itself to the target, and Close notifies the target before emptying the slot.
 */
using System;
using System.Collections;
using Packet2;
using UnityEngine;

public class ManagementItemObject : MonoBehaviour
{
    public UITexture itemIcon;
    public UISprite itemIconSprite;
    /// <summary>
    /// Each of these three names is optional; an empty name suppresses that message.
    /// </summary>
    public string setDataFunctionName = string.Empty;
    public string selectFunctionName = string.Empty;
    public string closeFunctionName = string.Empty;
    public GameObject target;
    public IMAGETYPE imageType;
    public ITEMTYPE itemType;
    public UIButtonMessage closeButton;
    public Packet2.ItemData itemData;
    private PopupUpgradeManger upgradeManger;

    /// <summary>
    /// Thumbnail uses the cached card thumbnail when one exists; FullSize always downloads the
    /// image.
    /// </summary>
    public enum IMAGETYPE
    {
        Thumbnail,
        FullSize
    }

    /// <summary>
    /// Card shows a texture in itemIcon; Equip shows an atlas sprite in itemIconSprite and is
    /// refused at max upgrade level.
    /// </summary>
    public enum ITEMTYPE
    {
        Card,
        Equip
    }

    void Awake()
    {
        // 닫기 버튼이 있을 경우 설정
        if(null != closeButton)
        {
            closeButton.target = gameObject;
            closeButton.gameObject.SetActive(false);
        }
        
        if(null != itemIcon)
        {
            itemIcon.gameObject.SetActive(false);
        }
        
        if(null != itemIconSprite)
        {
            itemIconSprite.gameObject.SetActive(false);
        }

        // SetData relies on this component from target for its promotion and max-level checks.
        upgradeManger = target.GetComponent<PopupUpgradeManger>();
    }

    public void SetData(ItemData itemData)
    {
        // 숙성 카드 체크
        if(upgradeManger.dropType.Equals(CardDropTypeEnum.CARD_PROMOTION_OFFER) && !upgradeManger.IsCardPromotion(itemData))
        {
            // A rejected promotion card opens a guidance popup and returns before the slot
            // changes, so the current item stays in place.
            GameObject popupBannedWords = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupBannedWords")) as GameObject;
            Function.AttachChild(Function.Find("UIPopup"), popupBannedWords);

            popupBannedWords.GetComponent<PopupSystemMessage>().SetMessage("CARD_PROMOTION_GUIDANCE");

            return;
        }

        if(itemType.Equals(ITEMTYPE.Equip))
        {
            if(null != upgradeManger && upgradeManger.isMaxLevel)
            {
                ClientManager.Instance.SystemErrorMessage(Function.Find("UIPopup"), "ERROR_UPGRADE_ITEM_LEVEL_MAX");
                return;
            }
        }

        // 무기/방어구를 바로 다른 아이템으로 변경 가능
        if(this.itemData != null)
        {
            // Close sends closeFunctionName with the old item first, letting the target undo it
            // before the new item is reported.
            Close();
        }

        this.itemData = itemData;

        // 닫기 버튼이 있을 경우 설정
        if(null != closeButton)
        {
            closeButton.gameObject.SetActive(true);
        }
        
        // StartCoroutine runs SetImage up to its first yield at once, so non-card sprites are set
        // before this call returns.
        StartCoroutine(SetImage(itemData.item_index));
        
        if(null != target && itemData != null && !string.IsNullOrEmpty(setDataFunctionName))
        {
            target.SendMessage(setDataFunctionName, itemData, SendMessageOptions.DontRequireReceiver);            
        }
    }

    IEnumerator SetImage(int itemIndex)
    {
        if(null != itemIcon || null != itemIconSprite)
        {
            bool isCard = itemType.Equals(ITEMTYPE.Card);

            if(isCard)
            {
                Texture texture = null;

                // A default texture is shown while the real one is fetched.
                itemIcon.mainTexture = Resources.Load("Texture/UI/0") as Texture;
                itemIcon.gameObject.SetActive(true);

                if(imageType.Equals(IMAGETYPE.Thumbnail) && ElhazData.cardThumbnail.ContainsKey(itemIndex))
                {
                    texture = ElhazData.cardThumbnail[itemIndex] as Texture;
                }
                else
                {
                    // Waits for the download, and the slot may be replaced or closed in the
                    // meantime.
                    yield return StartCoroutine(Download.Instance.LoadData("Image_" + itemIndex));
                    
                    texture = Download.Instance.GetData("Image_" + itemIndex) as Texture;
                }
                
                // Applies the texture only if the slot still holds this item: after SetData(101)
                // and then SetData(202) mid-download, the 101 coroutine sees 202 and skips.
                if(null != texture && null != itemData && itemData.item_index == itemIndex)
                {
                    itemIcon.mainTexture = texture;
                }
            }
            else
            {
                itemIconSprite.gameObject.SetActive(true);

                // itemData was assigned before the coroutine started and no yield comes before
                // this point, so it matches itemIndex; types other than WEAPON and ARMOR keep the
                // current atlas.
                switch((ItemTypeEnum)Cache.Item.GetData(itemData.item_index).item_type_index)
                {
                    case ItemTypeEnum.WEAPON:
                        itemIconSprite.atlas = ElhazData.itemWeapon;
                        break;
                    case ItemTypeEnum.ARMOR:
                        itemIconSprite.atlas = ElhazData.itemArmor;
                        break;
                }

                // Sprites are named by item index, e.g. index 5001 uses sprite "5001".
                itemIconSprite.spriteName = itemData.item_index.ToString();
            }   
        }
    }

    void OnClick()
    {
        if(null != target && !string.IsNullOrEmpty(selectFunctionName))
        {
            // Sends this GameObject rather than the item, so the receiver can tell which slot was
            // clicked.
            target.SendMessage(selectFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);   
        }
    }

    public void Close()
    {
        // Notifies with the item before it is cleared; an empty slot sends nothing, so a second
        // Close sends no message.
        if(null != target && itemData != null && !string.IsNullOrEmpty(closeFunctionName))
        {
            target.SendMessage(closeFunctionName, itemData, SendMessageOptions.DontRequireReceiver);   
        }

        itemData = null;

        if(null != itemIcon)
        {
            itemIcon.gameObject.SetActive(false);
        }
        
        if(null != itemIconSprite)
        {
            itemIconSprite.gameObject.SetActive(false);
        }

        // 닫기 버튼이 있을 경우 설정
        if(null != closeButton)
        {
            closeButton.gameObject.SetActive(false);
        }
    }
}
