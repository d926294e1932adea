/*
 * Builds character GameObjects for battle and keeps animation speed in step with
 * ElhazData.gameSpeed. CreateCharacterSet reads a character set's animation slots by reflection
 * and resolves each slot to an animation record with its effect keys. It then loads and
 * instantiates the model, copies dummy and bound references from the prefab's own
 * CharacterDataSet, adds fixed death, level-up and synergy effects, and passes the slot arrays to
 * SetAnimation and SetEffect. MonsterPooling runs the same steps ahead of time for five instances
 * per area monster, and GetMonsterSet later pops one and rewires the caller's CharacterDataSet to
 * it. The speed region applies gameSpeed to every object collected in eventObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Model;
using Packet2;

public partial class AdventureManager : MonoBehaviour
{
	/// <summary>
	/// Each array is indexed by CharacterAnimEnum ordinal, and a positive entry is an effect key.
	/// For the six attached slots, the effect is loaded, instantiated, named after the motion,
	/// parented to the matching dummy, stored under the motion and hidden until CharacterMotionPlay
	/// shows it. Zero entries and keys that fail to load create nothing.
	/// </summary>
	public IEnumerator SetEffect(int[] groundEffect, int[] headEffect, int[] bodyEffect, int[] weaponLeftEffect, int[] weaponRightEffect, int[] shadowEffect, int[] objEffect, int[] projEffect, CharacterDataSet dataSet)
	{
		for (int i = 0; i < groundEffect.Length; ++i)
		{
			if (groundEffect[i] > 0)
			{
				// LoadEffect must finish before the ContainsKey check, because that check is how a
				// failed load is detected.
				yield return StartCoroutine(LoadEffect(groundEffect[i]));
				if (ElhazData.characterModel.effect.ContainsKey(groundEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[groundEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i) + "GroundEffect";
					Function.AttachChild(dataSet.groundDummy, effectObj);
					dataSet.groundEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
		
		for (int i = 0; i < headEffect.Length; ++i)
		{
			if (headEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(headEffect[i]));
				if (ElhazData.characterModel.effect.ContainsKey(headEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[headEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i) + "HeadEffect";
					Function.AttachChild(dataSet.headDummy, effectObj);
					dataSet.headEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
		
		for (int i = 0; i < bodyEffect.Length; ++i)
		{
			if (bodyEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(bodyEffect[i]));
				if (ElhazData.characterModel.effect.ContainsKey(bodyEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[bodyEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i) + "BodyEffect";
					Function.AttachChild(dataSet.centerDummy, effectObj);
					dataSet.bodyEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
		
		for (int i = 0; i < weaponLeftEffect.Length; ++i)
		{
			if (weaponLeftEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(weaponLeftEffect[i]));
				if (ElhazData.characterModel.effect.ContainsKey(weaponLeftEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[weaponLeftEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i) + "WeaponLeftEffect";
					Function.AttachChild(dataSet.weaponLeftDummy, effectObj);
					dataSet.weaponLeftEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
		
		for (int i = 0; i < weaponRightEffect.Length; ++i)
		{
			if (weaponRightEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(weaponRightEffect[i]));
				if (ElhazData.characterModel.effect.ContainsKey(weaponRightEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[weaponRightEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i) + "WeaponRightEffect";
					Function.AttachChild(dataSet.weaponRightDummy, effectObj);
					dataSet.weaponRightEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
		
		for (int i = 0; i < shadowEffect.Length; ++i)
		{
			if (shadowEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(shadowEffect[i]));
				if (ElhazData.characterModel.effect.ContainsKey(shadowEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[shadowEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i) + "ShadowEffect";
					Function.AttachChild(dataSet.shadowDummy, effectObj);
					dataSet.shadowEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
		
		// Object effects are not instantiated per character: one ObjectPool of 10 is created per
		// effect key and shared by every character using that key, and the character only records
		// the key. The key is recorded even when the load fails and no pool exists.
		for (int i = 0; i < objEffect.Length; ++i)
		{
			if (objEffect[i] > 0)
			{
				if (!objEffectPool.ContainsKey(objEffect[i]))
				{
					yield return StartCoroutine(LoadEffect(objEffect[i]));
					if(ElhazData.characterModel.effect.ContainsKey(objEffect[i]))
					{
						ObjectPool effectPool = new ObjectPool(10, ElhazData.characterModel.effect[objEffect[i]] as UnityEngine.Object);
						objEffectPool.Add(objEffect[i], effectPool);
					}
				}
				dataSet.objEffect.Add((CharacterAnimEnum)i, objEffect[i]);
			}
		}
		
		// Projectile effects are parented to the character itself instead of to a dummy.
		for (int i = 0; i < projEffect.Length; ++i)
		{
			if (projEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(projEffect[i]));
				if (ElhazData.characterModel.effect.ContainsKey(projEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[projEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i) + "ProjEffect";
					Function.AttachChild(dataSet.character, effectObj);
					dataSet.projEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
	}
	
	private Vector3 GetTargetPosition(TargetEnum targetEnum)
	{
		// Slot positions come from the transforms in positionList, so a TargetEnum missing from it
		// cannot be placed.
		return positionList[targetEnum].position;
	}
	
	private Vector3 GetTargetForward(TargetEnum targetEnum)
	{
		return positionList[targetEnum].forward;
	}
	
	private IEnumerator CreateCharacterSet(CharacterDataSet dataSet, int setIndex, TargetEnum target)
	{
		GameObject parent = null;
		// forces 1 goes under playerCharacterPlace, and any other value goes under
		// otherCharacterPlace.
		if (dataSet.data.forces == 1)
		{
			parent = playerCharacterPlace;
		}
		else
		{
			parent = otherCharacterPlace;
		}
		yield return StartCoroutine(CreateCharacterSet(dataSet, setIndex, target, parent));
	}
	
	private IEnumerator CreateCharacterSet(CharacterDataSet dataSet, int setIndex, TargetEnum target, GameObject parent)
	{
		// A set index of 0 or less, or one missing from characterModel.characterSet, returns
		// without touching dataSet, leaving its character fields unset.
		if (setIndex > 0) // 비어있는 곳은 생성하지 않음!
		{
			if (ElhazData.characterModel.characterSet.ContainsKey(setIndex))		// 캐릭터 셋의 정보가 있는가!
			{
				CharacterSetData characterSetData;
				characterSetData = ElhazData.characterModel.characterSet[setIndex] as CharacterSetData;
				
				ClientManager.Instance.Log(characterSetData);
				
				int modelIndex = characterSetData.character_model_index;
				
				string[] animation;
				int[] groundEffect;
				int[] headEffect;
				int[] bodyEffect;
				int[] weaponLeftEffect;
				int[] weaponRightEffect;
				int[] shadowEffect;
				int[] objEffect;
				int[] projEffect;
				CharacterAnimationData aniData;
				
				// Every per-slot array has one entry per CharacterAnimEnum name, and slot i is
				// later registered as motion (CharacterAnimEnum)i in SetEffect.
				animation = new string[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				groundEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				headEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				bodyEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				weaponLeftEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				weaponRightEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				shadowEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				objEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				projEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
				
				for (int i=0; i<animation.Length; ++i)
				{
					Type type = characterSetData.GetType();
					// Slot i is read from the int property named animation(i+1), so slot 0 comes
					// from animation1. The set type needs one such property per enum name.
					System.Reflection.PropertyInfo animationPinfo = type.GetProperty("animation" + (i + 1));
					int animIndex = (int)animationPinfo.GetValue(characterSetData, null);
					
					// animation 잡기
					aniData = Cache.CharacterAnimation.data.Find(delegate(CharacterAnimationData data)
					{
						return data.character_animation_index.Equals(animIndex);
					});
							
					// A slot whose animation index is not found in Cache.CharacterAnimation gets
					// an empty name and zero effect keys, which SetEffect treats as no effect.
					if (aniData != null)
					{
						animation[i] = aniData.name;
					}
					else
					{
						animation[i] = string.Empty;
					}
							
					// GroundEffect 잡기
					if (aniData != null && aniData.ground_effect > 0)	// null 체크, 값 체크
					{
						groundEffect[i] = aniData.ground_effect;
					}
					else
					{
						groundEffect[i] = 0;
					}
					
					// HeadEffect 잡기
					if (aniData != null && aniData.head_effect > 0)	// null 체크, 값 체크
					{
						headEffect[i] = aniData.head_effect;
					}
					else
					{
						headEffect[i] = 0;
					}
	
					// BodyEffect 잡기
					if (aniData != null && aniData.body_effect > 0)	// null 체크, 값 체크
					{
						bodyEffect[i] = aniData.body_effect;
					}
					else
					{
						bodyEffect[i] = 0;
					}
	
					// WeaponLeftEffect 잡기
					if (aniData != null && aniData.weapon_left_effect > 0)	// null 체크, 값 체크
					{
						weaponLeftEffect[i] = aniData.weapon_left_effect;
					}
					else
					{
						weaponLeftEffect[i] = 0;
					}
	
					// WeaponRightEffect 잡기
					if (aniData != null && aniData.weapon_right_effect > 0)	// null 체크, 값 체크
					{
						weaponRightEffect[i] = aniData.weapon_right_effect;
					}
					else
					{
						weaponRightEffect[i] = 0;
					}
	
					// ShadowEffect 잡기
					if (aniData != null && aniData.shadow_effect > 0)	// null 체크, 값 체크
					{
						shadowEffect[i] = aniData.shadow_effect;
					}
					else
					{
						shadowEffect[i] = 0;
					}
	
					// ObjEffect 잡기
					if (aniData != null && aniData.obj_effect > 0)	// null 체크, 값 체크
					{
						objEffect[i] = aniData.obj_effect;
					}
					else
					{
						objEffect[i] = 0;
					}
	
					// ProjEffect 잡기
					if (aniData != null && aniData.proj_effect > 0)	// null 체크, 값 체크
					{
						projEffect[i] = aniData.proj_effect;
					}
					else
					{
						projEffect[i] = 0;
					}
				}
				
				// The model must be loaded before CreateCharacterGameObject instantiates it.
				yield return StartCoroutine(LoadModel(modelIndex));		// ModelData를 Load해준다.
				
				dataSet.characterObject = CreateCharacterGameObject(modelIndex, target, parent);
				dataSet.character = Function.FindChild(dataSet.characterObject, "Character");
				// The prefab's "Character" child carries its own CharacterDataSet, which holds the
				// dummy, bound and camera references copied below into dataSet.
				CharacterDataSet baseDataSet = dataSet.character.GetComponent<CharacterDataSet>();
				dataSet.characterHpGauge = Function.FindChild(dataSet.characterObject, "HpGauge").GetComponent<CharacterHpGauge>();
				dataSet.characterHpGauge.SetForces(dataSet);
				dataSet.characterHpGauge.level.text = dataSet.data.user_data.level.ToString();
				// Side-1 characters with a positive position register their level label in
				// levelLabelList keyed by position. Side-2 characters get their HP tag mirrored by
				// negating its x scale.
				if (dataSet.data.forces == 1 && dataSet.data.position > 0)
				{
					levelLabelList.Add(dataSet.data.position, dataSet.characterHpGauge.level);
				}
				else if (dataSet.data.forces == 2)
				{
					GameObject hpTag = Function.FindChild(dataSet.characterObject, "TAG");
					Vector3 scale = hpTag.transform.localScale;
					scale.x = -scale.x;
					hpTag.transform.localScale = scale;
				}
				
				//**character Prefab 에서 Dummy 만 가져왔다.
				dataSet.groundDummy = baseDataSet.groundDummy;
				dataSet.headDummy = baseDataSet.headDummy;
				dataSet.centerDummy = baseDataSet.centerDummy;
				dataSet.weaponLeftDummy = baseDataSet.weaponLeftDummy;
				dataSet.weaponRightDummy = baseDataSet.weaponRightDummy;
				dataSet.shadowDummy = baseDataSet.shadowDummy;
				dataSet.skillCamera = baseDataSet.skillCamera;
				
				//**좌우 세력에 따른 대응
				if (dataSet.data.forces == 2)
				{
					Vector3 scale = new Vector3(-1, 1, 1); // X축 Scale 반전
					// The dummies' scale is assigned rather than negated, so they stay mirrored
					// however often this runs. The shadow dummy keeps its prefab scale.
					dataSet.groundDummy.transform.localScale = scale;
					dataSet.headDummy.transform.localScale = scale;
					dataSet.centerDummy.transform.localScale = scale;
					dataSet.weaponLeftDummy.transform.localScale = scale;
					dataSet.weaponRightDummy.transform.localScale = scale;
				}
				
				// 보정치 Bound 정보를 받아온다.
				dataSet.boundBody = baseDataSet.boundBody;
				dataSet.boundAtkType1 = baseDataSet.boundAtkType1;
				dataSet.boundAtkType2 = baseDataSet.boundAtkType2;
				dataSet.boundAtkType3 = baseDataSet.boundAtkType3;
				dataSet.boundForward = baseDataSet.boundForward;
				dataSet.boundSlow = baseDataSet.boundSlow;
				
				// characterObject component 추가
				dataSet.character.AddComponent<CharacterObject>();
				dataSet.characterObjectCpnt = dataSet.character.GetComponent<CharacterObject>();
				dataSet.characterObjectCpnt.characterDataSet = dataSet;
				
				// boundBody에 character 정보를 등록해준다.
				dataSet.attackedObjectCpnt = dataSet.boundBody.GetComponent<AttackedObject>();
				dataSet.attackedObjectCpnt.characterObject = dataSet.characterObjectCpnt;
				
				// effect에 관한 정보를 받아온다.
				GameObject effectCharacterEraseBody = Instantiate(ElhazData.characterModel.effect[999990] as GameObject) as GameObject;
				effectCharacterEraseBody.name = "DeadEffect";
				
				GameObject effectCharacterLevelUp = Instantiate(ElhazData.characterModel.effect[999991] as GameObject) as GameObject;
				effectCharacterLevelUp.name = "LevelUpEffect";
				
				// 합성 가능 연출
				GameObject effectSynergyActive = Instantiate(ElhazData.characterModel.effect[60001] as GameObject) as GameObject;
				effectSynergyActive.name = "SynergyActiveEffect";
				
				Function.AttachChild(dataSet.characterObject, effectCharacterEraseBody);
				Function.AttachChild(dataSet.groundDummy, effectCharacterLevelUp);
				Function.AttachChild(dataSet.groundDummy, effectSynergyActive);
				effectCharacterEraseBody.SetActive(false);
				effectCharacterLevelUp.SetActive(false);
				effectSynergyActive.SetActive(false);
				dataSet.deadEffect = effectCharacterEraseBody;
				dataSet.levelUpEffect = effectCharacterLevelUp;
				dataSet.synergyActiveEffect = effectSynergyActive;
				
				// Animation 설정
				yield return StartCoroutine(SetAnimation(animation, dataSet.character));
				yield return StartCoroutine(SetEffect(groundEffect, headEffect, bodyEffect, weaponLeftEffect, weaponRightEffect, shadowEffect, objEffect, projEffect, dataSet));
			}
		}
	}
	
	/// <summary>
	/// Monster Pool 재활용에 쓰이는 GetMonsterSet
	/// </summary>
	private IEnumerator GetMonsterSet(CharacterDataSet dataSet, int setIndex, TargetEnum target, GameObject parent)
	{
		// Only item indexes pooled by MonsterPooling are served; any other index returns with
		// dataSet unchanged.
		if (monsterPool.ContainsKey(dataSet.data.item_index))
		{
			ObjectPool objPool = (ObjectPool)monsterPool[dataSet.data.item_index];
			// PopObject hands out a pooled instance. Its root CharacterDataSet was filled once by
			// MonsterPooling, and those references are copied onto the caller's dataSet.
			dataSet.characterObject = objPool.PopObject();
			dataSet.characterObject.SetActive(true);
			CharacterDataSet baseDataSet = dataSet.characterObject.GetComponent<CharacterDataSet>();
			dataSet.characterHpGauge = baseDataSet.characterHpGauge;
			dataSet.characterHpGauge.level.text = dataSet.data.user_data.level.ToString();
			// Per-use state is reset: the HP slider goes back to full, the dead-motion flag is
			// cleared, the three fixed effects are hidden and the Wait clip is started.
			dataSet.characterHpGauge.hpProgressBar.GetComponent<UISlider>().sliderValue = 1.0f;
			dataSet.character = baseDataSet.character;
			dataSet.character.SetActive(true);
			
			//**character Prefab 에서 Dummy 만 가져왔다.
			dataSet.groundDummy = baseDataSet.groundDummy;
			dataSet.headDummy = baseDataSet.headDummy;
			dataSet.centerDummy = baseDataSet.centerDummy;
			dataSet.weaponLeftDummy = baseDataSet.weaponLeftDummy;
			dataSet.weaponRightDummy = baseDataSet.weaponRightDummy;
			dataSet.shadowDummy = baseDataSet.shadowDummy;
			dataSet.skillCamera = baseDataSet.skillCamera;
			
			// 보정치 Bound 정보를 받아온다.
			dataSet.boundBody = baseDataSet.boundBody;
			dataSet.boundAtkType1 = baseDataSet.boundAtkType1;
			dataSet.boundAtkType2 = baseDataSet.boundAtkType2;
			dataSet.boundAtkType3 = baseDataSet.boundAtkType3;
			dataSet.boundForward = baseDataSet.boundForward;
			dataSet.boundSlow = baseDataSet.boundSlow;
			
			// characterObject component 추가
			dataSet.characterObjectCpnt = baseDataSet.characterObjectCpnt;
			dataSet.characterObjectCpnt.characterDataSet = dataSet;
			dataSet.characterObjectCpnt.isDeadMotion = false;
			
			// boundBody에 character 정보를 등록해준다.
			dataSet.attackedObjectCpnt = baseDataSet.attackedObjectCpnt;
			dataSet.attackedObjectCpnt.characterObject = dataSet.characterObjectCpnt;
			
			dataSet.deadEffect = baseDataSet.deadEffect;
			dataSet.deadEffect.SetActive(false);
			dataSet.levelUpEffect = baseDataSet.levelUpEffect;
			dataSet.levelUpEffect.SetActive(false);
			dataSet.synergyActiveEffect = baseDataSet.synergyActiveEffect;
			dataSet.synergyActiveEffect.SetActive(false);
				
			// Animation 설정
			dataSet.character.animation.Play("Wait");
			
			// Effect dictionaries are shared by reference with the pooled component rather than
			// rebuilt, so effects loaded at pooling time are reused.
			dataSet.groundEffect = baseDataSet.groundEffect;
			dataSet.headEffect = baseDataSet.headEffect;
			dataSet.bodyEffect = baseDataSet.bodyEffect;
			dataSet.weaponLeftEffect = baseDataSet.weaponLeftEffect;
			dataSet.weaponRightEffect = baseDataSet.weaponRightEffect;
			dataSet.shadowEffect = baseDataSet.shadowEffect;
			dataSet.objEffect = baseDataSet.objEffect;
			dataSet.projEffect = baseDataSet.projEffect;
			
			// The instance is reparented under the caller's parent and then moved to the world
			// position of the target slot.
			Function.AttachChild(parent, dataSet.characterObject, false);
			dataSet.characterObject.transform.position = GetTargetPosition(target);
		}
		yield break;
	}
	
	/// <summary>
	/// Monster Pool을 만드는 Routine
	/// </summary>
	private IEnumerator MonsterPooling()
	{
		// Pools are built per item_index for the monsters of the current map area; indexes already
		// in monsterPool are skipped.
		List<AreaMonsterData> monsterList = Cache.AreaMonster.GetList(mapAreaData.map_area_detail_index);
		
		if (monsterList != null)
		{
			for (int j = 0; j < monsterList.Count; j++)
			{
				AreaMonsterData monsterData = monsterList[j];
				
				if (!monsterPool.ContainsKey(monsterData.item_index))
				{
					int setIndex = Cache.Item.GetData(monsterData.item_index).character_set_index;
					
					if (setIndex > 0) // 비어있는 곳은 생성하지 않음!
					{
						if (ElhazData.characterModel.characterSet.ContainsKey(setIndex))		// 캐릭터 셋의 정보가 있는가!
						{
							// Five instances per monster are built one after another. The pool is
							// registered only after all five exist, so GetMonsterSet does nothing
							// for a monster whose pooling is still running.
							ObjectPool pool = new ObjectPool(5); 
							
							for (int i = 0; i < 5; ++i)
							{
								CharacterSetData characterSetData;
								characterSetData = ElhazData.characterModel.characterSet[setIndex] as CharacterSetData;
								
								int modelIndex = characterSetData.character_model_index;
								
								string[] animation;
								int[] groundEffect;
								int[] headEffect;
								int[] bodyEffect;
								int[] weaponLeftEffect;
								int[] weaponRightEffect;
								int[] shadowEffect;
								int[] objEffect;
								int[] projEffect;
								CharacterAnimationData aniData;
								
								animation = new string[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								groundEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								headEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								bodyEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								weaponLeftEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								weaponRightEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								shadowEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								objEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								projEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
								
								for (int k=0; k<animation.Length; ++k)
								{
									Type type = characterSetData.GetType();
									// Same reflection lookup as in CreateCharacterSet: slot k
									// comes from the property animation(k+1).
									System.Reflection.PropertyInfo animationPinfo = type.GetProperty("animation" + (k + 1));
									int animIndex = (int)animationPinfo.GetValue(characterSetData, null);
									
									// animation 잡기
									aniData = Cache.CharacterAnimation.data.Find(delegate(CharacterAnimationData data) 
									{
										return data.character_animation_index.Equals(animIndex);
									});
											
									if (aniData != null)
									{
										animation[k] = aniData.name;
									}
									else
									{
										animation[k] = string.Empty;
									}
											
									// GroundEffect 잡기
									if (aniData != null && aniData.ground_effect > 0)	// null 체크, 값 체크
									{
										groundEffect[k] = aniData.ground_effect;
									}
									else
									{
										groundEffect[k] = 0;
									}
									
									// HeadEffect 잡기
									if (aniData != null && aniData.head_effect > 0)	// null 체크, 값 체크
									{
										headEffect[k] = aniData.head_effect;
									}
									else
									{
										headEffect[k] = 0;
									}
					
									// BodyEffect 잡기
									if (aniData != null && aniData.body_effect > 0)	// null 체크, 값 체크
									{
										bodyEffect[k] = aniData.body_effect;
									}
									else
									{
										bodyEffect[k] = 0;
									}
					
									// WeaponLeftEffect 잡기
									if (aniData != null && aniData.weapon_left_effect > 0)	// null 체크, 값 체크
									{
										weaponLeftEffect[k] = aniData.weapon_left_effect;
									}
									else
									{
										weaponLeftEffect[k] = 0;
									}
					
									// WeaponRightEffect 잡기
									if (aniData != null && aniData.weapon_right_effect > 0)	// null 체크, 값 체크
									{
										weaponRightEffect[k] = aniData.weapon_right_effect;
									}
									else
									{
										weaponRightEffect[k] = 0;
									}
					
									// ShadowEffect 잡기
									if (aniData != null && aniData.shadow_effect > 0)	// null 체크, 값 체크
									{
										shadowEffect[k] = aniData.shadow_effect;
									}
									else
									{
										shadowEffect[k] = 0;
									}
					
									// ObjEffect 잡기
									if (aniData != null && aniData.obj_effect > 0)	// null 체크, 값 체크
									{
										objEffect[k] = aniData.obj_effect;
									}
									else
									{
										objEffect[k] = 0;
									}
					
									// ProjEffect 잡기
									if (aniData != null && aniData.proj_effect > 0)	// null 체크, 값 체크
									{
										projEffect[k] = aniData.proj_effect;
									}
									else
									{
										projEffect[k] = 0;
									}
								}
								
								yield return StartCoroutine(LoadModel(modelIndex));		// ModelData를 Load해준다.
								
								// Each instance is created at the TEAM2_CHARACTER8 slot under
								// adventureObjectPlace and named Monster<item index>_<i>;
								// GetMonsterSet moves it to its real slot later.
								GameObject characterObj = CreateCharacterGameObject(modelIndex, TargetEnum.TEAM2_CHARACTER8, adventureObjectPlace);
								characterObj.name = "Monster"+monsterData.item_index+"_"+i;
								
								// Unlike CreateCharacterSet, a CharacterDataSet is added to the
								// root with a fresh CharacterData on side 2. The side-2 branches
								// below therefore run for every instance, and GetMonsterSet can
								// read this component from the popped root.
								CharacterDataSet dataSet = characterObj.AddComponent<CharacterDataSet>();
								dataSet.characterObject = characterObj;
								dataSet.data = new CharacterData();
								dataSet.data.forces = 2;
								
								dataSet.character = Function.FindChild(dataSet.characterObject, "Character");
								CharacterDataSet baseDataSet = dataSet.character.GetComponent<CharacterDataSet>();
								dataSet.characterHpGauge = Function.FindChild(dataSet.characterObject, "HpGauge").GetComponent<CharacterHpGauge>();
								dataSet.characterHpGauge.SetForces(dataSet);
								
								if (dataSet.data.forces == 2)
								{
									GameObject hpTag = Function.FindChild(dataSet.characterObject, "TAG");
									Vector3 scale = hpTag.transform.localScale;
									scale.x = -scale.x;
									hpTag.transform.localScale = scale;
								}
								
								//**character Prefab 에서 Dummy 만 가져왔다.
								dataSet.groundDummy = baseDataSet.groundDummy;
								dataSet.headDummy = baseDataSet.headDummy;
								dataSet.centerDummy = baseDataSet.centerDummy;
								dataSet.weaponLeftDummy = baseDataSet.weaponLeftDummy;
								dataSet.weaponRightDummy = baseDataSet.weaponRightDummy;
								dataSet.shadowDummy = baseDataSet.shadowDummy;
								dataSet.skillCamera = baseDataSet.skillCamera;
								
								//**좌우 세력에 따른 대응
								if (dataSet.data.forces == 2)
								{
									Vector3 scale = new Vector3(-1, 1, 1); // X축 Scale 반전
									dataSet.groundDummy.transform.localScale = scale;
									dataSet.headDummy.transform.localScale = scale;
									dataSet.centerDummy.transform.localScale = scale;
									dataSet.weaponLeftDummy.transform.localScale = scale;
									dataSet.weaponRightDummy.transform.localScale = scale;
								}
								
								// 보정치 Bound 정보를 받아온다.
								dataSet.boundBody = baseDataSet.boundBody;
								dataSet.boundAtkType1 = baseDataSet.boundAtkType1;
								dataSet.boundAtkType2 = baseDataSet.boundAtkType2;
								dataSet.boundAtkType3 = baseDataSet.boundAtkType3;
								dataSet.boundForward = baseDataSet.boundForward;
								dataSet.boundSlow = baseDataSet.boundSlow;
								
								// characterObject component 추가
								dataSet.character.AddComponent<CharacterObject>();
								dataSet.characterObjectCpnt = dataSet.character.GetComponent<CharacterObject>();
								dataSet.characterObjectCpnt.characterDataSet = dataSet;
								
								// boundBody에 character 정보를 등록해준다.
								dataSet.attackedObjectCpnt = dataSet.boundBody.GetComponent<AttackedObject>();
								dataSet.attackedObjectCpnt.characterObject = dataSet.characterObjectCpnt;
								
								// effect에 관한 정보를 받아온다.
								GameObject effectCharacterEraseBody = Instantiate(ElhazData.characterModel.effect[999990] as GameObject) as GameObject;
								effectCharacterEraseBody.name = "DeadEffect";
								
								GameObject effectCharacterLevelUp = Instantiate(ElhazData.characterModel.effect[999991] as GameObject) as GameObject;
								effectCharacterLevelUp.name = "LevelUpEffect";
								
								// 합성 가능 연출
								GameObject effectSynergyActive = Instantiate(ElhazData.characterModel.effect[60001] as GameObject) as GameObject;
								effectSynergyActive.name = "SynergyActiveEffect";
								
								Function.AttachChild(dataSet.characterObject, effectCharacterEraseBody);
								Function.AttachChild(dataSet.groundDummy, effectCharacterLevelUp);
								Function.AttachChild(dataSet.groundDummy, effectSynergyActive);
								effectCharacterEraseBody.SetActive(false);
								effectCharacterLevelUp.SetActive(false);
								effectSynergyActive.SetActive(false);
								dataSet.deadEffect = effectCharacterEraseBody;
								dataSet.levelUpEffect = effectCharacterLevelUp;
								dataSet.synergyActiveEffect = effectSynergyActive;
								
								// Animation 설정
								yield return StartCoroutine(SetAnimation(animation, dataSet.character));
								yield return StartCoroutine(SetEffect(groundEffect, headEffect, bodyEffect, weaponLeftEffect, weaponRightEffect, shadowEffect, objEffect, projEffect, dataSet));
								
								// The finished instance, with its animations and effects set, is
								// stored in the pool.
								pool.PushObject(characterObj);
							}
							monsterPool.Add(monsterData.item_index, pool);
						}
					}
				}
			}
		}
	}
	
	public IEnumerator AnimationDelay(Dictionary<string, object> p)
	{
		yield break;
	}
	
	#region ElhazSpeed
	/// <summary>
	/// Animation 타입 캐릭터 애니메이션 스피드 조정
	/// </summary>
	private void SetAnimationSpeed(GameObject target, float speed)
	{
		if (null == target)
		{
			return;
		}
		
		// Every Animation on target and its active descendants gets the speed on each of its
		// states.
		Animation[] ani = target.GetComponentsInChildren<Animation>();
		for (int i = 0; i < ani.Length; ++i)
		{
			foreach(AnimationState animationListNode in  ani[i])
			{
				animationListNode.speed = speed;
			}
		}
	}
	
	/// <summary>
	/// Animator 타입 애니메이션 스피드 조정
	/// </summary>
	private void SetAnimatorSpeed(GameObject target, float speed)
	{
		if (null == target)
		{
			return;
		}
			
		// Animator speed scales all layers of each Animator found on target and its active
		// descendants.
		Animator[] ani = target.GetComponentsInChildren<Animator>();
		for( int i=0; i<ani.Length; ++i)
		{
			ani[i].speed = speed;
		}
	}

	/// <summary>
	/// 파티클 시스템 스피드 조정 (Effect에 붙어있음)
	/// </summary>
	private void SetParticleSystemSpeed(GameObject target, float speed)
	{
		if (null == target)
		{
			return;
		}
			
		// playbackSpeed is set per ParticleSystem found on target and its active descendants.
		ParticleSystem[] p = target.GetComponentsInChildren<ParticleSystem>();
		for( int i=0; i<p.Length; ++i)
		{
			p[i].playbackSpeed = speed;
		}
	}

	/// <summary>
	/// NGUI의 스프라이트 애니메이션에 속도 조절 (Effect에 붙어있음)
	/// </summary>
	private void SetNGUISpriteAnimationSpeed(GameObject target, float speed)
	{
		if (null == target)
		{
			return;
		}
			
		UISpriteAnimation[] p = target.GetComponentsInChildren<UISpriteAnimation>();
		for( int i=0; i<p.Length; ++i)
		{
			// framesPerSecond is an int, so the speed is truncated. Callers pass gameSpeed * 10,
			// so gameSpeed 1.5 gives 15 fps and 0.25 gives 2.
			p[i].framesPerSecond = (int)speed;
		}
	}
	
	/// <summary>
	/// 게임조작 Scene에 있는 모든 Animation을 갖고 있는 Object를 조작
	/// </summary>
	private void SetEventObjectAniSpeed()
	{
		// Re-applies gameSpeed to every object collected in eventObject through all four setters;
		// null entries are skipped by each setter's null check.
		for (int i = 0, max = eventObject.Count; i < max; ++i)
		{
			SetAnimatorSpeed(eventObject[i], ElhazData.gameSpeed);
			SetAnimationSpeed(eventObject[i], ElhazData.gameSpeed);
			SetParticleSystemSpeed(eventObject[i], ElhazData.gameSpeed);
			SetNGUISpriteAnimationSpeed(eventObject[i], ElhazData.gameSpeed * 10);
		}
	}
	
	/// <summary>
	/// 게임조작 Scene에 있는 모든 Animation을 갖고 있는 Object로 추가해주는 함수
	/// </summary>
	private void AddValueAndSetSpeed(GameObject value)
	{
		// The list only grows here, and each addition re-times every earlier entry as well.
		eventObject.Add(value);
		SetEventObjectAniSpeed();
	}
	#endregion
	
	private IEnumerator RewardEvent()
	{
		// Items from the adventure result are written into the inventory before the reward
		// overload runs.
		for (int i = 0; i < ElhazData.adventureProcess.item.Count; ++i)
		{
			ElhazData.inventory.SetInventoryData(ElhazData.adventureProcess.item[i]);
		}
		yield return StartCoroutine(RewardEvent(ElhazData.adventureProcess.reward));
	}
	
	public IEnumerator AnimationAdventureScene (Dictionary<string, object> p)
	{
		ClientManager.Instance.Log("Go를 누름       AnimationAdventureScene");
		yield break;
	}

	public IEnumerator AnimationAdventureStart (Dictionary<string, object> p)
	{
		ClientManager.Instance.Log("탐험시작        AnimationAdventureStart");
		// The scene coroutine is started without waiting, so this one ends in the same frame.
		StartCoroutine(AnimationAdventureScene(p));
		
		yield break;
	}
}
