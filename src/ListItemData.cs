/*
 * Pairs a packet item with list display flags and an item type. The flags start true and the type
 * defaults to 0. The parameterless constructor leaves data null.
 */
using UnityEngine;

internal class ListItemData {
	public Packet2.ItemData data;
	public bool isAble = true;
	public bool isVisible = true;
	public int itemType;
	
	public ListItemData(Packet2.ItemData data){
		this.data = data;
		this.isAble = true;
		this.isVisible = true;
		this.itemType = 0;
	}
	public ListItemData(Packet2.ItemData data, int itemType){
		this.data = data;
		this.isAble = true;
		this.isVisible = true;
		this.itemType = itemType;
	}
	public ListItemData(){
	}
}
