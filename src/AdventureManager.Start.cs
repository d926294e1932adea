/*
 * Sets the adventure scene up and starts the journey loop. Start reads the chosen area from
 * ElhazData.currentMapAreaData, loads the shared prefabs, effects and sounds, lays out the battle
 * positions, builds team 1 from ElhazData.userDataRenewal.team1 with its HUD card slots, pools the
 * area's monsters, plays an AREA_ENTER scenario when the current scenario waits for this area, and
 * finally starts AdventureStart, which runs TravelCheck, TravelProcess and StartEvent. The friend
 * chosen in the summon popup (friendLeaderIndex) joins later through SummonFriend.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Model;

public partial class AdventureManager : MonoBehaviour
{
	private IEnumerator Start()
	{
		// Awake has already sent an unauthenticated user back to the patch scene.
		if (ElhazData.userDataRenewal.data.user_index <= 0)
		{
			yield break;
		}

		ClientManager.Instance.Log("Start Adventure Scene");
		// 도시 체류 종료: the battle session starts, so the city's session re-post and reload stop.
		StartCoroutine(ClientManager.Instance.BattleSessionAdd());

		mapAreaData = ElhazData.currentMapAreaData;
		ElhazData.gameSpeed = doubleSpeed.isChecked ? doubleSpeedValue : defaultSpeedValue;
		Time.timeScale = 1f;

		EventReceive(false);
		pauseBtn.collider.enabled = false;

		// 공용 프리팹
		hpGauge = Resources.Load("Prefab/UI/UICharacterHpGauge");
		shadow = Resources.Load("Prefab/EtcObject/ShadowBattleObject");
		uiPopupBattleResult = Resources.Load("Prefab/UI/Popup/UIPopupBattleResult");
		uiPopupCollectionComplete = Resources.Load("Prefab/UI/Popup/UIPopupCollectionComplete");
		uiPopupBattlePause = Resources.Load("Prefab/UI/Popup/UIPopupBattlePause");
		uiBattleDamage = Resources.Load("Prefab/UI/UIBattleDamage");
		uiListItemBattleBuff = Resources.Load("Prefab/UI/ListItem/UIListItemBattleBuff");
		uiListItemSynergy = Resources.Load("Prefab/UI/ListItem/UIListItemSynergy");
		effectBattleDeckSelection = Resources.Load("Prefab/Effect/UI/EffectBattleDeckSelection");
		effectBattleDeckBuff = Resources.Load("Prefab/Effect/UI/EffectBattleDeckBuff");
		effectBattleSceneSkills = Resources.Load("Prefab/Effect/UI/EffectBattleSceneSkills");
		effectBattleCounter = Resources.Load("Prefab/Effect/UI/EffectBattleCounter");
		turnMark = Resources.Load("Prefab/Effect/UI/EffectBattleTurnMark");

		audioAdventureBGM = Resources.Load<AudioClip>("Sound/BGMAdventure");
		audioBattlePvpBGM = Resources.Load<AudioClip>("Sound/BGMBattlePvp");
		audioBattleBossBGM = Resources.Load<AudioClip>("Sound/BGMBattleBoss");

		uiPopupMonsterTalk = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupMonsterTalk")) as GameObject;
		uiPopupMonsterTalk.name = "UIPopupMonsterTalk";
		Function.AttachChild(uiPopup, uiPopupMonsterTalk, false);
		uiPopupMonsterTalk.SetActive(false);

		battleDamagePool = new ObjectPool(20, uiBattleDamage);
		lineClearPool = new ObjectPool(8, Resources.Load("Prefab/Effect/Character/EffectBattleLineClear"));

		// 카메라
		current2dCam = camera2d.camera;
		current3dCam = camera3d.camera;
		commonSkillCamera.SetActive(false);

		// 전투 위치
		positionList.Clear();
		SetPositionList(playerPosition, (int)ForcesEnum.ALLY);
		SetPositionList(otherPosition, (int)ForcesEnum.ENEMY);

		characterDataSet.Clear();
		characterObject.Clear();
		cardSlot.Clear();
		levelLabelList.Clear();
		monsterPool.Clear();

		// 공용 캐릭터 이펙트 (사망, 레벨업, 합성) 와 이펙트 종류
		yield return StartCoroutine(LoadEffect(999990));
		yield return StartCoroutine(LoadEffect(999991));
		yield return StartCoroutine(LoadEffect(60001));
		foreach (CharacterEffectData effectData in Cache.CharacterEffect.data)
		{
			ElhazData.characterEffectType[effectData.character_effect_index] = effectData.effect_type;
		}

		// 결투와 결투 재생
		if (BuildingEnum.ATTACK_POST == ElhazData.enterBuildingEnum)
		{
			yield return StartCoroutine(PvpStart());
			yield break;
		}

		if (ElhazData.enterBuildingEnum != BuildingEnum.HUNTER_POST || null == mapAreaData)
		{
			ClientManager.Instance.Log("Adventure Scene : no adventure area (" + ElhazData.enterBuildingEnum + ")");
			EventReceive(true);
			yield break;
		}

		// 지역 표시와 무대
		MapAreaData area = Cache.MapArea.GetMapAreaData(mapAreaData.map_area_index);
		if (null != area)
		{
			areaName.Key = area.name;
		}
		if (ElhazData.areaIcon.ContainsKey(mapAreaData.map_area_index))
		{
			areaIcon.mainTexture = ElhazData.areaIcon[mapAreaData.map_area_index];
		}

		UnityEngine.Object stagePrefab = ElhazData.stage.adventure[mapAreaData.field_index] as UnityEngine.Object;
		if (null != stagePrefab)
		{
			GameObject stage = Instantiate(stagePrefab) as GameObject;
			stage.name = "Stage";
			Function.AttachChild(adventureStage, stage, false);
			stagePanel = stage.GetComponent<Animator>();
		}
		if (null == stagePanel)
		{
			stagePanel = adventureStage.GetComponent<Animator>();
		}
		stagePanel.enabled = false;

		// 돌발상황 오브젝트
		adventureObjectList.Clear();
		AddAdventureObject(AdventureEvent.GOLD_BOX, goldBox);
		AddAdventureObject(AdventureEvent.TREASURE_BOX, treasureBox);
		AddAdventureObject(AdventureEvent.HOLY_PLACE, holyplace);
		AddAdventureObject(AdventureEvent.DARK_STONE, darkStone);
		initAdventureObjectPlaceLocalPosition = adventureObjectPlace.transform.localPosition;

		UserDataUpgradeUI(ElhazData.userDataRenewal.data);

		// 아군 (team1)
		yield return StartCoroutine(CreatePlayerTeam());

		// 몬스터 풀
		yield return StartCoroutine(MonsterPooling());

		adventureBGM.loop = true;
		adventureBGM.clip = audioAdventureBGM;
		adventureBGM.Play();

		// 지역 진입 시나리오
		Model.ScenarioData scenarioData = Cache.Scenario.GetData(ElhazData.userDataRenewal.data.current_scenario_index);
		if (null != scenarioData && (int)ScenarioEventConditionEnum.AREA_ENTER == scenarioData.event_condition_index && scenarioData.event_condition_value.Equals(mapAreaData.map_area_detail_index))
		{
			yield return StartCoroutine(ScenarioCheck());
		}

		StartCoroutine(AdventureStart());
	}

	/// <summary>
	/// One anchor per slot of a side (characters 1 to 8, wide area, friend), found under the side's
	/// place by target name or made there.
	/// </summary>
	private void SetPositionList(Transform place, int forces)
	{
		for (int position = 1; position <= 8; position++)
		{
			AddPosition(place, EnumFunction.GetForcesPositionToTargetIndex(forces, position), position);
		}

		if (forces == (int)ForcesEnum.ALLY)
		{
			AddPosition(place, TargetEnum.TEAM1_CHARACTER_WIDEAREA, 0);
			AddPosition(place, TargetEnum.TEAM1_CHARACTER_FRIEND, 9);
		}
		else
		{
			AddPosition(place, TargetEnum.TEAM2_CHARACTER_WIDEAREA, 0);
			AddPosition(place, TargetEnum.TEAM2_CHARACTER_FRIEND, 9);
		}
	}

	private void AddPosition(Transform place, TargetEnum target, int position)
	{
		GameObject anchor = Function.FindChild(place.gameObject, target.ToString());
		if (null == anchor)
		{
			// 두 칸씩 한 줄: 1,2 가 첫 줄(앞), 7,8 이 마지막 줄
			anchor = new GameObject(target.ToString());
			Function.AttachChild(place.gameObject, anchor, false);
			if (position > 0)
			{
				anchor.transform.localPosition = new Vector3(-((position - 1) / 2) * forTheDistance, 0f, ((position - 1) % 2) * forTheDistance);
			}
		}
		positionList[target] = anchor.transform;
	}

	private void AddAdventureObject(AdventureEvent adventureEvent, AdventureObject data)
	{
		if (null != data && null != data.adventureObject)
		{
			data.adventureObject.SetActive(false);
			adventureObjectList.Add((int)adventureEvent, data);
		}
	}

	/// <summary>
	/// Builds team 1 from the deck: the card's totals with the sanctuary bonus, its model and a HUD
	/// card slot. The HP gauges stay hidden until a battle begins.
	/// </summary>
	private IEnumerator CreatePlayerTeam()
	{
		int buildingLevelIndex = 0;
		Packet2.BuildingData building = ElhazData.userDataRenewal.building.Find(data => data.building_index.Equals((int)AssetEnum.BUILDING_1_SANCTUARY));
		if (null != building && null != Cache.BuildingLevel.GetData(building.building_index, building.level))
		{
			buildingLevelIndex = Cache.BuildingLevel.GetData(building.building_index, building.level).building_level_index;
		}

		GameObject slotPrefab = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemBattleCardSlot");

		foreach (Packet2.TeamData deck in ElhazData.userDataRenewal.team1)
		{
			CardData cardData = ElhazData.inventory.GetCardData(deck.user_item_index);
			if (null == cardData)
			{
				continue;
			}

			Packet2.CharacterData characterData = new Packet2.CharacterData(cardData, buildingLevelIndex, (int)ForcesEnum.ALLY);
			CharacterDataSet dataSet = new CharacterDataSet(characterData);
			TargetEnum targetIndex = dataSet.targetIndex;
			if (TargetEnum.NONE == targetIndex || characterDataSet.ContainsKey(targetIndex))
			{
				continue;
			}

			yield return StartCoroutine(CreateCharacterSet(dataSet, cardData.baseData.character_set_index, targetIndex));
			if (null == dataSet.character)
			{
				continue;
			}

			dataSet.characterHpGauge.gameObject.SetActive(false);
			AddFighter(dataSet, targetIndex, slotPrefab);
		}

		UIGrid grid = playerDeckList.GetComponent<UIGrid>();
		if (null != grid)
		{
			grid.Reposition();
		}
	}

	/// <summary>
	/// A built fighter waits at its place; with a slotPrefab, a HUD card slot shows it.
	/// </summary>
	private void AddFighter(CharacterDataSet dataSet, TargetEnum targetIndex, GameObject slotPrefab)
	{
		SetObjectSpeed(dataSet.character);
		CharacterMotionPlay(dataSet, CharacterAnimEnum.Wait);

		characterObject[targetIndex] = dataSet.characterObject;
		characterDataSet.Add(targetIndex, dataSet);

		// 전투 HUD 카드 슬롯
		if (null == slotPrefab)
		{
			return;
		}
		GameObject slotObject = Instantiate(slotPrefab) as GameObject;
		slotObject.name = "CardSlot" + dataSet.data.position;
		Function.AttachChild(playerDeckList, slotObject, false);
		BattleCardSlot slot = slotObject.GetComponent<BattleCardSlot>();
		if (null != slot)
		{
			slot.SetCardSlot(dataSet);
			dataSet.cardSlot = slot;
			cardSlot[targetIndex] = slot;
		}
	}
}
