/*
 * Represents one category row: a title label and a child container of card thumbnails. SetItemList
 * fills the row from a list, one thumbnail per entry in list order, then lays the container out.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;

public class ListItemCardDictionary : MonoBehaviour
{
    public UILabel categoryTitle;
    public GameObject cardList;

    /// <summary>
    /// Must be set before SetItemList runs; CardDictionaryManager assigns it when it creates the
    /// row.
    /// </summary>
    public Object uiListItemCardThumbnail;

    public void SetItemList(string title, List<ItemData> cardList)
    {
        categoryTitle.text = title;

        // No duplicate check is made here, so a second call appends a second set of thumbnails.
        for (int i = 0; i < cardList.Count; ++i)
        {
            GameObject cardThumbanil = (GameObject)Instantiate(uiListItemCardThumbnail);
            cardThumbanil.GetComponent<ListItemCardThumbnail>().SetData(new Packet2.ItemData(cardList[i].item_index), true, ListItemCardThumbnail.THUMBNAIL_TYPE.CARD_DICTIONARY);
            Function.AttachChild(this.cardList, cardThumbanil, false);
        }
        this.cardList.GetComponent<UITable>().Reposition();
    }
}
