/*
 * Runs the visual side of an adventure battle as Unity coroutines: ending a minion fight, showing
 * the defeat popup, animating progress bars, reacting to the auto and double-speed toggles, and
 * playing each battle action (moving back, casting, attacking, dying, reviving, healing). Most
 * action coroutines take a dictionary keyed "p1" to "p8", whose values are either converted with
 * Convert or parsed from JSON strings with JsonReader. They share the characterDataSet map from
 * TargetEnum to CharacterDataSet, the effectList of spawned effect objects, and
 * ElhazData.gameSpeed, which scales the frame-counted waits. Camera and layer changes made by the
 * ultimate-ability cast are undone by the move-backward step when it finds the skill camera
 * active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public partial class AdventureManager : MonoBehaviour {
    /// <summary>
    /// 몬스터(부하)와 전투가 끝남
    /// </summary>
    /// <returns></returns>
    public IEnumerator AnimationAdventureMonsterEndMinionCombat()
    {
        ClientManager.Instance.Log("몬스터(부하)전투 끝          AnimationAdventureMonsterEndMinionCombat");
        // The pause button's collider is switched back on once the minion fight is over.
        pauseBtn.collider.enabled = true;

        // This is started without being waited on, so this coroutine finishes at once while the
        // main battle flow runs on its own.
        StartCoroutine(MainBattleFunction(false));
        yield break;
    }

    /// <summary>
    /// 몬스터들과 전투에서 패배
    /// </summary>
    /// <returns></returns>
    public IEnumerator AnimationAdventureMonsterDefeat()
    {
        adventureBGM.Stop();
        // The team whose defeat illustration and text are shown comes from
        // ElhazData.adventureVictory, even on this defeat path.
        Model.TeamData teamData = Cache.Team.GetData(ElhazData.adventureVictory.team_index);
        List<Packet2.RewardData> rewardList = ElhazData.adventureVictory.reward;
        ClientManager.Instance.Log("몬스터들과 전투에서 패배        AnimationAdventureMonsterDefeat");
        // The object is taken out of eventObject before it is destroyed, so the list holds no
        // destroyed entry.
        eventObject.Remove(adventureObject);
        Destroy(adventureObject);
        Destroy(adventureObjectEffect);
        // Every character entry is told the battle ended through its card slot; entries with no
        // card slot are skipped.
        foreach(CharacterDataSet dataSet in characterDataSet.Values) {
            if (null != dataSet.cardSlot) {
                dataSet.cardSlot.BattleEnd();
            }
        }
        // The texture key is "Illust_" plus the index, e.g. index 12 gives "Illust_12". It is
        // downloaded and awaited before the popup is shown, so GetData below can find it.
        string name = "Illust_" + teamData.defeat_repr_item_index;
        yield return StartCoroutine(Download.Instance.LoadData<Texture>(name));
        uiPopupMonsterTalk.SetActive(true);
        Function.FindChild(uiPopupMonsterTalk, "IllustrationTexture").GetComponent<UITexture>().mainTexture = Download.Instance.GetData(name) as Texture;
        Function.FindChild(uiPopupMonsterTalk, "LabelTalk").GetComponent<UILabel>().text = LocalizeManager.Instance.GetMonsterTalkString(teamData.defeat_text);

        PopupMonsterTalk popupMonsterTalk = uiPopupMonsterTalk.GetComponent<PopupMonsterTalk>();
        popupMonsterTalk.Init(true);
        // The flags are set after Init(true), so they hold whatever Init assigned. A defeat
        // illustration index of zero or below also turns the talk flag off.
        if (0 >= teamData.defeat_repr_item_index) {
            popupMonsterTalk.isTalk = false;
        }
        popupMonsterTalk.isVictory = false;
        
    }

    /// <summary>
    /// Returns whichever key characterObject yields first when enumerated, or NONE when it is
    /// empty.
    /// </summary>
    public TargetEnum GetCharacterObjectKey() {
        foreach (TargetEnum key in characterObject.Keys) {
            return key;
        }
        return TargetEnum.NONE;
    }
    
    /// <summary>
    /// Yields nothing, so a caller that yields on it resumes within the same frame. The two empty
    /// coroutines below behave the same way, and AnimationAdventureTravel only logs.
    /// </summary>
    public IEnumerator StartEncounterEventAnimation() {
        yield break;
    }
    
    public IEnumerator TargetEncounterEventAnimation(TargetEnum targetEnum) {
        yield break;
    }
    
    public IEnumerator AnimationAdventureTravel(Dictionary<string, System.Object> p) {
        ClientManager.Instance.Log("탐험 진행소모 및 기본보상           AnimationAdventureTravel");
        yield break;
    }
    
    public IEnumerator AnimationAdventureRewardTp(Dictionary<string, System.Object> p) {
        // p1 is the new TP and p2 the maximum. The bar animation is started without waiting for
        // it.
        int tp = Convert.ToInt32(p["p1"]);
        int maxTp = Convert.ToInt32(p["p2"]);
        ClientManager.Instance.Log("TP 게이지 조절");
        StartCoroutine(ProgressBarAnimation(progressBarTp, tp, maxTp));
        yield break;
    }

    /// <summary>
    /// Plays level-ups by recursion. Each call with levelUpCount above 0 fills the bar, sets the
    /// level label, empties it and recurses with one fewer. Example: levelValue 5, levelUpCount 2,
    /// target 30 of 100. The bar fills and shows 4, then fills and shows 5, then animates from 0 to
    /// 30 with 5 shown.
    /// </summary>
    public IEnumerator ProgressBarAnimation(GameObject progressBar, int levelValue, int currentValue, int maxValue, int levelUpCount) {
        if (0 < levelUpCount) {
            yield return StartCoroutine(ProgressBarAnimation(progressBar, maxValue, maxValue, false));
            // levelValue minus (levelUpCount - 1) is the level reached by this fill. On the last
            // fill it equals levelValue.
            Function.FindChild(progressBar, "LabelLevelValue").GetComponent<UILabel>().text = (levelValue - (levelUpCount - 1)).ToString();
            // The slider is reset because the four-argument overload reads its starting point from
            // sliderValue.
            progressBar.GetComponent<UISlider>().sliderValue = 0f;
            yield return StartCoroutine(ProgressBarAnimation(progressBar, levelValue, currentValue, maxValue, levelUpCount - 1));
        }
        else {
            Function.FindChild(progressBar, "LabelLevelValue").GetComponent<UILabel>().text = levelValue.ToString();
            yield return StartCoroutine(ProgressBarAnimation(progressBar, currentValue, maxValue, false));
        }
    }

    /// <summary>
    /// Convenience overload that always draws the value text.
    /// </summary>
    public IEnumerator ProgressBarAnimation(GameObject progressBar, int currentValue, int maxValue) {
        yield return StartCoroutine(ProgressBarAnimation(progressBar, currentValue, maxValue, false));
    }
    
    public IEnumerator ProgressBarAnimation(GameObject progressBar, int currentValue, int maxValue, bool isNonText) {
        // The start point is the slider fraction times maxValue, truncated. For example, 0.5 of
        // 200 gives 100.
        int beforeValue = (int)(progressBar.GetComponent<UISlider>().sliderValue * maxValue);

        if (beforeValue > currentValue) {
            int diffValue = beforeValue - currentValue;
            while (beforeValue > currentValue) {
                // Each frame moves 5% of the total distance times gameSpeed, with a minimum of 1
                // so the loop always ends. Example: from 100 to 40 the distance is 60, so the step
                // is 3 at speed 1 (20 frames) and 6 at speed 2 (10 frames).
                int diff = (int)(diffValue * 0.05 * ElhazData.gameSpeed);
                if (1 > diff) {
                    diff = 1;
                }
                beforeValue -= diff;
                // If the last step overshoots, the exact target is drawn instead of the overshot
                // value.
                if (beforeValue < currentValue) {
                    if (isNonText) {
                        Function.ProgressBarNoneText(progressBar, currentValue, maxValue);
                    }
                    else {
                        Function.ProgressBar(progressBar, currentValue, maxValue);
                    }
                    ClientManager.Instance.Log(currentValue);
                }
                else {
                    if (isNonText) {
                        Function.ProgressBarNoneText(progressBar, beforeValue, maxValue);
                    }
                    else {
                        Function.ProgressBar(progressBar, beforeValue, maxValue);
                    }
                }
                yield return null;
            }
        }
        else if (beforeValue < currentValue) {
            int diffValue = currentValue - beforeValue;
            // This mirrors the decreasing branch: same step rule, with the value clamped to the
            // target on the frame it passes it.
            while (currentValue > beforeValue) {
                int diff = (int)(diffValue * 0.05 * ElhazData.gameSpeed);
                if (1 > diff) {
                    diff = 1;
                }
                beforeValue += diff;
                if (beforeValue > currentValue) {
                    if (isNonText) {
                        Function.ProgressBarNoneText(progressBar, currentValue, maxValue);
                    }
                    else {
                        Function.ProgressBar(progressBar, currentValue, maxValue);
                    }
                }
                else {
                    if (isNonText) {
                        Function.ProgressBarNoneText(progressBar, beforeValue, maxValue);
                    }
                    else {
                        Function.ProgressBar(progressBar, beforeValue, maxValue);
                    }
                }
                yield return null;
            }
        }
        else {
            // When the bar already shows the target, it is redrawn once and no frames are spent.
            if (isNonText) {
                Function.ProgressBarNoneText(progressBar, currentValue, maxValue);
            }
            else {
                Function.ProgressBar(progressBar, currentValue, maxValue);
            }
        }
    }

    #region Event Click Funtion

    private void Exit() {
        // Turns both cameras off before the scene change.
        EventReceive(false);
        Download.Instance.DataListClear();
        // Records HUNTER_POST as the building to enter, then loads CityScene through FadeInOut.
        ElhazData.enterBuildingEnum = BuildingEnum.HUNTER_POST;
        FadeInOut.LoadLevel("CityScene", 0.8f, 0f, Color.black);
    }

    private void Auto() {
        // The button effect is rewound and hidden, then shown again only while the toggle is
        // checked.
        GameObject autoAction = ButtonActivationAction(auto.gameObject);
        autoAction.SetActive(auto.isChecked);
        if (auto.isChecked) {
            // The choice is stored under "Skill_Auto" as 1 or 0.
            PlayerPrefs.SetInt("Skill_Auto", 1);
        } else {
            PlayerPrefs.SetInt("Skill_Auto", 0);
        }
        // During a battle, OnSkillReady is called again for each reserved ability whose character
        // has forces 1 and whose ready marker is showing. This way a toggle made mid-battle acts
        // on skills that were already ready.
        if (isPlayBattle) {
            for (int i = 0; i < reserveAbilityList.Count; i++) {
                TargetEnum targetIndex = reserveAbilityList[i];
                CharacterDataSet dataSet = characterDataSet[targetIndex] as CharacterDataSet;
                if (1 == dataSet.data.forces) {
                    if (dataSet.cardSlot.readySkill.activeSelf) {
                        dataSet.cardSlot.OnSkillReady();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Parameterless form used as the click handler; it reads the toggle into the speed.
    /// </summary>
    private void DoubleSpeed() {
        DoubleSpeed(true);
    }

    /// <summary>
    /// With isChange false, the current ElhazData.gameSpeed is only pushed to every object, without
    /// reading the toggle or saving the "Double_Speed" preference.
    /// </summary>
    private void DoubleSpeed(bool isChange) {
        if (isChange) {
            if (doubleSpeed.isChecked) {
                ElhazData.gameSpeed = doubleSpeedValue;
                PlayerPrefs.SetInt("Double_Speed", 1);
            } else {
                ElhazData.gameSpeed = defaultSpeedValue;
                PlayerPrefs.SetInt("Double_Speed", 0);
            }
        }

        GameObject doubleSpeedAction = ButtonActivationAction(doubleSpeed.gameObject);
        doubleSpeedAction.SetActive(doubleSpeed.isChecked);

        // 모든 캐릭터, 몬스터
        foreach(CharacterDataSet dataSet in characterDataSet.Values){
            SetObjectSpeed(dataSet.character);
            foreach(GameObject single in dataSet.groundEffect.Values){
                SetObjectSpeed(single);
            }
            foreach (GameObject single in dataSet.headEffect.Values) {
                SetObjectSpeed(single);
            }
            foreach (GameObject single in dataSet.bodyEffect.Values) {
                SetObjectSpeed(single);
            }
            foreach (GameObject single in dataSet.weaponLeftEffect.Values) {
                SetObjectSpeed(single);
            }
            foreach (GameObject single in dataSet.weaponRightEffect.Values) {
                SetObjectSpeed(single);
            }
            foreach (GameObject single in dataSet.shadowEffect.Values) {
                SetObjectSpeed(single);
            }
            foreach (GameObject single in dataSet.projEffect.Values) {
                SetObjectSpeed(single);
            }
        }
        
        // 기존 전투에 나온 이펙트들        
        int effectCount = effectList.Count;
        // Spawned effects such as cut-ins and damage numbers are in effectList while they play, so
        // they change speed along with everything else.
        for (int i = 0; i < effectCount; i++) {
            SetObjectSpeed(effectList[i]);
        }
        
        // 일반 전투에 관련된 부분
        if (null != stagePanel) {
            SetObjectSpeed(stagePanel.gameObject);
        }
        // EventPanel 패널
        SetObjectSpeed(adventureObjectPlace);
        SetObjectSpeed(playerParentPlace);

        // 기동포 애니메이션 속도
        if (null != cannonObjController) {
            // The cannon controller takes the speed value directly instead of going through
            // SetObjectSpeed.
            cannonObjController.SetEffectSpeed(ElhazData.gameSpeed);
        }
        
        // 돌발상황 이펙 보드 애니메이션 속도
        SetEventObjectAniSpeed();
    }

    /// <summary>
    /// Finds the button's activation effect and restarts each particle system at time zero. It then
    /// hides the effect and hands it back, so the caller's SetActive(true) replays it from the
    /// start.
    /// </summary>
    private GameObject ButtonActivationAction(GameObject targetRoot) {
        GameObject action = Function.FindChild(targetRoot, "EffectAdventureButtonActivation");
        ParticleSystem[] particles = action.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++) {
            particles[i].Simulate(0f);
        }
        action.SetActive(false);
        return action;
    }
    #endregion

    #region EventReceive

    /// <summary>
    /// Enables or disables the 2D and 3D cameras together.
    /// </summary>
    public void EventReceive(bool isReceive) {
        camera2d.enabled = isReceive;
        camera3d.enabled = isReceive;
    }

    #endregion
    
    #region Battle Action

    private IEnumerator BattleBegin(Dictionary<string, System.Object> p) {
        yield break;
    }

    private IEnumerator BattleEnd(Dictionary<string, System.Object> p) {
        float rateTime = 0f;
        // Waits 2 seconds of game time: at gameSpeed 2 this is about 1 real second.
        while (2f > (rateTime += Time.deltaTime * ElhazData.gameSpeed)) {
            yield return null;
        }
		battleCharacterTurnMark.SetActive(false);
    }

    /// <summary>
    /// Defaults to the victory jingle.
    /// </summary>
    private IEnumerator BossEndBGM() {
        yield return StartCoroutine(BossEndBGM(true));
    }
    
    private IEnumerator BossEndBGM(bool isVictory) {
        // The jingle is played once and polled each frame until it stops. Only then does the
        // end-of-battle music start, so the two never overlap.
        adventureBGM.loop = false;
        if (isVictory) {
            adventureBGM.clip = Resources.Load<AudioClip>("Sound/Action/Act_BattleWin");
        }
        else {
            adventureBGM.clip = Resources.Load<AudioClip>("Sound/Action/Act_BattleLose");
        }
        adventureBGM.Play();
        while (adventureBGM.isPlaying) {
            yield return null;
        }
        // The end music is set to not loop as well.
        adventureBGM.loop = false;
        adventureBGM.clip = Resources.Load<AudioClip>("Sound/BGMBattleEnd");
        adventureBGM.Play();
    }
    #endregion
    
    #region BattleFunctionAnimation

	private IEnumerator BattleCharacterMoveForward(Dictionary<string, System.Object> p) {
		TargetEnum moveTargetIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		// p2 is a JSON array of targets and must hold at least one entry; only the first is passed
		// on. p3 and p4 are read but not forwarded.
		TargetEnum[] focusTargetIndex = JsonReader.Deserialize<TargetEnum[]>(p["p2"].ToString());
		int abilityLevelIndex = p.ContainsKey("p3") ? Convert.ToInt32(p["p3"]) : 0;
		bool isCritical = p.ContainsKey("p4") ? Convert.ToBoolean(p["p4"]) : false;
		
		yield return StartCoroutine(BattleCharacterMoveForward(moveTargetIndex, focusTargetIndex[0]));
	}

	private IEnumerator BattleCharacterMoveBackward(Dictionary<string, System.Object> p) {
		TargetEnum moveTargetIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		int abilityLevelIndex = p.ContainsKey("p3") ? Convert.ToInt32(p["p3"]) : 0;
		int motionType = 0;
		// A NONE target leaves before any characterDataSet lookup.
		if (TargetEnum.NONE == moveTargetIndex) {
			yield break;
		}
		Packet2.CharacterData characterData = (characterDataSet[moveTargetIndex] as CharacterDataSet).data;
		// The motion type comes from the ability level when p3 is positive. Otherwise it comes
		// from the character's own set, found through item index, then character_set_index, then
		// characterSet.
		if (0 < abilityLevelIndex) {
			// 스킬일 때
			motionType = Cache.AbilityLevel.GetData(abilityLevelIndex).motion;
		}
		else {
			// 캐릭터 기본 어빌리티일 때
			int setIndex = Cache.Item.GetData(characterData.item_index).character_set_index;
			Model.CharacterSetData characterSetData = ElhazData.characterModel.characterSet[setIndex] as Model.CharacterSetData;
			motionType = characterSetData.motion;
		}
		
		// The skill camera is still active after a cast and is torn down here. If its culling mask
		// is only "CharacterSkill", as the ultimate cast sets it, the reset is instant and the "3D
		// Layer" mask is restored. Otherwise the reset takes 0.5.
		if (commonSkillCamera.activeSelf) {
			SkillCameraLinkOff();
			if(commonSkillCamera.camera.cullingMask == LayerMask.GetMask("CharacterSkill")){
				Debug.Log("test");
				yield return StartCoroutine(SkillCameraWorkReset(0f));
				commonSkillCamera.camera.cullingMask = LayerMask.GetMask("3D Layer");
			}
			else
				yield return StartCoroutine(SkillCameraWorkReset(0.5f));
			
			// HP billboards on both sides go back to their normal camera, undoing SetTempCamera
			// from the ultimate cast.
			ObjectBillboard[] playerBillboarHp = playerCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
			for (int i = 0, n = playerBillboarHp.Length; i < n; i++) {
				playerBillboarHp[i].ResetCamera();
			}
			
			ObjectBillboard[] enemyBillboarHp = otherCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
			for (int i = 0, n = enemyBillboarHp.Length; i < n; i++) {
				enemyBillboarHp[i].ResetCamera();
			}
			
			current3dCam = camera3d.camera;
			commonSkillCamera.SetActive(false);
			// The camera goes back to fixed local angles (15, 270, 0) so the next cast starts from
			// the same pose.
			commonSkillCamera.transform.localEulerAngles = new Vector3(15f, 270f, 0f);
		}

		// Every character moved to layerSkill for a cast is returned to layerNormal.
		foreach (TargetEnum target in characterDataSet.Keys) {
			GameObject character = (characterDataSet[target] as CharacterDataSet).character;
			if (character.layer != layerNormal) {
				SetLayerRecursively(character, layerNormal);
			}
		}
		// Undoes the reversed back-face culling used for mirrored enemy casts.
		GL.SetRevertBackfacing(false);
		
		GameObject moveTarget = (characterDataSet[moveTargetIndex] as CharacterDataSet).character;
		// Only motion type 1 snaps the mover back to its slot and plays "Wait"; other types keep
		// their position.
		switch (motionType) {
			case 1: {
				Vector3 moveTargetPos = GetTargetPosition(moveTargetIndex);
				moveTarget.transform.position = moveTargetPos;
				moveTarget.animation.Play("Wait");
				break;
			}
		}
		// Characters with forces 1 face rotation 0, all others 180.
		if (characterData.forces == 1) {
			moveTarget.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		} else {
			moveTarget.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		}
	}

	private IEnumerator BattleCharacterCastAbility(Dictionary<string, System.Object> p) {
		TargetEnum casterIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		// p2 is optional here. When it is missing, or the caster is NONE, nothing is shown.
		TargetEnum[] focusTargetIndexes = p.ContainsKey("p2") ? JsonReader.Deserialize<TargetEnum[]>(p["p2"].ToString()) : null;
		int abilityLevelIndex = Convert.ToInt32(p["p3"]);
		if (TargetEnum.NONE == casterIndex || focusTargetIndexes == null) {
			yield break;
		}
		GameObject caster = (characterDataSet[casterIndex] as CharacterDataSet).character;
		
		yield return StartCoroutine(SkillCameraWork(Function.FindChild(caster, "Bip001"), 12f, 0.5f));
		// WaitForSeconds counts real time under Time.timeScale and is not shortened by gameSpeed.
		yield return new WaitForSeconds (1f);
		
		// For motion 1 the camera link is started without waiting, so the caster can move while
		// followed. Any other motion resets the camera over 0.5.
		if (1 == Cache.AbilityLevel.GetData(abilityLevelIndex).motion) {
			StartCoroutine(SkillCameraLink(Function.FindChild(caster, "Bip001")));
		}
		else {
			yield return StartCoroutine(SkillCameraWorkReset(0.5f));
		}

	}
	
	private IEnumerator BattleCharacterCastUltimateAbility(Dictionary<string, System.Object> p){
		TargetEnum casterIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		TargetEnum[] focusTargetIndexes = JsonReader.Deserialize<TargetEnum[]>(p["p2"].ToString());
		int abilityLevelIndex = Convert.ToInt32(p["p3"]);
		if (TargetEnum.NONE == casterIndex) {
			yield break;
		}
		GameObject caster = (characterDataSet[casterIndex] as CharacterDataSet).character;
		Debug.Log(caster.name + " : " + casterIndex);
		GameObject cameraCriticalSKill = Function.FindChild(caster, "SkillCamera");
		
		// Both cameras' matrices are reset first, so a mirror left by an earlier enemy cast does
		// not stack.
		commonSkillCamera.camera.ResetWorldToCameraMatrix();
		commonSkillCamera.camera.ResetProjectionMatrix();
		cameraCriticalSKill.camera.ResetWorldToCameraMatrix();
		cameraCriticalSKill.camera.ResetProjectionMatrix();
		// Enemy casts are viewed mirrored by flipping X in the projection. Mirroring reverses
		// triangle winding, so back-face culling is reversed to keep faces visible.
		if(EnumConvert.ToForcesEnum(casterIndex) == ForcesEnum.ENEMY){
			GL.SetRevertBackfacing(true);
			commonSkillCamera.camera.projectionMatrix = commonSkillCamera.camera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1f, 1f, 1f));
			cameraCriticalSKill.camera.projectionMatrix = cameraCriticalSKill.camera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1f, 1f, 1f));
		
		}
		
		Function.AttachChild(caster, commonSkillCamera, false);
	    
		// One frame passes after attaching before the local pose is set.
		yield return null;
		
		commonSkillCamera.transform.localPosition = posCastSkill;
		commonSkillCamera.transform.localRotation = Quaternion.Euler(rotCastSkill);
		commonSkillCamera.camera.orthographicSize = 12f;
		// The skill camera draws only "CharacterSkill". Only the caster and its focus targets,
		// moved to layerSkill below, appear in it.
		commonSkillCamera.camera.cullingMask = LayerMask.GetMask("CharacterSkill");
		
		SetLayerRecursively(caster, layerSkill);

		current3dCam = camera3d.camera;
		commonSkillCamera.SetActive(true);
		
		ObjectBillboard[] playerBillboarHp = playerCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
		for (int i = 0, n = playerBillboarHp.Length; i < n; i++) {
			playerBillboarHp[i].SetTempCamera(commonSkillCamera.camera);
		}
		
		ObjectBillboard[] enemyBillboarHp = otherCharacterPlace.GetComponentsInChildren<ObjectBillboard>();
		for (int i = 0, n = enemyBillboarHp.Length; i < n; i++) {
			enemyBillboarHp[i].SetTempCamera(commonSkillCamera.camera);
		}
		foreach(TargetEnum targetIndex in focusTargetIndexes) {
			GameObject target = (characterDataSet[targetIndex] as CharacterDataSet).character;
			SetLayerRecursively(target, layerSkill);
		}
		
		// The cut-in is added to effectList so a speed toggle during it also changes its speed.
		GameObject effectSkillCutScene = Instantiate(effectBattleSceneSkills) as GameObject;
		Function.AttachChild(uiPopup, effectSkillCutScene);
		SetObjectSpeed(effectSkillCutScene);
		effectList.Add(effectSkillCutScene);
		
		Packet2.CharacterData characterData = (characterDataSet[casterIndex] as CharacterDataSet).data;
		// The skill name and illustration come from the caster's ability1 entry and item index,
		// not from p3.
		Function.FindChild(effectSkillCutScene, "LabelSkillName").GetComponent<UILabel>().text = Cache.AbilityLevel.GetData(characterData.ability.ability1.ability_level_index).name;
		yield return StartCoroutine(Download.Instance.LoadData("Illust_"+ characterData.item_index));
		Texture illustration = Download.Instance.GetData("Illust_" + characterData.item_index) as Texture;
		Function.FindChild(effectSkillCutScene, "TextureCardIllustration").GetComponent<UITexture>().mainTexture = illustration;
		
		ClientManager.Instance.Log(Cache.AbilityLevel.GetData(characterData.ability.ability1.ability_level_index).name);
		
		// 이펙트의 길이만큼 기다려주어야한다.
		Animator anim = effectSkillCutScene.GetComponent<Animator>();
		float waitSeconds = 0, rateTime = 0;
		// The state length reads 0 until the Animator has evaluated, so frames pass until it is
		// positive. Then that length is waited out in game time.
		while((waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length) <= 0){
			yield return null;
		}
		while(waitSeconds > (rateTime += Time.deltaTime * ElhazData.gameSpeed)){
				yield return null;
			}
		effectList.Remove(effectSkillCutScene);
		Destroy(effectSkillCutScene);
		
		// After the cut-in there is 1 real second and then 1 second of game time.
		yield return new WaitForSeconds (1f);
		waitSeconds = 1f;
		rateTime = 0f;
		while(waitSeconds > (rateTime += Time.deltaTime * ElhazData.gameSpeed)){
				yield return null;
			}
		
		// Motion 1 places the camera at the short-skill pose and motion 2 at the long-skill pose;
		// other values keep the cast pose.
		if(Cache.AbilityLevel.GetData(abilityLevelIndex).motion == 1){
			commonSkillCamera.transform.localPosition = posShortSkill;
			commonSkillCamera.transform.localRotation = Quaternion.Euler(rotShortSkill);
		}
		else if(Cache.AbilityLevel.GetData(abilityLevelIndex).motion == 2){
			commonSkillCamera.transform.localPosition = posLongSkill;
			commonSkillCamera.transform.localRotation = Quaternion.Euler(rotLongSkill);
		}

	}

	private IEnumerator BattleCharacterActionOffense(Dictionary<string, System.Object> p) {
		TargetEnum casterIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		TargetEnum[] focusTargetIndex = JsonReader.Deserialize<TargetEnum[]>(p["p2"].ToString());
		int abilityLevelIndex = p.ContainsKey("p3") ? Convert.ToInt32(p["p3"]) : 0;
		bool isCritical = p.ContainsKey("p4") ? Convert.ToBoolean(p["p4"]) : false;
		// p5 to p8 are arrays parallel to the focus targets. isBlock and factor are indexed by
		// target position below, so they need at least as many entries.
		bool[] isBlock = JsonReader.Deserialize<bool[]>(p["p5"].ToString());
		int[] factor = JsonReader.Deserialize<int[]>(p["p6"].ToString());

		int[] maxHealth = JsonReader.Deserialize<int[]>(p["p7"].ToString());
		int[] currentHealth = JsonReader.Deserialize<int[]>(p["p8"].ToString());
		CharacterDataSet dataSet = characterDataSet[casterIndex] as CharacterDataSet;
		if (TargetEnum.NONE == casterIndex || 0 == focusTargetIndex.Length) {
			yield break;
		}
		GameObject character = (characterDataSet[casterIndex] as CharacterDataSet).character;
			// With a single target on the other side, the caster turns to face it, and is then
			// flattened to yaw only below.
			if (2 > focusTargetIndex.Length) {
			ForcesEnum attackerForces = EnumConvert.ToForcesEnum(casterIndex);
			ForcesEnum defenderForces = EnumConvert.ToForcesEnum(focusTargetIndex[0]);
			if (!attackerForces.Equals(defenderForces)) {
				character.transform.LookAt(GetTargetPosition(focusTargetIndex[0]));
			}
		}

		if (dataSet.data.forces == 1) {
			character.transform.localRotation = Quaternion.Euler(new Vector3(0f, character.transform.rotation.eulerAngles.y, 0f));
		} else {
			character.transform.localRotation = Quaternion.Euler(new Vector3(0f, character.transform.rotation.eulerAngles.y, 0f));
		}

		// A positive p3 means an ability. A critical hit with a rank of 5 or more takes the
		// special path.
		if (0 < abilityLevelIndex) {
			// 어빌리티를 사용하였을 때 처리
			if (null != dataSet.cardSlot) {
				dataSet.cardSlot.UseSkill();
			}
			Debug.Log(abilityLevelIndex + " : " + isCritical + " : " + Cache.AbilityLevel.GetData(abilityLevelIndex).rank);
			if(isCritical && 5 <= Cache.AbilityLevel.GetData(abilityLevelIndex).rank)
			{
				// The ability effect coroutine (type 2) completes before the special motion
				// starts.
				yield return StartCoroutine(BattleAbilityEffect(casterIndex, focusTargetIndex, abilityLevelIndex, 2, isCritical, isBlock, factor, maxHealth, currentHealth));
				CharacterMotionPlay(characterDataSet[casterIndex] as CharacterDataSet, CharacterAnimEnum.Skill_Special);
				GameObject characterCamera = Function.FindChild(character, "SkillCamera");
				// While "SkillSpecial" plays, the shared skill camera copies the caster's own
				// "SkillCamera" child each frame, including its orthographic size.
				while (character.animation.IsPlaying("SkillSpecial")) {
					commonSkillCamera.transform.position = characterCamera.transform.position;
					commonSkillCamera.transform.rotation = characterCamera.transform.rotation;
					commonSkillCamera.camera.orthographicSize = characterCamera.camera.orthographicSize;
				yield return null;
				}
				}
			else{
				// Normal skills use effect type 1 and the "Skill" motion, then return to "Wait".
				yield return StartCoroutine(BattleAbilityEffect(casterIndex, focusTargetIndex, abilityLevelIndex, 1, isCritical, isBlock, factor, maxHealth, currentHealth));
					CharacterMotionPlay(characterDataSet[casterIndex] as CharacterDataSet, CharacterAnimEnum.Skill);
					while (character.animation.IsPlaying("Skill")) {
					yield return null;
				}
				character.animation.CrossFade("Wait");
			}

		} else {
			// 평타를 사용할 경우 처리
			int setIndex = Cache.Item.GetData((characterDataSet[casterIndex] as CharacterDataSet).data.item_index).character_set_index;
			Model.CharacterSetData characterSetData = ElhazData.characterModel.characterSet[setIndex] as Model.CharacterSetData;
			int motionType = characterSetData.motion;
			
			// Hit reactions, plus shot reactions for ranged motion type 2, are started per target
			// without waiting, so they play alongside the attack.
			for (int i = 0; i < focusTargetIndex.Length; i++) {
				CharacterDataSet targetDataSet = characterDataSet[focusTargetIndex[i]] as CharacterDataSet;
				if (2 == motionType) {
					// 공격자가 원거리 공격이면 피격자쪽도 Shot에 대한 애니메이션 처리 
					StartCoroutine(BattleCharacterActionShot(focusTargetIndex[i], casterIndex));
				}
				StartCoroutine(BattleCharacterActionHit(focusTargetIndex[i], casterIndex, motionType, isCritical, isBlock[i], factor[i]));
			}
			CharacterMotionPlay(characterDataSet[casterIndex] as CharacterDataSet, CharacterAnimEnum.Attack);
			
			while (character.animation.IsPlaying("Attack")) {
				yield return null;
			}

			character.animation.CrossFade("Wait");
			// Ranged attacks then wait projectileReachTime divided by gameSpeed: 0.6 at speed 2 is
			// 0.3 seconds.
			if (2 == motionType) {
                // 원거리 공격
				yield return new WaitForSeconds (projectileReachTime / ElhazData.gameSpeed);
			}
		}
	}

	private IEnumerator BattleCharacterActionDeath(TargetEnum targetIndex) {
		if (TargetEnum.NONE == targetIndex) {
			yield break;
		}
		// 죽은 유닛의 카드 슬롯을 회색으로 표시
		CharacterDataSet dataSet = characterDataSet[targetIndex] as CharacterDataSet;
		if (null != dataSet.cardSlot) {
			UITexture thumbnail = dataSet.cardSlot.thumbnail;
			// The thumbnail is dimmed to 25% grey. BattleCharacterActionLive sets it back to
			// white.
			thumbnail.color = new Color(0.25f, 0.25f, 0.25f);
		}
		
		CharacterMotionPlay(dataSet, CharacterAnimEnum.Dead);
		// The HP gauge is hidden on death.
		dataSet.characterHpGauge.gameObject.SetActive(false);
	}

	private IEnumerator BattleCharacterActionLive(Dictionary<string, System.Object> p) {
		TargetEnum targetIndex = (TargetEnum)Convert.ToInt32(p["p1"]);
		if (TargetEnum.NONE == targetIndex) {
			yield break;
		}
		// 되살아난 유닛의 카드 슬롯을 원래 색으로 표시
		CharacterDataSet dataSet = characterDataSet[targetIndex] as CharacterDataSet;
		if (null != dataSet.cardSlot) {
			UITexture thumbnail = dataSet.cardSlot.thumbnail;
			thumbnail.color = Color.white;
		}
		GameObject character = (characterDataSet[targetIndex] as CharacterDataSet).character;
        // A target already playing "Attack" is left as it is. Otherwise the coroutine waits for
        // "Attacked" to finish, then plays "Wait".
        if (character.animation.IsPlaying("Attack")) {
            yield break;
        }
		while (character.animation.IsPlaying("Attacked")) {
			yield return null;
		}
		character.animation.Play("Wait");
	}

	private IEnumerator BattleCharacterActionShot(TargetEnum targetIndex, TargetEnum casterIndex) {
		yield break;
	}
	
	private IEnumerator BattleHeal(TargetEnum targetIndex, int factor, bool isCritical) {
		CharacterDataSet dataSet = characterDataSet[targetIndex] as CharacterDataSet;
		// Health is raised and clamped to the range 0 to max_health. Example: 80 of 100 plus 30
		// gives 100. The popup still shows the full factor, 30.
		dataSet.data.current_health += factor;
		dataSet.data.current_health = Mathf.Clamp(dataSet.data.current_health, 0, dataSet.data.max_health);
        // 힐도 데미지 처럼 울리도록 처리
		GameObject battleDamage = Instantiate(uiBattleDamage) as GameObject;
		Function.AttachChild(uiPopup, battleDamage, false);
        // SetDamage runs alongside this coroutine, and the popup's speed is set right after it
        // starts.
        StartCoroutine(battleDamage.GetComponent<UIBattleDamage>().SetDamage(2, factor, isCritical, false, false, false, dataSet.characterHpGauge.hpProgressBar));
		SetObjectSpeed(battleDamage);
		effectList.Add(battleDamage);
        if (isCritical) {
            // Critical heals draw the popup at double scale.
            battleDamage.transform.localScale *= 2;
        }
        UILabel labelDamage = Function.FindChild(battleDamage, "LabelDamage").GetComponent<UILabel>();
        labelDamage.color = Color.green;
        labelDamage.text = factor.ToString();
        // The popup stays in effectList until its animation stops, so speed changes reach it, and
        // then it is destroyed.
        while (battleDamage.animation.isPlaying) {
            yield return null;
        }
		effectList.Remove(battleDamage);
		Destroy(battleDamage);
	}
	#endregion
}
