/*
 * Runs one ability use from start to finish. The caster's ability-level row drives the
 * extra-action and critical rolls and the camera setup. The effect set's detail rows are then
 * walked in priority groups to pick targets and to collect damage, heals, attached effect sets and
 * removed buffs. The collected numbers go to BattleCharacterActionOffense, while this coroutine
 * handles collision bounds, layers, the skill motion, the skill camera link, extra-action effect
 * sets run through recursive calls, and the move back. GetCounter rolls a counterattack, and a
 * two-argument AttackTurn overload starts a normal attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Model;


public partial class AdventureManager : MonoBehaviour
{
	/// <summary>
	/// 能力発動を実行するコルーチンです。
	/// </summary>
	/// <param name="activeTargetIndex">Active target index.</param>
	/// <param name="effectSetIndex">Effect set index.</param>
	IEnumerator ExecuteActiveAbility(TargetEnum activeTargetIndex, int effectSetIndex, int abilityLevelIndex = 0, bool isCritical = false, bool isAction = true)
	{
		// The caster's entry, keyed by TargetEnum; every later step reads the caster's skill
		// camera, bounds and status from it.
		CharacterDataSet activeTargetDataSet = (CharacterDataSet)characterDataSet[activeTargetIndex];

		// 起動元のデータとか
		AbilityLevelData abilityData = Cache.AbilityLevel.GetData(abilityLevelIndex);

		// 追加行動か
		bool isExtraAbility = false;

		// Holds the detail rows of whichever effect set runs: the ability's own set when
		// effectSetIndex is 0 or less, otherwise the given set.
		List<EffectSetDetailData> effectList = new List<EffectSetDetailData>();
		// Zero or less means a real skill use from its ability level. A positive index is a nested
		// effect set, such as an extra-action before/after set or a passive, and it keeps the
		// cameras already set up.
		if(effectSetIndex <= 0)
		{
			// With no ability-level row there is nothing to roll or show, so the coroutine ends
			// before it touches cameras or bounds.
			if(abilityData == null)
			{
				yield break;
			}

			// 能力発動ターンをリセットする
			activeTargetDataSet.ResetActiveSkillTurn();

			// 追加行動の判定
			if(UnityEngine.Random.Range(0, 100) < abilityData.extra_prob)
			{
				// 追加行動
				isExtraAbility = true;
			}

			// クリティカルの判定
			if(UnityEngine.Random.Range(0, 100) < abilityData.critical_prob + activeTargetDataSet.data.end_status.abilityCriticalRate)
			{
				// クリティカルです！
				isCritical = true;
			}

			// Special-critical staging needs a critical, an ability rank of 5 or more and a
			// perspective skill camera. The same three-part test comes back later to undo what
			// this block sets up. The critical above is a 0..99 roll below critical_prob +
			// abilityCriticalRate; for example 20 + 5 passes on 25 of 100 values.
			if(isCritical && abilityData.rank >= 5 && activeTargetDataSet.skillCamera.camera.isOrthoGraphic == false)
			{
				// プロジェクション行列を通常通り設定しないと2Dカメラになってしまうのでリセットしておく
				activeTargetDataSet.skillCamera.camera.ResetWorldToCameraMatrix();
				// Both matrices return to the camera's own values before any mirroring, so a
				// mirror left over from an earlier use is not multiplied in a second time.
				activeTargetDataSet.skillCamera.camera.ResetProjectionMatrix();
				// For an enemy caster the X axis is mirrored. Mirroring flips triangle winding, so
				// backface culling is reversed with it; BattleCharacterMoveBackward turns that
				// back off with GL.SetRevertBackfacing(false).
				if(activeTargetDataSet.data.forces == (int)ForcesEnum.ENEMY)
				{
					// ちゃんとやらなければ常に表面しか映ってくれませんので強制的に反転処理させます
					GL.SetRevertBackfacing(true);
					activeTargetDataSet.skillCamera.camera.projectionMatrix *= Matrix4x4.Scale(new Vector3(-1,1,1));
				}
				// current3dCam is what the rest of the manager treats as the active 3D view until
				// a non-extra use sets it back to camera3d.
				current3dCam = activeTargetDataSet.skillCamera.camera; //!< カメラを変更する
				// The hit-effect camera follows the skill camera through ObjectPositionLink and
				// turns perspective, so hit effects match the special shot.
				attackedEffectCamera.GetComponent<ObjectPositionLink>().linkObject = activeTargetDataSet.skillCamera;
				attackedEffectCamera.camera.isOrthoGraphic = false;

				// カメラを有効にして
				activeTargetDataSet.skillCamera.SetActive(true);
				// レイヤーを演出用に変更する
				SetLayerRecursively(activeTargetDataSet.characterObject, layerSkill);
				// HPバーのビルボードを変更する
				ObjectBillboard[] playerBillboarHp = playerCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
				// Every HP billboard under both character places faces the skill camera while it
				// renders; ResetCamera near the end undoes this.
				for(int index = 0; playerBillboarHp.Length > index ; index ++)
				{ playerBillboarHp[index].SetTempCamera(activeTargetDataSet.skillCamera.camera); }
				ObjectBillboard[] enemyBillboarHp = otherCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
				for(int index = 0; enemyBillboarHp.Length > index ; index ++)
				{ enemyBillboarHp[index].SetTempCamera(activeTargetDataSet.skillCamera.camera); }
			}
			else
			{
				// Every other case uses the shared common skill camera, which SkillCameraLink
				// later moves along with the caster.
				current3dCam = commonSkillCamera.camera; //!< カメラを変更する

				// 通常時
				// ここで共通演出用のカメラを呼び出す
				commonSkillCamera.SetActive(true);

				// 攻撃演出のエフェクトの位置を共通演出カメラに合わせる
				attackedEffectCamera.GetComponent<ObjectPositionLink>().linkObject = commonSkillCamera;
			}



			// 追加行動で呼び出し元のエフェクト発動前に呼び出す場合に追加行動のモーションが再生されてしまうので、
			// 前処理の演出用エフェクトセットは攻撃対象のモーションを遅らせる
			if(isExtraAbility && abilityData.extra_prev_effect_set_index > 0)
			{
				// 追加行動前の演出呼出
				yield return StartCoroutine(ExecuteActiveAbility(activeTargetIndex, abilityData.extra_prev_effect_set_index, abilityLevelIndex, isCritical));
				// 追撃は一回を保証する
				isExtraAbility = false;

				// The nested call resets the billboards at its own end when it meets the same
				// critical condition, so they are pointed at the skill camera again here.
				if(isCritical && abilityData.rank >= 5 && activeTargetDataSet.skillCamera.camera.isOrthoGraphic == false)
				{
					// HPバーのビルボードを変更する
					ObjectBillboard[] playerBillboarHp = playerCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
					for(int index = 0; playerBillboarHp.Length > index ; index ++)
					{ playerBillboarHp[index].SetTempCamera(activeTargetDataSet.skillCamera.camera); }
					ObjectBillboard[] enemyBillboarHp = otherCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
					for(int index = 0; enemyBillboarHp.Length > index ; index ++)
					{ enemyBillboarHp[index].SetTempCamera(activeTargetDataSet.skillCamera.camera); }
				}
			}

			// Assigns the billboards once more on either route, so they face the skill camera
			// before the ability's own effects run.
			if(isCritical && abilityData.rank >= 5 && activeTargetDataSet.skillCamera.camera.isOrthoGraphic == false)
			{
				// HPバーのビルボードを変更する
				ObjectBillboard[] playerBillboarHp = playerCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
				for(int index = 0; playerBillboarHp.Length > index ; index ++)
				{ playerBillboarHp[index].SetTempCamera(activeTargetDataSet.skillCamera.camera); }
				ObjectBillboard[] enemyBillboarHp = otherCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
				for(int index = 0; enemyBillboarHp.Length > index ; index ++)
				{ enemyBillboarHp[index].SetTempCamera(activeTargetDataSet.skillCamera.camera); }
			}

			// The ability's own effect set is read only after any pre-extra set has finished
			// playing.
			effectList = Cache.EffectSetDetail.GetList(abilityData.effect_set_index);
		}
		else
		{
			// 一定のエフェクトセット内容を検索
			effectList = Cache.EffectSetDetail.GetList(effectSetIndex);

			// A nested set counts as an extra action unless an ability-level row exists and the
			// set is PASSIVE_NONE_ACTION or PASSIVE_ACTION. Extra actions skip the camera reset
			// and the move back at the end.
			if(abilityData == null || (Cache.EffectSet.GetData(effectSetIndex).property != "PASSIVE_NONE_ACTION" && Cache.EffectSet.GetData(effectSetIndex).property != "PASSIVE_ACTION"))
			{
				// レイジパッシブは初回で認識させないようにする
				isExtraAbility = true;
			}

			// カメラを変更しない
		}

		// Rows of the current priority group, rebuilt on every pass.
		List<EffectSetDetailData> executeEffectList = new List<EffectSetDetailData>(); //!< 実行するべき効果すべて
		int priority = 1; //!< 要求する効果優先度レベル
		// Target row of the first group that found targets. Later CHANGE_TARGET_REFERENCE groups
		// can only hit units inside abilityTarget.
		int abilityTargetTypeIndex = 0; //!< 基盤になる能力の効果対象 0で初期化
		List<TargetEnum> abilityTarget =  new List<TargetEnum>();
		// damage, block, maxHealth, currentHealth and addDamage are parallel lists: each hit in
		// any group appends one entry to all five, in group order and then target order.
		List<int> damage = new List<int>();
		List<bool> block = new List<bool>();
		List<int> maxHealth = new List<int>();
		List<int> currentHealth = new List<int>();
		List<bool> addDamage = new List<bool>();

		// 実行するべき効果が無くなるか、対象の指定がおかしいならループを止める
		do
		{
			Hashtable targetDataSet = new Hashtable();

			bool isExecute	= true;
			bool isReferenceTarget = false;

			// 要求優先度分の効果を検索
			executeEffectList.Clear();
			// Priorities must run 1, 2, 3 with no gap; a missing number ends the loop, and higher
			// groups never run.
			executeEffectList = effectList.FindAll((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.priority == priority));
			if(executeEffectList.Count <= 0)
			{
				break;
			}
			// 対象を取得する効果を検索する
			EffectSetDetailData targetDetailData = executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CHANGE_TARGET));
			// Each group is expected to carry a CHANGE_TARGET row, or else a
			// CHANGE_TARGET_REFERENCE row; its factor is read below as a Target row index.
			if(targetDetailData == null)
			{
				targetDetailData = executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CHANGE_TARGET_REFERENCE));
				isReferenceTarget = true;
			}
			int targetTypeIndex = (int)targetDetailData.factor;
			// A reference group that comes before any base target ends the whole coroutine, which
			// skips the offense, bound and motion steps below.
			if(isReferenceTarget && abilityTargetTypeIndex == 0)
			{
				// 攻撃対象が指定されていません
				yield break;
			}

			// GetAbilityTarget lists living units by the Target row's forces, sort and count, seen
			// from the caster.
			List<TargetEnum> target = GetAbilityTarget(activeTargetDataSet, targetTypeIndex);
			if(isReferenceTarget)
			{
				// 攻撃対象と照合して攻撃対象以外をはじく
				List<TargetEnum> sortTarget = new List<TargetEnum>();
				// Keeps the new list's order but only units already in the base target; for
				// example base [A,B] and new [C,B] gives [B].
				for(int i = 0 ; i < target.Count ; i ++)
				{
					if(abilityTarget.Contains(target[i]))
					{
						sortTarget.Add(target[i]);
					}
					else {}
				}
				target = sortTarget;
			}

			// An empty target list skips the group's effects, but priority still advances.
			if(target != null && target.Count > 0)
			{
				// When a group uses the same Target row as the base, the base units are reused, so
				// a RANDOM row does not pick new units in later groups.
				if(abilityTargetTypeIndex != 0 && abilityTargetTypeIndex == targetTypeIndex)
				{
					// 一度戻りが確定すれば場をフィールドにするのでユニット指定に変更する
					target = abilityTarget;
				}
				else {}

				// The first group's targets always become the base; later groups fill it only
				// while it is still unset (type 0).
				if(priority == 1 || abilityTargetTypeIndex == 0)
				{
					// ユニットを代入する
					abilityTargetTypeIndex = targetTypeIndex;
					abilityTarget = target;
				}
				else {}

				// 確率処理があるか
				if(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CHANCE)) != null)
				{
					// The CHANCE factor is a percent. The group runs when a 0..99 roll is below
					// it, so factor 30 passes on 30 of 100 values, 0 never passes and 100 or more
					// always passes.
					int chance = Convert.ToInt32(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CHANCE)).factor);
					int randNum = UnityEngine.Random.Range(0, 100);
					if(randNum >= chance)
					{
						// 実行パスに進まない
						isExecute = false;
					}
					else {}
				}

				if(isExecute)
				{
					//////////////////////////////////////////////////////////////////////////
					// 実行
					//////////////////////////////////////////////////////////////////////////
					// 被ダメージ 増減処理
					int addDamageTarget = 0;
					// ACTION_ADD_ATTACK or ACTION_ADD_HEAL becomes a multiplier (factor 120 gives
					// 1.2) for units of the Target row named by the group's
					// CHANGE_TARGET_REFERENCE factor. When both rows are present, the heal row is
					// read second and wins.
					float addDamageValue = 0f;
					if(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ADD_ATTACK)) != null)
					{
						addDamageValue = executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ADD_ATTACK)).factor * 0.01f;
						// These reads need a CHANGE_TARGET_REFERENCE row in the same group.
						addDamageTarget = (int)executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CHANGE_TARGET_REFERENCE)).factor;
					}
					else {}
					if(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ADD_HEAL)) != null)
					{
						addDamageValue = executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ADD_HEAL)).factor * 0.01f;
						addDamageTarget = (int)executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CHANGE_TARGET_REFERENCE)).factor;
					}
					else {}

					// ダメージ系の確認
					if(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ATTACK)) != null)
					{
						// The attack rate is the factor in percent: 150 gives 1.5 times the
						// attacker's damage stat, before GetDamage applies defense, critical and
						// blow-rate scaling.
						float abilityValue = executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ATTACK)).factor * 0.01f;
						for(int i = 0 ; i < target.Count ; i ++)
						{
							DamageSet damageSet = new DamageSet();
							// Units inside the add-damage Target row get the product of both
							// rates, for example 1.5 x 1.2 = 1.8, and are flagged isAddDamage.
							if(addDamageTarget > 0 && IsAddDamageTarget(addDamageTarget, activeTargetIndex, target[i]))
							{
								damageSet = GetDamage(activeTargetIndex, target[i], isCritical, abilityValue * addDamageValue);
								damageSet.isAddDamage = true;
							}
							else
							{
								// This GetDamage overload rolls the defender's block first; a
								// successful block gives 0 damage and sets isBlock.
								damageSet = GetDamage(activeTargetIndex, target[i], isCritical, abilityValue);
							}
							damage.Add(Convert.ToInt32(damageSet.damage));
							block.Add(damageSet.isBlock);
							addDamage.Add(damageSet.isAddDamage);
							// Health is recorded before any change, because
							// BattleCharacterActionOffense applies the damage later.
							maxHealth.Add(((CharacterDataSet)characterDataSet[target[i]]).data.max_health);
							currentHealth.Add(((CharacterDataSet)characterDataSet[target[i]]).data.current_health);
						}
					}
					else {}

					// 回復系の確認
					if(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_HEAL)) != null)
					{
						// Heals mirror the attack path. GetHeal returns a negative number, so
						// heals share the damage list, and block stays false.
						float abilityValue = executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_HEAL)).factor * 0.01f;
						for(int i = 0 ; i < target.Count ; i ++)
						{
							DamageSet damageSet = new DamageSet();
							if(addDamageTarget > 0 && IsAddDamageTarget(addDamageTarget, activeTargetIndex, target[i]))
							{
								damageSet = GetHeal(activeTargetIndex, target[i], isCritical, abilityValue * addDamageValue);
								damageSet.isAddDamage = true;
							}
							else
							{
								damageSet = GetHeal(activeTargetIndex, target[i], isCritical, abilityValue);
							}
							damage.Add(Convert.ToInt32(damageSet.damage));
							block.Add(damageSet.isBlock);
							addDamage.Add(damageSet.isAddDamage);
							maxHealth.Add(((CharacterDataSet)characterDataSet[target[i]]).data.max_health);
							currentHealth.Add(((CharacterDataSet)characterDataSet[target[i]]).data.current_health);
						}
					}
					else {}

					// 追加効果系の確認
					if(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CAST_EFFECT_SET)) != null)
					{
						// CAST_EFFECT_SET attaches the effect set named by its factor to every
						// target of the group.
						int addEffectSetIndex = Convert.ToInt32(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.CAST_EFFECT_SET)).factor);
						int effectTurn = 0;

						// With an ability level, the turn count comes from the group's
						// SET_RETAIN_TURN_COUNT row, which must then exist; otherwise the count is
						// a fixed 999.
						if(abilityLevelIndex > 0)
						{
							// 単純にターンは増えるだけではなく、固有ターンになる。
							effectTurn = Convert.ToInt32(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.SET_RETAIN_TURN_COUNT)).factor);
						}
						else
						{
							// トリガー以外の能力は以下の処理
							// 属性ターンは固定値
							effectTurn = 999;
						}

						for(int i = 0 ; i < target.Count ; i ++)
						{
							CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[target[i]];

							// The attached set is classified by its own rows. Damage-type rows are
							// checked first, so a set with both kinds gets the damage value.
							EffectSetDetailData damageDetailData = Cache.EffectSetDetail.GetList(addEffectSetIndex).Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.DAMAGE_OVER_TIME || efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ADD_ATTACK || efffectSetDetailData.effect_index == (int)EffectEnum.DAMAGE_LINK));
							EffectSetDetailData cureDetailData = Cache.EffectSetDetail.GetList(addEffectSetIndex).Find((EffectSetDetailData efffectSetDetailData) => (efffectSetDetailData.effect_index == (int)EffectEnum.HEAL_OVER_TIME || efffectSetDetailData.effect_index == (int)EffectEnum.ACTION_ADD_HEAL || efffectSetDetailData.effect_index == (int)EffectEnum.HEAL_LINK));

							if(damageDetailData != null)
							{
								// Over-time damage is fixed now from the caster's stats; the
								// three-argument GetDamage has no block roll and uses a rate of 1.
								dataSet.AddEffectSet(addEffectSetIndex, effectTurn, (int)GetDamage(activeTargetIndex, target[i], isCritical).damage);
							}
							else if(cureDetailData != null)
							{
								// The stored heal value is negative, as GetHeal returns it.
								dataSet.AddEffectSet(addEffectSetIndex, effectTurn, (int)GetHeal(activeTargetIndex, target[i], isCritical, 1).damage);
							}
							else
							{
								dataSet.AddEffectSet(addEffectSetIndex, effectTurn);
							}

							// Applied at once, so status changes from the set already count for
							// the later groups of this same ability.
							dataSet.ApplyEffectSet();
						}
					}
					else {}

					// 効果削除系の確認
					if(executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => ((int)EffectEnum.CANCEL_BUFF_STRENGTH <= efffectSetDetailData.effect_index && efffectSetDetailData.effect_index <= (int)EffectEnum.CANCEL_DEBUFF_WEAKNESS)) != null)
					{
						// Only the first cancel row in the group is used; its factor is how many
						// matching effects are removed per target.
						EffectSetDetailData detailData = executeEffectList.Find((EffectSetDetailData efffectSetDetailData) => ((int)EffectEnum.CANCEL_BUFF_STRENGTH <= efffectSetDetailData.effect_index && efffectSetDetailData.effect_index <= (int)EffectEnum.CANCEL_DEBUFF_WEAKNESS));
						int removeEffectCount = (int)detailData.factor;
						int effectType = 0; // 1の時はステ上昇バフを解除 2の時はステ低下デバフを解除
						string effectSetProperty = string.Empty;

						// Maps each cancel row to the property it removes. A value inside the
						// range but not listed keeps effectType 0 and removes nothing.
						switch((EffectEnum)(detailData.effect_index))
						{
							case EffectEnum.CANCEL_BUFF_STRENGTH:
								effectType = 1;
								effectSetProperty = EffectSetPropertyEnum.BUFF_STRENGTH.ToString();
								break;
							case EffectEnum.CANCEL_BUFF_CURE:
								effectType = 1;
								effectSetProperty = EffectSetPropertyEnum.BUFF_CURE.ToString();
								break;
							case EffectEnum.CANCEL_DEBUFF_DAMAGE:
								effectType = 2;
								effectSetProperty = EffectSetPropertyEnum.DEBUFF_DAMAGE.ToString();
								break;
							case EffectEnum.CANCEL_DEBUFF_CONFUSE:
								effectType = 2;
								effectSetProperty = EffectSetPropertyEnum.DEBUFF_CONFUSE.ToString();
								break;
							case EffectEnum.CANCEL_DEBUFF_WEAKNESS:
								effectType = 2;
								effectSetProperty = EffectSetPropertyEnum.DEBUFF_WEAKNESS.ToString();
								break;
							default:
								break;
						}

						if(effectType == 1 && effectSetProperty != string.Empty)
						{
							// バフ効果
							for(int i = 0 ; i < target.Count ; i ++)
							{
								int count = removeEffectCount;
								CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[target[i]];
								// Matches are removed in list order, up to the count. Factor 2
								// with three BUFF_CURE entries removes the first two and keeps the
								// third.
								List<AbilityEffectSetData> removeTargetList = dataSet.buffEffect.FindAll((AbilityEffectSetData data) => (data.effectSetData.property == effectSetProperty));

								while(count > 0 && removeTargetList.Count > 0)
								{
									// 効果数が残っていればバフを消す
									dataSet.buffEffect.Remove(removeTargetList[0]);
									removeTargetList.RemoveAt(0);
									count --;
								}
							}
						}
						else if(effectType == 2)
						{
							// デバフ効果
							for(int i = 0 ; i < target.Count ; i ++)
							{
								int count = removeEffectCount;
								CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[target[i]];
								// The same bounded removal, applied to debuffEffect.
								List<AbilityEffectSetData> removeTargetList = dataSet.debuffEffect.FindAll((AbilityEffectSetData data) => (data.effectSetData.property == effectSetProperty));

								while(count > 0 && removeTargetList.Count > 0)
								{
									// 効果数が残っていればデバフを消す
									dataSet.debuffEffect.Remove(removeTargetList[0]);
									removeTargetList.RemoveAt(0);
									count --;
								}
							}
						}
						else {}
					}
					else {}
				}
				else {}
			}
			else {}

			// The while condition always holds here, since this group had rows; the empty-group
			// break above is what ends the loop.
			priority ++;
		}
		while(executeEffectList.Count > 0);

		if(abilityData != null)
		{
			// Health changes happen in BattleCharacterActionOffense before its first yield, so
			// they are already in place when this returns, while its hit presentation runs
			// alongside the motion below. It pairs damage entry i with base target i % count.
			StartCoroutine(BattleCharacterActionOffense(activeTargetIndex, abilityTarget.ToArray(), isCritical, block.ToArray(), addDamage.ToArray(), damage.ToArray(), maxHealth.ToArray(), currentHealth.ToArray(), abilityData, isExtraAbility, isAction));
		}
		else {}

		// 全部のコリジョンを使わない状態に
		foreach(CharacterDataSet dataSet in characterDataSet.Values)
		{
			// Every bound is switched off first, so no other unit's collider reacts during this
			// action.
			dataSet.boundAtkType1.enabled = false;
			dataSet.boundAtkType2.enabled = false;
			dataSet.boundAtkType3.enabled = false;
			dataSet.boundForward.enabled  = false;
			dataSet.boundSlow.enabled     = false;
			dataSet.boundBody.enabled     = false;
		}

		//////////////////////////////////////////////////////////////////////////
		// 射程のコリジョンを使えるのは能力を発動した対象のみ。
		//////////////////////////////////////////////////////////////////////////
		activeTargetDataSet.boundAtkType1.enabled = true;
		// The caster keeps its range and move bounds but not its body; target bodies are switched
		// on in the loop below.
		activeTargetDataSet.boundAtkType2.enabled = true;
		activeTargetDataSet.boundAtkType3.enabled = true;
		activeTargetDataSet.boundForward.enabled  = true;
		activeTargetDataSet.boundSlow.enabled     = true;

		// With isAction false, no motion, layer or camera work is done; BoundErrorCheck still
		// resets the bounds afterwards.
		if(isAction)
		{
			CharacterAnimEnum characterAnim = CharacterAnimEnum.Wait;
			if(Cache.EffectSet.GetData(abilityData.effect_set_index).property == "PASSIVE_ACTION")
			{
				characterAnim = CharacterAnimEnum.Passive_Skill;
			}
			else
			{
				// 条件を加算
				if(isCritical && Cache.AbilityLevel.GetData(activeTargetDataSet.data.ability.ability1.ability_level_index).rank >= 5)
				{
					if(isExtraAbility)
					{
						characterAnim = CharacterAnimEnum.Extra_Skill_Special;
					}
					else
					{
						characterAnim = CharacterAnimEnum.Skill_Special;
					}
				}
				else
				{
					if(isExtraAbility)
					{
						characterAnim = CharacterAnimEnum.Extra_Skill;
					}
					else
					{
						characterAnim = CharacterAnimEnum.Skill;
					}
				}
			}

			// 能力効果対象のレイヤーを変えて、被攻撃演出を起動させます
			for(int i = 0 ; i < abilityTarget.Count ; i ++)
			{
				// ApplyEffectSet runs before the hit effect starts, so sets attached above already
				// hold on the defender.
				CharacterDataSet defenderDataSet = (CharacterDataSet)characterDataSet[abilityTarget[i]];
				// 被攻撃判定を有効にする
				defenderDataSet.boundBody.enabled = true;

				// 被攻撃演出起動前に、エフェクトセットの付与を適用する
				defenderDataSet.ApplyEffectSet();

				// Targets join the caster on the skill layer only under the special-critical
				// camera.
				if(isCritical && abilityData.rank >= 5  && activeTargetDataSet.skillCamera.camera.isOrthoGraphic == false)
				{
					// 演出レイヤーを変更する
					SetLayerRecursively(defenderDataSet.characterObject, layerSkill);
				}

				// 被攻撃演出を起動する
				SetLayerRecursively(defenderDataSet.attackedEffect, 30);
			}

			// 攻撃モーションならターゲットを少し前に出すか、アタックエリアを出現させる演出を加える
			if(abilityData.motion == 1 && abilityTarget.Count > 0)
			{
				// A melee motion (1) runs the caster forward without waiting. The focus is the
				// first target when the Target row's count is 1 or less, otherwise the wide-area
				// point on the opposing side.
				TargetEnum defenderTargetIndex = TargetEnum.NONE;
				if(Cache.Target.GetData(abilityTargetTypeIndex).count <= 1)
				{
					defenderTargetIndex = abilityTarget[0];
				}
				else
				{
					// 全体対象の場合は見た目のみ対応しています
					if(activeTargetDataSet.data.forces == (int)ForcesEnum.ALLY)
					{
						defenderTargetIndex = TargetEnum.TEAM2_CHARACTER_WIDEAREA;
					}
					else if(activeTargetDataSet.data.forces == (int)ForcesEnum.ENEMY)
					{
						defenderTargetIndex = TargetEnum.TEAM1_CHARACTER_WIDEAREA;
					}
				}
				StartCoroutine(BattleCharacterMoveForward(activeTargetIndex, defenderTargetIndex, abilityData.ability_level_index, isCritical));
			}

			// PASSIVE_ACTION sets only play the passive motion and wait for it to end; no camera
			// link is made.
			if(Cache.EffectSet.GetData(abilityData.effect_set_index).property == "PASSIVE_ACTION")
			{
				// モーションの直接再生を入れる
				CharacterMotionPlay(activeTargetDataSet, CharacterAnimEnum.Passive_Skill);
				while(activeTargetDataSet.character.animation.IsPlaying(CharacterAnimEnum.Passive_Skill.ToString()))
				{
					yield return null;
				}
			}
			else if(isExtraAbility)
			{
				// 追加行動状態

				// 追加行動は演出を同じにする
				if(isCritical)
				{
					// クリティカルの場合

					if(activeTargetDataSet.skillCamera.camera.isOrthoGraphic)
					{
						// クリティカルアニメの起動
						CharacterMotionPlay(activeTargetDataSet, CharacterAnimEnum.Extra_Skill_Special);
						// 次フレームでモーションが再生されるまでフレームを開けて、再生ラグを補います。

						yield return null;
						// With an orthographic skill camera, two empty frames let the motion start
						// before IsPlaying is polled; without them the wait loop could find
						// nothing playing and end at once.
						yield return null;
						// スキルカメラをプレイヤーカメラにリンクさせる
						StartCoroutine(SkillCameraLink(activeTargetDataSet.skillCamera.transform.parent.gameObject));

						// アニメーションの再生が終了するまで監視
						while(activeTargetDataSet.character.animation.IsPlaying(CharacterAnimEnum.Extra_Skill_Special.ToString()))
						{
							yield return null;
						}

						// スキルカメラのリンクを解除
						SkillCameraLinkOff();
					}
					else
					{
						// クリティカルアニメの起動
						CharacterMotionPlay(activeTargetDataSet, CharacterAnimEnum.Extra_Skill_Special);

						// アニメーションの再生が終了するまで監視
						while(activeTargetDataSet.character.animation.IsPlaying(CharacterAnimEnum.Extra_Skill_Special.ToString()))
						{
							yield return null;
						}
					}
				}
				else
				{
					// 通常の場合

					// 通常アニメの起動
					CharacterMotionPlay(activeTargetDataSet, CharacterAnimEnum.Extra_Skill);

					// 再生ラグを補う
					yield return null;
					// The normal extra motion waits three frames before linking the common camera
					// to the skill camera's parent object.
					yield return null;
					yield return null;

					// スキルカメラをプレイヤーカメラにリンクさせる
					StartCoroutine(SkillCameraLink(activeTargetDataSet.skillCamera.transform.parent.gameObject));

					// アニメーションの再生が終了するまで監視
					while(activeTargetDataSet.character.animation.IsPlaying(CharacterAnimEnum.Extra_Skill.ToString()))
					{
						yield return null;
					}

					// スキルカメラのリンクを解除
					SkillCameraLinkOff();
				}
			}
			else if(isCritical && abilityData.rank >= 5)
			{
				// クリティカルです。

				if(activeTargetDataSet.skillCamera.camera.isOrthoGraphic)
				{
					// クリティカルアニメの起動
					CharacterMotionPlay(activeTargetDataSet, CharacterAnimEnum.Skill_Special);
					// 次フレームでモーションが再生されるまでフレームを開けて、再生ラグを補います。

					yield return null;
					// Only an orthographic skill camera gets the common camera link. With a
					// perspective one the skill camera itself is already rendering, so the code
					// just waits for the motion.
					yield return null;
					// スキルカメラをプレイヤーカメラにリンクさせる
					StartCoroutine(SkillCameraLink(activeTargetDataSet.skillCamera.transform.parent.gameObject));

					// アニメーションの再生が終了するまで監視
					while(activeTargetDataSet.character.animation.IsPlaying(CharacterAnimEnum.Skill_Special.ToString()))
					{
						yield return null;
					}

					// スキルカメラのリンクを解除
					SkillCameraLinkOff();
				}
				else
				{
					// クリティカルアニメの起動
					CharacterMotionPlay(activeTargetDataSet, CharacterAnimEnum.Skill_Special);

					// アニメーションの再生が終了するまで監視
					while(activeTargetDataSet.character.animation.IsPlaying(CharacterAnimEnum.Skill_Special.ToString()))
					{
						yield return null;
					}
				}
			}
			else
			{
				// Plain skill use: the motion, three lag frames, a camera link until the Skill
				// motion ends, then unlink.
				CharacterMotionPlay(activeTargetDataSet, CharacterAnimEnum.Skill);
				// 再生ラグを補う
				yield return null;
				yield return null;
				yield return null;
				// スキルカメラをプレイヤーカメラにリンクさせる
				StartCoroutine(SkillCameraLink(activeTargetDataSet.skillCamera.transform.parent.gameObject));

				// アニメーションの再生が終了するまで監視
				while(activeTargetDataSet.character.animation.IsPlaying(CharacterAnimEnum.Skill.ToString()))
				{
					yield return null;
				}

				// スキルカメラのリンクを解除
				SkillCameraLinkOff();
			}

			// 追加行動の演出の後
			if(isExtraAbility && abilityData.extra_next_effect_set_index > 0)
			{
				// After the main motion, an extra action can chain its follow-up set. The nested
				// call is awaited, so its motion finishes before the camera reset below.
				yield return StartCoroutine(ExecuteActiveAbility(activeTargetIndex, abilityData.extra_next_effect_set_index, abilityLevelIndex, isCritical));
			}
			else {}

			// 通常攻撃なら。
			if(isExtraAbility == false)
			{
				// 演出カメラを元に
				attackedEffectCamera.camera.isOrthoGraphic = true;

				// Only a non-extra use gives the view back to camera3d and takes the caster off
				// the skill layer; an extra use leaves both in place.
				current3dCam = camera3d.camera; //!< カメラを変更する
				attackedEffectCamera.GetComponent<ObjectPositionLink>().linkObject = camera3d.gameObject;

				activeTargetDataSet.skillCamera.SetActive(false);
				SetLayerRecursively(activeTargetDataSet.characterObject, layerNormal);
			}
			else {}

			// カメラを3D共通に戻したならHPバーもビルボードも戻して。
			if(isCritical && abilityData.rank >= 5  && activeTargetDataSet.skillCamera.camera.isOrthoGraphic == false)
			{
				// Defender layers are reset here. The caster is skipped, since the non-extra
				// branch above handles its layer.
				for(int i = 0 ; i < abilityTarget.Count ; i ++)
				{
					CharacterDataSet defenderDataSet = (CharacterDataSet)characterDataSet[abilityTarget[i]];
					if(defenderDataSet != activeTargetDataSet)
					{
						SetLayerRecursively(defenderDataSet.characterObject, layerNormal);
					}
					else {}
				}
				// HPバーのビルボードを変更する
				ObjectBillboard[] playerBillboarHp = playerCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
				// Billboards go back to their own camera once the special view ends.
				for(int index = 0; playerBillboarHp.Length > index ; index ++)
				{ playerBillboarHp[index].ResetCamera(); }
				ObjectBillboard[] enemyBillboarHp = otherCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
				for(int index = 0; enemyBillboarHp.Length > index ; index ++)
				{ enemyBillboarHp[index].ResetCamera(); }
			}

			// モーションを状態に合わせて戻す
			CharacterMotionPlay(activeTargetDataSet, activeTargetDataSet.characterCondition);
		}

		// BoundErrorCheck is awaited: it disables every bound, re-enables living bodies, snaps
		// every unit except baseAttackerTargetIndex back to its place and resets timeScale.
		yield return StartCoroutine(BoundErrorCheck());

		// 追加含む行動はもう陣地に戻りません
		if(isExtraAbility == false)
		{
			// The move back reads the ability-level row; extra actions stay forward for whatever
			// follows them.
			yield return StartCoroutine(BattleCharacterMoveBackward(activeTargetIndex, abilityData.ability_level_index));
		}
	}

	/// <summary>
	/// 攻撃を受ける側がダメージを受けた時に反撃を行うか判定する
	/// </summary>
	/// <param name="defenderTargetIndex"></param>
	/// <returns></returns>
	private bool GetCounter(TargetEnum defenderTargetIndex)
	{
		CharacterDataSet defenderDataSet = (CharacterDataSet)characterDataSet[defenderTargetIndex];

		// A dead defender never strikes back, whatever its stats.
		if(defenderDataSet.isDead)
		{
			// 死んでたらダメージ受けても殴り返さない
			return false;
		}

		// 扱い的には敏捷は1/5で反映
		int rate = (int)(defenderDataSet.data.end_status.dexterity * 0.2) + defenderDataSet.data.end_status.defense;
		// The chance is dexterity / 5 (truncated) + defense + counterRate percent, against a 0..99
		// roll. Dexterity 47, defense 10 and counterRate 5 give 9 + 10 + 5 = 24, a 24% counter; a
		// total of 100 or more always counters.
		if(UnityEngine.Random.Range(0, 100) < rate + defenderDataSet.data.end_status.counterRate)
		{
			// 反撃ダメージ
			return true;
		}
		else
		{
			return false;
		}
	}

	IEnumerator AttackTurn(TargetEnum attackerTargetIndex, TargetEnum defenderTargetIndex)
	{
		// Shorthand for a normal attack: the isCounter overload with false, awaited through its
		// move back.
		yield return StartCoroutine(AttackTurn(attackerTargetIndex, defenderTargetIndex, false));
	}
}
