/*
 * Builds every character set described in the XML data sheets into the scene, one clone per set,
 * all placed under parentObj. Start reads four sheets in a fixed order. Model prefabs, effect
 * prefabs and animation clips go into shared lookup tables in ElhazData.characterModel and
 * Cache.CharacterAnimation, and the set sheet then keeps only rows whose model loaded. Each kept
 * set is built in turn by CreateCharacterSet, which works out per-animation clip and effect
 * indices, clones the model and wires its dummy and collider children into a CharacterDataSet. It
 * then runs SetEffect and SetAnimation on that clone. The per-animation arrays are indexed by
 * position in CharacterAnimEnum throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using UnityEngine;

/// <summary>
/// Create character tool.
/// 모든 캐릭터를 한 씬에 찍어내는 클래스
/// </summary>
public class CreateCharacterTool : MonoBehaviour
{
    /// <summary>
    /// Scene object that every created character is attached under; Start passes it to
    /// CreateCharacterSet for each set.
    /// </summary>
    public GameObject parentObj;

    private GameObject shadow;
    private GameObject hpGauge;

    /// <summary>
    /// 데이터 시트 세팅
    /// </summary>
    private IEnumerator Start()
    {
        // Loaded by a full path through the project Assets folder, while the gauge on the next
        // line uses Resources.Load with a path relative to a Resources folder.
        shadow = (GameObject)Resources.LoadAssetAtPath("Assets/_Renewal/Resources/Prefab/EtcObject/ShadowBattleObject.Prefab", typeof(GameObject));
        hpGauge = (GameObject)Resources.Load("Prefab/UI/UICharacterHpGauge");

        // Sheets are read from disk under the project's data path, not through Resources; one
        // XmlDocument is reused, and each Load replaces the previous sheet.
        string xmlUrl = Application.dataPath + "/_Renewal/Resources_AssetBundle/Xml/";
        XmlDocument doc = new XmlDocument();

        #region CharacterModel
        // Sheet order matters: models must be loaded before the set pass filters on them, and
        // animation rows must be cached before CreateCharacterSet searches them.
        doc.Load(xmlUrl + "/CharacterModel.xml");
        // Each Elhaz/data row is one record; a missing required attribute makes the indexer return
        // null so .InnerText throws, and a non-numeric value makes int.Parse throw, either of
        // which stops this coroutine.
        foreach (XmlNode node in doc.SelectNodes("Elhaz/data"))
        {
            int index = int.Parse(node.Attributes["character_model_index"].InnerText);
            string name = node.Attributes["name"].InnerText;

            GameObject obj = (GameObject)Resources.LoadAssetAtPath("Assets/_Renewal/Resources_AssetBundle/Prefab/Character/" + name + ".Prefab", typeof(GameObject));

            // Rows whose prefab is not found are skipped silently, so the model table holds only
            // prefabs that loaded.
            if (null != obj)
            {
                ElhazData.characterModel.model.Add(index, obj);
            }
        }
        #endregion

        #region CharacterEffect
        // Effect indices stored here are the ones the animation sheet's effect attributes refer to
        // and SetEffect looks up.
        doc.Load(xmlUrl + "/CharacterEffect.xml");
        foreach (XmlNode node in doc.SelectNodes("Elhaz/data"))
        {
            int index = int.Parse(node.Attributes["character_effect_index"].InnerText);
            int attachParts = int.Parse(node.Attributes["attach_parts"].InnerText);
            string name = node.Attributes["name"].InnerText;

            GameObject obj = (GameObject)Resources.LoadAssetAtPath("Assets/_Renewal/Resources_AssetBundle/Prefab/Effect/Character/" + name + ".Prefab", typeof(GameObject));
            // Falls back to the CharacterMotion folder when the prefab is not in the Character
            // effect folder; if neither has it, the row is dropped.
            if (null == obj) obj = (GameObject)Resources.LoadAssetAtPath("Assets/_Renewal/Resources_AssetBundle/Prefab/Effect/CharacterMotion/" + name + ".Prefab", typeof(GameObject));

            if (null != obj)
            {
                ElhazData.characterModel.effect.Add(index, obj);
            }
        }
        #endregion

        #region CharacterAnimation
        doc.Load(xmlUrl + "/CharacterAnimation.xml");
        foreach (XmlNode node in doc.SelectNodes("Elhaz/data"))
        {
            int index = int.Parse(node.Attributes["character_animation_index"].InnerText);
            string name = node.Attributes["name"].InnerText;

            AnimationClip aniClip = (AnimationClip)Resources.LoadAssetAtPath("Assets/_Renewal/Resources_AssetBundle/Animation/Character/" + name + ".anim", typeof(AnimationClip));

            // Row data and clip are stored together only when the clip loads, so every cached
            // CharacterAnimationData index also has a clip in the animation table.
            if (null != aniClip)
            {
                Model.CharacterAnimationData data = new Model.CharacterAnimationData();

                data.character_animation_index = index;

                // Effect attributes are optional; an absent one leaves that field at the value a
                // new CharacterAnimationData already holds.
                if (null != node.Attributes["damage_rate"])
                    data.damage_rate = node.Attributes["damage_rate"].InnerText;

                if (null != node.Attributes["ground_effect"])
                    data.ground_effect = int.Parse(node.Attributes["ground_effect"].InnerText);

                if (null != node.Attributes["head_effect"])
                    data.head_effect = int.Parse(node.Attributes["head_effect"].InnerText);

                if (null != node.Attributes["body_effect"])
                    data.body_effect = int.Parse(node.Attributes["body_effect"].InnerText);

                if (null != node.Attributes["weapon_left_effect"])
                    data.weapon_left_effect = int.Parse(node.Attributes["weapon_left_effect"].InnerText);

                if (null != node.Attributes["weapon_right_effect"])
                    data.weapon_right_effect = int.Parse(node.Attributes["weapon_right_effect"].InnerText);

                if (null != node.Attributes["obj_effect"])
                    data.obj_effect = int.Parse(node.Attributes["obj_effect"].InnerText);

                if (null != node.Attributes["proj_effect"])
                    data.proj_effect = int.Parse(node.Attributes["proj_effect"].InnerText);

                // This cached row is what CreateCharacterSet later searches by
                // character_animation_index to find each slot's effects.
                Cache.CharacterAnimation.data.Add(data);
                ElhazData.characterModel.animation.Add(index, aniClip);
            }
        }
        #endregion

        #region CharacterSet
        doc.Load(xmlUrl + "/CharacterSet.xml");
        foreach (XmlNode node in doc.SelectNodes("Elhaz/data"))
        {
            int modelIndex = int.Parse(node.Attributes["character_model_index"].InnerText);
            // Sets whose model did not load are skipped, which lets CreateCharacterGameObject
            // index the model table with this set's model index.
            if (ElhazData.characterModel.model.ContainsKey(modelIndex))
            {
                int index = int.Parse(node.Attributes["character_set_index"].InnerText);
                string name = node.Attributes["name"].InnerText;

                Model.CharacterSetData data = new Model.CharacterSetData();

                data.name = node.Attributes["name"].InnerText;
                data.character_model_index = modelIndex;
                data.motion = int.Parse(node.Attributes["motion"].InnerText);

                // All fifteen animation slots are required attributes; a value of 0 or below marks
                // an empty slot, which SetAnimation skips.
                data.animation1 = int.Parse(node.Attributes["animation1"].InnerText);
                data.animation2 = int.Parse(node.Attributes["animation2"].InnerText);
                data.animation3 = int.Parse(node.Attributes["animation3"].InnerText);
                data.animation4 = int.Parse(node.Attributes["animation4"].InnerText);
                data.animation5 = int.Parse(node.Attributes["animation5"].InnerText);
                data.animation6 = int.Parse(node.Attributes["animation6"].InnerText);
                data.animation7 = int.Parse(node.Attributes["animation7"].InnerText);
                data.animation8 = int.Parse(node.Attributes["animation8"].InnerText);
                data.animation9 = int.Parse(node.Attributes["animation9"].InnerText);
                data.animation10 = int.Parse(node.Attributes["animation10"].InnerText);
                data.animation11 = int.Parse(node.Attributes["animation11"].InnerText);
                data.animation12 = int.Parse(node.Attributes["animation12"].InnerText);
                data.animation13 = int.Parse(node.Attributes["animation13"].InnerText);
                data.animation14 = int.Parse(node.Attributes["animation14"].InnerText);
                data.animation15 = int.Parse(node.Attributes["animation15"].InnerText);

                ElhazData.characterModel.characterSet.Add(index, data);
            }
        }

        // Sets are built one at a time: each yield waits for CreateCharacterSet, including its
        // effect and animation steps, to finish before the next key starts.
        foreach (int setIndex in ElhazData.characterModel.characterSet.Keys)
        {
            yield return StartCoroutine(CreateCharacterSet(setIndex, parentObj));
        }
        #endregion

        yield return null;
    }

    /// <summary>
    /// 캐릭터 생성
    /// </summary>
    /// <returns>The character set.</returns>
    /// <param name="setIndex">Set index.</param>
    /// <param name="parent">Parent.</param>
    private IEnumerator CreateCharacterSet(int setIndex, GameObject parent)
    {
        // A non-positive or unknown set index produces nothing, and the coroutine ends at once.
        if (0 < setIndex && ElhazData.characterModel.characterSet.ContainsKey(setIndex))
        {
            Model.CharacterSetData characterSetData = ElhazData.characterModel.characterSet[setIndex] as Model.CharacterSetData;

            int modelIndex = characterSetData.character_model_index;
            // All nine arrays have one slot per CharacterAnimEnum name, so slot i refers to the
            // same animation kind across clips and every effect kind.
            int[] animation = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];

            int[] groundEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
            int[] headEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
            int[] bodyEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
            int[] weaponLeftEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
            int[] weaponRightEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
            int[] shadowEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
            int[] objEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];
            int[] projEffect = new int[Enum.GetNames(typeof(CharacterAnimEnum)).Length];

            #region AnimationData
            // Slot i is read by reflection from property animation{i+1}, so CharacterSetData needs
            // a readable int property animation1..animationN, N being the enum's name count; an
            // absent one makes GetProperty return null and GetValue below throw.
            for (int i = 0; i < animation.Length; i++)
            {
                Type type = characterSetData.GetType();
                PropertyInfo animationPinfo = type.GetProperty("animation" + (i + 1));

                animation[i] = (int)animationPinfo.GetValue(characterSetData, null);

                // Finds the cached row for this slot's animation index; for example, if animation3
                // is 501 and row 501 has ground_effect 12, then groundEffect[2] becomes 12.
                Model.CharacterAnimationData aniData = Cache.CharacterAnimation.data.Find(delegate(Model.CharacterAnimationData data)
                                                                                          {
                    return data.character_animation_index.Equals(animation[i]);
                });

                // Each effect slot falls back to 0, meaning no effect, when no row matched or the
                // row's effect index is not positive; SetEffect skips zeros.
                if (null != aniData && aniData.ground_effect > 0)
                {
                    groundEffect[i] = aniData.ground_effect;
                }
                else
                {
                    groundEffect[i] = 0;
                }

                if (null != aniData && aniData.head_effect > 0)
                {
                    headEffect[i] = aniData.head_effect;
                }
                else
                {
                    headEffect[i] = 0;
                }

                if (null != aniData && aniData.body_effect > 0)
                {
                    bodyEffect[i] = aniData.body_effect;
                }
                else
                {
                    bodyEffect[i] = 0;
                }

                if (null != aniData && aniData.weapon_left_effect > 0)
                {
                    weaponLeftEffect[i] = aniData.weapon_left_effect;
                }
                else
                {
                    weaponLeftEffect[i] = 0;
                }

                if (null != aniData && aniData.weapon_right_effect > 0)
                {
                    weaponRightEffect[i] = aniData.weapon_right_effect;
                }
                else
                {
                    weaponRightEffect[i] = 0;
                }

                if (null != aniData && aniData.shadow_effect > 0)
                {
                    shadowEffect[i] = aniData.shadow_effect;
                }
                else
                {
                    shadowEffect[i] = 0;
                }

                if (null != aniData && aniData.obj_effect > 0)
                {
                    objEffect[i] = aniData.obj_effect;
                }
                else
                {
                    objEffect[i] = 0;
                }

                if (null != aniData && aniData.proj_effect > 0)
                {
                    projEffect[i] = aniData.proj_effect;
                }
                else
                {
                    projEffect[i] = 0;
                }
            }
            #endregion

            // The clone is made before the lookups below, which search the new clone's hierarchy.
            GameObject characterObject = CreateCharacterGameObject(modelIndex, parent);
            CharacterDataSet dataSet = characterObject.AddComponent<CharacterDataSet>();
            dataSet.characterObject = characterObject;
            // character and characterObject refer to the same clone; the rest of this method uses
            // character.
            dataSet.character = dataSet.characterObject;

            // These dummy children are the attach points SetEffect parents effects to, so their
            // names must match the prefab's child names exactly.
            dataSet.groundDummy = Function.FindChild(dataSet.character, "DUMMY_GROUND");
            dataSet.headDummy = Function.FindChild(dataSet.character, "DUMMY_HEAD");
            dataSet.centerDummy = Function.FindChild(dataSet.character, "DUMMY_CENTER");
            dataSet.weaponLeftDummy = Function.FindChild(dataSet.character, "DUMMY_WL");
            dataSet.weaponRightDummy = Function.FindChild(dataSet.character, "DUMMY_WR");
            dataSet.shadowDummy = Function.FindChild(dataSet.character, "DUMMY_SHADOW");
            dataSet.skillCamera = Function.FindChild(dataSet.character, "SkillCamera");

            // GetComponent is called directly on each lookup result, so the prefab is expected to
            // contain every BOUND_ child with the collider type stated here.
            dataSet.boundBody = Function.FindChild(dataSet.character, "BOUND_BODY").GetComponent<CapsuleCollider>();
            dataSet.boundAtkType1 = Function.FindChild(dataSet.character, "BOUND_ATK_TYPE1").GetComponent<SphereCollider>();
            dataSet.boundAtkType2 = Function.FindChild(dataSet.character, "BOUND_ATK_TYPE2").GetComponent<SphereCollider>();
            dataSet.boundAtkType3 = Function.FindChild(dataSet.character, "BOUND_ATK_TYPE3").GetComponent<SphereCollider>();
            dataSet.boundForward = Function.FindChild(dataSet.character, "BOUND_FORWARD").GetComponent<SphereCollider>();
            dataSet.boundSlow = Function.FindChild(dataSet.character, "BOUND_SLOW").GetComponent<SphereCollider>();

            // Effects are attached to the dummies found above before clips are set, and both steps
            // finish before this set is done.
            yield return StartCoroutine(SetEffect(groundEffect, headEffect, bodyEffect, weaponLeftEffect, weaponRightEffect, shadowEffect, objEffect, projEffect, dataSet));
            yield return StartCoroutine(SetAnimation(animation, dataSet.character));
        }
        yield break;
    }

    /// <summary>
    /// 모델 생성
    /// </summary>
    /// <returns>The battle set object.</returns>
    /// <param name="modelIndex">Model index.</param>
    /// <param name="parent">Parent.</param>
    private GameObject CreateCharacterGameObject(int modelIndex, GameObject parent)
    {
        // The model index is always present here because the set pass kept only sets whose model
        // loaded.
        GameObject obj = Instantiate(ElhazData.characterModel.model[modelIndex] as UnityEngine.Object) as GameObject;
        // Unity adds the 7-character suffix "(Clone)" to instantiated names, so for example
        // Knight(Clone) becomes Knight.
        obj.name = obj.name.Substring(0, obj.name.Length - 7); //파일명 분할하여 나타냄

        Function.AttachChild(parent, obj, false);
        return obj;
    }

    /// <summary>
    /// 애니메이션 세팅
    /// </summary>
    /// <returns>The animation.</returns>
    /// <param name="animation">Animation.</param>
    /// <param name="characterObject">Character object.</param>
    private IEnumerator SetAnimation(int[] animation, GameObject characterObject)
    {
        // The model prefab must carry an Animation component; its existing clips are cleared so
        // that only this set's clips remain.
        Animation anim = characterObject.GetComponent<Animation>();
        if (0 < anim.GetClipCount())
        {
            List<string> clipNames = new List<string>();
            // Names are collected first because removing clips while enumerating the Animation's
            // states would change the collection being iterated.
            foreach (AnimationState animState in anim)
            {
                clipNames.Add(animState.name);
            }
            foreach (string clipName in clipNames)
            {
                anim.RemoveClip(clipName);
            }
        }

        for (int i = 0; i < animation.Length; i++)
        {
            int animIndex = animation[i];
            // Empty slots (0 or below) are skipped; a positive index is read directly from the
            // animation table, which holds only clips that loaded.
            if (0 < animIndex)
            {
                AnimationClip animClip = (AnimationClip)ElhazData.characterModel.animation[animIndex];
                if (animClip != null)
                    anim.AddClip(animClip, animClip.name);
            }
        }

        anim.enabled = false;
        anim.enabled = true;

        yield break;
    }

    /// <summary>
    /// 이펙트 세팅
    /// </summary>
    /// <returns>The effect.</returns>
    /// <param name="groundEffect">Ground effect.</param>
    /// <param name="headEffect">Head effect.</param>
    /// <param name="bodyEffect">Body effect.</param>
    /// <param name="weaponLeftEffect">Weapon left effect.</param>
    /// <param name="weaponRightEffect">Weapon right effect.</param>
    /// <param name="shadowEffect">Shadow effect.</param>
    /// <param name="objEffect">Object effect.</param>
    /// <param name="projEffect">Proj effect.</param>
    /// <param name="dataSet">Data set.</param>
    public IEnumerator SetEffect(int[] groundEffect, int[] headEffect, int[] bodyEffect, int[] weaponLeftEffect, int[] weaponRightEffect, int[] shadowEffect, int[] objEffect, int[] projEffect, CharacterDataSet dataSet)
    {
        // Each of the eight passes follows one pattern: it skips empty or unknown effect indices,
        // clones the prefab, names it after the slot plus a kind suffix, parents it to that kind's
        // attach point, records it in the matching table by enum value, and hides it.
        for (int i = 0; i < groundEffect.Length; i++)
        {
            if (0 < groundEffect[i] && ElhazData.characterModel.effect.ContainsKey(groundEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[groundEffect[i]]) as GameObject;
                // Casting the slot back to CharacterAnimEnum assumes the enum's values run from 0
                // to N-1 in order, matching arrays sized from GetNames; a slot whose value prints
                // as Attack would be named AttackGroundEffect.
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "GroundEffect";
                Function.AttachChild(dataSet.groundDummy, effectObj);
                // Each slot is visited once per pass, so no enum key is added twice to one table
                // for a single character.
                dataSet.groundEffect.Add((CharacterAnimEnum)i, effectObj);
                // Deactivated after parenting, so every effect starts hidden under its attach
                // point.
                effectObj.SetActive(false);
            }
        }

        for (int i = 0; i < headEffect.Length; i++)
        {
            if (0 < headEffect[i] && ElhazData.characterModel.effect.ContainsKey(headEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[headEffect[i]]) as GameObject;
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "HeadEffect";
                Function.AttachChild(dataSet.headDummy, effectObj);
                dataSet.headEffect.Add((CharacterAnimEnum)i, effectObj);
                effectObj.SetActive(false);
            }
        }

        for (int i = 0; i < bodyEffect.Length; i++)
        {
            if (0 < bodyEffect[i] && ElhazData.characterModel.effect.ContainsKey(bodyEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[bodyEffect[i]]) as GameObject;
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "BodyEffect";
                // Body effects are attached to the center dummy; there is no separate body dummy.
                Function.AttachChild(dataSet.centerDummy, effectObj);
                dataSet.bodyEffect.Add((CharacterAnimEnum)i, effectObj);
                effectObj.SetActive(false);
            }
        }

        for (int i = 0; i < weaponLeftEffect.Length; i++)
        {
            if (0 < weaponLeftEffect[i] && ElhazData.characterModel.effect.ContainsKey(weaponLeftEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[weaponLeftEffect[i]]) as GameObject;
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "WeaponLeftEffect";
                Function.AttachChild(dataSet.weaponLeftDummy, effectObj);
                dataSet.weaponLeftEffect.Add((CharacterAnimEnum)i, effectObj);
                effectObj.SetActive(false);
            }
        }

        for (int i = 0; i < weaponRightEffect.Length; i++)
        {
            if (0 < weaponRightEffect[i] && ElhazData.characterModel.effect.ContainsKey(weaponRightEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[weaponRightEffect[i]]) as GameObject;
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "WeaponRightEffect";
                Function.AttachChild(dataSet.weaponRightDummy, effectObj);
                dataSet.weaponRightEffect.Add((CharacterAnimEnum)i, effectObj);
                effectObj.SetActive(false);
            }
        }

        for (int i = 0; i < shadowEffect.Length; i++)
        {
            if (0 < shadowEffect[i] && ElhazData.characterModel.effect.ContainsKey(shadowEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[shadowEffect[i]]) as GameObject;
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "ShadowEffect";
                // Shadow effects use the shadow dummy, which is separate from the ground dummy.
                Function.AttachChild(dataSet.shadowDummy, effectObj);
                dataSet.shadowEffect.Add((CharacterAnimEnum)i, effectObj);
                effectObj.SetActive(false);
            }
        }

        for (int i = 0; i < objEffect.Length; i++)
        {
            if (0 < objEffect[i] && ElhazData.characterModel.effect.ContainsKey(objEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[objEffect[i]]) as GameObject;
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "ObjEffect";
                // Object effects share the ground dummy with ground effects, but they are kept in
                // their own objEffect table.
                Function.AttachChild(dataSet.groundDummy, effectObj);
                dataSet.objEffect.Add((CharacterAnimEnum)i, effectObj);
                effectObj.SetActive(false);
            }
        }

        for (int i = 0; i < projEffect.Length; i++)
        {
            if (0 < projEffect[i] && ElhazData.characterModel.effect.ContainsKey(projEffect[i]))
            {
                GameObject effectObj = Instantiate((GameObject)ElhazData.characterModel.effect[projEffect[i]]) as GameObject;
                effectObj.name = ((CharacterAnimEnum)i).ToString() + "ProjEffect";
                // Projectile effects are parented to the character root rather than to a dummy.
                Function.AttachChild(dataSet.character, effectObj);
                dataSet.projEffect.Add((CharacterAnimEnum)i, effectObj);
                effectObj.SetActive(false);
            }
        }

        yield break;
    }
}
