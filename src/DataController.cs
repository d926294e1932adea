/*
 * Plain data holders for battle abilities. One records an applied effect with its remaining turns,
 * spawned object and damage factor. Another stores synergy details and their turn count. A third
 * holds an active skill's turn counters and availability. A last one binds an over-time effect to
 * a character with a factor and a heal flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;

#region AbilityEffCtesetData
public class AbilityEffectSetData
{
	public EffectSetData effectSetData { get; set; }
	public bool isAttachEffect;
	public int remainingTurn{ get; set; }
	public GameObject abilityEffect{ get; set; }
	//특정 스킬에 반응해서 변화하는 데미지의 해당값
	public int factor{ get; set; }
}

public class SynergyData
{
	private List <EffectSetDetailData> effectSetDetailList { get; set; }
	private int remainingTurn { get; set; }
	
	/// <summary>
	/// Keeps the caller's list reference, so later changes to that list show here.
	/// </summary>
	public SynergyData (List <EffectSetDetailData> effectSetDetailList, int remainingTurn)
	{
		this.effectSetDetailList = effectSetDetailList;
		this.remainingTurn = remainingTurn;
	}
}

#endregion AbilityEffCtesetData
#region ActiveAbilityData
public class ActiveAbilityData
{
	public int startTurnCount;
	public int delayTurnCount;
	public int currTurnCount;
	public bool isAvailableSkill;
}

#endregion ActiveAbilityData
#region OverTimeEffectData
/// <summary>
/// As a struct this is copied on assignment, so changing a copy taken from a collection leaves the
/// stored element unchanged.
/// </summary>
public struct OverTimeEffectData
{
	public OverTimeEffectData (CharacterDataSet characterDataSet, AbilityEffectSetData abilityEffectSetData, float factor, bool isHeal)
	{
		this.characterDataSet = characterDataSet;
		this.abilityEffectSetData = abilityEffectSetData;
		this.factor = factor;
		this.isHeal = isHeal;
	}
	
	public CharacterDataSet characterDataSet { get; set; }
	public AbilityEffectSetData abilityEffectSetData { get; set; }
	public float factor { get; set; }
	public bool isHeal { get; set; }
}

#endregion OverTimeEffectData
