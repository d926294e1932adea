/*
 * Plays the visual side of battles and adventure events as coroutines. Each battle handler takes a
 * dictionary and converts its entries "p1" to "p4" into integers and enum values. It then spawns,
 * moves, times and destroys effect objects, HP bars, buff icons and camera moves. Waits add
 * Time.deltaTime scaled by ElhazData.gameSpeed, so a higher game speed shortens them. Live effects
 * are kept in effectList so AllObjectSpeedChage can retime them. Scenario and item-use requests go
 * through ClientManager.Instance.http, and the adventure sequences chain the per-event animation
 * coroutines, running movement and hold animations alongside the awaited ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding.Serialization.JsonFx;
using Packet2;

public partial class AdventureManager : MonoBehaviour
{
    IEnumerator BattleAbilityEffect(TargetEnum casterIndex, TargetEnum[] targetIndex, int abilityLevelIndex, int categoryIndex, bool
        isCritical, bool[] isBlock, int[] factor, int[] maxHealth, int[] currentHealth)
    {
        yield break;
    }

    IEnumerator BattleAbilityEffectProcess(TargetEnum casterIndex, TargetEnum targetIndex, int abilityLevelIndex, Model.AbilityCharacterEffectData 
        effectData, int delayFrame, bool isCritical, bool isBlock, int factor, int maxHealth, int currentHealth)
    {
        yield break;
    }

    IEnumerator BattleEffect(Dictionary<string, object> p)
    {
        // p1 is the target slot, p2 the attacker slot, p3 the key into
        // ElhazData.characterModel.effect and p4 a delay in milliseconds; a missing dictionary key
        // throws before anything is spawned.
        TargetEnum targetIndex = (TargetEnum)System.Convert.ToInt32(p["p1"]);
        TargetEnum attackerIndex = (TargetEnum)System.Convert.ToInt32(p["p2"]);
        int effectIndex = System.Convert.ToInt32(p["p3"]);
        int timing = System.Convert.ToInt32(p["p4"]);

        // If either slot is NONE, nothing is looked up or spawned.
        if (TargetEnum.NONE == targetIndex || TargetEnum.NONE == attackerIndex)
        {
            yield break;
        }

        // Milliseconds to seconds: a timing of 500 gives 0.5, and at gameSpeed 2 the loop below
        // ends after about 0.25 real seconds because each frame adds twice its deltaTime.
        float waitSeconds = (float)timing / 1000;
        float rateTime = 0;

        // The compound assignment advances rateTime before the comparison, so a zero or negative
        // timing ends the wait at the first check without yielding a frame.
        while (waitSeconds > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
        {
            yield return null;
        }

        GameObject character = ((CharacterDataSet)characterDataSet[targetIndex]).character;

        // An effect key not present in characterModel.effect ends the coroutine without spawning
        // anything.
        if (ElhazData.characterModel.effect.ContainsKey(effectIndex))
        {
            GameObject popEffect = Instantiate((Object)ElhazData.characterModel.effect[effectIndex]) as GameObject;
            
            // Projectile effects are parented to shotEffects and flown from attacker to target.
            // All other types attach to the target character and live for one Animator state
            // length.
            if ((int)ElhazData.characterEffectType[effectIndex] == (int)EffectTypeEnum.PROJECTILE)
            {
                Function.AttachChild(shotEffects, popEffect, false);
                effectList.Add(popEffect);

                GameObject attackerCharacter = ((CharacterDataSet)characterDataSet[attackerIndex]).character;
                Vector3 attackerPos = attackerCharacter.transform.position;

                GameObject targetCharacter = ((CharacterDataSet)characterDataSet[targetIndex]).character;
                Vector3 targetPos = targetCharacter.transform.position;

                // Both positions are captured once, so the projectile flies to where the target
                // stood at launch even if the target moves during the flight.
                Vector3 direction = (targetPos - attackerPos).normalized;
                float distance = Vector3.Distance(attackerPos, targetPos);
                float speed = 0;

                // speed is the distance covered so far, and each frame adds distance * deltaTime *
                // gameSpeed / projectileReachTime, so the flight takes projectileReachTime game
                // seconds at any distance. Example: distance 4, reach time 0.5, gameSpeed 1 and
                // deltaTime 0.1 add 0.8 per frame and arrive in 5 frames. The clamp lands speed
                // exactly on distance so this exact float comparison ends, and a zero distance
                // skips the loop.
                while (distance != speed)
                {
                    speed += distance * Time.deltaTime * ElhazData.gameSpeed * (1 / projectileReachTime);
                    speed = Mathf.Clamp(speed, 0, distance);

                    popEffect.transform.position = attackerPos + (direction * speed);
                    yield return null;
                }

                // Removing the projectile from effectList before Destroy means a later
                // AllObjectSpeedChage does not visit it.
                effectList.Remove(popEffect);
                Destroy(popEffect);
                yield break;
            }

            // Copying the character's layer onto the whole effect hierarchy lets cameras that
            // filter by layer render the effect together with the character it is attached to.
            if (character.layer != popEffect.layer)
            {
                SetLayerRecursively(popEffect, character.layer);
            }

            Function.AttachChild(character, popEffect, false);
            effectList.Add(popEffect);

            Animator anim = popEffect.GetComponent<Animator>();

            waitSeconds = 0;
            rateTime = 0;

            // Polls each frame until the first Animator layer reports a positive state length,
            // because a freshly spawned effect can report 0 before it has been evaluated.
            while (0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length))
            {
                yield return null;
            }

            // Then waits that length in game-scaled time: a 1.2 s state at gameSpeed 1.5 lasts
            // about 0.8 real seconds.
            while (waitSeconds > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
            {
                yield return null;
            }

            effectList.Remove(popEffect);
            Destroy(popEffect);
        }
    }

    IEnumerator BattleTurn(Dictionary<string, object> p)
    {
        yield break;
    }

    IEnumerator BattleCharacterBeginOffense(Dictionary<string, object> p)
    {
        TargetEnum targetIndex = (TargetEnum)System.Convert.ToInt32(p["p1"]);
        GameObject character = ((CharacterDataSet)characterDataSet[targetIndex]).character;

        // One turn mark is shared by all characters. It is created on first use, or again after it
        // has been destroyed, since a destroyed Unity object tests false, and is then moved to
        // each new attacker.
        if (!battleCharacterTurnMark)
        {
            battleCharacterTurnMark = Instantiate(turnMark) as GameObject;
        }

        Function.AttachChild(character, battleCharacterTurnMark, false);
        // Local position is reset after reparenting so the mark sits at the character's origin.
        battleCharacterTurnMark.transform.localPosition = Vector3.zero;
        battleCharacterTurnMark.SetActive(true);

        yield break;
    }

    IEnumerator BattleCharacterBeginDefense(Dictionary<string, object> p)
    {
        TargetEnum targetIndex = (TargetEnum)System.Convert.ToInt32(p["p1"]);

        yield break;
    }

    IEnumerator BattleCharacterBeginSynergy(Dictionary<string, object> p)
    {
        TargetEnum targetIndex = (TargetEnum)System.Convert.ToInt32(p["p1"]);
        CharacterDataSet dataSet = characterDataSet[targetIndex] as CharacterDataSet;
        CharacterData character = dataSet.data;

        // Characters without a card slot get no highlight, and the coroutine ends at once.
        if (null != dataSet.cardSlot)
        {
            GameObject thumbnailObj = dataSet.cardSlot.gameObject;

            GameObject battleDeckSeletionEffect = Instantiate(effectBattleDeckSelection) as GameObject;
            Function.AttachChild(thumbnailObj, battleDeckSeletionEffect);

            ClientManager.Instance.Log(((int)character.forces).ToString());

            UISpriteAnimation spAni = battleDeckSeletionEffect.GetComponentInChildren<UISpriteAnimation>();

            // The wait is the sprite animation's frame rate divided by 10, so 20 fps gives 2
            // seconds. It uses unscaled Time.deltaTime, so game speed does not shorten it.
            float waitSeconds = spAni.framesPerSecond / 10f;
            float rateTime = 0;

            while (waitSeconds > (rateTime += Time.deltaTime))
            {
                yield return null;
            }

            Destroy(battleDeckSeletionEffect);
        }

        yield break;
    }

    IEnumerator BattleCharacterBeginSynergyEffect(Dictionary<string, object> p)
    {
        // p1 picks which side's buff list gets the icon; p2 names the buff texture to download.
        ForcesEnum forces = (ForcesEnum)System.Convert.ToInt32(p["p1"]);
        EffectSetEnum effectSetIndex = (EffectSetEnum)System.Convert.ToInt32(p["p2"]);

        ClientManager.Instance.Log(forces + " 효과적용" + effectSetIndex);

        GameObject listItemBattleBuff = Instantiate(uiListItemBattleBuff) as GameObject;

        // The download of "Buff_<index>" must finish before GetData reads the same key.
        yield return StartCoroutine(Download.Instance.LoadData("Buff_" + (int)effectSetIndex));

        Texture buffIcon = (Texture)Download.Instance.GetData("Buff_" + (int)effectSetIndex);

        listItemBattleBuff.name = "ListItemBattleBuff" + effectSetIndex;

        Function.FindChild(listItemBattleBuff, "TextureBuffIcon").GetComponent<UITexture>().mainTexture = buffIcon;

        // Ally buffs go to battlePlayerBuffList and enemy buffs to battleOtherBuffList, and
        // Reposition re-lays the UITable after the new child is added. Any other forces value
        // destroys the item and ends the coroutine.
        switch (forces)
        {
            case ForcesEnum.ALLY:
                Function.AttachChild(battlePlayerBuffList, listItemBattleBuff, false);
                battlePlayerBuffList.GetComponent<UITable>().Reposition();
                break;
            case ForcesEnum.ENEMY:
                Function.AttachChild(battleOtherBuffList, listItemBattleBuff, false);
                battleOtherBuffList.GetComponent<UITable>().Reposition();
                break;
            default:
                Destroy(listItemBattleBuff);
                yield break;
        }

        // The icon is hidden so it appears partway through the buff effect instead of before it.
        GameObject textureBuffIcon = Function.FindChild(listItemBattleBuff, "TextureBuffIcon");
        textureBuffIcon.SetActive(false);

        float waitSeconds = 0.5f;
        float rateTime = 0;

        while (waitSeconds > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
        {
            yield return null;
        }

        GameObject battleDeckBuffEffect = Instantiate(effectBattleDeckBuff) as GameObject;
        Function.AttachChild(listItemBattleBuff, battleDeckBuffEffect);

        // Timing is split 30/70 around the effect clip's length. With a 1.0 s clip at gameSpeed 1,
        // the icon reappears after 0.3 s and the effect is destroyed 0.7 s later; the list item
        // itself stays.
        waitSeconds = battleDeckBuffEffect.animation.clip.length;
        rateTime = 0;

        while (waitSeconds * 0.3f > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
        {
            yield return null;
        }

        textureBuffIcon.SetActive(true);

        rateTime = 0;

        while (waitSeconds * 0.7f > (rateTime += Time.deltaTime * ElhazData.gameSpeed))
        {
            yield return null;
        }

        Destroy(battleDeckBuffEffect);

        yield break;
    }

    IEnumerator BattleTeamHealth(Dictionary<string, object> p)
    {
        // p2 is only logged; p3 and p4 set the bar's maximum and current value.
        ForcesEnum forces = (ForcesEnum)System.Convert.ToInt32(p["p1"]);
        int defaultMaxHealth = System.Convert.ToInt32(p["p2"]);
        int maxHealth = System.Convert.ToInt32(p["p3"]);
        int currentHealth = System.Convert.ToInt32(p["p4"]);

        ClientManager.Instance.Log("팀" + forces + " " + defaultMaxHealth + " / " + maxHealth + " / " + currentHealth);

        // Only ALLY and ENEMY animate a bar, and the coroutine waits for ProgressBarAnimation to
        // finish; any other value returns without change.
        switch (forces)
        {
            case ForcesEnum.ALLY:
                yield return StartCoroutine(ProgressBarAnimation(playerHpProgressBar, currentHealth, maxHealth));
                break;
            
            case ForcesEnum.ENEMY:
                yield return StartCoroutine(ProgressBarAnimation(otherHpProgressBar, currentHealth, maxHealth));
                break;
        }

        yield break;
    }

    IEnumerator BattleCharacterEndOffense(Dictionary<string, object> p)
    {
        yield break;
    }

    IEnumerator BattleCharacterEndDefense(Dictionary<string, object> p)
    {
        yield break;
    }

    IEnumerator BattleScenario(Dictionary<string, object> p)
    {
        // The scenario index is posted to /ScenarioProcess, and the response text goes to
        // ScenarioProcessSuccess. This coroutine ends when the request coroutine does.
        int scenarioIndex = System.Convert.ToInt32(p["p1"]);


        yield return StartCoroutine(ClientManager.Instance.http
            .Request("/ScenarioProcess")
            .AddParam("scenario_index", System.Convert.ToString(scenarioIndex))
            .DoPost(ScenarioProcessSuccess));
    }

    /// <summary>
    /// Depth-first: sets obj's layer, then recurses into every child transform, so the whole
    /// hierarchy ends on newLayer. Null input returns without change.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }

            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    public void CharacterMotionPlay(CharacterDataSet dataSet, CharacterAnimEnum motion)
    {
        // Only motions with a clip of the same name (the enum's ToString) on the character's
        // Animation do anything; otherwise effects and animation are left as they were.
        if (null != dataSet.character.animation.GetClip(motion.ToString()))
        {
            //이펙트 끄기
            foreach (GameObject obj in dataSet.groundEffect.Values)
            {
                obj.SetActive(false);
            }
            foreach (GameObject obj in dataSet.headEffect.Values)
            {
                obj.SetActive(false);
            }
            foreach (GameObject obj in dataSet.bodyEffect.Values)
            {
                obj.SetActive(false);
            }
            foreach (GameObject obj in dataSet.weaponLeftEffect.Values)
            {
                obj.SetActive(false);
            }
            foreach (GameObject obj in dataSet.weaponRightEffect.Values)
            {
                obj.SetActive(false);
            }
            foreach (GameObject obj in dataSet.shadowEffect.Values)
            {
                obj.SetActive(false);
            }

            // After every effect in the six slot dictionaries is hidden, only the one registered
            // under this motion in each slot is shown; projEffect and objEffect entries are not
            // touched here. Speed is applied after SetActive(true) because SetObjectSpeed's
            // GetComponentsInChildren calls skip inactive objects.
            if (null != dataSet.groundEffect[motion])
            {
                ((GameObject)dataSet.groundEffect[motion]).SetActive(true);
                SetObjectSpeed((GameObject)dataSet.groundEffect[motion]);
            }
            if (null != dataSet.headEffect[motion])
            {
                ((GameObject)dataSet.headEffect[motion]).SetActive(true);
                SetObjectSpeed((GameObject)dataSet.headEffect[motion]);
            }
            if (null != dataSet.bodyEffect[motion])
            {
                ((GameObject)dataSet.bodyEffect[motion]).SetActive(true);
                SetObjectSpeed((GameObject)dataSet.bodyEffect[motion]);
            }
            if (null != dataSet.weaponLeftEffect[motion])
            {
                ((GameObject)dataSet.weaponLeftEffect[motion]).SetActive(true);
                SetObjectSpeed((GameObject)dataSet.weaponLeftEffect[motion]);
            }
            if (null != dataSet.weaponRightEffect[motion])
            {
                ((GameObject)dataSet.weaponRightEffect[motion]).SetActive(true);
                SetObjectSpeed((GameObject)dataSet.weaponRightEffect[motion]);
            }
            if (null != dataSet.shadowEffect[motion])
            {
                ((GameObject)dataSet.shadowEffect[motion]).SetActive(true);
                SetObjectSpeed((GameObject)dataSet.shadowEffect[motion]);
            }

            if (dataSet.character.animation.isPlaying)
            {
                dataSet.character.animation.Stop();
            }

            dataSet.character.animation.CrossFade(motion.ToString());
        }
    }

    /// <summary>
    /// Sets ElhazData.gameSpeed on every animation system found on targetObj and its active
    /// descendants: legacy Animation states, ParticleSystem playbackSpeed and Animator speed. Null
    /// input does nothing. Because the child searches exclude inactive objects, hidden effects keep
    /// their old speed until this runs again after they are shown.
    /// </summary>
    public void SetObjectSpeed(GameObject targetObj)
    {
        if (targetObj != null)
        {
            if (targetObj.GetComponent<Animation>() != null)
            {
                foreach (AnimationState anim in targetObj.GetComponent<Animation>())
                {
                    anim.speed = ElhazData.gameSpeed;
                }
            }
            foreach (Animation anim in targetObj.GetComponentsInChildren<Animation>())
            {
                foreach (AnimationState stat in anim)
                {
                    stat.speed = ElhazData.gameSpeed;
                }
            }
            ParticleSystem[] par = targetObj.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < par.Length; i++)
            {
                par[i].playbackSpeed = ElhazData.gameSpeed;
            }
            Animator[] othAnim = targetObj.GetComponentsInChildren<Animator>();
            for (int i = 0; i < othAnim.Length; i++)
            {
                othAnim[i].speed = ElhazData.gameSpeed;
            }
        }
    }

    void AllObjectSpeedChage()
    {
        // Re-applies the current game speed to each character root, each effect in all seven slot
        // dictionaries and each live entry of effectList, so objects already playing follow a
        // changed ElhazData.gameSpeed.
        foreach (CharacterDataSet charObj in characterDataSet.Values)
        {
            SetObjectSpeed(charObj.character);

            foreach (GameObject obj in charObj.groundEffect.Values)
            {
                SetObjectSpeed(obj);
            }
            foreach (GameObject obj in charObj.headEffect.Values)
            {
                SetObjectSpeed(obj);
            }
            foreach (GameObject obj in charObj.bodyEffect.Values)
            {
                SetObjectSpeed(obj);
            }
            foreach (GameObject obj in charObj.weaponLeftEffect.Values)
            {
                SetObjectSpeed(obj);
            }
            foreach (GameObject obj in charObj.weaponRightEffect.Values)
            {
                SetObjectSpeed(obj);
            }
            foreach (GameObject obj in charObj.shadowEffect.Values)
            {
                SetObjectSpeed(obj);
            }
            foreach (GameObject obj in charObj.projEffect.Values)
            {
                SetObjectSpeed(obj);
            }
        }
        // The count is read once before the loop, so entries added while it runs are not visited.
        for (int i = effectList.Count, j = 0; j < i; j++)
        {
            SetObjectSpeed(effectList[j]);
        }
    }

    void AudioPlayFromCharacterObject(GameObject character, string wav)
    {
        // Starts playback without waiting; the coroutine runs to completion within this call
        // because it never yields a frame.
        StartCoroutine(AudioPlayFromCharacterObjectProcess(character, wav));
    }

    IEnumerator AudioPlayFromCharacterObjectProcess(GameObject character, string wav)
    {
        // The clip is loaded by name from the Resources path "Sound/" and replaces whatever the
        // character's AudioSource was playing; the character is expected to have an AudioSource.
        AudioClip Sound = Resources.Load<AudioClip>("Sound/" + wav);

        character.audio.clip = Sound;
        character.audio.Play();

        yield break;
    }

    IEnumerator ScenarioProcessSuccess(string text)
    {
		// The response JSON is read as a ScenarioResult, and this coroutine waits until
		// scenarioManager has finished that scenario.
		ScenarioResult scenarioProcess = JsonReader.Deserialize<ScenarioResult>(text);

        yield return StartCoroutine(scenarioManager.StartScenario(scenarioProcess));
    }

    IEnumerator CharacterGroupPose()
    {
        // Starts a pose in parallel for each character whose forces value is 1, the side
        // CreateCharacterSet places under playerCharacterPlace, and returns without waiting for
        // the poses.
        foreach (CharacterDataSet dataSet in characterDataSet.Values)
        {
            if (1 == dataSet.data.forces)
            {
                StartCoroutine(CharacterPose(dataSet.character));
            }
        }

        yield break;
    }

    IEnumerator CharacterPose(GameObject character)
    {
        character.animation.CrossFade("Pose");

        // Waits until the Animation has no clip playing, then cross-fades back to the Wait clip.
        while (character.animation.isPlaying)
        {
            yield return null;
        }
        character.animation.CrossFade("Wait");
    }

    IEnumerator userMoneyRefresh()
    {
        // Requests fresh user data without waiting for the reply.
        StartCoroutine(DataRequest.Instance.RequestUserData());
        yield break;
    }

    public IEnumerator SkillCameraWork(GameObject target, float cameraSize, float workTime)
    {
        // Makes the shared skill camera the current 3D camera and activates it before moving it.
        current3dCam = commonSkillCamera.camera;
        commonSkillCamera.SetActive(true);
        Camera skillCamera = commonSkillCamera.camera;

        Transform targetTrans = target.transform;
        Transform cameraTrans = commonSkillCamera.transform;

        // Projecting the target to screen space, zeroing z and projecting back gives the point on
        // the camera's own plane that lies over the target. The camera therefore slides sideways
        // without changing its depth.
        Vector3 destination = commonSkillCamera.camera.WorldToScreenPoint(targetTrans.position);
        destination.z = 0;
        destination = commonSkillCamera.camera.ScreenToWorldPoint(destination);

        Vector3 startPos = cameraTrans.position;
        Vector3 direction = (destination - cameraTrans.position).normalized;

        float distance = 0;
        float speed = 0;

        float startSize = skillCamera.orthographicSize;
        float sizeDiff = cameraSize - skillCamera.orthographicSize;
        distance = Vector3.Distance(destination, commonSkillCamera.transform.position);

        // Same clamped accumulation as the projectile, so the move takes workTime game seconds.
        // Orthographic size follows the fraction travelled: start size 5, target 3 and distance 10
        // give size 4 at speed 5. When the target is already centred, distance is 0, the loop is
        // skipped and the size is not changed.
        while (distance != speed)
        {
            speed += distance * Time.deltaTime * ElhazData.gameSpeed * (1f / workTime);
            speed = Mathf.Clamp(speed, 0, distance);

            cameraTrans.position = startPos + (direction * speed);
            skillCamera.orthographicSize = startSize + ((sizeDiff * speed) / distance);
            yield return null;
        }
    }

    public IEnumerator SkillCameraWorkReset(float workTime)
    {
        // With a positive workTime, the skill camera first glides back over camera3d's position
        // and size. Either way, it is then snapped to camera3d's exact position, rotation and
        // orthographic size.
        if (workTime > 0)
        {
            yield return StartCoroutine(SkillCameraWork(camera3d.gameObject, camera3d.gameObject.camera.orthographicSize, workTime));
        }
        Camera skillCamera = commonSkillCamera.camera;
        Transform cameraTrans = commonSkillCamera.transform;
        cameraTrans.position = camera3d.transform.position;
        cameraTrans.rotation = camera3d.transform.rotation;

        skillCamera.orthographicSize = camera3d.camera.orthographicSize;
    }

    #region 모험 애니메이션

    IEnumerator AdventureEnd()
    {
        yield return StartCoroutine(AnimationAdventureEnd());
    }

    /// <summary>
    /// Movement runs alongside while the find animation is awaited. Hold starts once that ends,
    /// then the gold begin and end animations and AdventureEnd are awaited in order.
    /// </summary>
    IEnumerator AdventureFindGold()
    {
        StartCoroutine(AnimationAdventureTeamMovement());
        yield return StartCoroutine(AnimationAdventureFindGold());
        StartCoroutine(AnimationAdventureTeamHold());
        yield return StartCoroutine(AnimationAdventureGoldBegin());
        yield return StartCoroutine(AnimationAdventureGoldEnd());
        yield return StartCoroutine(AdventureEnd());
    }

    /// <summary>
    /// Same order as the gold event, using the darkstone animations.
    /// </summary>
    IEnumerator AdventureFindDarkstone()
    {
        StartCoroutine(AnimationAdventureTeamMovement());
        yield return StartCoroutine(AnimationAdventureFindDarkstone());
        StartCoroutine(AnimationAdventureTeamHold());
        yield return StartCoroutine(AnimationAdventureDarkstoneBegin());
        yield return StartCoroutine(AnimationAdventureDarkstoneEnd());
        yield return StartCoroutine(AdventureEnd());
    }

    /// <summary>
    /// Monster events share this shape but end after the minion combat animations, without
    /// AdventureEnd.
    /// </summary>
    IEnumerator AdventureFindMonster()
    {
        StartCoroutine(AnimationAdventureTeamMovement());
        yield return StartCoroutine(AnimationAdventureFindMonster());
        StartCoroutine(AnimationAdventureTeamHold());
        yield return StartCoroutine(AnimationAdventureMonsterBeginMinionCombat());
        yield return StartCoroutine(AnimationAdventureMonsterEndMinionCombat());
    }

    /// <summary>
    /// Boss events reuse the monster find animation and differ only in running the master combat
    /// animations.
    /// </summary>
    IEnumerator AdventureFindBoss()
    {
        StartCoroutine(AnimationAdventureTeamMovement());
        yield return StartCoroutine(AnimationAdventureFindMonster());
        StartCoroutine(AnimationAdventureTeamHold());
        yield return StartCoroutine(AnimationAdventureMonsterBeginMasterCombat());
        yield return StartCoroutine(AnimationAdventureMonsterEndMasterCombat());
    }

    /// <summary>
    /// Same order as the gold event, using the treasure animations.
    /// </summary>
    IEnumerator AdventureFindTreasure()
    {
        StartCoroutine(AnimationAdventureTeamMovement());
        yield return StartCoroutine(AnimationAdventureFindTreasure());
        StartCoroutine(AnimationAdventureTeamHold());
        yield return StartCoroutine(AnimationAdventureTreasureBegin());
        yield return StartCoroutine(AnimationAdventureTreasureEnd());
        yield return StartCoroutine(AdventureEnd());
    }

    /// <summary>
    /// Same order as the gold event, using the holyplace animations.
    /// </summary>
    IEnumerator AdventureFindHolyplace()
    {
        StartCoroutine(AnimationAdventureTeamMovement());
        yield return StartCoroutine(AnimationAdventureFindHolyplace());
        StartCoroutine(AnimationAdventureTeamHold());
        yield return StartCoroutine(AnimationAdventureHolyplaceBegin());
        yield return StartCoroutine(AnimationAdventureHolyplaceEnd());
        yield return StartCoroutine(AdventureEnd());
    }

    void Pause()
    {
        // Opens the pause popup under uiPopup; no game state is changed here.
        GameObject battlePauseUI = Instantiate(uiPopupBattlePause) as GameObject;
        Function.AttachChild(uiPopup, battlePauseUI);
    }

    IEnumerator AdventureObjectController(AdventureEvent adventureEventEnum, bool isActive)
    {
        // The enum value is compared with the keys of adventureObjectList, so each entry's key
        // must equal the integer value of its event.
        int eventIndex = (int)adventureEventEnum;
        string objectName = string.Empty;

        // Both fields are cleared first, so an event with no matching entry leaves them null.
        adventureObject = null;
        adventureObjectEffect = null;

        // Only these four events get a clip-name prefix; any other event plays a clip named just
        // "Action".
        switch (adventureEventEnum)
        {
            case AdventureEvent.HOLY_PLACE:
                objectName = "AdventureObjectHolyplace";
                break;
            case AdventureEvent.GOLD_BOX:
                objectName = "AdventureObjectGoldBox";
                break;
            case AdventureEvent.DARK_STONE:
                objectName = "AdventureObjectDarkStone";
                break;
            case AdventureEvent.TREASURE_BOX:
                objectName = "AdventureObjectTreasureBox";
                break;
        }

        foreach (int key in adventureObjectList.Keys)
        {
            AdventureObject data = adventureObjectList[key];

            // The matching object is shown and every other object in the list is hidden.
            if (eventIndex.Equals(key))
            {
                data.adventureObject.SetActive(true);
                adventureObject = data.adventureObject;

                // Each call appends the object to eventObject and re-applies speed to the whole
                // list.
                AddValueAndSetSpeed(adventureObject);

                // Active: the action effect is shown, the wait effect hidden, and "<prefix>Action"
                // is played and awaited. Inactive: the wait effect is shown instead, with no wait.
                if (isActive)
                {
                    if (null != data.actionEffect)
                    {
                        data.actionEffect.SetActive(true);
                        adventureObjectEffect = data.actionEffect;
                    }
                    if (null != data.waitEffect)
                    {
                        data.waitEffect.SetActive(false);
                    }

                    // If the entry has no action effect, adventureObjectEffect is null here.
                    // AddValueAndSetSpeed still appends it, and the speed setters return early on
                    // null.
                    AddValueAndSetSpeed(adventureObjectEffect);
                    data.adventureObject.animation.CrossFade(objectName + "Action");

                    while (data.adventureObject.animation.isPlaying)
                    {
                        yield return null;
                    }
                }
                else
                {
                    if (null != data.actionEffect)
                    {
                        data.actionEffect.SetActive(false);
                    }
                    if (null != data.waitEffect)
                    {
                        data.waitEffect.SetActive(true);
                        adventureObjectEffect = data.waitEffect;
                    }
                }
            }
            else
            {
                data.adventureObject.SetActive(false);
            }
        }
    }
    #endregion

    #region 아이템 사용
    public void CheckUseItem()
    {
        // Builds a confirm popup for item 1044. It shows the inventory quantity clamped to 0–999,
        // the localized texts USE_ITEM_QUESTION and NOT_ENOUGH_TP, the icon from
        // ElhazData.itemIcon, and ButtonYesFuncUseItem as the yes handler.
        GameObject popupPrefab = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupConfirmWindow");
        GameObject popup = Instantiate(popupPrefab) as GameObject;
        Function.AttachChild(uiPopup, popup);

        PopupConfirmWindow script = popup.GetComponent<PopupConfirmWindow>();
        ItemData itemData = ElhazData.inventory.GetItemData(1044);
        int quantity = itemData != null ? itemData.quantity : 0;
        quantity = Mathf.Clamp(quantity, 0, 999);
        // OK 버튼 생성
        script.Init("OK", false, false, true);
        script.ButtonYesFunc = ButtonYesFuncUseItem;

        script.text = LocalizeManager.Instance.GetSystemString("USE_ITEM_QUESTION");
        script.headline = LocalizeManager.Instance.GetSystemString("NOT_ENOUGH_TP");

        // Icon 설정
        script.SetIcon(ElhazData.itemIcon[1044] as Texture);

        script.SetCount(quantity);

        // With none in stock, the yes button is disabled, so no use request can be sent from this
        // popup.
        if (quantity.Equals(0) && null != script.yesButton)
        {
            script.yesButton.isEnabled = false;
        }

        script.SetItemType((int)ItemTypeEnum.ENCHANT);

        // The title comes from the item table; if Cache.Item has no entry, the popup keeps its
        // default title.
        Model.ItemData itemScript = Cache.Item.GetData(1044);

        if (null != itemScript)
        {
            script.SetTitle(itemScript.name);
        }
    }

    IEnumerator ButtonYesFuncUseItem()
    {
        // camera2d stays disabled while the /ItemUse request for one item 1044 runs. It is
        // re-enabled here, in ItemUseSuccess and in Failure.
        camera2d.enabled = false;

        yield return StartCoroutine(ClientManager.Instance.http
            .Request("/ItemUse")
            .AddParam("item_index", System.Convert.ToString(1044))
            .AddParam("quantity", "1")
            .DoPost(ItemUseSuccess, Failure));

        camera2d.enabled = true;
    }

    IEnumerator ItemUseSuccess(string text)
    {
		RewardResult rewardResult = Function.JsonDeserialize<RewardResult>(text);

        bool isEmpty = false;

        // The inventory key is read before any change, so it is still available when the entry is
        // removed below.
        long userItemIndex = ElhazData.inventory.GetItemData(1044).user_item_index;

        Debug.Log(text);
        StartCoroutine(DataRequest.Instance.RequestUserData());

        // If the stock was exactly 1, the entry is deleted locally and the returned item list is
        // not applied. Otherwise, each returned item is written into the inventory with
        // SetInventoryData.
        if (ElhazData.inventory.item.ContainsKey(userItemIndex))
        {
            if (ElhazData.inventory.item[userItemIndex].quantity.Equals(1))
            {
                ElhazData.inventory.item.Remove(userItemIndex);
                isEmpty = true;
            }
        }

        if (!isEmpty)
        {
            for (int i = 0; rewardResult.item.Count > i; i++)
            {
                ElhazData.inventory.SetInventoryData(rewardResult.item[i]);
            }
        }

        StartCoroutine(DataRequest.Instance.RequestUserData());
        camera2d.enabled = true;

        yield break;
    }
    #endregion

    #region 인터페이스

    IEnumerator Failure(string text, Packet2.Result result)
    {
            // The server's reason code is turned into a localized system message shown under
            // uiPopup, and camera2d is enabled again after the failed request.
            ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        camera2d.enabled = true;

        yield break;
    }

    #endregion

    IEnumerator BattleStart(bool isBossBattle)
    {
        // Resets the turn label, the turn counter and the per-battle ability and line-buff
        // collections before any character is built.
        isPlayBattle = true;
        this.isBossBattle = isBossBattle;
        battleTurn.text = "0";
        battleTurnCount = 0;
        reserveAbilityList.Clear();
        activeLineBuff.Clear();

        // Allies are initialized completely before enemies, and the UI trigger "SwitchBattle"
        // fires only after both finish.
        yield return StartCoroutine(CharacterInitialize((int)ForcesEnum.ALLY));
        yield return StartCoroutine(CharacterInitialize((int)ForcesEnum.ENEMY));

        isSynergyAction = false;

        uiMain.GetComponent<Animator>().SetTrigger("SwitchBattle");
    }
}
