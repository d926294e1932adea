/*
 * Holds owned items in six dictionaries keyed by user_item_index, with cards wrapped in CardData
 * and all others stored as Packet2.ItemData. Getters return the entry for a key, or null when it
 * is absent. SetInventoryData applies one item update: it looks up the item's definition in
 * Cache.Item, picks a dictionary by item_type_index, and then adds, replaces or removes the entry
 * depending on quantity. SetInventoryData writes to ElhazData.inventory rather than to the
 * instance it is called on.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class Inventory {
	public Dictionary<long, CardData>		card		= new Dictionary<long, CardData>();
	public Dictionary<long, Packet2.ItemData>	item		= new Dictionary<long, Packet2.ItemData>();
	public Dictionary<long, Packet2.ItemData>	weapon		= new Dictionary<long, Packet2.ItemData>();
	public Dictionary<long, Packet2.ItemData>	armor		= new Dictionary<long, Packet2.ItemData>();
	public Dictionary<long, Packet2.ItemData>	tabard		= new Dictionary<long, Packet2.ItemData>();
	public Dictionary<long, Packet2.ItemData>	elemental	= new Dictionary<long, Packet2.ItemData>();

	public void Clear() {
		item.Clear();
		card.Clear();
		weapon.Clear();
		armor.Clear();
		tabard.Clear();
		elemental.Clear();
	}
	
	/// <summary>
	/// Returns the CardData under this user_item_index, or null when the key is absent, so callers
	/// need no ContainsKey check.
	/// </summary>
	public CardData GetCardData(long userItemIndex) {
		return	(card.ContainsKey(userItemIndex)) ? card[userItemIndex] : null;
	}

	public Packet2.ItemData GetItemData(long userItemIndex) {
		return	(item.ContainsKey(userItemIndex)) ? item[userItemIndex] : null;
	}

	/// <summary>
	/// Scans item values in dictionary order and returns the first whose item_index matches, or
	/// null; this searches by base item, not by key, and only the consumable dictionary.
	/// </summary>
	public Packet2.ItemData GetItemData(int itemIndex) {
		return	item.Select( ( KeyValuePair< long, Packet2.ItemData > data ) => { return	data.Value; } ).Where( ( Packet2.ItemData data ) => { return	data.item_index.Equals( itemIndex ); } ).FirstOrDefault();
	}

	public Packet2.ItemData GetWeaponData(long userItemIndex) {
		return	(weapon.ContainsKey(userItemIndex)) ? weapon[userItemIndex] : null;
	}

	public Packet2.ItemData GetArmorData(long userItemIndex) {
		return	(armor.ContainsKey(userItemIndex)) ? armor[userItemIndex] : null;
	}

	public Packet2.ItemData GetTabardData(long userItemIndex) {
		return	(tabard.ContainsKey(userItemIndex)) ? tabard[userItemIndex] : null;
	}

	public Packet2.ItemData GetElementalData(long userItemIndex) {
		return	(elemental.ContainsKey(userItemIndex)) ? elemental[userItemIndex] : null;
	}

	public void SetInventoryData(Packet2.ItemData itemData) {
		// Updates with item_index zero or below, or with no definition in Cache.Item, are ignored.
		if( 0 >= itemData.item_index ) {
			return;
		} else if( null == Cache.Item.GetData( itemData.item_index ) ) {
			return;
		}
		Model.ItemData	item		= Cache.Item.GetData( itemData.item_index );
		// The category comes from the cached definition, not from the update; types 1, 2 and 4 to
		// 7 are handled, and any other type, such as 3, changes nothing.
		switch( item.item_type_index ) {
		case 1 :	// 카드
			// In each category, quantity 0 removes an existing entry and is ignored when there is
			// none; any other quantity replaces or adds the entry. For example, user_item_index 42
			// arriving with quantity 1 is added, and a later update with quantity 0 removes it.
			if( ElhazData.inventory.card.ContainsKey( itemData.user_item_index ) ) {
				if( itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.card.Remove( itemData.user_item_index );
				} else {
					// A fresh CardData wraps each update instead of the stored one being changed.
					ElhazData.inventory.card[ itemData.user_item_index ]	= new CardData( itemData );
				}
			} else {
				if( !itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.card.Add( itemData.user_item_index, new CardData( itemData ) );
				}
			}
			break;
		case 2 :	// 소모품(아이템)
			if( ElhazData.inventory.item.ContainsKey( itemData.user_item_index ) ) {
				if( itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.item.Remove( itemData.user_item_index );
				} else {
					// The update object itself is stored, so the entry refers to the caller's
					// object.
					ElhazData.inventory.item[ itemData.user_item_index ]	= itemData;
				}
			} else {
				if( !itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.item.Add( itemData.user_item_index, itemData );
				}
			}
			break;
		case 4 :	// 무기
			if( ElhazData.inventory.weapon.ContainsKey( itemData.user_item_index ) ) {
				if( itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.weapon.Remove( itemData.user_item_index );
				} else {
					ElhazData.inventory.weapon[ itemData.user_item_index ]	= itemData;
				}
			} else {
				if( !itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.weapon.Add( itemData.user_item_index, itemData );
				}
			}
			break;
		case 5 :	// 방어구
			if( ElhazData.inventory.armor.ContainsKey( itemData.user_item_index ) ) {
				if( itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.armor.Remove( itemData.user_item_index );
				} else {
					ElhazData.inventory.armor[ itemData.user_item_index ]	= itemData;
				}
			} else {
				if( !itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.armor.Add( itemData.user_item_index, itemData );
				}
			}
			break;
		case 6 :	// 전용장비
			if( ElhazData.inventory.tabard.ContainsKey( itemData.user_item_index ) ) {
				if( itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.tabard.Remove( itemData.user_item_index );
				} else {
					ElhazData.inventory.tabard[ itemData.user_item_index ]	= itemData;
				}
			} else {
				if( !itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.tabard.Add( itemData.user_item_index, itemData );
				}
			}
			break;
		case 7 :	// 엘레멘탈
			if( ElhazData.inventory.elemental.ContainsKey( itemData.user_item_index ) ) {
				if( itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.elemental.Remove( itemData.user_item_index );
				} else {
					ElhazData.inventory.elemental[ itemData.user_item_index ]	= itemData;
				}
			} else {
				if( !itemData.quantity.Equals( 0 ) ) {
					ElhazData.inventory.elemental.Add( itemData.user_item_index, itemData );
				}
			}
			break;
		}
	}
}
