/*
 * Fills one card-set entry of the collection with the set's localized name, effect text and icon,
 * and with up to three group thumbnails. Init reads group1 to group3 from the set data by
 * reflection. Each positive index goes to SetSynergyThumbnail, which shows the group's
 * highest-grade card, records which cards the player owns in isExist and builds the thumbnail's
 * tooltip from the whole group.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class ListItemSynergyDictionary : MonoBehaviour {
    public			UILabel					synergyName;
    public			UILabel					synergyText;
    public			GameObject				cardList;
    public			UITexture				synergyIcon;
    public			UIGrid			uiGrid;
	public			ListItemSynergyThumbnail[]	synergyThumbnail			= new ListItemSynergyThumbnail[3];
	/// <summary>
	/// Maps item_index to whether the player owns that card. All three thumbnails of this entry
	/// share it, and an entry is never changed once added.
	/// </summary>
	public			Dictionary<int, bool>	isExist						= new Dictionary<int, bool>();
	
	public CardDictionaryManager manager { get; set; }
	public void Init(CardDictionaryManager manager, Model.GroupData synergyData) {
		this.manager = manager;

		synergyName.text = LocalizeManager.Instance.GetEffectString("N" + synergyData.effect_set_index);
		synergyText.text = LocalizeManager.Instance.GetEffectString("T" + synergyData.effect_set_index);
		if (ElhazData.buffIcon.ContainsKey(synergyData.effect_set_index)) {
			Texture icon = ElhazData.buffIcon[synergyData.effect_set_index];
			if (null != icon) {
				synergyIcon.mainTexture = icon;
			}
		}
        
		// Slot i reads the property "group" + (i + 1), so the three slots map to group1, group2
		// and group3. A group index of 0 or less hides the slot.
		System.Type type = synergyData.GetType();
		for(int i = 0; i < synergyThumbnail.Length; i++) {
			PropertyInfo p = type.GetProperty("group" + (i + 1));
            int groupIndex = (int)p.GetValue(synergyData, null);
			if(null != synergyThumbnail[i]) {
				if(0 < groupIndex) {
					synergyThumbnail[i].gameObject.SetActive(true);
                    SetSynergyThumbnail(synergyThumbnail[i], groupIndex);
				} else {
					synergyThumbnail[i].gameObject.SetActive(false);
				}
			}
		}
        uiGrid.Reposition();
    }

    private void SetSynergyThumbnail(ListItemSynergyThumbnail listItemSynergyThumbnail, int groupIndex)
    {
        if(groupIndex <= 0) return;
        bool haveCard = false;
        var itemList = Cache.Item.GetList(groupIndex);
        Model.ItemData itemData = null;
        foreach (var item in itemList)
        {
            // Keeps the item with the highest grade_index seen so far. On equal grades the earlier
            // item stays: grades 1, 3, 3 leave the first grade-3 item.
            if (itemData == null || itemData.grade_index < item.grade_index)
            {
                itemData = item;
            }           
            if (manager.cardItemList.ContainsKey(item.item_index))
            {
                if (!isExist.ContainsKey(item.item_index))
                    isExist.Add(item.item_index, true);
                haveCard = true;
            }
            else if (!isExist.ContainsKey(item.item_index))
            {
                isExist.Add(item.item_index, false);
            }
        }
        // Runs after the loop because the tooltip reads the ownership flags stored in isExist.
        listItemSynergyThumbnail.SetToolTipThumbnail(itemList);
        if (itemData != null)
        {
            Texture illustration = ElhazData.cardThumbnail[itemData.item_index] as Texture;
            if (null != illustration)
            {
                listItemSynergyThumbnail.illustration.mainTexture = illustration;
            }
            // The thumbnail is tinted owned if any checked card of the group is in the player's
            // collection.
            listItemSynergyThumbnail.SetThumbnailState(haveCard);
        }
    }
}
