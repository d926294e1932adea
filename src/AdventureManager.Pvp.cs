/*
 * The attack post's battle in the adventure scene and its replay from the battle log. Start hands over here when the
 * player came from the attack post. A new battle takes both teams from the server's /BattlePvpCheck answer
 * (ElhazData.battlePvpCheck: the attack team as forces 1, the defender's defense team as forces 2) and runs the local
 * battle of MainBattleFunction; every health change it makes is written into a PvP timeline (the PvP entries of
 * AnimationEnum). At the end the timeline goes to /BattlePvpProcess, and the server's answer, parsed by
 * BattlePvpProcessSuccess, gives the outcome, the spoils and the collapse shown by PopupPvpBattleResult; the user data
 * and the battle log rows the battle changed are loaded again. A replay
 * (ElhazData.battleLog from /BattleLog) builds the same teams from the log and plays its timeline back through
 * RunAnimationBattle, one PvP entry at a time, then shows the logged result.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public partial class AdventureManager : MonoBehaviour
{
	// 결투 기록: 로컬 전투가 진행되는 동안만 만들어진다.
	private List<TimelineData> pvpTimeline = null;
	private int pvpTimelineTurn = 0;
	private bool isPvpReplay = false;

	/// <summary>
	/// The attack post's branch of Start: both teams, the PvP music, then the battle or the replay.
	/// </summary>
	private IEnumerator PvpStart()
	{
		isPvpReplay = null != ElhazData.battleLog && null != ElhazData.battleLog.character && 0 < ElhazData.battleLog.character.Count;
		List<Packet2.CharacterData> fighters = isPvpReplay ? ElhazData.battleLog.character : ElhazData.battlePvpCheck.data;
		if (null == fighters || 0 == fighters.Count)
		{
			ClientManager.Instance.Log("Adventure Scene : no pvp battle");
			EventReceive(true);
			yield break;
		}

		UserDataUpgradeUI(ElhazData.userDataRenewal.data);
		yield return StartCoroutine(CreatePvpTeam(fighters));

		adventureBGM.loop = true;
		adventureBGM.clip = audioBattlePvpBGM;
		adventureBGM.Play();
		EventReceive(true);

		if (isPvpReplay)
		{
			ClientManager.Instance.Log("Start Pvp Replay : " + ElhazData.battleLog.timeline.Count + " steps");
			vsProcess = new Packet.BattlePvpProcess();
			vsProcess.victory = ElhazData.battleLog.victory;
			vsProcess.timeline = ElhazData.battleLog.timeline;
			vsProcess.collapse = ElhazData.battleLog.collapse;

			yield return StartCoroutine(CharacterInitialize((int)ForcesEnum.ALLY));
			yield return StartCoroutine(CharacterInitialize((int)ForcesEnum.ENEMY));
			uiMain.GetComponent<Animator>().SetTrigger("SwitchBattle");
			StartCoroutine(BattleTeamHealth());
			yield return StartCoroutine(RunAnimationBattle());
		}
		else
		{
			ClientManager.Instance.Log("Start Pvp Battle : user " + ElhazData.battlePvpUserData.user_index + " " + ElhazData.battlePvpUserData.name);
			pvpTimeline = new List<TimelineData>();
			pvpTimelineTurn = 0;
			pauseBtn.collider.enabled = true;
			yield return StartCoroutine(MainBattleFunction(false));
		}
	}

	/// <summary>
	/// The fighters as the server names them: each card row (user_data) at its team position, forces 1 on the player's
	/// side with a HUD card slot, forces 2 facing them.
	/// </summary>
	private IEnumerator CreatePvpTeam(List<Packet2.CharacterData> fighters)
	{
		GameObject slotPrefab = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemBattleCardSlot");

		foreach (Packet2.CharacterData fighter in fighters)
		{
			if (null == fighter.user_data || null == Cache.Item.GetData(fighter.user_data.item_index))
			{
				continue;
			}

			CardData cardData = new CardData(fighter.user_data);
			cardData.variableData.position = fighter.position;
			Packet2.CharacterData characterData = new Packet2.CharacterData(cardData, 0, fighter.forces);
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
			if ((int)ForcesEnum.ENEMY == fighter.forces)
			{
				dataSet.character.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
			}
			AddFighter(dataSet, targetIndex, (int)ForcesEnum.ALLY == fighter.forces ? slotPrefab : null);
		}

		UIGrid grid = playerDeckList.GetComponent<UIGrid>();
		if (null != grid)
		{
			grid.Reposition();
		}
	}

	#region 결투 기록

	/// <summary>
	/// Writes one resolved action of the local PvP battle: who acted (p1), on whom (p2), with which ability (p3), critical
	/// (p4), blocks (p5), the damages (p6, a heal negative) and the targets' max and current health afterwards (p7, p8).
	/// A new turn is written first as its own entry. Does nothing outside a PvP battle.
	/// </summary>
	private void RecordPvpAction(AnimationEnum action, TargetEnum casterIndex, TargetEnum[] targetIndex, int abilityLevelIndex, bool isCritical, bool[] isBlock, int[] damage)
	{
		if (null == pvpTimeline)
		{
			return;
		}

		if (pvpTimelineTurn != battleTurnCount)
		{
			pvpTimelineTurn = battleTurnCount;
			Dictionary<string, object> turn = new Dictionary<string, object>();
			turn.Add("p1", battleTurnCount);
			pvpTimeline.Add(new TimelineData { d = 0, a = (int)AnimationEnum.BATTLE_TURN_BEGIN, i = battleTurnCount, c = true, p = turn });
		}

		int[] targets = new int[damage.Length];
		int[] maxHealth = new int[damage.Length];
		int[] currentHealth = new int[damage.Length];
		for (int i = 0; i < damage.Length; i++)
		{
			TargetEnum target = targetIndex[i % targetIndex.Length];
			CharacterDataSet dataSet = GetCharacterDataSet(target);
			targets[i] = (int)target;
			maxHealth[i] = null == (object)dataSet ? 0 : dataSet.data.max_health;
			currentHealth[i] = null == (object)dataSet ? 0 : dataSet.data.current_health;
		}

		Dictionary<string, object> p = new Dictionary<string, object>();
		p.Add("p1", (int)casterIndex);
		p.Add("p2", JsonWriter.Serialize(targets));
		p.Add("p3", abilityLevelIndex);
		p.Add("p4", isCritical);
		p.Add("p5", JsonWriter.Serialize(isBlock));
		p.Add("p6", JsonWriter.Serialize(damage));
		p.Add("p7", JsonWriter.Serialize(maxHealth));
		p.Add("p8", JsonWriter.Serialize(currentHealth));
		pvpTimeline.Add(new TimelineData { d = 0, a = (int)action, i = battleTurnCount, c = true, p = p });
	}

	/// <summary>
	/// The end of the local PvP battle (1 win, 0 loss, 2 draw): the timeline goes to the server, whose answer decides
	/// the result the popup shows.
	/// </summary>
	private IEnumerator PvpBattleResult(int result)
	{
		AnimationEnum end = 1 == result ? AnimationEnum.BATTLE_VICTORY : 0 == result ? AnimationEnum.BATTLE_DEFEAT : AnimationEnum.BATTLE_DRAW;
		pvpTimeline.Add(new TimelineData { d = 0, a = (int)end, i = battleTurnCount, c = true, p = new Dictionary<string, object>() });
		string timeline = JsonWriter.Serialize(pvpTimeline);
		pvpTimeline = null;

		vsProcess = null;
		yield return StartCoroutine(ClientManager.Instance.http.Request("/BattlePvpProcess")
			.AddParam("timeline", timeline)
			.DoPost(BattlePvpProcessSuccess, BattlePvpProcessFailure));
		if (null == vsProcess)
		{
			yield break;
		}

		ClientManager.Instance.Log("Pvp Result : " + (1 == vsProcess.victory ? "Victory" : 0 == vsProcess.victory ? "Defeat" : "Draw"));

		// 결투로 바뀐 재화와 전투 기록
		yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ActionList")
			.AddParam("user_index", ElhazData.userDataRenewal.data.user_index.ToString())
			.DoPostVoidFunction((string json) => {
				ElhazData.userDataRenewal.action = Function.JsonDeserializeList<Packet2.ActionData>(json) ?? new List<Packet2.ActionData>();
			}));
		ShowPvpBattleResult(1 == vsProcess.victory, vsProcess.reward, vsProcess.spend, 0 < vsProcess.collapse, true);
	}

	private void ShowPvpBattleResult(bool isWin, List<Packet2.RewardData> rewards, List<Packet2.RewardData> spends, bool collapse, bool isAttack)
	{
		StartCoroutine(BossEndBGM(isWin));
		exitBtn.collider.enabled = true;

		GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupPvpBattleResult")) as GameObject;
		popup.name = "UIPopupPvpBattleResult";
		Function.AttachChild(uiPopup, popup);
		PopupPvpBattleResult result = popup.GetComponent<PopupPvpBattleResult>();
		result.playerTotalDamage.text = playerTotalDamage.ToString();
		result.otherTotalDamage.text = otherTotalDamage.ToString();
		result.Init(isWin, rewards ?? new List<Packet2.RewardData>(), spends ?? new List<Packet2.RewardData>(), collapse, isAttack);
	}

	#endregion

	#region 결투 재생 (RunAnimationBattle 이 이름으로 부른다)

	private IEnumerator PvpBattleTurnBegin(Dictionary<string, object> p)
	{
		battleTurnCount = Convert.ToInt32(p["p1"]);
		battleTurn.text = battleTurnCount.ToString();
		ClientManager.Instance.Log(" Battle Turn " + battleTurnCount);
		yield break;
	}

	/// <summary>
	/// A normal attack of the log: the attacker steps to its target, strikes and steps back.
	/// </summary>
	private IEnumerator PvpBattleActionAttack(Dictionary<string, object> p)
	{
		TargetEnum attackerIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		TargetEnum[] targetIndex = PvpTargets(p);
		bool isCritical = Convert.ToBoolean(p["p4"]);
		bool[] isBlock = JsonReader.Deserialize<bool[]>(p["p5"].ToString());
		int[] damage = JsonReader.Deserialize<int[]>(p["p6"].ToString());
		CharacterDataSet attackerDataSet = GetCharacterDataSet(attackerIndex);
		if (null == (object)attackerDataSet || 0 == targetIndex.Length)
		{
			yield break;
		}

		ClientManager.Instance.Log(" Attack " + attackerIndex + " -> " + targetIndex[0] + " : " + damage[0] + (isCritical ? " Critical" : string.Empty) + (isBlock[0] ? " Block" : string.Empty));
		PvpHealth(p, targetIndex);

		int motionType = GetMotionType(attackerDataSet, 0);
		yield return StartCoroutine(BattleCharacterMoveForward(attackerIndex, targetIndex[0]));
		Coroutine hit = StartCoroutine(BattleCharacterActionHit(targetIndex[0], attackerIndex, motionType, isCritical, isBlock[0], damage[0]));
		CharacterMotionPlay(attackerDataSet, CharacterAnimEnum.Attack);
		while (attackerDataSet.character.animation.IsPlaying(CharacterAnimEnum.Attack.ToString()))
		{
			yield return null;
		}
		yield return hit;
		yield return StartCoroutine(BattleCharacterMoveBackward(attackerIndex, 0));

		while (deadCount > 0)
		{
			yield return null;
		}
	}

	private IEnumerator PvpBattleNormalAbility(Dictionary<string, object> p)
	{
		yield return StartCoroutine(PvpAbility(p, false));
	}

	private IEnumerator PvpBattleExtraAbility(Dictionary<string, object> p)
	{
		yield return StartCoroutine(PvpAbility(p, true));
	}

	/// <summary>
	/// An ability of the log: the skill motion, then each damage or heal on its target.
	/// </summary>
	private IEnumerator PvpAbility(Dictionary<string, object> p, bool isExtraAbility)
	{
		TargetEnum casterIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		TargetEnum[] targetIndex = PvpTargets(p);
		int abilityLevelIndex = Convert.ToInt32(p["p3"]);
		bool isCritical = Convert.ToBoolean(p["p4"]);
		bool[] isBlock = JsonReader.Deserialize<bool[]>(p["p5"].ToString());
		int[] damage = JsonReader.Deserialize<int[]>(p["p6"].ToString());
		CharacterDataSet casterDataSet = GetCharacterDataSet(casterIndex);
		if (null == (object)casterDataSet || 0 == targetIndex.Length)
		{
			yield break;
		}

		ClientManager.Instance.Log(" Ability " + casterIndex + " : " + abilityLevelIndex + (isCritical ? " Critical" : string.Empty) + (isExtraAbility ? " Extra" : string.Empty));
		PvpHealth(p, targetIndex);

		if (null != casterDataSet.cardSlot)
		{
			casterDataSet.cardSlot.UseSkill();
		}
		CharacterMotionPlay(casterDataSet, CharacterAnimEnum.Skill);

		int motionType = 0 < abilityLevelIndex && null != Cache.AbilityLevel.GetData(abilityLevelIndex) ? Cache.AbilityLevel.GetData(abilityLevelIndex).motion : -1;
		List<Coroutine> hitList = new List<Coroutine>();
		for (int i = 0; i < damage.Length; i++)
		{
			ClientManager.Instance.Log("  -> " + targetIndex[i] + " : " + damage[i] + (isBlock[i] ? " Block" : string.Empty));
			hitList.Add(StartCoroutine(ApplyBattleDamage(targetIndex[i], new List<int> { damage[i] }, isCritical, isBlock[i], motionType, damage[i] < 0, false)));
		}
		for (int i = 0; i < hitList.Count; i++)
		{
			yield return hitList[i];
		}

		while (deadCount > 0)
		{
			yield return null;
		}
	}

	/// <summary>
	/// A damage or heal over time of the log.
	/// </summary>
	private IEnumerator PvpBattleDamage(Dictionary<string, object> p)
	{
		TargetEnum[] targetIndex = PvpTargets(p);
		int[] damage = JsonReader.Deserialize<int[]>(p["p6"].ToString());
		if (0 == targetIndex.Length)
		{
			yield break;
		}

		ClientManager.Instance.Log(" OverTime " + (damage[0] < 0 ? "Heal " : "Damage ") + targetIndex[0] + " : " + Mathf.Abs(damage[0]));
		PvpHealth(p, targetIndex);
		yield return StartCoroutine(ApplyDotDamage(targetIndex[0], damage[0], false, false, damage[0] < 0, false));

		while (deadCount > 0)
		{
			yield return null;
		}
	}

	private IEnumerator PvpBattleHeal(Dictionary<string, object> p)
	{
		yield return StartCoroutine(PvpBattleDamage(p));
	}

	private IEnumerator PvpBattleVictory(Dictionary<string, object> p)
	{
		yield return StartCoroutine(PvpReplayEnd(1));
	}

	private IEnumerator PvpBattleDefeat(Dictionary<string, object> p)
	{
		yield return StartCoroutine(PvpReplayEnd(0));
	}

	private IEnumerator PvpBattleDraw(Dictionary<string, object> p)
	{
		yield return StartCoroutine(PvpReplayEnd(2));
	}

	/// <summary>
	/// The end of a replay: the logged result, from the side of the player (the attacker when the forces 1 cards are the
	/// player's own).
	/// </summary>
	private IEnumerator PvpReplayEnd(int result)
	{
		if (false == isPvpReplay)
		{
			yield break;
		}

		ClientManager.Instance.Log("============================================= Replay End : " + (1 == result ? "Victory" : 0 == result ? "Defeat" : "Draw") + " (" + battleTurnCount + ") =============================================");
		Time.timeScale = 1f;
		if (battleCharacterTurnMark)
		{
			battleCharacterTurnMark.SetActive(false);
		}

		Packet.BattleLog log = ElhazData.battleLog;
		bool isAttack = log.character.Exists(c => (int)ForcesEnum.ALLY == c.forces && null != c.user_data && c.user_data.user_index == ElhazData.userDataRenewal.data.user_index);
		ShowPvpBattleResult(isAttack ? 1 == log.victory : 1 != log.victory, isAttack ? log.offense_reward : log.defense_reward, isAttack ? log.offense_spend : log.defense_spend, 0 < log.collapse, isAttack);
	}

	private TargetEnum[] PvpTargets(Dictionary<string, object> p)
	{
		int[] targets = JsonReader.Deserialize<int[]>(p["p2"].ToString());
		TargetEnum[] targetIndex = new TargetEnum[targets.Length];
		for (int i = 0; i < targets.Length; i++)
		{
			targetIndex[i] = (TargetEnum)targets[i];
		}
		return targetIndex;
	}

	/// <summary>
	/// The targets' health as the log gives it after the action (and the damage totals); one brought to 0 dies when its
	/// hit has played.
	/// </summary>
	private void PvpHealth(Dictionary<string, object> p, TargetEnum[] targetIndex)
	{
		int[] damage = JsonReader.Deserialize<int[]>(p["p6"].ToString());
		int[] maxHealth = JsonReader.Deserialize<int[]>(p["p7"].ToString());
		int[] currentHealth = JsonReader.Deserialize<int[]>(p["p8"].ToString());
		for (int i = 0; i < targetIndex.Length && i < currentHealth.Length; i++)
		{
			CharacterDataSet dataSet = GetCharacterDataSet(targetIndex[i]);
			if (null == (object)dataSet || dataSet.isDead)
			{
				continue;
			}

			if (i < damage.Length && damage[i] > 0)
			{
				if (dataSet.data.forces == (int)ForcesEnum.ALLY)
				{
					otherTotalDamage += damage[i];
				}
				else
				{
					playerTotalDamage += damage[i];
				}
			}

			dataSet.data.max_health = maxHealth[i];
			dataSet.data.current_health = currentHealth[i];
			if (dataSet.data.current_health <= 0 && false == dyingList.Contains(dataSet))
			{
				dyingList.Add(dataSet);
				deadCount++;
			}
		}
	}

	#endregion
}
