/*
 * Plays the client-side stages of an adventure run: moving and stopping the team, the gold, dark
 * stone, treasure and sanctuary events, spawning monsters, opening boss or minion battles, and
 * wrapping up the run. Find coroutines spawn the event object through AdventureObjectController
 * and then wait until adventureObjectPlace's local z is 12000 or less. Begin coroutines open the
 * object, fetch team 1 from the server again, and rebuild the ally data. End coroutines run
 * RewardEvent and then pass NONE. These coroutines read and change characterDataSet,
 * characterBeforeLevel and the AudioSource source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AdventureManager : MonoBehaviour
{
	#region Server Render

	// 유물 수집 성공 함수.
	public IEnumerator CollectionCompleteSuccess(string text)
	{
		// Runs as the success callback of the /CollectionComplete post in AnimationAdventureEnd.
		// Its text argument is not read.
		ElhazData.wishPieceIndex = 0;

		string index = "Collection_"+ ElhazData.userDataRenewal.data.collection_index;
		// The texture key is "Collection_" plus the user's collection_index, so index 7 gives
		// "Collection_7". The download is awaited so that GetData below finds the texture.
		yield return StartCoroutine(Download.Instance.LoadData<Texture>(index));
		
		GameObject relicCompleteEffect = Resources.Load<GameObject>("Prefab/Effect/UI/EffectAdventureRelicComplete");
		GameObject effectAdventureRelicComplete = Instantiate(relicCompleteEffect) as GameObject;
		// The localized name key is "N" followed by the cached collection_index of that collection
		// entry.
		effectAdventureRelicComplete.GetComponent<EffectCommonScript>().SetEffect(Download.Instance.GetData(index) as Texture, LocalizeManager.Instance.GetCollectionString("N" + Cache.Collection.GetData(ElhazData.userDataRenewal.data.collection_index).collection_index));
		Function.AttachChild(uiPopup, effectAdventureRelicComplete);

		Animator anim = (Animator) effectAdventureRelicComplete.GetComponent<Animator>();
		anim.Play(0, 0, 0);
		
		// 시간체크.
		float waitSeconds = 0;
		float rateTime = 0;
		// The first loop polls until the animator's current state reports a positive length. The
		// second loop then waits that many seconds of smoothed time, and this wait is not scaled
		// by gameSpeed.
		while ( 0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length) )
		{
			yield return null;
		}
		while ( waitSeconds > (rateTime += Time.smoothDeltaTime) )
		{
			yield return null;
		}

		GameObject popupCollectionComplete = Instantiate(uiPopupCollectionComplete) as GameObject;

		Function.AttachChild(uiPopup, popupCollectionComplete);
		popupCollectionComplete.GetComponent<PopupCollectionComplete>().SetCollectionComplete();

		// 팝업 닫는 시간체크
		rateTime = 0;
		// The popup stays open for one second of game time. At gameSpeed 2 this is about half a
		// real second.
		while ( 1 > (rateTime += Time.deltaTime * ElhazData.gameSpeed) )
		{
			yield return null;
		}
		popupCollectionComplete.GetComponent<PopupCollectionComplete>().Close();

		// The user data refresh is started without waiting for it to finish.
		StartCoroutine(DataRequest.Instance.RequestUserData());
		yield break;
	}
	#endregion

	#region BattleAnimation

	// 탐험처리가 끝나고 마무리 연출
	public IEnumerator AnimationAdventureEnd()
	{
		ClientManager.Instance.Log("탐험끝          AnimationAdventureEnd");

		// 경험치 바
		int afterLevel = ElhazData.adventureProcess.experience.after_level;
		int beforeLevel = ElhazData.adventureProcess.experience.before_level;
		int levelUpCount = ElhazData.adventureProcess.experience.level_up_count;
		float afterValuePer = ElhazData.adventureProcess.experience.after_value_per;
		
		TargetEnum key = TargetEnum.TEAM2_CHARACTER1;
		// Walks 8 consecutive TargetEnum values from TEAM2_CHARACTER1. Each enemy found has its
		// model returned to the monster pool keyed by its item_index. Every key is removed, and
		// removing a key that is absent does nothing.
		for ( int i = 0; i < 8; ++i )
		{
			if ( characterDataSet.ContainsKey(key) )
			{
				CharacterDataSet dataSet = (CharacterDataSet) characterDataSet[key];
		
				dataSet.SetBattleEnd();
				ObjectPool pool = (ObjectPool) monsterPool[dataSet.data.base_data.item_index];
				pool.PushObject(dataSet.characterObject);
			}

			characterDataSet.Remove(key++);
		}
		
		// Any level gain fills the bar to 100 instead of after_value_per. For example, level 4 to
		// 5 with 37 percent still shows a full bar.
		if ( beforeLevel < afterLevel )
		{
			// 만렙 아닐경우 항상 100
			afterValuePer = 100;
		}

		StartCoroutine(ProgressBarAnimation(progressBarAdv, (int)afterValuePer, 100));

		// The post is awaited, so CollectionCompleteSuccess has run before the exit button is
		// enabled and the next run starts.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/CollectionComplete")
			.DoPost(CollectionCompleteSuccess, null));
		
		isAdventureStart = false;
		exitBtn.collider.enabled = true;

		// 대기시간...
		float rateTime = 0;
		// One second of game time passes before AdventureStart begins the next run.
		while ( 1 > (rateTime += Time.smoothDeltaTime * ElhazData.gameSpeed) )
		{
			yield return null;
		}

		StartCoroutine(AdventureStart());

		yield break;
	}

	// 사용자 팀 체력 연출
	public IEnumerator AnimationAdventureTeamHealth(Dictionary<string, object> p)
	{
		yield break;
	}

	// 사용자 팀 전진 연출
	public IEnumerator AnimationAdventureTeamMovement()
	{
		ClientManager.Instance.Log("탐험진행 (앞으로)       AnimationAdventureTeamMovement");

		// animation
		Animator anim = adventureObjectPlace.GetComponent<Animator>();
		anim.Play(0, 0, 0);

		stagePanel.enabled = true;

		foreach ( TargetEnum key in characterDataSet.Keys ) {

			CharacterDataSet dataSet = (CharacterDataSet) characterDataSet[key];
			GameObject character = dataSet.character;

			character.animation.CrossFade("Move");
		}

		// The previous event object and its effect are destroyed when the team moves on. The
		// object place is then reset to unit scale and this fixed rotation for the next event.
		Destroy(adventureObject);
		Destroy(adventureObjectEffect);

		Vector3 scale = new Vector3(1, 1, 1);
		Vector3 rot = new Vector3(-25, 270, 0);

		adventureObjectPlace.transform.localScale = scale;
		adventureObjectPlace.transform.localRotation = Quaternion.Euler(rot);
		
		// The AudioSource and AudioObjectEffect are added on the first move and reused after that.
		// The footstep clip loops until AnimationAdventureTeamHold stops it.
		if ( null == source ) source = gameObject.AddComponent<AudioSource>();
		if ( null == gameObject.GetComponent<AudioObjectEffect>() ) gameObject.AddComponent<AudioObjectEffect>();

		source.loop = true;
		source.clip = Resources.Load<AudioClip>("Sound/Effect/ChaFootRun");
		
		source.Play();
		
		yield break;
	}

	// 사용자 팀 이동 -> 대기
	public IEnumerator AnimationAdventureTeamHold()
	{
		ClientManager.Instance.Log("탐험진행 (정지)        AnimationAdventureTeamHold");
		// source.Stop below needs the AudioSource created in AnimationAdventureTeamMovement, so
		// this runs only after a move.
		stagePanel.enabled = false;

		foreach ( TargetEnum key in characterDataSet.Keys ) {

			CharacterDataSet dataSet = (CharacterDataSet) characterDataSet[key];
			GameObject character = dataSet.character;

			character.animation.CrossFade("Wait");
		}
		
		source.Stop();
		
		yield break;
	}

	// 돈주머니 발견
	public IEnumerator AnimationAdventureFindGold()
	{
		ClientManager.Instance.Log("돈주머니 발견                AnimationAdventureFindPocket");

		// 보물상자 생성
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.GOLD_BOX, false));
		
		// 보물상자가 멈춰설 위치까지 기다림.
		Vector3 pos;
		// Polls once per frame, starting one frame after the spawn, until the object place's local
		// z is 12000 or less.
		do {
			yield return null;
			
			pos = adventureObjectPlace.transform.localPosition;
		}while(12000 < pos.z);

		yield break;
	}

	// 알트 코인 획득 시작
	public IEnumerator AnimationAdventureGoldBegin()
	{
		ClientManager.Instance.Log("돈주머니 애니매이션 시작          AnimationAdventureGoldBegin");

		// Nothing happens unless the find step left an event object.
		if ( null != adventureObject ) {

			// 잠시후 이펙트를 없앤다.
			StartCoroutine(StartEncounterEventAnimation());

			// 보물상자 --> 
			yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.GOLD_BOX, true));
	
			// Team 1 is fetched again after the opening so that the rebuild below uses the
			// server's current team.
			yield return StartCoroutine(ClientManager.Instance.http.Request("/TeamList")
				.AddParam("team_index", "1")
				.DoPostVoidFunction((string json) => {

					ElhazData.userDataRenewal.team1 = Function.JsonDeserializeList<Packet2.TeamData>(json);
				}));

			// The building level index is looked up for building 1 at the level of the player's
			// sanctuary building.
			int buildingLevelIndex = Cache.BuildingLevel.GetData(1, ElhazData.userDataRenewal.building.Find(data => data.building_index.Equals((int)AssetEnum.BUILDING_1_SANCTUARY)).level).building_level_index;
			foreach ( Packet2.TeamData deck in ElhazData.userDataRenewal.team1 ) {

				CardData itemData = ElhazData.inventory.GetCardData(deck.user_item_index);

				// Each deck card maps to the ally slot for its position, and that slot must
				// already hold a CharacterDataSet.
				CharacterDataSet dataSet = characterDataSet[EnumFunction.GetForcesPositionToTargetIndex((int)ForcesEnum.ALLY, itemData.variableData.position)] as CharacterDataSet;

				// Health is saved first because building a new CharacterData replaces
				// current_health.
				int currentHealth = dataSet.data.current_health;
				dataSet.data = new Packet2.CharacterData(itemData, buildingLevelIndex, (int)ForcesEnum.ALLY);

				// A living character belonging to this user whose level rose above the one stored
				// for its position replays its level-up effect, shows the new level and is fully
				// healed, for example stored 9 and new 10. A levelled-up character of another user
				// keeps the rebuilt data's health. Every other case gets back the saved health.
				if ( characterBeforeLevel.ContainsKey(itemData.variableData.position) && (int)characterBeforeLevel[itemData.variableData.position] < itemData.variableData.level && false == dataSet.isDead) {
				
					if ( dataSet.data.user_data.user_index.Equals(ElhazData.userDataRenewal.data.user_index) ) {

						// Turning the effect off and on restarts it even if it is already active.
						dataSet.levelUpEffect.SetActive(false);
						dataSet.levelUpEffect.SetActive(true);

						dataSet.characterHpGauge.level.text = itemData.variableData.level.ToString();

						dataSet.data.current_health = dataSet.data.max_health;
					}
				}else{
					dataSet.data.current_health = currentHealth;
				}
			}
			
			// Cleared after use, so a later event reacts only to levels stored after this point.
			characterBeforeLevel.Clear();

			StartCoroutine(CharacterGroupPose());
		}
		
		yield break;
	}
	
	// 돈주머니 획득끝
	public IEnumerator AnimationAdventureGoldEnd()
	{
		ClientManager.Instance.Log("돈주머니 애니매이션 끝            AnimationAdventureGoldEnd");

		// Rewards play out fully before NONE is passed for the event object.
		yield return StartCoroutine(RewardEvent());
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.NONE, false));

		yield break;
	}

	// 암흑석 발견
	public IEnumerator AnimationAdventureFindDarkstone()
	{
		ClientManager.Instance.Log("암흑석 정화                AnimationAdventureFindDarkstone");

		// 보물상자 생성
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.DARK_STONE, false));
		
		// 보물상자가 멈춰설 위치까지 기다림.
		Vector3 pos;
		// Same stop-position wait as in AnimationAdventureFindGold.
		do {
			yield return null;
			
			pos = adventureObjectPlace.transform.localPosition;
		}while(12000 < pos.z);

		yield break;
	}
	// 암흑석 획득 시작
	public IEnumerator AnimationAdventureDarkstoneBegin()
	{
		ClientManager.Instance.Log("암흑석 정화 애니매이션 시작          AnimationAdventureDarkstoneBegin");

		// Same steps as AnimationAdventureGoldBegin, opening the DARK_STONE object.
		if ( null != adventureObject ) {

			// 잠시후 이펙트를 없앤다.
			StartCoroutine(StartEncounterEventAnimation());

			// 보물상자 --> 
			yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.DARK_STONE, true));

			yield return StartCoroutine(ClientManager.Instance.http.Request("/TeamList")
				.AddParam("team_index", "1")
				.DoPostVoidFunction((string json) => {

					ElhazData.userDataRenewal.team1 = Function.JsonDeserializeList<Packet2.TeamData>(json);
				}));

			int buildingLevelIndex = Cache.BuildingLevel.GetData(1, ElhazData.userDataRenewal.building.Find(data => data.building_index.Equals((int)AssetEnum.BUILDING_1_SANCTUARY)).level).building_level_index;
			foreach ( Packet2.TeamData deck in ElhazData.userDataRenewal.team1 ) {

				CardData itemData = ElhazData.inventory.GetCardData(deck.user_item_index);
				CharacterDataSet dataSet = characterDataSet[EnumFunction.GetForcesPositionToTargetIndex((int)ForcesEnum.ALLY, itemData.variableData.position)] as CharacterDataSet;

				int currentHealth = dataSet.data.current_health;
				dataSet.data = new Packet2.CharacterData(itemData, buildingLevelIndex, (int)ForcesEnum.ALLY);

				// 레벨업을 한 경우에만 체크해서 레벨업이펙트 출력.
				if ( characterBeforeLevel.ContainsKey(itemData.variableData.position) && (int)characterBeforeLevel[itemData.variableData.position] < itemData.variableData.level && false == dataSet.isDead ) {
				
					// Only this user's characters get the level-up effect and the full heal.
					if ( dataSet.data.user_data.user_index.Equals(ElhazData.userDataRenewal.data.user_index) ) {

						dataSet.levelUpEffect.SetActive(false);
						dataSet.levelUpEffect.SetActive(true);

						dataSet.characterHpGauge.level.text = itemData.variableData.level.ToString();

						dataSet.data.current_health = dataSet.data.max_health;
					}
				}else{
					dataSet.data.current_health = currentHealth;
				}
			}
			
			characterBeforeLevel.Clear();

			StartCoroutine(CharacterGroupPose());
		}
		
		yield break;
	}
	
	// 암흑석 획득끝
	public IEnumerator AnimationAdventureDarkstoneEnd()
	{
		ClientManager.Instance.Log("암흑석 정화 애니매이션 끝           AnimationAdventureDarkstoneEnd");
		
		yield return StartCoroutine(RewardEvent());
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.NONE, false));

		yield break;
	}

	// 보물상자 발견
	public IEnumerator AnimationAdventureFindTreasure()
	{
		ClientManager.Instance.Log("보물상자 발견              AnimationAdventureFindTreasure");

		// 보물상자 생성
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.TREASURE_BOX, false));
		
		// 보물상자가 멈춰설 위치까지 기다림.
		Vector3 pos;
		// Same stop-position wait as in AnimationAdventureFindGold.
		do {
			yield return null;
			
			pos = adventureObjectPlace.transform.localPosition;
		}while(12000 < pos.z);
		
		yield break;
	}

	// 보물상자 개봉 시작
	public IEnumerator AnimationAdventureTreasureBegin()
	{
		ClientManager.Instance.Log("보물상자 애니매이션 시작          AnimationAdventureTreasureBegin");

		// Same steps as AnimationAdventureGoldBegin, opening the TREASURE_BOX object.
		if ( null != adventureObject ) {
			
			// 잠시후 이펙트를 없앤다.
			StartCoroutine(StartEncounterEventAnimation());
			
			// 보물상자 --> 
			yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.TREASURE_BOX, true));
	
			yield return StartCoroutine(ClientManager.Instance.http.Request("/TeamList")
			    .AddParam("team_index", "1")
				.DoPostVoidFunction((string json) => {

					ElhazData.userDataRenewal.team1 = Function.JsonDeserializeList<Packet2.TeamData>(json);
				}));

			int buildingLevelIndex = Cache.BuildingLevel.GetData(1, ElhazData.userDataRenewal.building.Find(data => data.building_index.Equals((int)AssetEnum.BUILDING_1_SANCTUARY)).level).building_level_index;
			foreach ( Packet2.TeamData deck in ElhazData.userDataRenewal.team1 ) {

				CardData itemData = ElhazData.inventory.GetCardData(deck.user_item_index);

				CharacterDataSet dataSet = characterDataSet[EnumFunction.GetForcesPositionToTargetIndex((int)ForcesEnum.ALLY, itemData.variableData.position)] as CharacterDataSet;

				int currentHealth = dataSet.data.current_health;
				dataSet.data = new Packet2.CharacterData(itemData, buildingLevelIndex, (int)ForcesEnum.ALLY);

				// Same level-up test as in AnimationAdventureGoldBegin, against the stored level
				// for each position.
				if ( characterBeforeLevel.ContainsKey(itemData.variableData.position) && (int)characterBeforeLevel[itemData.variableData.position] < itemData.variableData.level && false == dataSet.isDead ) {
				
					if ( dataSet.data.user_data.user_index.Equals(ElhazData.userDataRenewal.data.user_index) ) {

						dataSet.levelUpEffect.SetActive(false);
						dataSet.levelUpEffect.SetActive(true);

						dataSet.characterHpGauge.level.text = itemData.variableData.level.ToString();

						dataSet.data.current_health = dataSet.data.max_health;
					}
				}else{
					dataSet.data.current_health = currentHealth;
				}
			}
			
			characterBeforeLevel.Clear();

			StartCoroutine(CharacterGroupPose());
		}
		
		yield break;
	}

	// 보물상자 개봉 끝
	public IEnumerator AnimationAdventureTreasureEnd()
	{
		ClientManager.Instance.Log("보물상자 애니매이션 끝            AnimationAdventureTreasureEnd");
		
		// 이펙트 개수만큼만 
		yield return StartCoroutine(RewardEvent());
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.NONE, false));

		yield break;
	}

	// 성소 발견
	public IEnumerator AnimationAdventureFindHolyplace()
	{
		ClientManager.Instance.Log("성소 발견                AnimationAdventureFindHolyplace");
		
		// 보물상자 생성
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.HOLY_PLACE, false));
		
		// 멈춰설 위치까지 기다림.
		Vector3 pos;
		// Same stop-position wait as in AnimationAdventureFindGold.
		do {
			yield return null;
			
			pos = adventureObjectPlace.transform.localPosition;
		}while(12000 < pos.z);
		
		yield break;
	}

	// 성소 시작
	public IEnumerator AnimationAdventureHolyplaceBegin()
	{
		ClientManager.Instance.Log("성소 애니매이션 시작          AnimationAdventureHolyplaceBegin");
		
		// Same steps as AnimationAdventureGoldBegin, opening the HOLY_PLACE object.
		if ( null != adventureObject ) {
			// 잠시후 이펙트를 없앤다.
			StartCoroutine(StartEncounterEventAnimation());
			
			// 보물상자 --> 
			yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.HOLY_PLACE, true));
			
			yield return StartCoroutine(ClientManager.Instance.http.Request("/TeamList")
			    .AddParam("team_index", "1")
				.DoPostVoidFunction((string json) => {
					
					ElhazData.userDataRenewal.team1 = Function.JsonDeserializeList<Packet2.TeamData>(json);
				}));
			
			int buildingLevelIndex = Cache.BuildingLevel.GetData(1, ElhazData.userDataRenewal.building.Find(data => data.building_index.Equals((int)AssetEnum.BUILDING_1_SANCTUARY)).level).building_level_index;
			foreach ( Packet2.TeamData deck in ElhazData.userDataRenewal.team1 ) {
				
				CardData itemData = ElhazData.inventory.GetCardData(deck.user_item_index);
				CharacterDataSet dataSet = characterDataSet[EnumFunction.GetForcesPositionToTargetIndex((int)ForcesEnum.ALLY, itemData.variableData.position)] as CharacterDataSet;
				
				int currentHealth = dataSet.data.current_health;
				dataSet.data = new Packet2.CharacterData(itemData, buildingLevelIndex, (int)ForcesEnum.ALLY);
				
				// A levelled-up living character of this user is healed to max_health. Otherwise
				// the saved health is restored, except for other users' levelled-up characters.
				if ( characterBeforeLevel.ContainsKey(itemData.variableData.position) && (int)characterBeforeLevel[itemData.variableData.position] < itemData.variableData.level && false == dataSet.isDead ) {
					
					if ( dataSet.data.user_data.user_index.Equals(ElhazData.userDataRenewal.data.user_index) ) {
						
						dataSet.levelUpEffect.SetActive(false);
						dataSet.levelUpEffect.SetActive(true);
						
						dataSet.characterHpGauge.level.text = itemData.variableData.level.ToString();
						
						dataSet.data.current_health = dataSet.data.max_health;
					}
				}else{
					dataSet.data.current_health = currentHealth;
				}
			}
			
			characterBeforeLevel.Clear();
			
			StartCoroutine(CharacterGroupPose());
		}
		
		yield break;
	}

	// 성소 끝
	public IEnumerator AnimationAdventureHolyplaceEnd()
	{
		ClientManager.Instance.Log("성소 애니매이션 끝           AnimationAdventureHolyplaceEnd");
		
		// 이펙트 개수만큼만 
		yield return StartCoroutine(RewardEvent());
		// Passing NONE after the reward ends the sanctuary event.
		yield return StartCoroutine(AdventureObjectController(AdventureManager.AdventureEvent.NONE, false));
		
		yield break;
	}

	// 몬스터 발견
	public IEnumerator AnimationAdventureFindMonster()
	{
		ClientManager.Instance.Log("몬스터 발견               AnimationAdventureFindMonster");

		// The enemy place stays hidden while its monsters are built and is shown once all of them
		// are placed.
		otherCharacterPlace.SetActive(false);
		// Each item of the system team for the current team_index becomes an enemy CharacterData.
		// It gets building level index 0, and the item's position is copied into the card's
		// variable data.
		List<Packet2.ItemData> teamList = Cache.SystemItem.GetList(ElhazData.adventureProcess.team_index);

		for ( int i = 0; i < teamList.Count; ++i ) {
			Packet2.ItemData itemData = teamList[i];

			Packet2.CharacterData characterData =  new Packet2.CharacterData(new CardData(itemData, true){variableData = { position = itemData.position }}, 0, (int)ForcesEnum.ENEMY);
			CharacterDataSet dataSet = new CharacterDataSet(characterData);

		    TargetEnum targetIndex = EnumFunction.GetForcesPositionToTargetIndex(characterData.forces, characterData.position);
			// GetMonsterSet is awaited, so the models load one at a time in list order.
			yield return StartCoroutine(GetMonsterSet(dataSet, Cache.Item.GetData(characterData.item_index).character_set_index, targetIndex, otherCharacterPlace));

			dataSet.characterHpGauge.gameObject.SetActive(false);
			dataSet.character.transform.localRotation =  Quaternion.Euler(new Vector3(0, 180, 0));

			// Bosses are scaled to 130 instead of 100. The negative x mirrors the model, which is
			// also turned 180 degrees.
			if ( itemData.boss.Equals(1) ) {
				dataSet.character.transform.localScale =  new Vector3(-130, 130, 130);	
			}else{
				dataSet.character.transform.localScale =  new Vector3(-100, 100, 100);
			}

			SetObjectSpeed(dataSet.character);
			CharacterMotionPlay(dataSet, CharacterAnimEnum.Wait);

			// Enemies have no card slot, so ApplyDead skips the slot update for them.
			dataSet.cardSlot = null;
			
			dataSet.data.max_health = characterData.max_health;

			// Add throws if the target index is already present, so the previous enemies must have
			// been removed first, as AnimationAdventureEnd does.
			characterDataSet.Add(targetIndex, dataSet);
		}

		otherCharacterPlace.SetActive(true);

		Vector3 pos;
		do {
			yield return null;
			
			pos = adventureObjectPlace.transform.localPosition;
		}while(12000 < pos.z);

		yield break;
	}
	
	// 몬스터 전투 시작 (대장)
	public IEnumerator AnimationAdventureMonsterBeginMasterCombat()
	{
		Model.TeamData teamData = Cache.Team.GetData(ElhazData.adventureProcess.team_index);

		ClientManager.Instance.Log("몬스터(보스)전투 시작      AnimationAdventureMonsterBeginMasterCombat");
		
		GameObject sceneArrivalEffect = Resources.Load<GameObject>("Prefab/Effect/UI/EffectAdventureSceneArrival");
		GameObject effectAdventureSceneArrival = (GameObject) Instantiate(sceneArrivalEffect);

		Function.AttachChild(uiPopup, effectAdventureSceneArrival);
		AddValueAndSetSpeed(effectAdventureSceneArrival);

		// SFX
		adventureBGM.Stop();
		// The adventure music is stopped for the arrival sound, which plays once at gameSpeed
		// pitch. The boss music loops only after the arrival effect ends.
		source.loop = false;
		source.pitch = ElhazData.gameSpeed;
		source.clip = Resources.Load<AudioClip>("Sound/Actions/Act_BossBattle");
		source.Play();

		Animator anim = effectAdventureSceneArrival.GetComponent<Animator>();
		
		// 시간체크.
		float waitSeconds = 0;
		float rateTime = 0;
		// Same two-stage wait as in CollectionCompleteSuccess, but scaled by gameSpeed.
		while ( 0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length) )
		{
			yield return null;
		}
		while ( waitSeconds > (rateTime += Time.smoothDeltaTime * ElhazData.gameSpeed) )
		{
			yield return null;
		}

		adventureBGM.loop = true;
		adventureBGM.clip = audioBattleBossBGM;
		adventureBGM.Play();

		eventObject.Remove(effectAdventureSceneArrival);
		effectAdventureSceneArrival.SetActive(false);

		// A scenario replaces the monster talk only when the current scenario's trigger is
		// AFTER_NUMBER_OF_BOSS_ARRIVE and its condition value equals this map area's detail index.
		bool isScenarioStarted = false;
		Model.ScenarioData scenarioData = Cache.Scenario.GetData(ElhazData.userDataRenewal.data.current_scenario_index);
		if ( null != scenarioData && (int)ScenarioEventConditionEnum.AFTER_NUMBER_OF_BOSS_ARRIVE == scenarioData.event_condition_index ) {
			int value = scenarioData.event_condition_value;
			if ( value.Equals(mapAreaData.map_area_detail_index) ) {
				yield return StartCoroutine(scenarioManager.StartScenario(ElhazData.userDataRenewal.data.current_scenario_index, ScenarioEventConditionEnum.BOSS_ARRIVE));
				isScenarioStarted = true;
			}
		}

		// The talk needs an intro illustration and no scenario. Its key is "Illust_" plus
		// intro_repr_item_index, so 12 gives "Illust_12".
		if ( false == isScenarioStarted && teamData.intro_repr_item_index > 0 ) {
			// 몬스터 대사창
			Debug.Log(teamData.intro_repr_item_index);

			string illustName = "Illust_" + teamData.intro_repr_item_index;
			Debug.Log(illustName+" :: "+teamData.intro_repr_item_index);
			
			yield return StartCoroutine(Download.Instance.LoadData<Texture>(illustName));
			Debug.Log(illustName + " / " + (null == Download.Instance.GetData(illustName)));
			uiPopupMonsterTalk.SetActive(true);
			Function.FindChild(uiPopupMonsterTalk, "IllustrationTexture").GetComponent<UITexture>().mainTexture = Download.Instance.GetData(illustName) as Texture;
			Function.FindChild(uiPopupMonsterTalk, "LabelTalk").GetComponent<UILabel>().text = LocalizeManager.Instance.GetMonsterTalkString(teamData.intro_text);
			
			// 탐험자 이펙트 제거.
			eventObject.Remove(adventureObject);

			// On the talk path the event object and its effect are also destroyed here.
			Destroy(adventureObject);
			Destroy(adventureObjectEffect);

			PopupMonsterTalk popupMonsterTalk = uiPopupMonsterTalk.GetComponent<PopupMonsterTalk>();
			popupMonsterTalk.Init(true);	// 탐험일때는 팝업 항상 띄우기
			
			// Waits until the popup sets isNextPhase.
			while ( false == popupMonsterTalk.isNextPhase ) {
				yield return null;
			}
			
			uiPopupMonsterTalk.SetActive(false);					
		}
		
		// The exit button stays disabled during the battle until AnimationAdventureEnd turns it
		// back on.
		exitBtn.collider.enabled = false;

		battleTurn.text = "0";
		int playerMaxHp = 0;
		int playerCurrHp = 0;
		int otherMaxHp = 0;
		
		// 전진편성 캐릭터 세팅
		foreach ( CharacterDataSet dataSet in characterDataSet.Values ) {

			// Allies show current over max health, including allies marked dead. Enemies always
			// start full, so the enemy team bar shows max over max.
			if ( dataSet.data.forces == (int)ForcesEnum.ALLY ) {	
			
				dataSet.characterHpGauge.gameObject.SetActive(true);
				dataSet.characterHpGauge.skillText.SetActive(false);

				playerMaxHp += dataSet.data.max_health;
				playerCurrHp += dataSet.data.current_health;
				Function.ProgressBarNoneText(dataSet.characterHpGauge.hpProgressBar, dataSet.data.current_health, dataSet.data.max_health);
			}else if ( dataSet.data.forces == (int)ForcesEnum.ENEMY ) {
				
				dataSet.characterHpGauge.gameObject.SetActive(true);
				dataSet.characterHpGauge.skillText.SetActive(false);

				otherMaxHp += dataSet.data.max_health;
				Function.ProgressBarNoneText(dataSet.characterHpGauge.hpProgressBar, dataSet.data.max_health, dataSet.data.max_health);
			}
		}
		
		// The team bars use the totals summed above. For example, allies at 50/100 and 80/120 show
		// 130/220.
		Function.ProgressBar(playerHpProgressBar, playerCurrHp, playerMaxHp);
		Function.ProgressBar(otherHpProgressBar, otherMaxHp, otherMaxHp);

		yield break;
	}

	// 몬스터 전투 끝 (대장)
	public IEnumerator AnimationAdventureMonsterEndMasterCombat()
	{
		ClientManager.Instance.Log("몬스터(보스)전투 끝          AnimationAdventureMonsterEndMasterCombat");
		ClientManager.Instance.Log(" Adventure User Index : " + ElhazData.userDataRenewal.data.user_index);

		// 몬스터 진영의 체력이 변해서 보여주려면, 공격데이터를 받아와서 여기서 적용해줘야 한다.
		pauseBtn.collider.enabled = true;
		
		// MainBattleFunction is started with true and not awaited, so this coroutine ends at once.
		StartCoroutine(MainBattleFunction(true));
		
		yield break;
	}
	
	// 몬스터 전투 시작 (미니언)
	public IEnumerator AnimationAdventureMonsterBeginMutantCombat()
	{
		ClientManager.Instance.Log("몬스터(레이드)전투 시작        AnimationAdventureMonsterBeginMutantCombat");
		
		yield break;
	}

	// 몬스터 전투 끝 (미니언)
	public IEnumerator AnimationAdventureMonsterEndMutantCombat()
	{
		ClientManager.Instance.Log("몬스터(레이드)전투 끝         AnimationAdventureMonsterEndMutantCombat");

		yield break;
	}

	// 몬스터 전투 시작
	public IEnumerator AnimationAdventureMonsterBeginMinionCombat()
	{
		Model.TeamData teamData = Cache.Team.GetData(ElhazData.adventureProcess.team_index);

		
		ClientManager.Instance.Log("몬스터(부하)전투 시작         AnimationAdventureMonsterBeginMinionCombat");
		
		// Same talk popup as the boss path, but with no scenario check and without destroying the
		// event object.
		if ( teamData.intro_repr_item_index > 0 ) {

			// 몬스터 대사창
			string illustName = "Illust_" + teamData.intro_repr_item_index;
			
			yield return StartCoroutine(Download.Instance.LoadData<Texture>(illustName));
			uiPopupMonsterTalk.SetActive(true);
			Function.FindChild(uiPopupMonsterTalk, "IllustrationTexture").GetComponent<UITexture>().mainTexture = Download.Instance.GetData(illustName) as Texture;
			Function.FindChild(uiPopupMonsterTalk, "LabelTalk").GetComponent<UILabel>().text = LocalizeManager.Instance.GetMonsterTalkString(teamData.intro_text);
			
			PopupMonsterTalk popupMonsterTalk = uiPopupMonsterTalk.GetComponent<PopupMonsterTalk>();
			popupMonsterTalk.Init(true);	// 탐험일때는 팝업 항상 띄우기
			
			while ( false == popupMonsterTalk.isNextPhase ) {
				yield return null;
			}
			
			uiPopupMonsterTalk.SetActive(false);					
		}

		// 몬스터 전투 시작 (미니언)
		exitBtn.collider.enabled = false;

		battleTurn.text = "0";
		int playerMaxHp = 0;
		int playerCurrHp = 0;
		int otherMaxHp = 0;

		foreach ( CharacterDataSet dataSet in characterDataSet.Values ) {
			
			// Dead allies are left out of the team totals, and their gauges are left as they are.
			if ( dataSet.data.forces == (int)ForcesEnum.ALLY && false == dataSet.isDead ) {
				
				playerMaxHp += dataSet.data.max_health;
				playerCurrHp += dataSet.data.current_health;
				Function.ProgressBarNoneText(dataSet.characterHpGauge.hpProgressBar, dataSet.data.current_health, dataSet.data.max_health);
				dataSet.characterHpGauge.gameObject.SetActive(true);
				dataSet.characterHpGauge.skillText.SetActive(false);
				
			}else if ( dataSet.data.forces == (int)ForcesEnum.ENEMY ) {
				
				dataSet.characterHpGauge.gameObject.SetActive(true);
				dataSet.characterHpGauge.skillText.SetActive(false);
				
				otherMaxHp += dataSet.data.max_health;
				Function.ProgressBarNoneText(dataSet.characterHpGauge.hpProgressBar, dataSet.data.max_health, dataSet.data.max_health);
			}
		}
		
		Function.ProgressBar(playerHpProgressBar, playerCurrHp, playerMaxHp);
		Function.ProgressBar(otherHpProgressBar, otherMaxHp, otherMaxHp);

		// 전투개시 !!..
		GameObject effectAdventureBattleStart = Instantiate(Resources.Load<GameObject>("Prefab/Effect/UI/EffectAdventureBattleStart")) as GameObject;
		Function.AttachChild(uiPopup, effectAdventureBattleStart);
		
		source.loop = false;
		source.pitch = ElhazData.gameSpeed;
		source.clip = Resources.Load<AudioClip>("Sound/Actions/SceneBattleSt");
		source.Play();
		
		Animator anim = effectAdventureBattleStart.GetComponent<Animator>();
		anim.Play(0, 0, 0);
		
		// 시간체크.
		float waitSeconds = 0;
		float rateTime = 0;
		while ( 0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length) )
		{
			yield return null;
		}
		while ( waitSeconds > (rateTime += Time.smoothDeltaTime * ElhazData.gameSpeed) )
		{
			yield return null;
		}

		Destroy(effectAdventureBattleStart);
		
		yield break;
	}

	#endregion
}
