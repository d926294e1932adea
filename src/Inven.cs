/*
 * Keeps six flat lists of Packet.ItemData, one per category, with linear lookups that return the
 * first match or null when nothing matches. Lookups taking a long compare user_item_index, while
 * those taking an int compare baseData.item_index.
 */
using System.Collections.Generic;
using Packet;

public class Inven {
	public List<ItemData> itemList = new List<ItemData>();
	public List<ItemData> cardList = new List<ItemData>();
	public List<ItemData> weaponList = new List<ItemData>();
	public List<ItemData> armorList = new List<ItemData>();
	public List<ItemData> tabardList = new List<ItemData>();
	public List<ItemData> elementalList = new List<ItemData>();

	public void Clear() {
		itemList.Clear();
		cardList.Clear();
		weaponList.Clear();
		armorList.Clear();
		tabardList.Clear();
		elementalList.Clear();
	}
	
	public ItemData GetCardData(long userItemIndex) {
		return cardList.Find(delegate(ItemData itemData) {
			return itemData.user_item_index == userItemIndex;
		});
	}

	public ItemData GetItemData(long userItemIndex) {
		return itemList.Find(delegate(ItemData itemData) {
			return itemData.user_item_index == userItemIndex;
		});
	}

	/// <summary>
	/// The GetItemData overloads differ only by argument type: GetItemData(5) with an int literal
	/// searches baseData.item_index, while a long argument searches user_item_index.
	/// </summary>
	public ItemData GetItemData(int itemIndex) {
		return itemList.Find(delegate(ItemData itemData) {
			return itemData.baseData.item_index == itemIndex;
		});
	}

	/// <summary>
	/// Unlike Inventory, the equipment getters here search by base item index and return the first
	/// copy found.
	/// </summary>
	public ItemData GetWeaponData(int itemIndex) {
		return weaponList.Find(delegate(ItemData itemData) {
			return itemData.baseData.item_index == itemIndex;
		});
	}

	public ItemData GetArmorData(int itemIndex) {
		return armorList.Find(delegate(ItemData itemData) {
			return itemData.baseData.item_index == itemIndex;
		});
	}

	public ItemData GetTabardData(int itemIndex) {
		return tabardList.Find(delegate(ItemData itemData) {
			return itemData.baseData.item_index == itemIndex;
		});
	}

	public ItemData GetElementalData(int itemIndex) {
		return elementalList.Find(delegate(ItemData itemData) {
			return itemData.baseData.item_index == itemIndex;
		});
	}
}
