/*
 * Holds one battle character's state and works out the effects on it. AddEffectSet files each
 * effect set into one of four lists by its property string. ApplyEffectSet rebuilds the increase
 * and decrease status from every attached set, picks the resting animation, and attaches effect
 * visuals under the ground dummy. EffectTurnDecrease, OverTimeEffectAction and RemoveEffectSet
 * count sets down, queue damage or healing on AdventureManager and drop expired sets.
 * SkillTurnDecrease and ResetActiveSkillTurn run the countdown of the active skill taken from
 * ability1. SetBattleEnd clears all effects and restores the skill countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Model;

/// <summary>
/// 전투 캐릭터 하나의 상태 묶음.
/// 서버/카드 데이터(data), 씬 오브젝트(모델, 더미, 바운드, HP 게이지, 카드 슬롯), 모션별 이펙트,
/// 효과셋 목록(버프/디버프/시너지/패시브)과 액티브 스킬 턴을 가진다.
/// 모델 프리팹에도 붙어 있어서(더미와 바운드가 채워진 기본 데이터셋) AddComponent/GetComponent 로도 쓰이고,
/// 전투용으로는 new 로 만들어 모델의 기본 데이터셋에서 더미와 바운드를 복사해 온다.
/// </summary>
public class CharacterDataSet : MonoBehaviour
{
	#region 데이터
	public Packet2.CharacterData data;
	/// <summary>
	/// Derived from the data in the constructor and written back to data.self_target_index;
	/// BattleCardSlot passes it to ReserveActiveAbility.
	/// </summary>
	public TargetEnum targetIndex = TargetEnum.NONE;
	public bool isDead;
	// 행동이 끝난 뒤 돌아갈 자세 (기절이면 Stun)
	public CharacterAnimEnum characterCondition = CharacterAnimEnum.Wait;
	// 액티브 스킬(ability1) 턴
	public ActiveAbilityData activeAbility = new ActiveAbilityData();
	#endregion

	#region 씬 오브젝트
	public GameObject characterObject;
	public GameObject character;
	public CharacterHpGauge characterHpGauge;
	public CharacterObject characterObjectCpnt;
	public AttackedObject attackedObjectCpnt;
	public BattleCardSlot cardSlot;

	public GameObject groundDummy;
	public GameObject headDummy;
	public GameObject centerDummy;
	public GameObject weaponLeftDummy;
	public GameObject weaponRightDummy;
	public GameObject shadowDummy;
	public GameObject skillCamera;

	public CapsuleCollider boundBody;
	public SphereCollider boundAtkType1;
	public SphereCollider boundAtkType2;
	public SphereCollider boundAtkType3;
	public SphereCollider boundForward;
	public SphereCollider boundSlow;

	public GameObject attackedEffect;
	public GameObject deadEffect;
	public GameObject levelUpEffect;
	public GameObject synergyActiveEffect;
	#endregion

	#region 모션별 이펙트 (CharacterAnimEnum 키, objEffect 는 이펙트 번호)
	/// <summary>
	/// Effect tables keyed by animation; ApplyEffectSet and the effect-set code here do not read
	/// them.
	/// </summary>
	public Hashtable groundEffect = new Hashtable();
	public Hashtable headEffect = new Hashtable();
	public Hashtable bodyEffect = new Hashtable();
	public Hashtable weaponLeftEffect = new Hashtable();
	public Hashtable weaponRightEffect = new Hashtable();
	public Hashtable shadowEffect = new Hashtable();
	public Hashtable objEffect = new Hashtable();
	public Hashtable projEffect = new Hashtable();
	#endregion

	#region 효과셋
	// BUFF_STRENGTH, BUFF_CURE
	public List<AbilityEffectSetData> buffEffect = new List<AbilityEffectSetData>();
	// DEBUFF_DAMAGE, DEBUFF_CONFUSE, DEBUFF_WEAKNESS
	public List<AbilityEffectSetData> debuffEffect = new List<AbilityEffectSetData>();
	// SYNERGY
	public List<AbilityEffectSetData> synergyEffect = new List<AbilityEffectSetData>();
	// PASSIVE 와 그 밖의 효과셋
	public List<AbilityEffectSetData> passiveEffect = new List<AbilityEffectSetData>();
	#endregion

	// 상시 효과 턴 (패시브, 시너지)
	public const int ALWAYS_TURN = 999;

	/// <summary>
	/// Parameterless constructor for component use; the data constructor below sets the target
	/// index and skill countdown.
	/// </summary>
	public CharacterDataSet()
	{
	}

	public CharacterDataSet(Packet2.CharacterData data)
	{
		this.data = data;
		// The target index is also stored in the packet, so data carries its own target.
		this.targetIndex = EnumFunction.GetForcesPositionToTargetIndex(data);
		this.data.self_target_index = (int)this.targetIndex;
		SetActiveAbility();
	}

	/// <summary>
	/// ability1 의 시작 턴으로 액티브 스킬 턴을 초기화한다. ability1 이 없거나 레벨이 모자라면 스킬 없음.
	/// </summary>
	public void SetActiveAbility()
	{
		// All -1 means no active skill, and HasActiveAbility reads only startTurnCount for that.
		activeAbility = new ActiveAbilityData();
		activeAbility.startTurnCount = -1;
		activeAbility.delayTurnCount = -1;
		activeAbility.currTurnCount = -1;
		activeAbility.isAvailableSkill = false;

		// A missing ability, an uncached ability level, a passive effect set or an unmet level
		// requirement each leaves the no-skill state above.
		if (null == data || null == data.ability || null == data.ability.ability1)
		{
			return;
		}

		AbilityLevelData abilityData = Cache.AbilityLevel.GetData(data.ability.ability1.ability_level_index);
		if (null == abilityData)
		{
			return;
		}

		EffectSetData effectSetData = Cache.EffectSet.GetData(abilityData.effect_set_index);
		// An effect set whose property starts with "PASSIVE" makes ability1 passive, so it gets no
		// countdown.
		if (null != effectSetData && null != effectSetData.property && effectSetData.property.StartsWith("PASSIVE"))
		{
			return;
		}

		ItemData itemData = Cache.Item.GetData(data.item_index);
		// For example, level 9 with ability1_required_level 10 gives no active skill; missing item
		// or user data skips this check.
		if (null != itemData && null != data.user_data && data.user_data.level < itemData.ability1_required_level)
		{
			return;
		}

		activeAbility.startTurnCount = abilityData.start_turn_count;
		activeAbility.delayTurnCount = abilityData.delay_turn_count;
		// The first countdown is start_turn_count but at least 1. Start 0 gives 1, so at least one
		// SkillTurnDecrease is needed before the skill is ready; start 3 needs three actions at
		// the normal step of 1.
		activeAbility.currTurnCount = Mathf.Max(1, abilityData.start_turn_count);
	}

	public bool HasActiveAbility
	{
		get { return activeAbility.startTurnCount >= 0; }
	}

	/// <summary>
	/// 행동 가능 여부. 사망, 체력 0, 기절, 빙결이면 false.
	/// </summary>
	public bool ConditionCheck()
	{
		// Dead, missing data or health at or below 0 all mean no action.
		if (isDead || null == data || data.current_health <= 0)
		{
			return false;
		}

		// Stun or frozen in any attached set, in any list, prevents action.
		if (HasEffect(EffectEnum.INC_STUN) || HasEffect(EffectEnum.INC_FROZEN))
		{
			return false;
		}

		return true;
	}

	#region 효과셋 관리
	public void AddEffectSet(int effectSetIndex, int effectTurn)
	{
		AddEffectSet(effectSetIndex, effectTurn, 0);
	}

	/// <summary>
	/// 효과셋을 붙인다. 같은 효과셋이 이미 있으면 남은 턴을 늘리고 factor 를 바꾼다(중첩 없음).
	/// factor 는 지속 피해/회복의 기준값(시전 시점의 피해량)이다. 면역 상태면 디버프는 붙지 않는다.
	/// 적용은 ApplyEffectSet 에서.
	/// </summary>
	public void AddEffectSet(int effectSetIndex, int effectTurn, int factor)
	{
		EffectSetData effectSetData = Cache.EffectSet.GetData(effectSetIndex);
		if (null == effectSetData)
		{
			return;
		}

		List<AbilityEffectSetData> list = GetEffectList(effectSetData.property);
		// Immunity is looked up across all lists, but only blocks sets that land in the debuff
		// list.
		if (list == debuffEffect && HasEffect(EffectEnum.INC_IMMUNE))
		{
			return;
		}

		// Duplicates are matched by effect_set_index within the chosen list only.
		AbilityEffectSetData abilityEffectSetData = list.Find((AbilityEffectSetData effect) => (effect.effectSetData.effect_set_index == effectSetIndex));
		if (null != abilityEffectSetData)
		{
			// Sets do not stack; the longer duration wins, so 2 turns left plus a new 3 gives 3,
			// and 4 left plus 3 keeps 4. A factor of 0 keeps the earlier factor.
			abilityEffectSetData.remainingTurn = Mathf.Max(abilityEffectSetData.remainingTurn, effectTurn);
			if (factor != 0)
			{
				abilityEffectSetData.factor = factor;
			}
			return;
		}

		abilityEffectSetData = new AbilityEffectSetData();
		abilityEffectSetData.effectSetData = effectSetData;
		abilityEffectSetData.remainingTurn = effectTurn;
		abilityEffectSetData.factor = factor;
		// The visual is attached later by ApplyEffectSet, which checks this flag.
		abilityEffectSetData.isAttachEffect = false;
		list.Add(abilityEffectSetData);
	}

	/// <summary>
	/// 붙어 있는 모든 효과셋으로 증가/감소 능력치를 다시 계산하고 최종 능력치(end_status)를 갱신한다.
	/// 효과셋이 지워진 뒤에 불러도 맞는 값이 나온다. 사망자의 체력은 되살리지 않는다.
	/// </summary>
	public void ApplyEffectSet()
	{
		if (null == data || null == data.increase_status || null == data.decrease_status)
		{
			return;
		}

		// Captured before recalculation so the clamp below cannot revive a dead or zero-health
		// character.
		bool isZeroHealth = isDead || data.current_health <= 0;

		// Both statuses are cleared and rebuilt from the sets still attached, so a removed set no
		// longer counts.
		data.increase_status.StatusClear();
		data.decrease_status.StatusClear();

		List<AbilityEffectSetData> effectList = GetAllEffect();
		for (int i = 0; i < effectList.Count; i++)
		{
			List<EffectSetDetailData> detailList = Cache.EffectSetDetail.GetList(effectList[i].effectSetData.effect_set_index);
			for (int j = 0; j < detailList.Count; j++)
			{
				// The float factor is truncated to int, so 12.7 counts as 12.
				ApplyEffect(detailList[j].effect_index, (int)detailList[j].factor);
			}
		}

		data.SetEndStatus();
		// Living characters are clamped into 1 to max_health; for example, if max drops to 400
		// while current is 450, current becomes 400.
		data.current_health = isZeroHealth ? 0 : Mathf.Clamp(data.current_health, 1, data.max_health);

		// Stun takes priority over frozen when both are present.
		if (HasEffect(EffectEnum.INC_STUN))
		{
			characterCondition = CharacterAnimEnum.Stun;
		}
		else if (HasEffect(EffectEnum.INC_FROZEN))
		{
			characterCondition = CharacterAnimEnum.Stiffen;
		}
		else
		{
			characterCondition = CharacterAnimEnum.Wait;
		}

		// 효과셋 연출 붙이기
		for (int i = 0; i < effectList.Count; i++)
		{
			AbilityEffectSetData effect = effectList[i];
			int characterEffectIndex = effect.effectSetData.character_effect_index;
			// A set is marked attached even when its prefab is missing, so the lookup is not
			// repeated; without a ground dummy nothing is marked, and it is tried again on the
			// next call.
			if (effect.isAttachEffect || characterEffectIndex <= 0 || null == groundDummy)
			{
				continue;
			}

			effect.isAttachEffect = true;
			UnityEngine.Object prefab = ElhazData.characterModel.effect[characterEffectIndex] as UnityEngine.Object;
			if (null != prefab)
			{
				GameObject effectObj = Instantiate(prefab) as GameObject;
				effectObj.name = "EffectSet" + effect.effectSetData.effect_set_index;
				// The visual stays under the ground dummy until RemoveExpired or SetBattleEnd
				// destroys it.
				Function.AttachChild(groundDummy, effectObj, false);
				effect.abilityEffect = effectObj;
			}
		}

		if (null != characterHpGauge)
		{
			// The gauge shows counts for buffs, debuffs and synergies only; passive sets are not
			// counted.
			characterHpGauge.SetEffectList(buffEffect.Count, debuffEffect.Count, synergyEffect.Count);
		}
	}

	/// <summary>
	/// 상시 효과(999턴)가 아닌 효과셋의 남은 턴을 하나 줄인다.
	/// 이번에 끝나는 효과셋의 죽음의 표식은 남은 체력만큼의 피해, 생명의 표식은 최대 체력 비율 회복을 예약한다.
	/// </summary>
	public void EffectTurnDecrease()
	{
		List<AbilityEffectSetData> effectList = GetAllEffect();
		for (int i = 0; i < effectList.Count; i++)
		{
			AbilityEffectSetData effect = effectList[i];
			// Durations of 999 or more never count down, so those sets stay until SetBattleEnd.
			if (effect.remainingTurn >= ALWAYS_TURN)
			{
				continue;
			}

			effect.remainingTurn--;

			// End-of-duration marks fire only for a living character whose set has just reached 0
			// or less.
			if (effect.remainingTurn <= 0 && false == isDead && null != data && data.current_health > 0)
			{
				List<EffectSetDetailData> detailList = Cache.EffectSetDetail.GetList(effect.effectSetData.effect_set_index);
				for (int j = 0; j < detailList.Count; j++)
				{
					if (detailList[j].effect_index == (int)EffectEnum.SIGN_OF_DEATH)
					{
						// The mark of death queues damage equal to current health, for example 230
						// damage at 230 health.
						AdventureManager.Instance.AddOverTimeEffect(new OverTimeEffectData(this, effect, data.current_health, false));
					}
					else if (detailList[j].effect_index == (int)EffectEnum.SIGN_OF_LIFE)
					{
						// The mark of life heals max_health times factor percent, with a minimum
						// of 1; for example max 800 and factor 25 heal 200.
						AdventureManager.Instance.AddOverTimeEffect(new OverTimeEffectData(this, effect, Mathf.Max(1f, data.max_health * detailList[j].factor * 0.01f), true));
					}
				}
			}
		}
	}

	/// <summary>
	/// 지속 피해/회복을 예약한다. 한 턴 양 = 효과셋의 factor(시전 시점 피해/회복량) x 효과 factor%,
	/// factor 가 없는 효과셋은 최대 체력 x 효과 factor%.
	/// </summary>
	public void OverTimeEffectAction()
	{
		if (isDead || null == data || data.current_health <= 0)
		{
			return;
		}

		List<AbilityEffectSetData> effectList = GetAllEffect();
		for (int i = 0; i < effectList.Count; i++)
		{
			AbilityEffectSetData effect = effectList[i];
			List<EffectSetDetailData> detailList = Cache.EffectSetDetail.GetList(effect.effectSetData.effect_set_index);
			for (int j = 0; j < detailList.Count; j++)
			{
				int effectIndex = detailList[j].effect_index;
				// Link effects are handled the same way as the matching over-time effects.
				bool isDamage = effectIndex == (int)EffectEnum.DAMAGE_OVER_TIME || effectIndex == (int)EffectEnum.DAMAGE_LINK;
				bool isHeal = effectIndex == (int)EffectEnum.HEAL_OVER_TIME || effectIndex == (int)EffectEnum.HEAL_LINK;
				if (false == isDamage && false == isHeal)
				{
					continue;
				}

				// For example, a set factor of -150 with detail factor 20 gives 150 × 0.2 = 30 per
				// turn. With a set factor of 0 and max_health 1000, detail factor 5 gives 50. The
				// result is rounded and at least 1.
				float baseValue = effect.factor != 0 ? Mathf.Abs(effect.factor) : data.max_health;
				float value = Mathf.Max(1f, Mathf.Round(baseValue * detailList[j].factor * 0.01f));
				AdventureManager.Instance.AddOverTimeEffect(new OverTimeEffectData(this, effect, value, isHeal));
			}
		}
	}

	/// <summary>
	/// 남은 턴이 다 된 효과셋을 지우고, 지운 것이 있으면 능력치를 다시 계산한다.
	/// </summary>
	public void RemoveEffectSet()
	{
		bool isRemoved = false;
		// Uses |= rather than || so every list is purged even after an earlier one reports a
		// removal.
		isRemoved |= RemoveExpired(buffEffect);
		isRemoved |= RemoveExpired(debuffEffect);
		isRemoved |= RemoveExpired(synergyEffect);
		isRemoved |= RemoveExpired(passiveEffect);

		if (isRemoved)
		{
			// Recalculates only when something was removed.
			ApplyEffectSet();
		}
	}

	/// <summary>
	/// 한 번 행동한 뒤 액티브 스킬 대기 턴을 줄인다 (쿨다운 증감 효과 반영). 0 이 되면 사용 가능.
	/// </summary>
	public void SkillTurnDecrease()
	{
		// No countdown without an active skill, or once it is ready; it stays ready until
		// ResetActiveSkillTurn.
		if (false == HasActiveAbility || activeAbility.isAvailableSkill)
		{
			return;
		}

		// The step is 1 plus the cooldown decrease minus the cooldown increase. A decrease of 1
		// counts down by 2 per action; an increase of 2 gives -1, clamped to 0, which halts the
		// countdown.
		int step = 1 + (int)GetEffectFactor(EffectEnum.DEC_COOLDOWN_ACTIVE_ABILITY) - (int)GetEffectFactor(EffectEnum.INC_COOLDOWN_ACTIVE_ABILITY);
		activeAbility.currTurnCount -= Mathf.Max(0, step);

		// An overshoot below zero is clamped to 0.
		if (activeAbility.currTurnCount <= 0)
		{
			activeAbility.currTurnCount = 0;
			activeAbility.isAvailableSkill = true;
		}
	}

	/// <summary>
	/// 스킬을 쓴 뒤 대기 턴을 delay_turn_count 로 되돌린다.
	/// </summary>
	public void ResetActiveSkillTurn()
	{
		if (false == HasActiveAbility)
		{
			return;
		}

		// The delay is at least 1, so delay_turn_count 0 still needs one action before the next
		// use.
		activeAbility.currTurnCount = Mathf.Max(1, activeAbility.delayTurnCount);
		activeAbility.isAvailableSkill = false;
	}

	/// <summary>
	/// 전투 종료: 효과셋과 연출을 모두 지우고 능력치와 스킬 턴을 처음으로 되돌린다.
	/// </summary>
	public void SetBattleEnd()
	{
		// Visuals are destroyed before the lists are cleared, because the lists hold the only
		// references used here.
		List<AbilityEffectSetData> effectList = GetAllEffect();
		for (int i = 0; i < effectList.Count; i++)
		{
			if (null != effectList[i].abilityEffect)
			{
				Destroy(effectList[i].abilityEffect);
			}
		}

		buffEffect.Clear();
		debuffEffect.Clear();
		synergyEffect.Clear();
		passiveEffect.Clear();

		// With every list empty, this resets the increase and decrease status; a dead character
		// keeps 0 health.
		ApplyEffectSet();
		characterCondition = CharacterAnimEnum.Wait;
		// Restores the initial skill countdown from ability1.
		SetActiveAbility();

		if (null != cardSlot)
		{
			cardSlot.BattleEnd();
		}
	}
	#endregion

	#region 효과 조회
	public bool HasEffect(EffectEnum effectEnum)
	{
		List<AbilityEffectSetData> effectList = GetAllEffect();
		for (int i = 0; i < effectList.Count; i++)
		{
			// Searches every list; Find returns null when no detail of that effect exists.
			if (null != Cache.EffectSetDetail.GetList(effectList[i].effectSetData.effect_set_index).Find((EffectSetDetailData detail) => (detail.effect_index == (int)effectEnum)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 붙어 있는 효과셋 전체에서 해당 효과의 factor 합.
	/// </summary>
	public float GetEffectFactor(EffectEnum effectEnum)
	{
		// Factors add up across sets, so two sets each giving 1 produce 2.
		float factor = 0f;
		List<AbilityEffectSetData> effectList = GetAllEffect();
		for (int i = 0; i < effectList.Count; i++)
		{
			List<EffectSetDetailData> detailList = Cache.EffectSetDetail.GetList(effectList[i].effectSetData.effect_set_index);
			for (int j = 0; j < detailList.Count; j++)
			{
				if (detailList[j].effect_index == (int)effectEnum)
				{
					factor += detailList[j].factor;
				}
			}
		}
		return factor;
	}

	private List<AbilityEffectSetData> GetAllEffect()
	{
		// A new list on each call, in the order buff, debuff, synergy, passive; removing from it
		// does not change the stored lists.
		List<AbilityEffectSetData> effectList = new List<AbilityEffectSetData>();
		effectList.AddRange(buffEffect);
		effectList.AddRange(debuffEffect);
		effectList.AddRange(synergyEffect);
		effectList.AddRange(passiveEffect);
		return effectList;
	}

	private List<AbilityEffectSetData> GetEffectList(string property)
	{
		// Properties are compared with enum names; any other string, including those starting with
		// "PASSIVE", goes to the passive list.
		if (property == EffectSetPropertyEnum.BUFF_STRENGTH.ToString() || property == EffectSetPropertyEnum.BUFF_CURE.ToString())
		{
			return buffEffect;
		}
		if (property == EffectSetPropertyEnum.DEBUFF_DAMAGE.ToString() || property == EffectSetPropertyEnum.DEBUFF_CONFUSE.ToString() || property == EffectSetPropertyEnum.DEBUFF_WEAKNESS.ToString())
		{
			return debuffEffect;
		}
		if (property == EffectSetPropertyEnum.SYNERGY.ToString())
		{
			return synergyEffect;
		}
		return passiveEffect;
	}

	private bool RemoveExpired(List<AbilityEffectSetData> list)
	{
		bool isRemoved = false;
		// Walks backwards so RemoveAt does not skip the element after a removed one.
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i].remainingTurn <= 0)
			{
				if (null != list[i].abilityEffect)
				{
					Destroy(list[i].abilityEffect);
				}
				list.RemoveAt(i);
				isRemoved = true;
			}
		}
		return isRemoved;
	}

	/// <summary>
	/// 효과 하나를 증가/감소 능력치에 더한다. 전투 능력치가 없는 효과(힘, 정신, 통솔, 저항)와
	/// 행동 효과는 여기서 다루지 않는다.
	/// </summary>
	private void ApplyEffect(int effectIndex, int factor)
	{
		// Flat and ENHANCE effects share one field, rate effects have their own fields, and damage
		// blow rate adds to damageMagnification. Effects not listed are ignored here; stun,
		// immunity and cooldown are read through HasEffect and GetEffectFactor.
		Packet2.Status inc = data.increase_status;
		Packet2.Status dec = data.decrease_status;

		switch ((EffectEnum)effectIndex)
		{
			case EffectEnum.INC_DAMAGE:
			case EffectEnum.ENHANCE_DAMAGE:			inc.damage += factor; break;
			case EffectEnum.INC_DEFENSE:
			case EffectEnum.ENHANCE_DEFENSE:		inc.defense += factor; break;
			case EffectEnum.INC_DEXTERITY:
			case EffectEnum.ENHANCE_DEXTERITY:		inc.dexterity += factor; break;
			case EffectEnum.INC_SPEED:
			case EffectEnum.ENHANCE_SPEED:			inc.speed += factor; break;
			case EffectEnum.INC_HEALTH:
			case EffectEnum.ENHANCE_HEALTH:			inc.health += factor; break;
			case EffectEnum.INC_DAMAGE_RATE:		inc.damageRate += factor; break;
			case EffectEnum.INC_DEFENSE_RATE:		inc.defenseRate += factor; break;
			case EffectEnum.INC_DEXTERITY_RATE:		inc.dexterityRate += factor; break;
			case EffectEnum.INC_SPEED_RATE:			inc.speedRate += factor; break;
			case EffectEnum.INC_HEALTH_RATE:		inc.healthRate += factor; break;
			case EffectEnum.INC_COUNTER_ATTACK_RATE:	inc.counterRate += factor; break;
			case EffectEnum.INC_BLOCK_RATE:			inc.blockRate += factor; break;
			case EffectEnum.INC_CRITICAL_RATE:		inc.criticalRate += factor; break;
			case EffectEnum.INC_ABILITY_CRITICAL_RATE:	inc.abilityCriticalRate += factor; break;
			case EffectEnum.INC_DAMAGE_BLOW_RATE:	inc.damageMagnification += factor; break;

			case EffectEnum.DEC_DAMAGE:				dec.damage += factor; break;
			case EffectEnum.DEC_DEFENSE:			dec.defense += factor; break;
			case EffectEnum.DEC_DEXTERITY:			dec.dexterity += factor; break;
			case EffectEnum.DEC_SPEED:				dec.speed += factor; break;
			case EffectEnum.DEC_HEALTH:				dec.health += factor; break;
			case EffectEnum.DEC_DAMAGE_RATE:		dec.damageRate += factor; break;
			case EffectEnum.DEC_DEFENSE_RATE:		dec.defenseRate += factor; break;
			case EffectEnum.DEC_DEXTERITY_RATE:		dec.dexterityRate += factor; break;
			case EffectEnum.DEC_SPEED_RATE:			dec.speedRate += factor; break;
			case EffectEnum.DEC_HEALTH_RATE:		dec.healthRate += factor; break;
			case EffectEnum.DEC_COUNTER_ATTACK_RATE:	dec.counterRate += factor; break;
			case EffectEnum.DEC_BLOCK_RATE:			dec.blockRate += factor; break;
			case EffectEnum.DEC_CRITICAL_RATE:		dec.criticalRate += factor; break;
			case EffectEnum.DEC_ABILITY_CRITICAL_RATE:	dec.abilityCriticalRate += factor; break;
			case EffectEnum.DEC_DAMAGE_BLOW_RATE:	dec.damageMagnification += factor; break;
		}
	}
	#endregion
}
