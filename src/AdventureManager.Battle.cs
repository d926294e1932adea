/*
 * The client-side battle that MainBattleFunction drives: team setup, passives, line buffs, turn
 * order, targets, damage and heal, counters, over-time effects, queued active skills, the friend
 * summon and the end check, with the short presentation coroutines they use.
 *
 * Rules (all values come from the cards' end_status and the ability/effect tables):
 *  - Turn order: rounds; in each round every living character acts once, fastest speed first
 *    (ties: team 1 before team 2, then lower position). A stunned or frozen character loses its
 *    turn, which still counts toward the 50-turn limit.
 *  - Normal attack: the front-most living enemy (lowest position). Critical chance
 *    dexterity / 5 + criticalRate %, block chance defense / 5 + blockRate % of the defender.
 *  - Damage = attack x rate x 100 / (100 + defense), x1.5 when critical, x(100 + damage taken
 *    modifier) / 100 (INC/DEC_DAMAGE_BLOW_RATE and the class blow rates against the attacker's
 *    class), at least 1; a block or invincibility makes it 0.
 *  - Heal = caster attack x rate, x1.5 when critical, x(100 + healMagnification) / 100, at least 1.
 *    A heal travels as a negative damage, the sign ShowBattleHealthEffect uses.
 *  - Health changes when an action resolves; deaths are counted in deadCount at once and finish
 *    after the hit presentation, so the battle loop waits for them.
 *  - The battle ends when one side has no living character (win or loss) or, after 50 turns, in a
 *    draw. The result goes to /adventureVictory (victory 1 win, 0 loss, 2 draw).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Model;

public partial class AdventureManager : MonoBehaviour
{
	// 치명타 피해 배율
	private const float CRITICAL_DAMAGE_RATE = 1.5f;
	// 턴 순서 (한 라운드)
	private Queue<TargetEnum> attackOrderQueue = new Queue<TargetEnum>();
	// 체력이 0 이 되어 사망 연출을 기다리는 캐릭터
	private List<CharacterDataSet> dyingList = new List<CharacterDataSet>();
	private int skillCameraLinkCount;

	#region 전투 준비

	/// <summary>
	/// One side's battle setup: slots and health bars, effect sets and skill turns reset, and the
	/// side's group synergies. Team 1 goes first and also clears the previous battle's queues.
	/// </summary>
	IEnumerator CharacterInitialize(int forces)
	{
		if (forces == (int)ForcesEnum.ALLY)
		{
			attackOrderQueue.Clear();
			reserveAbilityQueue.Clear();
			reserveAbilityList.Clear();
			overTimeEffectQueue.Clear();
			dyingList.Clear();
			deadCount = 0;
			playerTotalDamage = 0;
			otherTotalDamage = 0;
			characterOverTimeEffectTrigger = false;
		}

		List<CharacterDataSet> team = new List<CharacterDataSet>();
		foreach (TargetEnum targetIndex in characterDataSet.Keys)
		{
			CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[targetIndex];
			if (dataSet.data.forces != forces)
			{
				continue;
			}

			dataSet.targetIndex = targetIndex;
			dataSet.data.self_target_index = (int)targetIndex;
			dataSet.SetBattleEnd();

			if (null != dataSet.cardSlot)
			{
				dataSet.cardSlot.SetCardSlot(dataSet);
			}

			if (false == dataSet.isDead)
			{
				dataSet.characterHpGauge.gameObject.SetActive(true);
				Function.ProgressBarNoneText(dataSet.characterHpGauge.hpProgressBar, dataSet.data.current_health, dataSet.data.max_health);
				team.Add(dataSet);
			}
		}

		// 시너지: 그룹의 모든 소속이 살아 있는 팀원 중에 있으면 팀 전체에 효과셋
		foreach (GroupData groupData in Cache.Group.data)
		{
			bool isSynergy = false;
			for (int i = 1; i <= 8; i++)
			{
				int groupIndex = (int)typeof(GroupData).GetProperty("group" + i).GetValue(groupData, null);
				if (groupIndex <= 0)
				{
					continue;
				}

				isSynergy = null != team.Find((CharacterDataSet dataSet) => (null != Cache.Item.GetData(dataSet.data.item_index) && Cache.Item.GetData(dataSet.data.item_index).group_index == groupIndex));
				if (false == isSynergy)
				{
					break;
				}
			}

			if (isSynergy)
			{
				ClientManager.Instance.Log("팀" + forces + " 시너지 " + groupData.effect_set_index);
				for (int i = 0; i < team.Count; i++)
				{
					team[i].AddEffectSet(groupData.effect_set_index, CharacterDataSet.ALWAYS_TURN);
					if (isSynergyAction && null != team[i].synergyActiveEffect)
					{
						team[i].synergyActiveEffect.SetActive(false);
						team[i].synergyActiveEffect.SetActive(true);
					}
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Passive abilities the character's level allows: PASSIVE sets stay on for the battle,
	/// PASSIVE_ACTION / PASSIVE_NONE_ACTION sets run their effects once. Line-buff passives wait for
	/// LineBuffCheck.
	/// </summary>
	IEnumerator ExecutePassiveAbility(TargetEnum targetIndex)
	{
		CharacterDataSet dataSet = GetCharacterDataSet(targetIndex);
		if (false == IsAlive(dataSet) || null == dataSet.data.ability || null == dataSet.data.user_data)
		{
			yield break;
		}

		List<Packet2.EffectSetData> abilityList = dataSet.data.ability.GetAbilityList(dataSet.data.user_data);
		for (int i = 0; i < abilityList.Count; i++)
		{
			Packet2.EffectSetData ability = abilityList[i];
			EffectSetData effectSetData = Cache.EffectSet.GetData(ability.effect_set_index);
			if (null == effectSetData || null == effectSetData.property || false == effectSetData.property.StartsWith("PASSIVE"))
			{
				continue;
			}

			if (IsLineBuffPassive(ability.effect_set_index))
			{
				continue;
			}

			ClientManager.Instance.Log(" Passive " + targetIndex + " : " + ability.effect_set_index);
			if (effectSetData.property == EffectSetPropertyEnum.PASSIVE.ToString())
			{
				dataSet.AddEffectSet(ability.effect_set_index, CharacterDataSet.ALWAYS_TURN);
			}
			else
			{
				yield return StartCoroutine(ExecuteActiveAbility(targetIndex, ability.effect_set_index, ability.ability_level_index, false, effectSetData.property == EffectSetPropertyEnum.PASSIVE_ACTION.ToString()));
			}
		}
	}

	/// <summary>
	/// Line buffs: positions form lines of two (1-2, 3-4, 5-6, 7-8). A passive whose
	/// SET_EXPRESSION_SECTION is LINE_BUFF holds while both places of its owner's line are held by
	/// living characters, and is taken off when the line breaks.
	/// </summary>
	IEnumerator LineBuffCheck()
	{
		List<TargetEnum> keys = new List<TargetEnum>();
		foreach (TargetEnum targetIndex in characterDataSet.Keys)
		{
			keys.Add(targetIndex);
		}

		for (int k = 0; k < keys.Count; k++)
		{
			TargetEnum targetIndex = keys[k];
			CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[targetIndex];
			List<int> lineBuff = GetLineBuffPassive(dataSet);
			if (lineBuff.Count <= 0)
			{
				continue;
			}

			bool isLine = IsAlive(dataSet) && IsLineComplete(dataSet);
			bool isActive = activeLineBuff.ContainsKey(targetIndex);

			if (isLine && false == isActive)
			{
				for (int i = 0; i < lineBuff.Count; i++)
				{
					dataSet.AddEffectSet(lineBuff[i], CharacterDataSet.ALWAYS_TURN);
				}
				activeLineBuff.Add(targetIndex, lineBuff);
				dataSet.ApplyEffectSet();
				ClientManager.Instance.Log(" Line Buff On " + targetIndex);
			}
			else if (false == isLine && isActive)
			{
				List<int> activeList = (List<int>)activeLineBuff[targetIndex];
				dataSet.passiveEffect.RemoveAll((AbilityEffectSetData data) => (activeList.Contains(data.effectSetData.effect_set_index)));
				activeLineBuff.Remove(targetIndex);
				dataSet.ApplyEffectSet();
				ClientManager.Instance.Log(" Line Buff Off " + targetIndex);

				GameObject lineClear = lineClearPool.PopObject();
				if (null != lineClear && null != dataSet.groundDummy)
				{
					Function.AttachChild(dataSet.groundDummy, lineClear, false);
					lineClear.SetActive(true);
					StartCoroutine(LineClearEffectProcess(lineClear));
				}
			}
		}

		yield break;
	}

	private IEnumerator LineClearEffectProcess(GameObject lineClear)
	{
		float rateTime = 0f;
		while (1f > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
		{
			yield return null;
		}
		lineClearPool.PushObject(lineClear);
	}

	private bool IsLineBuffPassive(int effectSetIndex)
	{
		return null != Cache.EffectSetDetail.GetList(effectSetIndex).Find((EffectSetDetailData detail) => (detail.effect_index == (int)EffectEnum.SET_EXPRESSION_SECTION && (int)detail.factor == (int)PassiveExpressionSectionEnum.LINE_BUFF));
	}

	private List<int> GetLineBuffPassive(CharacterDataSet dataSet)
	{
		List<int> list = new List<int>();
		if (null == dataSet.data.ability || null == dataSet.data.user_data)
		{
			return list;
		}

		List<Packet2.EffectSetData> abilityList = dataSet.data.ability.GetAbilityList(dataSet.data.user_data);
		for (int i = 0; i < abilityList.Count; i++)
		{
			if (IsLineBuffPassive(abilityList[i].effect_set_index))
			{
				list.Add(abilityList[i].effect_set_index);
			}
		}
		return list;
	}

	private bool IsLineComplete(CharacterDataSet dataSet)
	{
		int position = dataSet.data.position;
		if (position <= 0 || position > 8)
		{
			return false;
		}

		int line = (position + 1) / 2;
		for (int p = line * 2 - 1; p <= line * 2; p++)
		{
			CharacterDataSet member = GetCharacterDataSet(EnumFunction.GetForcesPositionToTargetIndex(dataSet.data.forces, p));
			if (false == IsAlive(member))
			{
				return false;
			}
		}
		return true;
	}

	#endregion

	#region 턴 / 대상

	/// <summary>
	/// Next living character in the round; a new round is ordered by speed when the last one ends.
	/// </summary>
	TargetEnum GetAttackerTargetIndex()
	{
		for (int round = 0; round < 2; round++)
		{
			if (attackOrderQueue.Count <= 0)
			{
				List<CharacterDataSet> order = new List<CharacterDataSet>();
				foreach (CharacterDataSet dataSet in characterDataSet.Values)
				{
					if (IsAlive(dataSet))
					{
						order.Add(dataSet);
					}
				}

				order.Sort(CompareAttackOrder);
				for (int i = 0; i < order.Count; i++)
				{
					attackOrderQueue.Enqueue(order[i].targetIndex);
				}
			}

			while (attackOrderQueue.Count > 0)
			{
				TargetEnum targetIndex = attackOrderQueue.Dequeue();
				if (IsAlive(GetCharacterDataSet(targetIndex)))
				{
					return targetIndex;
				}
			}
		}

		return TargetEnum.NONE;
	}

	private int CompareAttackOrder(CharacterDataSet a, CharacterDataSet b)
	{
		if (a.data.end_status.speed != b.data.end_status.speed)
		{
			return b.data.end_status.speed.CompareTo(a.data.end_status.speed);
		}
		if (a.data.forces != b.data.forces)
		{
			return a.data.forces.CompareTo(b.data.forces);
		}
		return GetSortPosition(a).CompareTo(GetSortPosition(b));
	}

	/// <summary>
	/// The front-most living enemy of the attacker, or NONE.
	/// </summary>
	TargetEnum GetDefenderTargetIndex(TargetEnum attackerTargetIndex)
	{
		CharacterDataSet attacker = GetCharacterDataSet(attackerTargetIndex);
		if (null == (object)attacker)
		{
			return TargetEnum.NONE;
		}

		List<CharacterDataSet> candidates = GetTargetCandidates(attacker, ForcesEnum.ENEMY.ToString());
		if (candidates.Count <= 0)
		{
			return TargetEnum.NONE;
		}

		SortTarget(candidates, "POSITION");
		return candidates[0].targetIndex;
	}

	/// <summary>
	/// Targets of a Target row, seen from the caster: forces ALLY, ENEMY, SELF or ALL; sort
	/// POSITION, HEALTH (lowest health ratio first) or RANDOM; at most count of them.
	/// </summary>
	List<TargetEnum> GetAbilityTarget(CharacterDataSet casterDataSet, int targetTypeIndex)
	{
		List<TargetEnum> target = new List<TargetEnum>();
		TargetData targetData = Cache.Target.GetData(targetTypeIndex);
		if (null == targetData)
		{
			return target;
		}

		List<CharacterDataSet> candidates = GetTargetCandidates(casterDataSet, targetData.forces);
		SortTarget(candidates, targetData.sort);

		int count = targetData.count > 0 ? Mathf.Min(targetData.count, candidates.Count) : candidates.Count;
		for (int i = 0; i < count; i++)
		{
			target.Add(candidates[i].targetIndex);
		}
		return target;
	}

	/// <summary>
	/// Whether the target belongs to the add-damage target type: same forces filter as the Target
	/// row; for a sorted row only the first count of them count, a RANDOM row takes every candidate.
	/// </summary>
	bool IsAddDamageTarget(int addDamageTargetType, TargetEnum casterTargetIndex, TargetEnum targetIndex)
	{
		TargetData targetData = Cache.Target.GetData(addDamageTargetType);
		CharacterDataSet casterDataSet = GetCharacterDataSet(casterTargetIndex);
		if (null == targetData || null == (object)casterDataSet)
		{
			return false;
		}

		List<CharacterDataSet> candidates = GetTargetCandidates(casterDataSet, targetData.forces);
		if ("RANDOM" != targetData.sort)
		{
			SortTarget(candidates, targetData.sort);
			if (targetData.count > 0 && candidates.Count > targetData.count)
			{
				candidates.RemoveRange(targetData.count, candidates.Count - targetData.count);
			}
		}

		return null != candidates.Find((CharacterDataSet dataSet) => (dataSet.targetIndex == targetIndex));
	}

	private List<CharacterDataSet> GetTargetCandidates(CharacterDataSet casterDataSet, string forces)
	{
		List<CharacterDataSet> candidates = new List<CharacterDataSet>();
		foreach (CharacterDataSet dataSet in characterDataSet.Values)
		{
			if (false == IsAlive(dataSet))
			{
				continue;
			}

			bool isAlly = dataSet.data.forces == casterDataSet.data.forces;
			switch (forces)
			{
				case "ALLY":
					if (isAlly) candidates.Add(dataSet);
					break;
				case "ENEMY":
					if (false == isAlly) candidates.Add(dataSet);
					break;
				case "SELF":
					if (ReferenceEquals(dataSet, casterDataSet)) candidates.Add(dataSet);
					break;
				case "ALL":
					candidates.Add(dataSet);
					break;
			}
		}
		return candidates;
	}

	private void SortTarget(List<CharacterDataSet> candidates, string sort)
	{
		switch (sort)
		{
			case "HEALTH":
				candidates.Sort((CharacterDataSet a, CharacterDataSet b) =>
				{
					int compare = ((float)a.data.current_health / Mathf.Max(1, a.data.max_health)).CompareTo((float)b.data.current_health / Mathf.Max(1, b.data.max_health));
					return compare != 0 ? compare : GetSortPosition(a).CompareTo(GetSortPosition(b));
				});
				break;
			case "RANDOM":
				for (int i = candidates.Count - 1; i > 0; i--)
				{
					int j = UnityEngine.Random.Range(0, i + 1);
					CharacterDataSet temp = candidates[i];
					candidates[i] = candidates[j];
					candidates[j] = temp;
				}
				break;
			default:
				candidates.Sort((CharacterDataSet a, CharacterDataSet b) => (GetSortPosition(a).CompareTo(GetSortPosition(b))));
				break;
		}
	}

	// 친구(위치 0)는 맨 뒤
	private int GetSortPosition(CharacterDataSet dataSet)
	{
		return dataSet.data.position > 0 ? dataSet.data.position : 9;
	}

	private CharacterDataSet GetCharacterDataSet(TargetEnum targetIndex)
	{
		return characterDataSet.ContainsKey(targetIndex) ? (CharacterDataSet)characterDataSet[targetIndex] : null;
	}

	// 살아 있고 체력이 남은 캐릭터
	private bool IsAlive(CharacterDataSet dataSet)
	{
		return null != (object)dataSet && false == dataSet.isDead && dataSet.data.current_health > 0;
	}

	#endregion

	#region 공격 / 피해 / 회복

	/// <summary>
	/// A normal attack (or a counter): critical and block rolls, health change, then move, attack
	/// motion, hit and move back.
	/// </summary>
	IEnumerator AttackTurn(TargetEnum attackerTargetIndex, TargetEnum defenderTargetIndex, bool isCounter)
	{
		CharacterDataSet attackerDataSet = GetCharacterDataSet(attackerTargetIndex);
		CharacterDataSet defenderDataSet = GetCharacterDataSet(defenderTargetIndex);
		if (false == IsAlive(attackerDataSet) || false == IsAlive(defenderDataSet))
		{
			yield break;
		}

		if (null != turnMark)
		{
			if (!battleCharacterTurnMark)
			{
				battleCharacterTurnMark = Instantiate(turnMark) as GameObject;
			}
			Function.AttachChild(attackerDataSet.character, battleCharacterTurnMark, false);
			battleCharacterTurnMark.transform.localPosition = Vector3.zero;
			battleCharacterTurnMark.SetActive(true);
		}

		bool isCritical = UnityEngine.Random.Range(0, 100) < GetCriticalRate(attackerDataSet);
		DamageSet damageSet = GetDamage(attackerTargetIndex, defenderTargetIndex, isCritical, 1f);
		int damage = Convert.ToInt32(damageSet.damage);

		ClientManager.Instance.Log((isCounter ? " Counter " : " Attack ") + attackerTargetIndex + " -> " + defenderTargetIndex + " : " + damage + (isCritical ? " Critical" : string.Empty) + (damageSet.isBlock ? " Block" : string.Empty));
		ApplyHealthChange(defenderDataSet, damage);
		RecordPvpAction(AnimationEnum.BATTLE_CHARACTER_ACTION_ATTACK, attackerTargetIndex, new TargetEnum[] { defenderTargetIndex }, 0, isCritical, new bool[] { damageSet.isBlock }, new int[] { damage });

		int motionType = GetMotionType(attackerDataSet, 0);
		yield return StartCoroutine(BattleCharacterMoveForward(attackerTargetIndex, defenderTargetIndex));

		Coroutine hit = StartCoroutine(BattleCharacterActionHit(defenderTargetIndex, attackerTargetIndex, motionType, isCritical, damageSet.isBlock, damage));
		CharacterMotionPlay(attackerDataSet, CharacterAnimEnum.Attack);
		while (attackerDataSet.character.animation.IsPlaying(CharacterAnimEnum.Attack.ToString()))
		{
			yield return null;
		}
		yield return hit;

		yield return StartCoroutine(BattleCharacterMoveBackward(attackerTargetIndex, 0));
	}

	/// <summary>
	/// Counter presentation: the counter effect over the character that strikes back.
	/// </summary>
	IEnumerator BattleCounter(TargetEnum counterTargetIndex)
	{
		CharacterDataSet dataSet = GetCharacterDataSet(counterTargetIndex);
		if (null == (object)dataSet || null == effectBattleCounter)
		{
			yield break;
		}

		GameObject effect = Instantiate(effectBattleCounter) as GameObject;
		Function.AttachChild(null != dataSet.headDummy ? dataSet.headDummy : dataSet.character, effect, false);
		SetObjectSpeed(effect);
		effectList.Add(effect);

		yield return null;
		Animation anim = effect.GetComponent<Animation>();
		while (effect && null != anim && anim.isPlaying)
		{
			yield return null;
		}

		effectList.Remove(effect);
		Destroy(effect);
	}

	private int GetCriticalRate(CharacterDataSet dataSet)
	{
		return dataSet.data.end_status.dexterity / 5 + dataSet.data.end_status.criticalRate;
	}

	private int GetBlockRate(CharacterDataSet dataSet)
	{
		return dataSet.data.end_status.defense / 5 + dataSet.data.end_status.blockRate;
	}

	/// <summary>
	/// Base damage with no block roll (the factor of a damage-over-time effect set).
	/// </summary>
	DamageSet GetDamage(TargetEnum attackerTargetIndex, TargetEnum targetIndex, bool isCritical)
	{
		DamageSet damageSet = new DamageSet();
		damageSet.isCritical = isCritical;

		CharacterDataSet attacker = GetCharacterDataSet(attackerTargetIndex);
		CharacterDataSet target = GetCharacterDataSet(targetIndex);
		if (null == (object)attacker || null == (object)target)
		{
			return damageSet;
		}

		damageSet.damage = GetDamageValue(attacker, target, isCritical, 1f);
		return damageSet;
	}

	/// <summary>
	/// Damage of an attack with rate (1 for a normal attack, the ability factor / 100 for skills),
	/// after the defender's block roll.
	/// </summary>
	DamageSet GetDamage(TargetEnum attackerTargetIndex, TargetEnum targetIndex, bool isCritical, float abilityRate)
	{
		DamageSet damageSet = new DamageSet();
		damageSet.isCritical = isCritical;

		CharacterDataSet attacker = GetCharacterDataSet(attackerTargetIndex);
		CharacterDataSet target = GetCharacterDataSet(targetIndex);
		if (null == (object)attacker || null == (object)target)
		{
			return damageSet;
		}

		if (UnityEngine.Random.Range(0, 100) < GetBlockRate(target))
		{
			damageSet.isBlock = true;
			damageSet.damage = 0f;
			return damageSet;
		}

		damageSet.damage = GetDamageValue(attacker, target, isCritical, abilityRate);
		return damageSet;
	}

	private float GetDamageValue(CharacterDataSet attacker, CharacterDataSet target, bool isCritical, float rate)
	{
		if (target.HasEffect(EffectEnum.INC_INVINCIBLE))
		{
			return 0f;
		}

		Packet2.Status attackerStatus = attacker.data.end_status;
		Packet2.Status targetStatus = target.data.end_status;

		float damage = Mathf.Max(0, attackerStatus.damage) * rate;
		damage = damage * 100f / (100f + Mathf.Max(0, targetStatus.defense));
		if (isCritical)
		{
			damage *= CRITICAL_DAMAGE_RATE;
		}

		int blowRate = targetStatus.damageMagnification + GetClassBlowRate(attacker, target);
		damage = damage * Mathf.Max(0, 100 + blowRate) / 100f;

		return Mathf.Max(1f, Mathf.Round(damage));
	}

	// 공격자 직업에 대한 피격 피해 증감 (%)
	private int GetClassBlowRate(CharacterDataSet attacker, CharacterDataSet target)
	{
		ItemData itemData = Cache.Item.GetData(attacker.data.item_index);
		if (null == itemData)
		{
			return 0;
		}

		switch ((JobEnum)itemData.job_index)
		{
			case JobEnum.KNIGHT:
				return (int)(target.GetEffectFactor(EffectEnum.INC_KNIGHT_DAMAGE_BLOW_RATE) - target.GetEffectFactor(EffectEnum.DEC_KNIGHT_DAMAGE_BLOW_RATE));
			case JobEnum.HUNTER:
				return (int)(target.GetEffectFactor(EffectEnum.INC_HUNTER_DAMAGE_BLOW_RATE) - target.GetEffectFactor(EffectEnum.DEC_HUNTER_DAMAGE_BLOW_RATE));
			case JobEnum.SCHOLAR:
				return (int)(target.GetEffectFactor(EffectEnum.INC_SCHOLAR_DAMAGE_BLOW_RATE) - target.GetEffectFactor(EffectEnum.DEC_SCHOLAR_DAMAGE_BLOW_RATE));
		}
		return 0;
	}

	/// <summary>
	/// Heal of the caster on the target; damage holds it as a negative number.
	/// </summary>
	DamageSet GetHeal(TargetEnum casterTargetIndex, TargetEnum targetIndex, bool isCritical, float abilityRate)
	{
		DamageSet damageSet = new DamageSet();
		damageSet.isCritical = isCritical;

		CharacterDataSet caster = GetCharacterDataSet(casterTargetIndex);
		CharacterDataSet target = GetCharacterDataSet(targetIndex);
		if (null == (object)caster || null == (object)target)
		{
			return damageSet;
		}

		float heal = Mathf.Max(0, caster.data.end_status.damage) * abilityRate;
		if (isCritical)
		{
			heal *= CRITICAL_DAMAGE_RATE;
		}
		heal = heal * Mathf.Max(0, 100 + target.data.end_status.healMagnification) / 100f;

		damageSet.damage = -Mathf.Max(1f, Mathf.Round(heal));
		return damageSet;
	}

	/// <summary>
	/// Applies a damage (negative: heal) to the health at once; a character brought to 0 is counted
	/// in deadCount until its death presentation ends.
	/// </summary>
	private void ApplyHealthChange(CharacterDataSet dataSet, int damage)
	{
		if (false == IsAlive(dataSet))
		{
			return;
		}

		dataSet.data.current_health = Mathf.Clamp(dataSet.data.current_health - damage, 0, dataSet.data.max_health);

		if (damage > 0)
		{
			if (dataSet.data.forces == (int)ForcesEnum.ALLY)
			{
				otherTotalDamage += damage;
			}
			else
			{
				playerTotalDamage += damage;
			}
		}

		if (dataSet.data.current_health <= 0 && false == dyingList.Contains(dataSet))
		{
			dyingList.Add(dataSet);
			deadCount++;
		}
	}

	/// <summary>
	/// A resolved ability: health changes of every target now (targets repeat when an ability
	/// damages and heals), then the hits, split as the skill motion's damage_rate.
	/// </summary>
	IEnumerator BattleCharacterActionOffense(TargetEnum casterTargetIndex, TargetEnum[] targetIndex, bool isCritical, bool[] isBlock, bool[] isAddDamage, int[] damage, int[] maxHealth, int[] currentHealth, AbilityLevelData abilityData, bool isExtraAbility, bool isAction)
	{
		CharacterDataSet casterDataSet = GetCharacterDataSet(casterTargetIndex);
		if (null == (object)casterDataSet || targetIndex.Length <= 0)
		{
			yield break;
		}

		ClientManager.Instance.Log(" Ability " + casterTargetIndex + " : " + abilityData.ability_level_index + (isCritical ? " Critical" : string.Empty) + (isExtraAbility ? " Extra" : string.Empty));

		List<CharacterDataSet> hitTarget = new List<CharacterDataSet>();
		for (int i = 0; i < damage.Length; i++)
		{
			CharacterDataSet dataSet = GetCharacterDataSet(targetIndex[i % targetIndex.Length]);
			hitTarget.Add(dataSet);
			if (IsAlive(dataSet))
			{
				ClientManager.Instance.Log("  -> " + dataSet.targetIndex + " : " + damage[i] + (isBlock[i] ? " Block" : string.Empty));
				ApplyHealthChange(dataSet, damage[i]);
			}
		}
		RecordPvpAction(isExtraAbility ? AnimationEnum.BATTLE_CHARACTER_CAST_EXTRA_ABILITY : AnimationEnum.BATTLE_CHARACTER_CAST_NORMAL_ABILITY, casterTargetIndex, targetIndex, abilityData.ability_level_index, isCritical, isBlock, damage);

		if (null != casterDataSet.cardSlot)
		{
			casterDataSet.cardSlot.UseSkill();
		}

		int motionType = isAction ? abilityData.motion : -1;
		if (isAction)
		{
			yield return null;
			if (2 == motionType)
			{
				float rateTime = 0f;
				while (projectileReachTime > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
				{
					yield return null;
				}
			}
		}

		float[] damageRate = GetDamageRate(casterDataSet, isCritical && abilityData.rank >= 5 ? CharacterAnimEnum.Skill_Special : CharacterAnimEnum.Skill);
		List<Coroutine> hitList = new List<Coroutine>();
		for (int i = 0; i < damage.Length; i++)
		{
			if (null == (object)hitTarget[i])
			{
				continue;
			}

			bool isHeal = damage[i] < 0;
			hitList.Add(StartCoroutine(ApplyBattleDamage(hitTarget[i].targetIndex, SplitDamage(damage[i], damageRate), isCritical, isBlock[i], motionType, isHeal, isAddDamage[i])));
		}

		for (int i = 0; i < hitList.Count; i++)
		{
			yield return hitList[i];
		}
	}

	/// <summary>
	/// Hit presentation of a normal attack: a ranged shot first travels, then the damage shows in the
	/// parts of the caster's attack motion (damage_rate).
	/// </summary>
	IEnumerator BattleCharacterActionHit(TargetEnum hitTargetIndex, TargetEnum casterTargetIndex, int motionType, bool isCritical, bool isBlock, int factor)
	{
		CharacterDataSet casterDataSet = GetCharacterDataSet(casterTargetIndex);
		if (null == (object)GetCharacterDataSet(hitTargetIndex) || null == (object)casterDataSet)
		{
			yield break;
		}

		if (2 == motionType)
		{
			float rateTime = 0f;
			while (projectileReachTime > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
			{
				yield return null;
			}
		}

		List<int> factorList = SplitDamage(factor, GetDamageRate(casterDataSet, CharacterAnimEnum.Attack));
		yield return StartCoroutine(ApplyBattleDamage(hitTargetIndex, factorList, isCritical, isBlock, motionType, false, false));
	}

	/// <summary>
	/// Shows each part of a damage or heal on the target (hit motion when motionType is above 0),
	/// then its death when the change brought it to 0.
	/// </summary>
	IEnumerator ApplyBattleDamage(TargetEnum targetIndex, List<int> factorList, bool isCritical, bool isBlock, int motionType, bool isHeal, bool isAdd)
	{
		CharacterDataSet dataSet = GetCharacterDataSet(targetIndex);
		if (null == (object)dataSet)
		{
			yield break;
		}

		for (int i = 0; i < factorList.Count; i++)
		{
			if (false == isHeal && false == isBlock && motionType > 0 && false == dataSet.isDead)
			{
				CharacterMotionPlay(dataSet, 2 == characterAttackedType ? CharacterAnimEnum.Attacked_Type2 : CharacterAnimEnum.Attacked_Type1);
			}

			int factor = isHeal ? -Mathf.Abs(factorList[i]) : factorList[i];
			yield return StartCoroutine(ShowBattleHealthEffect(dataSet, factor, isCritical, isBlock, isHeal, isAdd));
		}

		if (dyingList.Contains(dataSet))
		{
			dyingList.Remove(dataSet);
			ClientManager.Instance.Log(" Dead " + targetIndex);
			yield return StartCoroutine(ApplyDead(dataSet));
			deadCount--;
		}
		else if (false == dataSet.isDead && false == isHeal && motionType > 0)
		{
			CharacterMotionPlay(dataSet, dataSet.characterCondition);
		}
	}

	private List<int> SplitDamage(int factor, float[] damageRate)
	{
		List<int> factorList = new List<int>();
		float total = 0f;
		if (null != damageRate)
		{
			for (int i = 0; i < damageRate.Length; i++)
			{
				total += damageRate[i];
			}
		}

		if (null == damageRate || damageRate.Length <= 1 || total <= 0f)
		{
			factorList.Add(factor);
			return factorList;
		}

		int remain = factor;
		for (int i = 0; i < damageRate.Length - 1; i++)
		{
			int part = (int)Math.Round(factor * damageRate[i] / total);
			factorList.Add(part);
			remain -= part;
		}
		factorList.Add(remain);
		return factorList;
	}

	// 모션의 타격 분배 (CharacterAnimation.damage_rate)
	private float[] GetDamageRate(CharacterDataSet dataSet, CharacterAnimEnum motion)
	{
		CharacterSetData characterSetData = GetCharacterSetData(dataSet);
		if (null == characterSetData)
		{
			return null;
		}

		PropertyInfo animationPinfo = typeof(CharacterSetData).GetProperty("animation" + ((int)motion + 1));
		if (null == animationPinfo)
		{
			return null;
		}

		int animIndex = (int)animationPinfo.GetValue(characterSetData, null);
		return ElhazData.characterModel.damageRate[animIndex] as float[];
	}

	// 1 근거리, 2 원거리 (스킬은 AbilityLevel.motion, 평타는 CharacterSet.motion)
	private int GetMotionType(CharacterDataSet dataSet, int abilityLevelIndex)
	{
		if (abilityLevelIndex > 0)
		{
			AbilityLevelData abilityData = Cache.AbilityLevel.GetData(abilityLevelIndex);
			return null != abilityData ? abilityData.motion : 1;
		}

		CharacterSetData characterSetData = GetCharacterSetData(dataSet);
		return null != characterSetData ? characterSetData.motion : 1;
	}

	private CharacterSetData GetCharacterSetData(CharacterDataSet dataSet)
	{
		ItemData itemData = Cache.Item.GetData(dataSet.data.item_index);
		if (null == itemData)
		{
			return null;
		}
		return ElhazData.characterModel.characterSet[itemData.character_set_index] as CharacterSetData;
	}

	#endregion

	#region 지속 효과 / 스킬 예약 / 친구 / 종료

	/// <summary>
	/// Queues an over-time damage or heal for OverTimeEffectProcess (CharacterDataSet calls it).
	/// </summary>
	public void AddOverTimeEffect(OverTimeEffectData overTimeEffectData)
	{
		overTimeEffectQueue.Enqueue(overTimeEffectData);
	}

	/// <summary>
	/// Resolves the queued over-time damages and heals one by one; the trigger stays on until they
	/// and the deaths they cause have played.
	/// </summary>
	IEnumerator OverTimeEffectProcess()
	{
		if (overTimeEffectQueue.Count <= 0)
		{
			yield break;
		}

		characterOverTimeEffectTrigger = true;

		while (overTimeEffectQueue.Count > 0)
		{
			OverTimeEffectData overTimeEffectData = overTimeEffectQueue.Dequeue();
			CharacterDataSet dataSet = overTimeEffectData.characterDataSet;
			if (false == IsAlive(dataSet) || false == characterDataSet.ContainsKey(dataSet.targetIndex))
			{
				continue;
			}

			int value = Mathf.Max(1, Mathf.RoundToInt(overTimeEffectData.factor));
			int damage = overTimeEffectData.isHeal ? -value : value;
			ClientManager.Instance.Log(" OverTime " + (overTimeEffectData.isHeal ? "Heal " : "Damage ") + dataSet.targetIndex + " : " + value);

			ApplyHealthChange(dataSet, damage);
			RecordPvpAction(overTimeEffectData.isHeal ? AnimationEnum.BATTLE_CHARACTER_HEAL : AnimationEnum.BATTLE_CHARACTER_DAMAGE, dataSet.targetIndex, new TargetEnum[] { dataSet.targetIndex }, 0, false, new bool[] { false }, new int[] { damage });
			yield return StartCoroutine(ApplyDotDamage(dataSet.targetIndex, damage, false, false, overTimeEffectData.isHeal, false));
		}

		while (deadCount > 0)
		{
			yield return null;
		}

		characterOverTimeEffectTrigger = false;
	}

	/// <summary>
	/// Puts every character back in its place with its bounds at rest (no attack bounds, body bound
	/// only while alive) and normal time scale.
	/// </summary>
	IEnumerator BoundErrorCheck()
	{
		foreach (TargetEnum targetIndex in characterDataSet.Keys)
		{
			CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[targetIndex];
			if (null != dataSet.boundAtkType1) dataSet.boundAtkType1.enabled = false;
			if (null != dataSet.boundAtkType2) dataSet.boundAtkType2.enabled = false;
			if (null != dataSet.boundAtkType3) dataSet.boundAtkType3.enabled = false;
			if (null != dataSet.boundForward) dataSet.boundForward.enabled = false;
			if (null != dataSet.boundSlow) dataSet.boundSlow.enabled = false;
			if (null != dataSet.boundBody) dataSet.boundBody.enabled = IsAlive(dataSet);

			if (IsAlive(dataSet) && targetIndex != baseAttackerTargetIndex && positionList.ContainsKey(targetIndex) && null != dataSet.character)
			{
				dataSet.character.transform.position = GetTargetPosition(targetIndex);
			}
		}

		Time.timeScale = 1f;
		characterDamageTrigger = true;
		yield return null;
	}

	/// <summary>
	/// Reserves a ready active skill (the card slot does so on tap or in auto mode).
	/// </summary>
	public void ReserveActiveAbility(TargetEnum targetIndex)
	{
		if (false == reserveAbilityList.Contains(targetIndex))
		{
			reserveAbilityList.Add(targetIndex);
		}
		if (false == reserveAbilityQueue.Contains(targetIndex))
		{
			reserveAbilityQueue.Enqueue(targetIndex);
		}
	}

	/// <summary>
	/// Collects the skills that became ready (the acting character first): a character with a card
	/// slot reserves through it (auto or tap), the others at once; then the next reserved caster.
	/// </summary>
	TargetEnum GetSkillCaster(TargetEnum contextTargetIndex)
	{
		if (false == isPlayBattle)
		{
			return TargetEnum.NONE;
		}

		List<TargetEnum> keys = new List<TargetEnum>();
		if (characterDataSet.ContainsKey(contextTargetIndex))
		{
			keys.Add(contextTargetIndex);
		}
		foreach (TargetEnum targetIndex in characterDataSet.Keys)
		{
			if (targetIndex != contextTargetIndex)
			{
				keys.Add(targetIndex);
			}
		}

		for (int i = 0; i < keys.Count; i++)
		{
			CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[keys[i]];
			if (false == IsAlive(dataSet) || false == dataSet.HasActiveAbility || false == dataSet.activeAbility.isAvailableSkill || reserveAbilityList.Contains(keys[i]) || reserveAbilityQueue.Contains(keys[i]))
			{
				continue;
			}

			if (dataSet.data.forces == (int)ForcesEnum.ALLY && null != dataSet.cardSlot)
			{
				reserveAbilityList.Add(keys[i]);
				dataSet.cardSlot.OnSkillReady();
			}
			else if (false == reserveAbilityQueue.Contains(keys[i]))
			{
				reserveAbilityQueue.Enqueue(keys[i]);
			}
		}

		return GetSkillCaster();
	}

	/// <summary>
	/// The next reserved living caster, or NONE.
	/// </summary>
	TargetEnum GetSkillCaster()
	{
		while (reserveAbilityQueue.Count > 0)
		{
			TargetEnum targetIndex = reserveAbilityQueue.Dequeue();
			reserveAbilityList.Remove(targetIndex);
			if (IsAlive(GetCharacterDataSet(targetIndex)))
			{
				return targetIndex;
			}
		}
		return TargetEnum.NONE;
	}

	/// <summary>
	/// The friend chosen in the summon popup (helper on, friendLeaderIndex) enters in the friend slot
	/// once an ally has fallen, and stays for the rest of the journey.
	/// </summary>
	IEnumerator SummonFriend()
	{
		if (false == isPlayBattle || characterDataSet.ContainsKey(TargetEnum.TEAM1_CHARACTER_FRIEND))
		{
			yield break;
		}

		if (null == helper || false == helper.isOnHelper || friendLeaderIndex <= 0)
		{
			yield break;
		}

		bool isAllyDead = false;
		foreach (CharacterDataSet dataSet in characterDataSet.Values)
		{
			if (dataSet.data.forces == (int)ForcesEnum.ALLY && dataSet.isDead)
			{
				isAllyDead = true;
			}
		}
		if (false == isAllyDead)
		{
			yield break;
		}

		Packet2.BattlePveUserData friend = ElhazData.battlePveFriendList.Find((Packet2.BattlePveUserData data) => (null != data.leader_data && data.leader_data.user_item_index == friendLeaderIndex));
		if (null == friend)
		{
			yield break;
		}

		CardData cardData = new CardData(friend.leader_data);
		Packet2.CharacterData characterData = new Packet2.CharacterData(cardData, 0, (int)ForcesEnum.ALLY);
		characterData.position = 0;
		characterData.self_target_index = (int)TargetEnum.TEAM1_CHARACTER_FRIEND;

		CharacterDataSet friendDataSet = new CharacterDataSet(characterData);
		friendDataSet.targetIndex = TargetEnum.TEAM1_CHARACTER_FRIEND;
		friendDataSet.data.self_target_index = (int)TargetEnum.TEAM1_CHARACTER_FRIEND;

		yield return StartCoroutine(CreateCharacterSet(friendDataSet, cardData.baseData.character_set_index, TargetEnum.TEAM1_CHARACTER_FRIEND));
		if (null == friendDataSet.character)
		{
			yield break;
		}

		ClientManager.Instance.Log(" Summon Friend " + friend.name);

		SetObjectSpeed(friendDataSet.character);
		CharacterMotionPlay(friendDataSet, CharacterAnimEnum.Wait);
		Function.ProgressBarNoneText(friendDataSet.characterHpGauge.hpProgressBar, friendDataSet.data.current_health, friendDataSet.data.max_health);
		characterObject[TargetEnum.TEAM1_CHARACTER_FRIEND] = friendDataSet.characterObject;
		characterDataSet.Add(TargetEnum.TEAM1_CHARACTER_FRIEND, friendDataSet);

		yield return StartCoroutine(ExecutePassiveAbility(TargetEnum.TEAM1_CHARACTER_FRIEND));
		friendDataSet.ApplyEffectSet();
		StartCoroutine(BattleTeamHealth());
	}

	IEnumerator BattleEndCheck()
	{
		yield return StartCoroutine(BattleEndCheck(false));
	}

	/// <summary>
	/// Win when team 2 has no living character, loss when team 1 has none; with isTurnOver (the
	/// turn limit) a battle still undecided is a draw.
	/// </summary>
	IEnumerator BattleEndCheck(bool isTurnOver)
	{
		if (false == isPlayBattle)
		{
			yield break;
		}

		bool isPlayerAlive = false;
		bool isOtherAlive = false;
		foreach (CharacterDataSet dataSet in characterDataSet.Values)
		{
			if (IsAlive(dataSet))
			{
				if (dataSet.data.forces == (int)ForcesEnum.ALLY)
				{
					isPlayerAlive = true;
				}
				else
				{
					isOtherAlive = true;
				}
			}
		}

		int result;		// 1 승리, 0 패배, 2 무승부
		if (isPlayerAlive && false == isOtherAlive)
		{
			result = 1;
		}
		else if (false == isPlayerAlive && isOtherAlive)
		{
			result = 0;
		}
		else if (false == isPlayerAlive || isTurnOver)
		{
			result = 2;
		}
		else
		{
			yield break;
		}

		isPlayBattle = false;
		ClientManager.Instance.Log("============================================= Battle End : " + (1 == result ? "Victory" : 0 == result ? "Defeat" : "Draw") + " (" + battleTurnCount + ") =============================================");

		yield return StartCoroutine(BattleResult(result));
	}

	/// <summary>
	/// After the battle: state reset, the result sent, then the next step. A won minion battle goes
	/// on with the journey (rewards, AnimationAdventureEnd), a won boss battle reloads the TRAVEL
	/// and MAPAREA history (the detail cleared, the next one open, a new area's star bonus) and
	/// shows the result popup, a loss or a draw shows the defeat talk.
	/// </summary>
	private IEnumerator BattleResult(int result)
	{
		Time.timeScale = 1f;
		if (battleCharacterTurnMark)
		{
			battleCharacterTurnMark.SetActive(false);
		}
		pauseBtn.collider.enabled = false;
		reserveAbilityQueue.Clear();
		reserveAbilityList.Clear();

		int deadAllyCount = 0;
		foreach (CharacterDataSet dataSet in characterDataSet.Values)
		{
			if (dataSet.data.forces == (int)ForcesEnum.ALLY)
			{
				if (dataSet.isDead)
				{
					deadAllyCount++;
				}
				dataSet.SetBattleEnd();
			}
		}
		activeLineBuff.Clear();
		starRating = Mathf.Clamp(3 - deadAllyCount, 1, 3);

		uiMain.GetComponent<Animator>().SetTrigger("SwitchAdventure");

		// 결투는 서버가 결과를 정한다.
		if (BuildingEnum.ATTACK_POST == ElhazData.enterBuildingEnum)
		{
			yield return StartCoroutine(PvpBattleResult(result));
			yield break;
		}

		yield return StartCoroutine(ClientManager.Instance.http.Request("/adventureVictory")
			.AddParam("victory", result.ToString())
			.DoPost(ElhazData.SetAdventureVictory, RequestFailure));

		if (1 == result)
		{
			if (isBossBattle)
			{
				StartCoroutine(BossEndBGM(true));
				// 완료 리스트 업데이트 (클리어, 다음 지역)
				yield return StartCoroutine(DataRequest.Instance.RequestCompleteList(true, "TRAVEL"));
				yield return StartCoroutine(DataRequest.Instance.RequestCompleteList(true, "MAPAREA"));

				Model.ScenarioData scenarioData = Cache.Scenario.GetData(ElhazData.userDataRenewal.data.current_scenario_index);
				if (null != scenarioData && (int)ScenarioEventConditionEnum.BOSS_CLEAR == scenarioData.event_condition_index && scenarioData.event_condition_value.Equals(mapAreaData.map_area_detail_index))
				{
					isScenarioCheck = true;
					yield return StartCoroutine(scenarioManager.StartScenario(ElhazData.userDataRenewal.data.current_scenario_index, ScenarioEventConditionEnum.BOSS_CLEAR));
				}

				isAdventureStart = false;
				exitBtn.collider.enabled = true;

				GameObject popupBattleResult = Instantiate(uiPopupBattleResult) as GameObject;
				Function.AttachChild(uiPopup, popupBattleResult);
				popupBattleResult.GetComponent<PopupBattleResult>().Init(true, ElhazData.adventureVictory.reward, starRating);
			}
			else
			{
				yield return StartCoroutine(RewardEvent(ElhazData.adventureVictory.reward));
				adventureBGM.loop = true;
				adventureBGM.clip = audioAdventureBGM;
				adventureBGM.Play();
				yield return StartCoroutine(AdventureEnd());
			}
		}
		else
		{
			if (null == Cache.Team.GetData(ElhazData.adventureVictory.team_index))
			{
				ElhazData.adventureVictory.team_index = ElhazData.adventureProcess.team_index;
			}

			isAdventureStart = false;
			exitBtn.collider.enabled = true;
			if (auto.isChecked)
			{
				auto.isChecked = false;
			}

			yield return StartCoroutine(AnimationAdventureMonsterDefeat());
		}
	}

	/// <summary>
	/// Rewards of an event or a battle: one reward item a kind for a moment, then the money labels
	/// are refreshed.
	/// </summary>
	IEnumerator RewardEvent(List<Packet2.RewardData> rewards)
	{
		if (null == rewards || rewards.Count <= 0)
		{
			yield break;
		}

		Dictionary<int, int> rewardData = new Dictionary<int, int>();
		for (int i = 0; i < rewards.Count; i++)
		{
			if (rewardData.ContainsKey(rewards[i].index))
			{
				rewardData[rewards[i].index] += rewards[i].value;
			}
			else
			{
				rewardData.Add(rewards[i].index, rewards[i].value);
			}
		}

		GameObject rewardPrefab = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemReward");
		List<GameObject> rewardObject = new List<GameObject>();
		foreach (int index in rewardData.Keys)
		{
			ClientManager.Instance.Log(" Reward " + index + " : " + rewardData[index]);
			if (null == rewardPrefab || null == Cache.Item.GetData(index))
			{
				continue;
			}

			GameObject reward = Instantiate(rewardPrefab) as GameObject;
			reward.name = "Reward" + index;
			Function.AttachChild(uiPopup, reward, false);
			reward.GetComponent<ListItemReward>().SetItem(index, rewardData[index]);
			rewardObject.Add(reward);
		}

		float rateTime = 0f;
		while (1f > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
		{
			yield return null;
		}

		for (int i = 0; i < rewardObject.Count; i++)
		{
			Destroy(rewardObject[i]);
		}

		StartCoroutine(userMoneyRefresh());
	}

	#endregion

	#region 전투 연출

	IEnumerator BattleCharacterMoveForward(TargetEnum moveTargetIndex, TargetEnum focusTargetIndex)
	{
		yield return StartCoroutine(BattleCharacterMoveForward(moveTargetIndex, focusTargetIndex, 0, false));
	}

	/// <summary>
	/// A melee mover runs up to forTheDistance before its focus; a ranged one only turns to it.
	/// </summary>
	IEnumerator BattleCharacterMoveForward(TargetEnum moveTargetIndex, TargetEnum focusTargetIndex, int abilityLevelIndex, bool isCritical)
	{
		CharacterDataSet dataSet = GetCharacterDataSet(moveTargetIndex);
		if (null == (object)dataSet || false == positionList.ContainsKey(focusTargetIndex))
		{
			yield break;
		}

		GameObject character = dataSet.character;
		Vector3 startPos = character.transform.position;
		Vector3 focusPos = GetTargetPosition(focusTargetIndex);
		if (startPos != focusPos)
		{
			character.transform.LookAt(focusPos);
		}

		if (1 != GetMotionType(dataSet, abilityLevelIndex))
		{
			yield break;
		}

		Vector3 direction = (focusPos - startPos).normalized;
		float distance = Mathf.Max(0f, Vector3.Distance(startPos, focusPos) - forTheDistance);
		float speed = 0f;

		CharacterMotionPlay(dataSet, CharacterAnimEnum.Move);
		while (distance != speed)
		{
			speed += distance * Time.deltaTime * ElhazData.gameSpeed * (1f / charatorReachTime);
			speed = Mathf.Clamp(speed, 0f, distance);
			character.transform.position = startPos + (direction * speed);
			yield return null;
		}
		characterForwardTrigger = true;
	}

	/// <summary>
	/// Back to the own place after an action: skill camera off, layers and facing restored, the
	/// character's condition pose.
	/// </summary>
	IEnumerator BattleCharacterMoveBackward(TargetEnum moveTargetIndex, int abilityLevelIndex)
	{
		CharacterDataSet dataSet = GetCharacterDataSet(moveTargetIndex);
		if (null == (object)dataSet)
		{
			yield break;
		}

		SkillCameraLinkOff();
		if (commonSkillCamera.activeSelf)
		{
			yield return StartCoroutine(SkillCameraWorkReset(0f));
			commonSkillCamera.camera.cullingMask = LayerMask.GetMask("3D Layer");
			ResetBillboardTempCamera();
			current3dCam = camera3d.camera;
			commonSkillCamera.SetActive(false);
		}

		foreach (CharacterDataSet characterData in characterDataSet.Values)
		{
			if (characterData.character.layer != layerNormal)
			{
				SetLayerRecursively(characterData.character, layerNormal);
			}
		}
		GL.SetRevertBackfacing(false);

		GameObject character = dataSet.character;
		if (positionList.ContainsKey(moveTargetIndex))
		{
			character.transform.position = GetTargetPosition(moveTargetIndex);
		}
		if (dataSet.data.forces == (int)ForcesEnum.ALLY)
		{
			character.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		}
		else
		{
			character.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		}

		if (false == dataSet.isDead)
		{
			CharacterMotionPlay(dataSet, dataSet.characterCondition);
		}
		characterForwardTrigger = false;
	}

	/// <summary>
	/// The character's own health gauge.
	/// </summary>
	IEnumerator BattleCharacterHealth(TargetEnum targetIndex, int maxHealth, int currentHealth)
	{
		CharacterDataSet dataSet = GetCharacterDataSet(targetIndex);
		if (null == (object)dataSet || null == dataSet.characterHpGauge)
		{
			yield break;
		}

		yield return StartCoroutine(ProgressBarAnimation(dataSet.characterHpGauge.hpProgressBar, currentHealth, maxHealth, true));
	}

	/// <summary>
	/// Both team health bars from the characters' current and max health.
	/// </summary>
	IEnumerator BattleTeamHealth()
	{
		int playerMaxHealth = 0;
		int playerCurrentHealth = 0;
		int otherMaxHealth = 0;
		int otherCurrentHealth = 0;

		foreach (CharacterDataSet dataSet in characterDataSet.Values)
		{
			if (dataSet.data.forces == (int)ForcesEnum.ALLY)
			{
				playerMaxHealth += dataSet.data.max_health;
				playerCurrentHealth += dataSet.data.current_health;
			}
			else
			{
				otherMaxHealth += dataSet.data.max_health;
				otherCurrentHealth += dataSet.data.current_health;
			}
		}

		if (playerMaxHealth > 0)
		{
			StartCoroutine(ProgressBarAnimation(playerHpProgressBar, playerCurrentHealth, playerMaxHealth));
		}
		if (otherMaxHealth > 0)
		{
			yield return StartCoroutine(ProgressBarAnimation(otherHpProgressBar, otherCurrentHealth, otherMaxHealth));
		}
	}

	/// <summary>
	/// The skill camera follows the bone (keeping its offset) until SkillCameraLinkOff or a new link.
	/// </summary>
	IEnumerator SkillCameraLink(GameObject bone)
	{
		if (null == bone)
		{
			yield break;
		}

		int linkCount = ++skillCameraLinkCount;
		isLinkSkillCamera = true;
		Vector3 offset = commonSkillCamera.transform.position - bone.transform.position;

		while (isLinkSkillCamera && linkCount == skillCameraLinkCount && bone && commonSkillCamera.activeSelf)
		{
			commonSkillCamera.transform.position = bone.transform.position + offset;
			yield return null;
		}
	}

	void SkillCameraLinkOff()
	{
		isLinkSkillCamera = false;
	}

	#endregion
}
