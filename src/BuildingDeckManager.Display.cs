/*
 * Rebuilds the deck screen as a coroutine. It zeroes the stat totals, resets every card slot and
 * removes the models, then walks the team list, placing each card found in the inventory into its
 * numbered slot and summing its stats and cost. Models are created one card at a time, after which
 * they all play the wait animation and SetDeckData runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BuildingDeckManager
{
	/// <summary>
	/// 덱 화면 갱신 : 카드 슬롯, 캐릭터 모델, 합계(공격/방어/체력/코스트), 시너지
	/// </summary>
	private IEnumerator DeckDataDisplay()
	{
		this.totalAtk = 0;
		this.totalDef = 0;
		this.totalHp = 0;
		this.totalCost = 0;
		this.character.Clear();
		this.synergyEffect.Clear();
		foreach (GameObject slot in this.deckSlot.Values)
		{
			slot.GetComponent<ListItemCardDeck>().Init();
		}
		foreach (GameObject slotModel in this.modelSlot.Values)
		{
			Function.RemoveChilds(slotModel);
		}
		// Iterates a copy so the enumeration is not broken if teamList changes while the loop is
		// suspended on model creation.
		List<Packet2.TeamData> list = new List<Packet2.TeamData>(this.teamList);
		foreach (Packet2.TeamData teamData in list)
		{
			CardData cardData = ElhazData.inventory.GetCardData(teamData.user_item_index);
			if (cardData == null)
			{
				continue;
			}
			cardData.variableData.position = teamData.position;
			cardData.variableData.team_index = this.buildingIndex;
			// Keys are "Slot" plus the position, so position 3 maps to "Slot3" in both deckSlot
			// and modelSlot.
			string key = "Slot" + teamData.position;
			if (this.deckSlot.ContainsKey(key))
			{
				this.deckSlot[key].GetComponent<ListItemCardDeck>().SetDeck(cardData, this);
			}
			// Totals include every card found in the inventory, even when no slot key matches.
			this.totalAtk += cardData.damage;
			this.totalDef += cardData.defense;
			this.totalHp += cardData.health;
			this.totalCost += cardData.baseData.cost;
			if (this.modelSlot.ContainsKey(key))
			{
				// Waits for each model to finish before moving to the next card.
				yield return base.StartCoroutine(this.CreateCharacterSet(cardData));
			}
		}
		foreach (GameObject model in this.character)
		{
			if (model && null != model.animation)
			{
				model.animation.Play(CharacterAnimEnum.Wait.ToString());
			}
		}
		this.SetDeckData();
		yield break;
	}
}
