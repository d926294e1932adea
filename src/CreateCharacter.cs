/*
 * Builds a character in the scene from a character set index. It reads the set's animation slots
 * by reflection and downloads the model package when it is not cached. It then instantiates the
 * model with a shadow, adds an HP gauge for battle targets, and renames animation clips to slot
 * names. When an effect pool is passed, it also copies dummy and bound references from the model's
 * own CharacterDataSet, mirrors pieces for forces 2, and loads and attaches per-slot effects.
 * Model and effect prefabs are cached in ElhazData.characterModel by index, so each package
 * downloads once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using Model;

public class CreateCharacter : MonoBehaviour
{
	/// <summary>
	/// Guards only the lazy creation in the Instance getter; no other member takes this lock.
	/// </summary>
	private static readonly object lockObject = new object();

	private static CreateCharacter instance = null;

	/// <summary>
	/// On first access this creates a new GameObject carrying the component, so no scene setup is
	/// needed; later calls return the same instance.
	/// </summary>
	public static CreateCharacter Instance
    {
        get
        {
            lock (lockObject)
            {
                if (null == instance)
                {
                	instance = new GameObject().AddComponent<CreateCharacter>();
                	instance.gameObject.name = "_CharacterCreater";
                }

                return instance;
            }
        }
    }

	/// <summary>
	/// Maps target slots to world anchors for GetTargetPosition, so Init must run before any
	/// character with a target other than NONE is created, or the lookup throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<TargetEnum, Transform> positionList = new Dictionary<TargetEnum, Transform>();

	/// <summary>
	/// Keeps the caller's dictionary by reference, so later changes the caller makes to it are seen
	/// here.
	/// </summary>
	public void Init(Dictionary<TargetEnum, Transform> positionList)
	{
		this.positionList = positionList;
	}

	/// <summary>
	/// Preview path: resolves the item's character set and builds it with target NONE and no effect
	/// pool, so no HP gauge, dummies or effects are wired.
	/// </summary>
	public IEnumerator CreateCharacterSet(int itemIndex, CharacterDataSet dataSet, GameObject parent)
	{
		int characterSetIndex = Cache.Item.GetData(itemIndex).character_set_index;
		yield return StartCoroutine(CreateCharacterSet(dataSet, characterSetIndex, TargetEnum.NONE, parent, null));
	}

	/// <summary>
	/// Nothing happens when setIndex is zero or less or is missing from the set table. The stages
	/// run in order (gather slot data, load model, instantiate, wire battle parts, rename clips,
	/// attach effects) because each stage uses objects made by the one before.
	/// </summary>
	public IEnumerator CreateCharacterSet(CharacterDataSet dataSet, int setIndex, TargetEnum target, GameObject parent, Hashtable objEffectPool)
	{
		if (setIndex > 0 && ElhazData.characterModel.characterSet.ContainsKey(setIndex))
		{
			CharacterSetData characterSetData = ElhazData.characterModel.characterSet[setIndex] as CharacterSetData;
			ClientManager.Instance.Log(characterSetData);
			int modelIndex = characterSetData.character_model_index;

			// Holds one entry per CharacterAnimEnum value; index z in every array is the slot
			// whose enum value is z, which SetAnimation and SetEffect rely on when they cast back.
			string[] animation = new string[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] groundEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] headEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] bodyEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] weaponLeftEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] weaponRightEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] shadowEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] objEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
			int[] projEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];

			for (int z = 0; z < animation.Length; z++)
			{
				Type type = characterSetData.GetType();
				// Slot z reads the property "animation" + (z + 1), so slot 0 comes from
				// animation1. The set data needs one such int property per enum value, or
				// GetProperty returns null and the GetValue call throws.
				PropertyInfo animationPinfo = type.GetProperty("animation" + (z + 1));
				int animIndex = (int)animationPinfo.GetValue(characterSetData, null);

				// Linear search over the cached animation rows; an unmatched index yields null and
				// leaves the slot empty.
				CharacterAnimationData aniData = Cache.CharacterAnimation.data.Find(data => data.character_animation_index.Equals(animIndex));

				if (aniData != null)
				{
					animation[z] = aniData.name;
				}
				else
				{
					// SetAnimation skips empty names, so this slot gets no renamed clip.
					animation[z] = string.Empty;
				}

				// Effect indices are gathered only for battle builds; without a pool the arrays
				// stay all zero and no effects load.
				if (objEffectPool != null)
				{
					if (aniData != null && aniData.ground_effect > 0)
					{
						groundEffect[z] = aniData.ground_effect;
					}
					else
					{
						groundEffect[z] = 0;
					}

					if (aniData != null && aniData.head_effect > 0)
					{
						headEffect[z] = aniData.head_effect;
					}
					else
					{
						headEffect[z] = 0;
					}

					if (aniData != null && aniData.body_effect > 0)
					{
						bodyEffect[z] = aniData.body_effect;
					}
					else
					{
						bodyEffect[z] = 0;
					}

					if (aniData != null && aniData.weapon_left_effect > 0)
					{
						weaponLeftEffect[z] = aniData.weapon_left_effect;
					}
					else
					{
						weaponLeftEffect[z] = 0;
					}

					if (aniData != null && aniData.weapon_right_effect > 0)
					{
						weaponRightEffect[z] = aniData.weapon_right_effect;
					}
					else
					{
						weaponRightEffect[z] = 0;
					}

					if (aniData != null && aniData.shadow_effect > 0)
					{
						shadowEffect[z] = aniData.shadow_effect;
					}
					else
					{
						shadowEffect[z] = 0;
					}

					if (aniData != null && aniData.obj_effect > 0)
					{
						objEffect[z] = aniData.obj_effect;
					}
					else
					{
						objEffect[z] = 0;
					}

					if (aniData != null && aniData.proj_effect > 0)
					{
						projEffect[z] = aniData.proj_effect;
					}
					else
					{
						projEffect[z] = 0;
					}
				}
			}

			// The model must be in the cache before CreateCharacterGameObject indexes it.
			yield return StartCoroutine(LoadModel(modelIndex));

			dataSet.characterObject = CreateCharacterGameObject(modelIndex, target, parent);
			dataSet.character = Function.FindChild(dataSet.characterObject, "Character");

			if (objEffectPool != null)
			{
				// The instantiated model carries its own CharacterDataSet with dummy and bound
				// references, which are copied onto the caller's dataSet below.
				CharacterDataSet baseDataSet = dataSet.character.GetComponent<CharacterDataSet>();

				// The HpGauge child exists only when target is not NONE, so a build with a pool
				// needs a real target.
				dataSet.characterHpGauge = Function.FindChild(dataSet.characterObject, "HpGauge").GetComponent<CharacterHpGauge>();
				dataSet.characterHpGauge.SetForces(dataSet);
				dataSet.characterHpGauge.level.text = dataSet.data.user_data.level.ToString();
				// Characters with forces 1 and a positive position register their level label;
				// Dictionary.Add throws if two such characters share a position.
				if (dataSet.data.forces == 1 && dataSet.data.position > 0)
				{
					levelLabelList.Add(dataSet.data.position, dataSet.characterHpGauge.level);
				}
				else if (dataSet.data.forces == 2)
				{
					// Mirrors the tag on x, so a scale of (1, 1, 1) becomes (-1, 1, 1), flipping
					// the gauge it holds.
					GameObject hpTag = Function.FindChild(dataSet.characterObject, "TAG");
					Vector3 scale = hpTag.transform.localScale;
					scale.x = -scale.x;
					hpTag.transform.localScale =  scale;
				}

				dataSet.groundDummy = baseDataSet.groundDummy;
				dataSet.headDummy = baseDataSet.headDummy;
				dataSet.centerDummy = baseDataSet.centerDummy;
				dataSet.weaponLeftDummy = baseDataSet.weaponLeftDummy;
				dataSet.weaponRightDummy = baseDataSet.weaponRightDummy;
				dataSet.shadowDummy = baseDataSet.shadowDummy;

				dataSet.skillCamera = baseDataSet.skillCamera;

				// Flips the effect dummies on x so that effects attached later in SetEffect appear
				// mirrored; the shadow dummy keeps its scale.
				if (dataSet.data.forces == 2)
				{
					Vector3 scale = new Vector3(-1, 1, 1);
					dataSet.groundDummy.transform.localScale = scale;
					dataSet.headDummy.transform.localScale = scale;
					dataSet.centerDummy.transform.localScale = scale;
					dataSet.weaponLeftDummy.transform.localScale = scale;
					dataSet.weaponRightDummy.transform.localScale = scale;
				}

				dataSet.boundBody = baseDataSet.boundBody;
				dataSet.boundAtkType1 = baseDataSet.boundAtkType1;
				dataSet.boundAtkType2 = baseDataSet.boundAtkType2;
				dataSet.boundAtkType3 = baseDataSet.boundAtkType3;
				dataSet.boundForward = baseDataSet.boundForward;
				dataSet.boundSlow = baseDataSet.boundSlow;

				// Links CharacterObject and the AttackedObject on boundBody back to this dataSet,
				// so hit handling can reach the character's data.
				dataSet.character.AddComponent<CharacterObject>();
				dataSet.characterObjectCpnt = dataSet.character.GetComponent<CharacterObject>();
				dataSet.characterObjectCpnt.characterDataSet = dataSet;
				dataSet.attackedObjectCpnt = dataSet.boundBody.GetComponent<AttackedObject>();
				dataSet.attackedObjectCpnt.characterObject = dataSet.characterObjectCpnt;

				// These three effects use fixed effect cache entries that must already be loaded,
				// since the indexer throws on a missing key. The erase effect goes under the root
				// and the other two under the ground dummy; all three start inactive.
				GameObject effectCharacterEraseBody = Instantiate(ElhazData.characterModel.effect[999990] as UnityEngine.Object) as GameObject;
				effectCharacterEraseBody.name = "DeadEffect";

				GameObject effectCharacterLevelUp = Instantiate(ElhazData.characterModel.effect[999991] as UnityEngine.Object) as GameObject;
				effectCharacterLevelUp.name = "LevelUpEffect";

				GameObject effectSynergyActive = Instantiate(ElhazData.characterModel.effect[60001] as UnityEngine.Object) as GameObject;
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
			}

			// Runs once the model exists, because it works on the Animation component of the
			// Character child.
			yield return StartCoroutine(SetAnimation(animation, dataSet.character));

			if (objEffectPool != null)
			{
				// Runs last because the effects attach to the dummies copied above.
				yield return StartCoroutine(SetEffect(groundEffect, headEffect, bodyEffect, weaponLeftEffect, weaponRightEffect, shadowEffect, objEffect, projEffect, dataSet, objEffectPool));
			}
		}
	}

	/// <summary>
	/// On a cache miss, downloads the package named "CharacterPackage_" plus the model name and
	/// stores it under the index; on a hit it finishes at once.
	/// </summary>
	private IEnumerator LoadModel(int modelIndex)
	{
		if (!ElhazData.characterModel.model.ContainsKey(modelIndex))
		{
			string modelName = "CharacterPackage_" + Cache.CharaterModel.GetData(modelIndex).name;
			yield return StartCoroutine(Download.Instance.LoadData(modelName));
			ElhazData.characterModel.model.Add(modelIndex, Download.Instance.GetData(modelName));
		}
	}

	/// <summary>
	/// Uses the same cache-or-download pattern for effects, with the "CharacterMotion_" prefix.
	/// </summary>
	private IEnumerator LoadEffect(int effectIndex)
	{
		if (!ElhazData.characterModel.effect.ContainsKey(effectIndex))
		{
			string effectName = "CharacterMotion_" + Cache.CharacterEffect.GetData(effectIndex).name;
			yield return StartCoroutine(Download.Instance.LoadData(effectName));
			ElhazData.characterModel.effect.Add(effectIndex, Download.Instance.GetData(effectName));
		}
	}

	/// <summary>
	/// Level labels of forces-1 characters keyed by position; CreateCharacterSet fills it.
	/// </summary>
	private Dictionary<int, UILabel> levelLabelList = new Dictionary<int, UILabel>();

	/// <summary>
	/// Makes an empty root named "Character" plus the numeric value of target, holding the model
	/// instance renamed "Character" so that later FindChild calls can locate it.
	/// </summary>
	private GameObject CreateCharacterGameObject(int modelIndex, TargetEnum target, GameObject parent)
	{
		GameObject characterObject = new GameObject();
		characterObject.name = "Character" + ((int)target);

		GameObject character = Instantiate(ElhazData.characterModel.model[modelIndex] as UnityEngine.Object) as GameObject;
		character.name = "Character";
		Function.AttachChild(characterObject, character);

		GameObject shadow = Instantiate(Resources.Load("Prefab/EtcObject/ShadowBattleObject")) as GameObject;
		shadow.name = "Shadow";
		shadow.transform.localEulerAngles = Vector3.zero;

		// The shadow first goes under the model's DUMMY_SHADOW; for NONE it is moved to the model
		// root below.
		Function.AttachChild(Function.FindChild(character, "DUMMY_SHADOW"), shadow);

		// Only battle targets get an HP gauge, parented under the model's TAG child.
		if (!target.Equals(TargetEnum.NONE))
		{
			GameObject hpGaugeObj = Instantiate(Resources.Load("Prefab/UI/UICharacterHpGauge")) as GameObject;
			hpGaugeObj.name = "HpGauge";

			GameObject playerTag = Function.FindChild(character, "TAG");

			Function.AttachChild(playerTag, hpGaugeObj);
		}
		else
		{
			// Preview characters get the shadow offset to (-4, -4, -4) and tilted, plus an
			// inactive synergy effect under DUMMY_GROUND when that dummy exists; effect 60001 must
			// already be cached.
			shadow.transform.localPosition = Vector3.one * -4f;
			shadow.transform.localEulerAngles = new Vector3(8f, 0f, -10f);

			Function.AttachChild(character, shadow, false);

			GameObject synergyEffectObj = Instantiate(ElhazData.characterModel.effect[60001] as GameObject) as GameObject;

			GameObject groundDummy = Function.FindChild(character, "DUMMY_GROUND");
			if (groundDummy != null)
			{
				Function.AttachChild(groundDummy, synergyEffectObj);
			}

			synergyEffectObj.SetActive(false);
			synergyEffectObj.name = "synergyEffectObj";
		}

		Function.AttachChild(parent, characterObject);

		// Only non-NONE targets are moved to their anchor's world position; preview models keep
		// the placement AttachChild gives them.
		if (!TargetEnum.NONE.Equals(target))
		{
			characterObject.transform.position = GetTargetPosition(target);
		}

		return characterObject;
	}

	private Vector3 GetTargetPosition(TargetEnum targetEnum)
	{
		return positionList[targetEnum].position;
	}

	// SET ROOM CHARACTER ANIMATION
	private IEnumerator SetAnimation(string[] animation, GameObject characterObject)
	{
		// Needs an Animation component on the model.
		Animation anim = characterObject.GetComponent<Animation>();

		for (int i = 0; i < animation.Length; i++)
		{
			string animName = animation[i];
			if (!animName.Equals(string.Empty))
			{

				// Each clip is added again under its slot's enum name and its data name is
				// removed, so playback can use CharacterAnimEnum names for any model.
				AnimationClip animClip = anim.GetClip(animName);
				anim.AddClip(animClip, ((CharacterAnimEnum)i).ToString());
				anim.RemoveClip(animName);
			}
		}

		// The component is off for one frame and then on again before cross-fading to Wait, which
		// needs a clip in the Wait slot.
		anim.enabled = false;
		yield return null;
		anim.enabled = true;
		anim.CrossFade(CharacterAnimEnum.Wait.ToString());
	}

	// SET CHARACTER EFFECT

	public IEnumerator SetEffect(int[] groundEffect, int[] headEffect, int[] bodyEffect, int[] weaponLeftEffect, int[] weaponRightEffect, int[] shadowEffect, int[] objEffect, int[] projEffect, CharacterDataSet dataSet, Hashtable objEffectPool)
	{
		// Each effect kind has its own loop over the slots. A positive index is downloaded if
		// needed, instantiated, named after its slot and kind, attached to the matching dummy,
		// stored in dataSet by slot and deactivated until it is played. Loads are awaited one at a
		// time, so the coroutine ends after every download.
		for (int i = 0; i < groundEffect.Length; i++)
		{
			if (groundEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(groundEffect[i]));

				// Skips the slot if loading left no cache entry.
				if (ElhazData.characterModel.effect.ContainsKey(groundEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[groundEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i).ToString() + "GroundEffect";
					Function.AttachChild(dataSet.groundDummy, effectObj);
					// Dictionary.Add throws if this dataSet already has a ground effect for the
					// slot, so each dataSet is filled once.
					dataSet.groundEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}

		for (int i = 0; i < headEffect.Length; i++)
		{
			if (headEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(headEffect[i]));

				if (ElhazData.characterModel.effect.ContainsKey(headEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[headEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i).ToString() + "HeadEffect";
					Function.AttachChild(dataSet.headDummy, effectObj);
					dataSet.headEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}

		for (int i = 0; i < bodyEffect.Length; i++)
		{
			if (bodyEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(bodyEffect[i]));

				if (ElhazData.characterModel.effect.ContainsKey(bodyEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[bodyEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i).ToString() + "BodyEffect";
					Function.AttachChild(dataSet.centerDummy, effectObj);
					dataSet.bodyEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}

		for (int i = 0; i < weaponLeftEffect.Length; i++)
		{
			if (weaponLeftEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(weaponLeftEffect[i]));

				if (ElhazData.characterModel.effect.ContainsKey(weaponLeftEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[weaponLeftEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i).ToString() + "WeaponLeftEffect";
					Function.AttachChild(dataSet.weaponLeftDummy, effectObj);
					dataSet.weaponLeftEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}

		for (int i = 0; i < weaponRightEffect.Length; i++)
		{
			if (weaponRightEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(weaponRightEffect[i]));

				if (ElhazData.characterModel.effect.ContainsKey(weaponRightEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[weaponRightEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i).ToString() + "WeaponRightEffect";
					Function.AttachChild(dataSet.weaponRightDummy, effectObj);
					dataSet.weaponRightEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}

		for (int i = 0; i < shadowEffect.Length; i++)
		{
			if (shadowEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(shadowEffect[i]));

				if (ElhazData.characterModel.effect.ContainsKey(shadowEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[shadowEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i).ToString() + "ShadowEffect";
					Function.AttachChild(dataSet.shadowDummy, effectObj);
					dataSet.shadowEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}

		for (int i = 0; i < objEffect.Length; i++)
		{
			if (objEffect[i] > 0)
			{
				// Object effects are not instantiated per character. One pool of 10 per effect
				// index is shared through objEffectPool, and dataSet keeps only the index. The
				// effect is downloaded if needed before its pool is created.
				yield return StartCoroutine(LoadEffect(objEffect[i]));

				if (!objEffectPool.ContainsKey(objEffect[i]))
				{
					if (ElhazData.characterModel.effect.ContainsKey(objEffect[i]))
					{
						ObjectPool effectPool = new ObjectPool((short)10, ElhazData.characterModel.effect[objEffect[i]] as UnityEngine.Object);

						objEffectPool.Add(objEffect[i], effectPool);
					}
				}

				dataSet.objEffect.Add((CharacterAnimEnum)i, objEffect[i]);
			}
		}

		for (int i = 0; i < projEffect.Length; i++)
		{
			if (projEffect[i] > 0)
			{
				yield return StartCoroutine(LoadEffect(projEffect[i]));

				if (ElhazData.characterModel.effect.ContainsKey(projEffect[i]))
				{
					GameObject effectObj = Instantiate(ElhazData.characterModel.effect[projEffect[i]] as GameObject) as GameObject;
					effectObj.name = ((CharacterAnimEnum)i).ToString() + "ProjEffect";
					// Projectile effects hang on the Character model itself rather than on a
					// dummy.
					Function.AttachChild(dataSet.character, effectObj);
					dataSet.projEffect.Add((CharacterAnimEnum)i, effectObj);
					effectObj.SetActive(false);
				}
			}
		}
	}
}
