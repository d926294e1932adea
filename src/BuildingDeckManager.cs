/*
 * Runs the deck-editing screen for the building stored in ElhazData.enterBuildingEnum. Awake picks
 * the attack-post or defense-post scene objects and indexes the model slots and deck card slots by
 * child name. Start binds teamList to team1, team2 or team3 of the user data and reveals the scene
 * once the DeckDataDisplay coroutine returns. ChangeDeck and Remove edit teamList, the inventory
 * card positions and the running totals through SetRemoveDeck and AddDeck. SetDeckData matches
 * group data against teamList to light synergy slots, using the per-position effect objects that
 * CreateCharacterSet records. Exit posts the slot order to the server, and
 * TeamPositionChooseSuccess rebuilds the inventory and team list from the reply before leaving or
 * opening the next popup scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Model;
using UnityEngine;

public partial class BuildingDeckManager : MonoBehaviour
{
	/// <summary>
	/// Integer value of the entered BuildingEnum; it is also cast to CardSelectTypeEnum, written as
	/// team_index on added cards and sent as team_index by Exit.
	/// </summary>
	private int buildingIndex;
	/// <summary>
	/// Maps each lit synergy slot object to its name, text and effect objects; SetDeckData rebuilds
	/// it on every call and SynergyInfo reads it.
	/// </summary>
	private Dictionary<GameObject, CSynergyData> synergyData = new Dictionary<GameObject, CSynergyData>();
	public Camera ui3DCamera;
	public GameObject top;
	public GameObject menu;
	public GameObject buildingInfo;
	public GameObject characterSlotAttackPost;
	public GameObject characterSlotDefensePost;
	/// <summary>
	/// Whichever of the two slot roots Awake selected; its children become modelSlot.
	/// </summary>
	private GameObject characterSlot;
	/// <summary>
	/// Keys are child names, while lookups build "Slot" + position, so the children must be named
	/// Slot1, Slot2 and so on.
	/// </summary>
	private Dictionary<string, GameObject> modelSlot = new Dictionary<string, GameObject>();
	/// <summary>
	/// UI card slots under the menu's CardSlot child, keyed by the same "Slot" + position names;
	/// GoldCharge, CashCharge and Exit read their user_item_index.
	/// </summary>
	private Dictionary<string, GameObject> deckSlot = new Dictionary<string, GameObject>();
	public GameObject backgroundPlaceAttackPost;
	public GameObject backgroundPlaceDefensePost;
	private GameObject backgroundPlace;
	public ItemListManager cardListManager;
	/// <summary>
	/// Effect object under each spawned character, keyed by its team position; SetDeckData indexes
	/// it directly, so every grouped team card needs an entry for its position.
	/// </summary>
	private Dictionary<TargetEnum, GameObject> synergyEffect = new Dictionary<TargetEnum, GameObject>();
	/// <summary>
	/// Set by BuildingDataDisplay from the building's level data; ChangeDeck refuses any change
	/// that would push totalCost above it.
	/// </summary>
	private int maxCost;
	/// <summary>
	/// Running totals for the current team; SetRemoveDeck subtracts a removed card's damage,
	/// defense, health and cost.
	/// </summary>
	private int totalAtk;
	private int totalDef;
	private int totalHp;
	private int totalCost;
	/// <summary>
	/// The single open tooltip; every deck change and every new tooltip destroys it first, so at
	/// most one exists.
	/// </summary>
	private GameObject messageToolTip;
	private List<Packet2.TeamData> teamList;
	/// <summary>
	/// Set at the end of Start; until then OnEnable returns at once, because teamList is still
	/// unset when OnEnable first runs.
	/// </summary>
	private bool isInit;
	public GameObject toolTip;
	private List<GameObject> character = new List<GameObject>();
	/// <summary>
	/// When true, TeamPositionChooseSuccess closes the scene instead of opening a follow-on popup.
	/// </summary>
	public bool fromCity
	{
		get;
		set;
	}
	private void Awake()
	{
		// The 3D camera stays off until Start has filled the scene.
		this.ui3DCamera.enabled = false;
		if (Function.userAuthentication())
		{
			this.buildingIndex = (int)ElhazData.enterBuildingEnum;
			switch (ElhazData.enterBuildingEnum)
			{
			// The hunter post shares the attack-post layout.
			case BuildingEnum.HUNTER_POST:
			case BuildingEnum.ATTACK_POST:
				this.backgroundPlaceAttackPost.SetActive(true);
				this.characterSlotAttackPost.SetActive(true);
				this.backgroundPlaceDefensePost.SetActive(false);
				this.characterSlotDefensePost.SetActive(false);
				this.backgroundPlace = this.backgroundPlaceAttackPost;
				this.characterSlot = this.characterSlotAttackPost;
				break;
			case BuildingEnum.DEFENSE_POST:
			{
				// Moves the building info panel to local x = 1000 for the defense post, keeping
				// its y and z.
				Vector3 localPosition = this.buildingInfo.transform.localPosition;
				localPosition.x = 1000f;
				this.buildingInfo.transform.localPosition = localPosition;
				this.backgroundPlaceAttackPost.SetActive(false);
				this.characterSlotAttackPost.SetActive(false);
				this.backgroundPlaceDefensePost.SetActive(true);
				this.characterSlotDefensePost.SetActive(true);
				this.backgroundPlace = this.backgroundPlaceDefensePost;
				this.characterSlot = this.characterSlotDefensePost;
				break;
			}
			}
			// The chosen layout's roots and the info panel are hidden again here; Start shows them
			// only after the deck data is displayed.
			this.backgroundPlace.SetActive(false);
			this.characterSlot.SetActive(false);
			this.buildingInfo.SetActive(false);
			// Routes card list flips to CardListFlip, which hides the deck scene while the list is
			// flipped open.
			this.cardListManager.FlipEvent = new ItemListManager.FlipEventFunc(this.CardListFlip);
			int childCount = this.characterSlot.transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				GameObject gameObject = this.characterSlot.transform.GetChild(i).gameObject;
				// Dictionary.Add throws on a repeated key, so slot children need unique names.
				this.modelSlot.Add(gameObject.name, gameObject);
			}
			Transform transform = Function.FindChild(this.menu, "CardSlot").transform;
			childCount = transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				GameObject gameObject = transform.GetChild(i).gameObject;
				this.deckSlot.Add(gameObject.name, gameObject);
			}
		}
	}
	private IEnumerator Start()
	{
		// The card list is built before the team list is chosen; the refresh passes buildingIndex
		// as a CardSelectTypeEnum, so the two enums must share numeric values.
		this.cardListManager.CardInit((int)CardListSortEnum.ALL);
		this.cardListManager.CardListRefresh((CardSelectTypeEnum)this.buildingIndex, CardDropTypeEnum.CARD_DECK);
		switch (ElhazData.enterBuildingEnum)
		{
		case BuildingEnum.HUNTER_POST:
			this.teamList = ElhazData.userDataRenewal.team1;
			break;
		case BuildingEnum.ATTACK_POST:
			this.teamList = ElhazData.userDataRenewal.team2;
			break;
		case BuildingEnum.DEFENSE_POST:
			this.teamList = ElhazData.userDataRenewal.team3;
			break;
		}
		// BuildingDataDisplay must run before any cost check, since it sets maxCost.
		this.SetUserInfo();
		this.BuildingDataDisplay();
		yield return base.StartCoroutine(this.DeckDataDisplay());
		PopupSceneManger.Instance.ViewPopupScene();
		// If the popup scene is not yet shown, the coroutine waits a single frame before revealing
		// the scene.
		if (!PopupSceneManger.Instance.isShowView)
		{
			yield return null;
		}
		this.buildingInfo.SetActive(true);
		this.characterSlot.SetActive(true);
		this.backgroundPlace.SetActive(true);
		this.ui3DCamera.enabled = true;
		// isInit turns true half a second after the scene becomes visible.
		yield return new WaitForSeconds(0.5f);
		this.isInit = true;
		yield break;
	}
	/// <summary>
	/// Brings inventory team tags back in line with teamList when the screen is re-enabled after
	/// Start.
	/// </summary>
	private void OnEnable()
	{
		if (!this.isInit)
		{
			return;
		}
		// First tags every card in teamList with the entered building.
		foreach (Packet2.TeamData current in this.teamList)
		{
			ElhazData.inventory.GetCardData(current.user_item_index).variableData.team_index = (int)ElhazData.enterBuildingEnum;
		}
		// Then clears the tag to 0 on any card tagged with this building that is not in teamList;
		// e.g. teamList holds cards 11 and 12 while card 13 is also tagged, so only card 13 is
		// cleared.
		List<CardData> list = (from d in ElhazData.inventory.card
		where d.Value.variableData.team_index.Equals((int)ElhazData.enterBuildingEnum)
		select d.Value).ToList<CardData>();
		using (List<CardData>.Enumerator enumerator = list.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CardData data = enumerator.Current;
				if (this.teamList.Find((Packet2.TeamData deckData) => deckData.user_item_index.Equals(data.variableData.user_item_index)) == null)
				{
					ElhazData.inventory.GetCardData(data.variableData.user_item_index).variableData.team_index = 0;
				}
			}
		}
		base.StartCoroutine(this.DeckDataDisplay());
		this.SetUserInfo();
	}
	/// <summary>
	/// Shows coin, gold and cash from the user data; a label without a UILabel component is
	/// skipped.
	/// </summary>
	private void SetUserInfo()
	{
		UILabel component = Function.FindChild(this.top, "LabelUserCoin").GetComponent<UILabel>();
		UILabel component2 = Function.FindChild(this.top, "LabelUserGold").GetComponent<UILabel>();
		UILabel component3 = Function.FindChild(this.top, "LabelUserCash").GetComponent<UILabel>();
		if (null != component)
		{
			component.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.coin);
		}
		if (null != component2)
		{
			component2.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.gold);
		}
		if (null != component3)
		{
			component3.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.cash);
		}
	}
	private void BuildingDataDisplay()
	{
		UILabel component = Function.FindChild(this.top, "LabelName").GetComponent<UILabel>();
		// The building name is looked up with the BuildingEnum member name as the localization
		// key, and the title appends the localized "DECK_SETTING" string.
		string uIString = LocalizeManager.Instance.GetUIString(((BuildingEnum)this.buildingIndex).ToString());
		component.text = uIString + " " + LocalizeManager.Instance.GetUIString("DECK_SETTING");
		// The user's building entry is found by index, then the level table row matching both its
		// index and its current level.
		Packet2.BuildingData buildingData = ElhazData.userDataRenewal.building.Find((Packet2.BuildingData d) => d.building_index.Equals((int)ElhazData.enterBuildingEnum));
		BuildingLevelData buildingLevelData = Cache.BuildingLevel.data.Find((BuildingLevelData data) => data.building_index.Equals(buildingData.building_index) && data.level.Equals(buildingData.level));
		component = Function.FindChild(this.buildingInfo, "LabelBuildingName").GetComponent<UILabel>();
		component.text = uIString;
		component = Function.FindChild(this.buildingInfo, "LabelLevel").GetComponent<UILabel>();
		component.text = buildingData.level.ToString();
		GameObject gameObject = Function.FindChild(this.buildingInfo, "Attack");
		component = Function.FindChild(gameObject, "LabelValue").GetComponent<UILabel>();
		component.text = buildingData.damage + buildingLevelData.damage + "%";
		gameObject = Function.FindChild(this.buildingInfo, "Health");
		component = Function.FindChild(gameObject, "LabelValue").GetComponent<UILabel>();
		component.text = buildingData.health + buildingLevelData.max_health + "%";
		// The level row's max_cost becomes the cost cap for this deck.
		this.maxCost = buildingLevelData.max_cost;
	}
	/// <summary>
	/// Writes the card count and the cost, attack and health totals to the Deck panel, then
	/// recomputes which synergy effect sets the team activates.
	/// </summary>
	private void SetDeckData()
	{
		GameObject cardInfo = Function.FindChild(this.menu, "Deck");
		GameObject registCardCount = Function.FindChild(cardInfo, "RegistCardCount");
		UILabel cardSlotCount2 = Function.FindChild(registCardCount, "LabelRegistCardCount").GetComponent<UILabel>();
		cardSlotCount2.text = this.teamList.Count.ToString();
		registCardCount = Function.FindChild(cardInfo, "Cost");
		UILabel cardSlotCount = Function.FindChild(registCardCount, "LabelCurrentCost").GetComponent<UILabel>();
		cardSlotCount.text = this.totalCost.ToString();
		cardSlotCount = Function.FindChild(registCardCount, "LabelMaxCost").GetComponent<UILabel>();
		cardSlotCount.text = this.maxCost.ToString();
		registCardCount = Function.FindChild(cardInfo, "Attack");
		cardSlotCount = Function.FindChild(registCardCount, "LabelValue").GetComponent<UILabel>();
		cardSlotCount.text = this.totalAtk.ToString();
		registCardCount = Function.FindChild(cardInfo, "Health");
		cardSlotCount = Function.FindChild(registCardCount, "LabelValue").GetComponent<UILabel>();
		cardSlotCount.text = this.totalHp.ToString();
		registCardCount = Function.FindChild(cardInfo, "Synergy");
		// Previous slot entries are copied so that slots already lit can skip the activation
		// animation.
		Dictionary<GameObject, CSynergyData> temSynergyData = new Dictionary<GameObject, CSynergyData>();
		foreach (GameObject current in this.synergyData.Keys)
		{
			temSynergyData.Add(current, this.synergyData[current]);
		}
		this.synergyData.Clear();
		GameObject synergySlotObj = Function.FindChild(registCardCount, "SynergySlot");
		if (synergySlotObj)
		{
			List<int> list = new List<int>();
			Dictionary<int, List<GameObject>> dictionary = new Dictionary<int, List<GameObject>>();
			// Each group row lists up to eight group indexes in properties group1 to group8, read
			// by reflection.
			foreach (GroupData current2 in Cache.Group.data)
			{
				bool flag = true;
				int num = 0;
				Type type = current2.GetType();
				// Indexes of zero or below count as empty; each positive index needs a team card
				// whose item has that group_index. E.g. group1 = 3, group2 = 7 and the rest 0
				// gives num = 6, and the row is active only if cards of groups 3 and 7 are both on
				// the team.
				for (int i = 0; i < 8; i++)
				{
					PropertyInfo property = type.GetProperty("group" + (i + 1));
					int groupIndex = (int)property.GetValue(current2, null);
					if (0 >= groupIndex)
					{
						num++;
					}
					else
					{
						Packet2.TeamData teamData = this.teamList.Find((Packet2.TeamData data) => Cache.Item.GetData(data.item_index).group_index.Equals(groupIndex));
						if (0 < groupIndex && teamData == null)
						{
							// One missing group makes the whole row inactive.
							flag = false;
							break;
						}
						TargetEnum targetEnum = TargetEnum.NONE;
						// Positions 1 to 8 map to TEAM1_CHARACTER1 to TEAM1_CHARACTER8; any other
						// position leaves NONE.
						switch (teamData.position)
						{
						case 1:
							targetEnum = TargetEnum.TEAM1_CHARACTER1;
							break;
						case 2:
							targetEnum = TargetEnum.TEAM1_CHARACTER2;
							break;
						case 3:
							targetEnum = TargetEnum.TEAM1_CHARACTER3;
							break;
						case 4:
							targetEnum = TargetEnum.TEAM1_CHARACTER4;
							break;
						case 5:
							targetEnum = TargetEnum.TEAM1_CHARACTER5;
							break;
						case 6:
							targetEnum = TargetEnum.TEAM1_CHARACTER6;
							break;
						case 7:
							targetEnum = TargetEnum.TEAM1_CHARACTER7;
							break;
						case 8:
							targetEnum = TargetEnum.TEAM1_CHARACTER8;
							break;
						}
						// The member's effect object is collected once per effect set, shared by
						// every row with that effect_set_index.
						int effect_set_index = current2.effect_set_index;
						if (!dictionary.ContainsKey(effect_set_index))
						{
							List<GameObject> list2 = new List<GameObject>();
							list2.Add(this.synergyEffect[targetEnum]);
							dictionary.Add(effect_set_index, list2);
						}
						else if (!dictionary[effect_set_index].Contains(this.synergyEffect[targetEnum]))
						{
							dictionary[effect_set_index].Add(this.synergyEffect[targetEnum]);
						}
					}
				}
				// A row whose eight entries are all empty is never active.
				if (num.Equals(8))
				{
					flag = false;
				}
				if (flag)
				{
					list.Add(current2.effect_set_index);
				}
			}
			// Slot j, the child named "Slot" + (j + 1), shows the j-th active effect set; if two
			// active rows share an effect set, each fills its own slot.
			for (int i = synergySlotObj.transform.childCount, j = 0; j < i; j++)
			{
				GameObject gameObject = Function.FindChild(synergySlotObj, "Slot" + (j + 1));
				GameObject gameObject2 = Function.FindChild(gameObject, "SynergyIcon");
				if (gameObject2)
				{
					if (list.Count > j)
					{
						int num2 = list[j];
						List<GameObject> list3 = new List<GameObject>();
						UITexture component = gameObject2.GetComponent<UITexture>();
						// Gathers the effect objects recorded for this slot's set without
						// duplicates.
						using (Dictionary<int, List<GameObject>>.KeyCollection.Enumerator enumerator2 = dictionary.Keys.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								int current3 = enumerator2.Current;
								if (current3.Equals(num2))
								{
									for (int k = 0; k < dictionary[num2].Count; k++)
									{
										if (!list3.Contains(dictionary[num2][k]))
										{
											list3.Add(dictionary[num2][k]);
										}
									}
								}
							}
						}
						// The icon texture changes only when buffIcon has an entry for the set.
						if (ElhazData.buffIcon.ContainsKey(list[j]))
						{
							component.mainTexture = ElhazData.buffIcon[list[j]];
						}
						// Name and text come from the effect strings keyed "N" and "T" followed by
						// the set index.
						string name = LocalizeManager.Instance.GetEffectString("N" + list[j]);
						string text = LocalizeManager.Instance.GetEffectString("T" + list[j]);
						// Keyed by the slot object (the icon's parent), so SynergyInfo finds the
						// entry only when given that slot object.
						this.synergyData.Add(gameObject2.transform.parent.gameObject, new CSynergyData(name, text, list3));
						// A slot lit on the previous pass just shows its icon; a newly lit slot
						// plays the activation animation.
						if (temSynergyData.ContainsKey(gameObject2.transform.parent.gameObject))
						{
							gameObject2.SetActive(true);
						}
						else
						{
							gameObject.animation.Play("ListItemSynergyActive");
						}
					}
					else
					{
						// Slots past the active count stop animating and hide their icon.
						gameObject.animation.Stop();
						gameObject2.SetActive(false);
					}
				}
			}
		}
	}
	/// <summary>
	/// Clears the model slot for the card's position, spawns the character there and waits for it;
	/// on success it records the character and replaces the synergy effect entry for that position.
	/// </summary>
	private IEnumerator CreateCharacterSet(CardData cardData)
	{
		string key = "Slot" + cardData.variableData.position;
		Function.RemoveChilds(this.modelSlot[key]);
		CharacterDataSet dataSet = new CharacterDataSet();
		yield return base.StartCoroutine(CreateCharacter.Instance.CreateCharacterSet(cardData.baseData.item_index, dataSet, this.modelSlot[key]));
		if (dataSet.character)
		{
			this.character.Add(dataSet.character);
			TargetEnum targetEnum = TargetEnum.NONE;
			switch (cardData.variableData.position)
			{
			case 1:
				targetEnum = TargetEnum.TEAM1_CHARACTER1;
				break;
			case 2:
				targetEnum = TargetEnum.TEAM1_CHARACTER2;
				break;
			case 3:
				targetEnum = TargetEnum.TEAM1_CHARACTER3;
				break;
			case 4:
				targetEnum = TargetEnum.TEAM1_CHARACTER4;
				break;
			case 5:
				targetEnum = TargetEnum.TEAM1_CHARACTER5;
				break;
			case 6:
				targetEnum = TargetEnum.TEAM1_CHARACTER6;
				break;
			case 7:
				targetEnum = TargetEnum.TEAM1_CHARACTER7;
				break;
			case 8:
				targetEnum = TargetEnum.TEAM1_CHARACTER8;
				break;
			}
			// The old entry is removed first because Dictionary.Add throws on an existing key.
			if (this.synergyEffect.ContainsKey(targetEnum))
			{
				this.synergyEffect.Remove(targetEnum);
			}
			this.synergyEffect.Add(targetEnum, Function.FindChild(Function.FindChild(dataSet.character, "DUMMY_GROUND"), "synergyEffectObj"));
		}
		yield break;
	}
	/// <summary>
	/// While the card list is flipped open the deck scene is hidden; on flipping back it is shown
	/// and every model cross-fades to its "Wait" animation.
	/// </summary>
	private void CardListFlip(bool isFlipOn)
	{
		this.menu.SetActive(!isFlipOn);
		this.buildingInfo.SetActive(!isFlipOn);
		this.characterSlot.SetActive(!isFlipOn);
		this.backgroundPlace.SetActive(!isFlipOn);
		if (!isFlipOn)
		{
			foreach (GameObject current in this.modelSlot.Values)
			{
				Animation componentInChildren = current.GetComponentInChildren<Animation>();
				if (componentInChildren)
				{
					componentInChildren.CrossFade("Wait");
				}
			}
		}
	}
	/// <summary>
	/// Redraws the deck panel only when a card was actually at the position.
	/// </summary>
	public void Remove(int position)
	{
		Packet2.TeamData teamData = this.SetRemoveDeck(position);
		if (teamData != null)
		{
			this.SetDeckData();
		}
	}
	/// <summary>
	/// Takes the card at the position off the team: closes the tooltip, clears its model and UI
	/// slot, resets its position to 0, subtracts its stats and tells the card list. Returns null
	/// when the position is empty, including position 0, so ChangeDeck can call it with a card's
	/// old position unconditionally.
	/// </summary>
	private Packet2.TeamData SetRemoveDeck(int position)
	{
		if (null != this.messageToolTip)
		{
			UnityEngine.Object.Destroy(this.messageToolTip);
			this.messageToolTip = null;
		}
		Packet2.TeamData teamData = this.teamList.Find((Packet2.TeamData data) => data.position.Equals(position));
		if (teamData != null)
		{
			this.teamList.Remove(teamData);
			Function.RemoveChilds(this.modelSlot["Slot" + teamData.position]);
			this.deckSlot["Slot" + teamData.position].GetComponent<ListItemCardDeck>().Init();
			CardData cardData = ElhazData.inventory.GetCardData(teamData.user_item_index);
			cardData.variableData.position = 0;
			this.totalAtk -= cardData.damage;
			this.totalDef -= cardData.defense;
			this.totalHp -= cardData.health;
			this.totalCost -= cardData.baseData.cost;
			this.cardListManager.SetCardRemove(teamData.user_item_index);
		}
		return teamData;
	}
	/// <summary>
	/// Places a card at a position, either from the card list (current position 0) or from another
	/// deck slot, swapping with any card already at the target.
	/// </summary>
	public void ChangeDeck(CardData cardData, int position)
	{
		if (null != this.messageToolTip)
		{
			UnityEngine.Object.Destroy(this.messageToolTip);
			this.messageToolTip = null;
		}
		Packet2.TeamData teamData = this.teamList.Find((Packet2.TeamData data) => data.position.Equals(position));
		CardData cardData2 = (teamData == null) ? null : ElhazData.inventory.GetCardData(teamData.user_item_index);
		int position2 = cardData.variableData.position;
		// Dropping a card on its own slot changes nothing.
		if (position2.Equals(position))
		{
			return;
		}
		// A new card into an empty slot is refused once the team already holds five cards;
		// replacing or moving does not grow the team.
		if (cardData2 == null && 0 >= position2 && 5 <= this.teamList.Count)
		{
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("CARD_DECK_OVER"));
			return;
		}
		ItemData data2 = Cache.Item.GetData(cardData.baseData.item_index);
		// value is the cost freed by the change: the card's own cost when moving within the deck,
		// the replaced card's cost when a new card replaces one, else 0. E.g. totalCost 20,
		// maxCost 25, a new card of cost 8 onto a slot holding cost 4 gives 20 + 8 - 4 = 24 and is
		// allowed; onto an empty slot 28 is refused.
		int value = (0 < position2) ? data2.cost : ((cardData2 != null) ? Cache.Item.GetData(cardData2.baseData.item_index).cost : 0);
		if (this.totalCost + data2.cost - value > this.maxCost)
		{
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("DECK_COST_OVER"));
			return;
		}
		// Only one team card per group: another card of the same group blocks the change unless it
		// is the card being replaced at the target.
		if (0 < data2.group_index)
		{
			Packet2.TeamData teamData2 = this.teamList.Find((Packet2.TeamData d) => !d.user_item_index.Equals(cardData.variableData.user_item_index) && Cache.Item.GetData(d.item_index).group_index.Equals(data2.group_index));
			if (teamData2 != null && (teamData == null || (teamData != null && !teamData2.Equals(teamData))))
			{
				ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("DONT_SET_DECK_CARD"));
				return;
			}
		}
		// Both slots are cleared before re-adding; when swapping, the displaced card goes to the
		// old position, e.g. card A at 2 dropped on 4 holding B puts A at 4 and B at 2.
		this.SetRemoveDeck(position2);
		this.SetRemoveDeck(position);
		this.AddDeck(cardData, position);
		if (cardData2 != null && 0 < position2)
		{
			this.AddDeck(cardData2, position2);
		}
		base.StartCoroutine(this.DeckDataDisplay());
	}
	/// <summary>
	/// Marks the card with the position and this building's team index, tells the card list, and
	/// appends a matching team entry.
	/// </summary>
	private void AddDeck(CardData cardData, int position)
	{
		cardData.variableData.position = position;
		cardData.variableData.team_index = this.buildingIndex;
		this.cardListManager.SetCardDeck(cardData);
		this.teamList.Add(new Packet2.TeamData
		{
			team_index = cardData.variableData.team_index,
			system_item_index = cardData.variableData.system_item_index,
			user_item_index = cardData.variableData.user_item_index,
			item_index = cardData.baseData.item_index,
			position = position
		});
	}
	/// <summary>
	/// Replays the slot's effect objects by toggling each off and on, then opens a fresh tooltip
	/// with the set's name and text anchored to the slot, its "Item" child raised 16 units.
	/// </summary>
	private void SynergyInfo(GameObject button)
	{
		if (this.synergyData.ContainsKey(button))
		{
			CSynergyData cSynergyData = this.synergyData[button];
			for (int i = 0; i < cSynergyData.effect.Count; i++)
			{
				GameObject gameObject = cSynergyData.effect[i];
				gameObject.SetActive(false);
				gameObject.SetActive(true);
			}
			if (null != this.messageToolTip)
			{
				UnityEngine.Object.Destroy(this.messageToolTip);
				this.messageToolTip = null;
			}
			GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load("Prefab/UI/Popup/UIItemToolTip")) as GameObject;
			ItemToolTip component = gameObject2.GetComponent<ItemToolTip>();
			component.SetToolTip(this.synergyData[button].name, this.synergyData[button].text, button);
			component.transform.FindChild("Item").localPosition = Vector3.up * 16f;
			this.messageToolTip = gameObject2;
		}
	}
	/// <summary>
	/// Hands the option action to CityManager.
	/// </summary>
	private IEnumerator Option()
	{
		CityManager.Instance.Option();
		yield break;
	}
	/// <summary>
	/// Hands the message action to CityManager.
	/// </summary>
	private void Message()
	{
		CityManager.Instance.Message();
	}
	/// <summary>
	/// Opens shop 3 only when at least one deck slot holds a card; an empty deck shows the server
	/// message keyed "250".
	/// </summary>
	private void GoldCharge()
	{
		int num = 0;
		foreach (GameObject current in this.deckSlot.Values)
		{
			ListItemCardDeck component = current.GetComponent<ListItemCardDeck>();
			if (0L < component.user_item_index)
			{
				num++;
			}
		}
		if (0 >= num)
		{
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString("250"));
			return;
		}
		CityManager.Instance.Shop(3);
	}
	/// <summary>
	/// Same empty-deck check as GoldCharge, then opens shop 4.
	/// </summary>
	private void CashCharge()
	{
		int num = 0;
		foreach (GameObject current in this.deckSlot.Values)
		{
			ListItemCardDeck component = current.GetComponent<ListItemCardDeck>();
			if (0L < component.user_item_index)
			{
				num++;
			}
		}
		if (0 >= num)
		{
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString("250"));
			return;
		}
		CityManager.Instance.Shop(4);
	}
	/// <summary>
	/// Builds the position list as one entry per deck slot in deckSlot enumeration order, each
	/// "id," or just ","; e.g. slots holding 11, nothing and 12 give "11,,12,".
	/// </summary>
	private IEnumerator Exit()
	{
		int teamPositionCount = 0;
		string teamPostionStr = string.Empty;
		using (Dictionary<string, GameObject>.ValueCollection.Enumerator enumerator = this.deckSlot.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject slot = enumerator.Current;
				ListItemCardDeck deckCardData = slot.GetComponent<ListItemCardDeck>();
				if (0L < deckCardData.user_item_index)
				{
					teamPostionStr = teamPostionStr + deckCardData.user_item_index + ",";
					teamPositionCount++;
				}
				else
				{
					teamPostionStr += ",";
				}
			}
		}
		// An empty deck cannot be saved and shows the same "250" message.
		if (0 >= teamPositionCount)
		{
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString("250"));
			yield break;
		}
		// Shows the loading overlay and stops CityManager input before posting the team index and
		// list.
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		CityManager.Instance.EventReceive(false);
		yield return base.StartCoroutine(ClientManager.Instance.http.Request("/TeamPositionChoose").AddParam("team_index", this.buildingIndex.ToString()).AddParam("team_position_list", teamPostionStr).DoPost(new Module.Http.Success(this.TeamPositionChooseSuccess), new Module.Http.Failure(this.RequestFailure)));
		yield break;
	}
	/// <summary>
	/// Refreshes user data, then replaces every returned card in the inventory and rebuilds the
	/// team list from the returned cards with a positive team_index.
	/// </summary>
	private IEnumerator TeamPositionChooseSuccess(string text)
	{
		yield return base.StartCoroutine(DataRequest.Instance.RequestUserData(true));
		Packet2.TeamResult result = Function.JsonDeserialize<Packet2.TeamResult>(text);
		List<Packet2.TeamData> teamDatas = new List<Packet2.TeamData>();
		for (int index = 0; index < result.item.Count; index++)
		{
			Packet2.ItemData data = result.item[index];
			// Remove before Add keeps Dictionary.Add from throwing when the card already exists.
			ElhazData.inventory.card.Remove(data.user_item_index);
			ElhazData.inventory.card.Add(data.user_item_index, new CardData(data));
			if (0 < data.team_index)
			{
				teamDatas.Add(new Packet2.TeamData
				{
					team_index = data.team_index,
					system_item_index = data.system_item_index,
					user_item_index = data.user_item_index,
					item_index = data.item_index,
					position = data.position
				});
			}
		}
		switch ((BuildingEnum)this.buildingIndex)
		{
		case BuildingEnum.HUNTER_POST:
			ElhazData.userDataRenewal.team1 = teamDatas;
			break;
		case BuildingEnum.ATTACK_POST:
			ElhazData.userDataRenewal.team2 = teamDatas;
			break;
		case BuildingEnum.DEFENSE_POST:
			ElhazData.userDataRenewal.team3 = teamDatas;
			break;
		}
		ClientManager.Instance.DestroyCommonLoading();
		// Unless opened from the city, the hunter post continues to the adventure map popup and
		// the attack post to its popup scene; the defense post, or any screen opened from the
		// city, resets the entered building and closes.
		if (!this.fromCity)
		{
			GameObject gameObject = null;
			switch ((BuildingEnum)this.buildingIndex)
			{
			case BuildingEnum.HUNTER_POST:
				gameObject = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupAdventureMapScene");
				break;
			case BuildingEnum.ATTACK_POST:
				gameObject = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupAttackPostScene");
				break;
			}
			if (null != gameObject)
			{
				GameObject popupScene = UnityEngine.Object.Instantiate(gameObject) as GameObject;
				PopupSceneManger.Instance.InitPopupScene(popupScene);
				yield break;
			}
		}
		ElhazData.enterBuildingEnum = BuildingEnum.NONE;
		PopupSceneManger.Instance.CloseScene();
		yield break;
	}
	/// <summary>
	/// Shows the localized server reason, removes the loading overlay and restores 2D-only input.
	/// </summary>
	private IEnumerator RequestFailure(string text, Packet2.Result result)
	{
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		yield break;
	}
	/// <summary>
	/// Forwards the tooltip to CityManager only when one is assigned.
	/// </summary>
	private void ProgressBarTooltip()
	{
		if (this.toolTip)
		{
			CityManager.Instance.ProgressBarTooltip(this.toolTip);
		}
	}
}
