/*
 * Card thumbnail in a list. Every SetData overload ends in the three-argument form, which stores
 * the item, the click mode and the owned flag and then loads the image. The click mode chosen
 * there decides what OnClick calls: the thumbnail-change popup, the card dictionary tooltip, or
 * nothing for NONE. Only the manager that belongs to the chosen overload is set.
 */
using UnityEngine;

public class ListItemCardThumbnail : MonoBehaviour
{
	public enum THUMBNAIL_TYPE
	{
		NONE = 0, USER_THUMBNAIL_MODIFYCARD = 1, CARD_DICTIONARY = 2
	}

	private PopupThumbnailModify popupThumbnailModify = null;
	private CardDictionaryManager cardDictionarymanager = null;
    public GameObject thumbnail = null;
    private Packet2.ItemData itemData = null;
    private bool isGetCard = false;
	private THUMBNAIL_TYPE thumbnailType = THUMBNAIL_TYPE.NONE;

	public int ItemIndex
	{
		get
		{
			// Reads 0 before any data is set.
			return itemData != null ? itemData.item_index : 0;
		}
	}

    void OnClick()
    {
        switch (thumbnailType)
        {
			// 마이페이지 카드 변경 - 팝업-섬네일 변경
            case THUMBNAIL_TYPE.USER_THUMBNAIL_MODIFYCARD:
				if (null != popupThumbnailModify)
				{
                    popupThumbnailModify.ThumbnailSelect(itemData.item_index);
				}
                break;
			// 도감 - 모든 카드
			case THUMBNAIL_TYPE.CARD_DICTIONARY:
				if (null != cardDictionarymanager)
				{
					cardDictionarymanager.ShowCardInfoToolTip(itemData.item_index);
				}
				break;
		}
    }

    public void SetData(Packet2.ItemData itemData, PopupThumbnailModify popupThumbnailModify)
    {
        // Cards picked for the profile thumbnail are always shown as owned.
        SetData(itemData, popupThumbnailModify, THUMBNAIL_TYPE.USER_THUMBNAIL_MODIFYCARD);
    }

	public void SetData(Packet2.ItemData itemData, PopupThumbnailModify popupThumbnailModify, THUMBNAIL_TYPE thumbnailType)
	{
		this.popupThumbnailModify = popupThumbnailModify;
		SetData(itemData, true, thumbnailType);
	}

	public void SetData(Packet2.ItemData itemData, CardDictionaryManager cardDictionarymanager)
	{
		// This dictionary overload marks the card as owned; the four-argument form lets the caller
		// pass an unowned card.
		SetData(itemData, cardDictionarymanager, THUMBNAIL_TYPE.CARD_DICTIONARY, true);
	}

	public void SetData(Packet2.ItemData itemData, CardDictionaryManager cardDictionarymanager, THUMBNAIL_TYPE thumbnailType, bool isGetCard)
	{
		this.cardDictionarymanager = cardDictionarymanager;
		SetData(itemData, isGetCard, thumbnailType);
	}

	public void SetData(Packet2.ItemData itemData)
	{
		SetData(itemData, true, THUMBNAIL_TYPE.NONE);
    }

    public void SetData(Packet2.ItemData itemData, bool isGetCard)
    {
        SetData(itemData, isGetCard, THUMBNAIL_TYPE.NONE);
    }

    public void SetData(Packet2.ItemData itemData, bool isGetCard, THUMBNAIL_TYPE thumbnailType)
	{
        this.itemData = itemData;
		this.thumbnailType = thumbnailType;
        this.isGetCard = isGetCard;
        // The image always comes from the thumbnail child's UITexture, whatever click mode is
        // chosen.
        SetImage(thumbnail.GetComponent<UITexture>(), itemData.item_index);
    }

    private void SetImage(UITexture uiTexture, int itemIndex)
    {
        if (!uiTexture.gameObject.activeSelf)
        {
            uiTexture.gameObject.SetActive(true);
        }

        // Only an unowned card changes the tint to gray. An owned card keeps its current color, so
        // a reused item stays gray until SetExist(true) makes it white.
        if (!isGetCard)
        {
            uiTexture.color = Color.gray;
        }

        // A default texture is set first and kept when the cached thumbnail is null.
        uiTexture.mainTexture = Resources.Load<Texture>("Texture/UI/0");
        Texture texture = ElhazData.cardThumbnail[itemIndex] as Texture;
        if (null != texture)
        {
            uiTexture.mainTexture = texture;
        }
    }

    /// <summary>
    /// Tints the thumbnail white when the card exists and gray when it does not, whatever isGetCard
    /// was set to.
    /// </summary>
    public void SetExist(bool isExist)
    {
        if (isExist)
        {
            thumbnail.GetComponent<UITexture>().color = Color.white;
        }
        else
        {
            thumbnail.GetComponent<UITexture>().color = Color.gray;
        }
    }
}
