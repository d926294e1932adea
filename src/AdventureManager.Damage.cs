/*
 * Shows per-hit health feedback and death in the adventure battle, and switches character
 * billboards between cameras. ShowBattleHealthEffect takes a label from a pool, refreshes the
 * target's and team health bars, plays a heal or damage label plus the critical effects, and
 * returns the label to the pool once its animation stops. ApplyDotDamage wraps one value in a list
 * and routes it through ApplyBattleDamage. ApplyDead plays the death motion and then hides the
 * character. The billboard pair points the ObjectBillboard components under both character places
 * at one camera, and back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Packet2;
using Model;
using Module;

/// <summary>
/// 모험 모드 전체를 총괄하는 매니져
/// </summary>
public partial class AdventureManager : MonoBehaviour
{
	private enum ActionType
	{
		ATTACK = 1,
		ABILITY = 2,
		SPECIAL_ABILITY = 3,
		EXTRA_ABILITY = 4,
		EXTRA_SPECIAL_ABILITY = 5,
		PASSIVE_ACTION = 6,
	}

	/// <summary>
	/// The event coroutines pass these values to AdventureObjectController, and they pass NONE once
	/// an event's reward has played.
	/// </summary>
	private enum AdventureEvent
	{
		NONE = 0,
		MONSTER_BATTLE = 1,
		GOLD_BOX = 2,
		TREASURE_BOX = 3,
		HOLY_PLACE = 4,
		DARK_STONE = 5,
		BOSS_BATTLE = 999,
	}

	private IEnumerator ShowBattleHealthEffect (CharacterDataSet dataSet, int factor, bool isCritical, bool isBlock, bool isHeal, bool isAdd)
	{
		GameObject battleDamage = battleDamagePool.PopObject ();
		battleDamage.SetActive (true);
		Function.AttachChild (this.uiPopup, battleDamage, false);

        // The target's own bar is started one frame before the team totals are refreshed.
        StartCoroutine (BattleCharacterHealth ((TargetEnum) dataSet.data.self_target_index, dataSet.data.max_health, dataSet.data.current_health));
		yield return null;

		StartCoroutine (BattleTeamHealth ());

		if (isHeal)
		{
			yield return StartCoroutine (battleDamage.GetComponent <UIBattleDamage> ().SetDamage (UIBattleDamage.DamageState.Heal, -factor, isCritical, isBlock, false, isAdd, dataSet.characterHpGauge.hpProgressBar));		
		}
		
		else
		{
			// The force effect is switched off again on ordinary hits, so it stays on only after a
			// critical one.
			effectBattleSceneForce.SetActive (isCritical);
			yield return StartCoroutine (battleDamage.GetComponent <UIBattleDamage> ().SetDamage (UIBattleDamage.DamageState.Damage, factor, isCritical, isBlock, false, isAdd, dataSet.characterHpGauge.hpProgressBar));					
		}

		SetObjectSpeed (battleDamage);
		effectList.Add (battleDamage);

		if (!isHeal)
		{
			/*
			 * 크리티컬이면 크리티컬 연출을 재생한다. 
			 */
			if (isCritical)
			{
				criticalEffectTest.Play ("CriticalTest");
			}
		}

		// The null test ends the wait if the label object was destroyed meanwhile. The label
		// leaves effectList and goes back to the pool only after its animation stops.
		while (battleDamage && battleDamage.animation.isPlaying)
		{
			yield return null;
		}
		
		effectList.Remove (battleDamage);
		battleDamagePool.PushObject (battleDamage);
	}
	
	private IEnumerator ApplyDead (CharacterDataSet targetData)
	{		
		CharacterMotionPlay (targetData, CharacterAnimEnum.Dead);
		// The dead flag is set before the wait, so other code treats the character as dead while
		// the motion still plays.
		targetData.isDead = true;

		while (targetData.character.animation.IsPlaying (CharacterAnimEnum.Dead.ToString ()))
		{
			yield return null;
		}
		
		targetData.deadEffect.SetActive (true);
		targetData.character.SetActive (false);
		targetData.characterHpGauge.gameObject.SetActive (false);
		
		if (null != targetData.cardSlot)
		{
			/*
			 * UI 슬롯 돌리기
			 */
			targetData.cardSlot.IsDead ();
		}
	}

	private IEnumerator ApplyDotDamage (TargetEnum targetEnum, int factor, bool isCritical, bool isBlock, bool isHeal, bool isAdd)
	{
		// ApplyBattleDamage takes a list of values, so one tick is passed as a one-element list.
		List<int> factorList = new List<int> ();
		factorList.Add (factor);

		yield return StartCoroutine (ApplyBattleDamage (targetEnum, factorList, isCritical, isBlock, -1, isHeal, isAdd));
	}

	/// <summary>
	/// 특정 카메라만 바라보게 한다. 
	/// </summary>
	/// <param name="camera">바라볼 카메라</param>
	private void SetBillboardTempCamera (Camera camera)
	{
		ObjectBillboard[] billboards = playerCharacterPlace.GetComponentsInChildren <ObjectBillboard> ();
		for (int index = 0; billboards.Length > index; index++)
		{
			ObjectBillboard billboard = billboards[index];
			billboard.SetTempCamera (camera);
		}
		
		billboards = otherCharacterPlace.GetComponentsInChildren <ObjectBillboard> ();
		for (int index = 0; billboards.Length > index; index++)
		{
			ObjectBillboard billboard = billboards[index];
			billboard.SetTempCamera (camera);
		}
	}
	
	private void ResetBillboardTempCamera ()
	{
		ObjectBillboard[] billboards = playerCharacterPlace.GetComponentsInChildren <ObjectBillboard> ();
		for (int index = 0; billboards.Length > index; index++)
		{
			billboards[index].ResetCamera ();
		}
		
		billboards = otherCharacterPlace.GetComponentsInChildren <ObjectBillboard> ();
		for (int index = 0; billboards.Length > index; index++)
		{
			billboards[index].ResetCamera ();
		}
	}
}
