/*
 * Plays scripted story scenes. A scenario result is either passed in or fetched by HTTP POST and
 * deserialized from JSON, and RunAnimation turns its timeline entries into delayed coroutine calls
 * to the Animation* methods, looked up by name. Those methods drive UI slots that Start caches:
 * text, name, left/center/right textures and characters, background, 2D and 3D effects, tutorial
 * block, blackout and BGM. The fields scenario, scenarioData, isPlayScenario and
 * currentScenarioEventCondition are shared between the start paths and the end step.
 * AnimationScenarioEnd reports completion, shows merged rewards, may chain a follow-up and finally
 * awaits ScenarioEndEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Pathfinding.Serialization.JsonFx;


using UnityEngine;

public class ScenarioManager : MonoBehaviour
{
    /// <summary>
    /// Result currently being played. AnimationScenarioEnd reads its reward list, and each start
    /// path replaces it before the timeline runs.
    /// </summary>
    Packet2.ScenarioResult scenario = new Packet2.ScenarioResult();
    /// <summary>
    /// SkipScenario clears this flag and each start path sets it back to true. While it is false,
    /// RunAnimation only runs the show-effect and end entries.
    /// </summary>
    bool isPlayScenario = true;

    #region - GameObject
    public GameObject scenarioBGM;
    public GameObject textGroup;//text
    public GameObject nameGroup;//name
    private UILabel text;
    /// <summary>
    /// This field is named name, so inside this class it hides the inherited Object.name. Methods
    /// that declare a local string called name shadow it again.
    /// </summary>
    private UILabel name;
    public GameObject characterGroup;//character
    /// <summary>
    /// Slot objects found by child name in Start. Each character slot receives its built character
    /// as a child named "Character".
    /// </summary>
    private GameObject characterLeft;
    private GameObject characterCenter;
    private GameObject characterRight;
    public GameObject textureGroup;//texture
    private GameObject textureLeft;
    private GameObject textureCenter;
    private GameObject textureRight;
    public GameObject background;
    public GameObject effectGroup;
    public GameObject effect3DGroup;
    public GameObject rewardGroup;
    public UILabel rewardTitle;
    public GameObject skipBtn;

    public GameObject blackout;
    public GameObject tutorialLayer;

    #endregion

    /// <summary>
    /// Prefab for one reward row. Start loads it once and RewardDisplay instantiates it per merged
    /// reward index.
    /// </summary>
    private UnityEngine.Object uiListItemReward;
    /// <summary>
    /// Caches the labels and slots by fixed child names. These fields stay null until this runs, so
    /// every Animation* method that touches them depends on Start having run first.
    /// </summary>
    void Start()
    {
        uiListItemReward = Resources.Load("Prefab/UI/ListItem/UIListItemReward");
        text = Function.FindChild(textGroup, "LabelText").GetComponent<UILabel>();

        name = Function.FindChild(nameGroup, "LabelName").GetComponent<UILabel>();

        characterLeft = Function.FindChild(characterGroup, "LeftPosition");
        characterCenter = Function.FindChild(characterGroup, "CenterPosition");
        characterRight = Function.FindChild(characterGroup, "RightPosition");

        textureLeft = Function.FindChild(textureGroup, "LeftPosition");
        textureCenter = Function.FindChild(textureGroup, "CenterPosition");
        textureRight = Function.FindChild(textureGroup, "RightPosition");
    }

    /// <summary>
    /// Clears the global playing flag that RunAnimation sets, then loads CityScene through a fade.
    /// </summary>
    private void Exit()
    {
        ElhazData.isScenarioPlaying = false;
        FadeInOut.LoadLevel("CityScene", 0.8f, 0f, Color.black);
    }

    /// <summary>
    /// Static data for the scenario being played. RewardDisplay takes its name for the title, and
    /// AnimationScenarioStart and AnimationScenarioEnd read its skip flag and scenario_index, so it
    /// must be set before the timeline reaches those entries.
    /// </summary>
    Model.ScenarioData scenarioData;
    /// <summary>
    /// Indexes of zero or less, or indexes missing from the cache, do nothing. Otherwise it POSTs
    /// /ScenarioProcess with scenario_index, and ScenarioProcessSuccess plays the reply.
    /// currentScenarioEventCondition is not changed here, so the condition-specific end steps
    /// follow whatever condition an earlier call left.
    /// </summary>
    public IEnumerator StartScenario(int scenarioIndex)
    {
        if (scenarioIndex > 0)
        {
            scenarioData = Cache.Scenario.GetData(scenarioIndex);
            if (scenarioData != null)
            {
                yield return StartCoroutine(ClientManager.Instance.http.Request("/ScenarioProcess").AddParam("scenario_index", scenarioIndex + "").DoPost(ScenarioProcessSuccess));
            }
        }
    }
    /// <summary>
    /// Plays only when the cached event_condition_index equals the given condition; for example, a
    /// scenario tied to BUILD_COMPLETE is ignored when called with CITY_SCENE_ENTER. It records the
    /// condition, then POSTs /ScenarioCheck. Success continues to /ScenarioProcess and failure
    /// hides the layers.
    /// </summary>
    public IEnumerator StartScenario(int scenarioIndex, ScenarioEventConditionEnum scenarioEventCondition)
    {
        if (scenarioIndex > 0)
        {
            scenarioData = Cache.Scenario.GetData(scenarioIndex);
            if (scenarioData != null&& scenarioData.event_condition_index == (int)scenarioEventCondition)
            {
                currentScenarioEventCondition = scenarioEventCondition;

                yield return StartCoroutine(ClientManager.Instance.http.Request("/ScenarioCheck").DoPost(ScenarioCheckSuccess, ScenarioCheckFailure));
            }
        }
    }

    /// <summary>
    /// Condition of the scenario now playing. AnimationScenarioEnd uses it to re-enable city
    /// effects, chain a prologue follow-up or reload buildings.
    /// </summary>
    ScenarioEventConditionEnum currentScenarioEventCondition;
    /// <summary>
    /// Plays an already received result without any request. For the four city-related conditions
    /// it puts the city into event-receive mode and turns off cityEffect; AnimationScenarioEnd
    /// turns cityEffect back on for the same four conditions.
    /// </summary>
    public IEnumerator StartScenario(ScenarioEventConditionEnum scenarioEventCondition, Packet2.ScenarioResult scenario)
    {
        this.scenario = scenario;

        scenarioData = Cache.Scenario.GetData(scenario.scenario_index);
        isPlayScenario = true;
        tutorialLayer.SetActive(true);
        textureGroup.SetActive(true);
        effectGroup.SetActive(true);
        effect3DGroup.SetActive(true);
        currentScenarioEventCondition = scenarioEventCondition;
        if (scenarioEventCondition == ScenarioEventConditionEnum.CITY_SCENE_ENTER
            || scenarioEventCondition == ScenarioEventConditionEnum.BUILD_COMPLETE
            || scenarioEventCondition == ScenarioEventConditionEnum.QUESTMARK_CLICK || scenarioEventCondition == ScenarioEventConditionEnum.ADVENTURE_MAP_ENTER)
        {
            CityManager.Instance.EventReceive(true);
            CityManager.Instance.cityEffect.enabled = false;
        }

        yield return StartCoroutine(RunAnimation(scenario.timeline));
    }
    /// <summary>
    /// Runs after /ScenarioCheck succeeds. Unlike StartScenario(int), the follow-up
    /// /ScenarioProcess request carries no scenario index.
    /// </summary>
    private IEnumerator ScenarioCheckSuccess(string text)
    {
        yield return StartCoroutine(ClientManager.Instance.http.Request("/ScenarioProcess").DoPost(ScenarioProcessSuccess));
    }
    /// <summary>
    /// After a failed check no timeline runs, so the layers that a scenario would use are hidden
    /// here after one frame.
    /// </summary>
    private IEnumerator ScenarioCheckFailure(string text, Packet2.Result result)
    {
        yield return null;
        tutorialLayer.SetActive(false);
        textureGroup.SetActive(false);
        effectGroup.SetActive(false);
        effect3DGroup.SetActive(false);
    }
    /// <summary>
    /// Turns the /ScenarioProcess JSON reply into the shared scenario, sets the play flag back to
    /// true so an earlier skip does not carry over, and plays its timeline.
    /// </summary>
    private IEnumerator ScenarioProcessSuccess(string text)
    {
        isPlayScenario = true;
        scenario = JsonReader.Deserialize<Packet2.ScenarioResult>(text);
        tutorialLayer.SetActive(true);
        textureGroup.SetActive(true);
        effectGroup.SetActive(true);
        effect3DGroup.SetActive(true);
        yield return StartCoroutine(RunAnimation(scenario.timeline));
    }
    /// <summary>
    /// Like the overload that takes a condition, but it leaves the event condition, city state and
    /// layers alone; RunAnimation activates the layers itself.
    /// </summary>
    public IEnumerator StartScenario(Packet2.ScenarioResult scenario)
    {
        this.scenario = scenario;
        isPlayScenario = true;
        scenarioData = Cache.Scenario.GetData(scenario.scenario_index);
        yield return StartCoroutine(RunAnimation(scenario.timeline));
    }

    /// <summary>
    /// Only lowers the flag, which the timeline loop checks per entry. An entry already running
    /// finishes, and later entries other than show-effect and end are passed over.
    /// </summary>
    public void SkipScenario()
    {
        isPlayScenario = false;
    }

    /// <summary>
    /// One instantiated row per distinct reward index, in dictionary key order. It is read
    /// afterwards to center the list.
    /// </summary>
    GameObject[] rewardListItem;
    /// <summary>
    /// Shows the merged rewards, then stays running until RewardClose deactivates the group. An
    /// empty list returns at once with nothing shown. The title uses scenarioData.name, so
    /// scenarioData must already be set.
    /// </summary>
    public IEnumerator RewardDisplay(List<Packet2.RewardData> rewardData)
    {
        if (rewardData.Count > 0)
        {
            rewardTitle.text = LocalizeManager.Instance.GetScenarioString(scenarioData.name);
            // Sums values per reward index: rewards (5,100), (5,50) and (7,1) become {5:150, 7:1},
            // giving two rows.
            Dictionary<int, int> rewardMerge = new Dictionary<int, int>();
            foreach (Packet2.RewardData reward in rewardData)
            {
                if (rewardMerge.ContainsKey(reward.index))
                {
                    rewardMerge[reward.index] += reward.value;
                }
                else
                {
                    rewardMerge.Add(reward.index, reward.value);
                }
            }

            GameObject rewardList = Function.FindChild(rewardGroup, "RewardList");

            //ClearData
            rewardListItem = new GameObject[rewardMerge.Count];
            // Rows left from an earlier display are removed before the new ones are attached.
            Function.RemoveChilds(rewardList);

            //Active//
            rewardGroup.SetActive(true);

            //스크롤 패널 획득
            UIDraggablePanel draggablePanel = rewardGroup.GetComponentInChildren<UIDraggablePanel>();

            int i = 0;
            foreach (int index in rewardMerge.Keys)
            {
                //리스트 생성
                GameObject listItem = Instantiate(uiListItemReward) as GameObject;
                Function.AttachChild(rewardList, listItem);
                listItem.name = "ListItemReward" + i;
                listItem.GetComponent<ListItemReward>().SetItem(index, rewardMerge[index], draggablePanel);
                rewardListItem[i] = listItem;
                
                i++;
            }

            rewardList.GetComponent<UITable>().Reposition();
            // Dragging is enabled only for more than five rows; with five or fewer the list stays
            // fixed.
            draggablePanel.enabled = rewardMerge.Count > 5 ? true : false;


            // Row positions are read one frame after the table was repositioned.
            yield return null;
            Vector3 listPosition = rewardList.transform.localPosition;
            float listWidth = 0;
            for (int k = 0; k < rewardListItem.Length; k++)
            {
                listWidth += rewardListItem[k].transform.localPosition.x;
            }
            // The average row x, scaled by the list's x scale, becomes the leftward shift. Rows at
            // x 0, 100 and 200 with scale 1 give 300 / 3 = 100, so the list moves to x -100 and
            // the middle row lands on the parent's origin.
            listWidth = listWidth / rewardListItem.Length * rewardList.transform.localScale.x;
            listPosition.x = -listWidth;
            rewardList.transform.localPosition = listPosition;

            // Keeping this loop alive means AnimationScenarioEnd, which awaits this coroutine,
            // does not continue until the reward group is deactivated.
            while (rewardGroup.activeSelf)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Starts the close step that ends RewardDisplay's wait loop.
    /// </summary>
    public void RewardClose()
    {
        StartCoroutine(RewardCloseProcess());
    }

    /// <summary>
    /// Removes the rows and deactivates the group, which releases RewardDisplay. It then asks Unity
    /// to unload assets that are no longer referenced.
    /// </summary>
    private IEnumerator RewardCloseProcess()
    {
        GameObject rewardList = Function.FindChild(rewardGroup, "RewardList");
        Function.RemoveChilds(rewardList);

        rewardGroup.SetActive(false);
        Resources.UnloadUnusedAssets();
        yield break;
    }

    /// <summary>
    /// Plays timeline entries in order. Each entry waits d milliseconds (d = 1500 gives 1.5 s),
    /// then starts the coroutine named by the Description of AnimationEnum value a, passing p as
    /// its single argument. Unity's string form of StartCoroutine looks that method up on this
    /// component. When c is true the loop waits for the entry to finish; otherwise the entry runs
    /// alongside, and the next entry's delay starts at once.
    /// </summary>
    private IEnumerator RunAnimation(List<TimelineData> timeline)
    {
        // City event reception is blocked during playback and allowed again after the loop.
        // Entries started without waiting may still be running at that point.
        if (Application.loadedLevelName.Equals("CityScene"))
        {
            CityManager.Instance.eventReceiveEnable = false;
        }
        tutorialLayer.SetActive(true);
        textureGroup.SetActive(true);
        effectGroup.SetActive(true);
        effect3DGroup.SetActive(true);

        // AnimationScenarioEnd or Exit clears this global flag again.
        ElhazData.isScenarioPlaying = true;
        ClientManager.Instance.Log("RunAnimation before");
        ClientManager.Instance.Log("RunAnimation");
        foreach (TimelineData time in timeline)
        {
            // A skipped scenario still ends: its end hides the layers and reports it complete.
            if (isPlayScenario || time.a == (int)AnimationEnum.SCENARIO_SHOW_EFFECT || time.a == (int)AnimationEnum.SCENARIO_END)
            {
                yield return new WaitForSeconds(time.d / 1000.0f);
                if (time.c)
                {
                    yield return StartCoroutine(Function.GetEnumDescription((AnimationEnum)time.a), time.p);
                }
                else
                {
                    StartCoroutine(Function.GetEnumDescription((AnimationEnum)time.a), time.p);
                }
            }
        }

        if (Application.loadedLevelName.Equals("CityScene"))
        {
            CityManager.Instance.eventReceiveEnable = true;
        }
    }

    #region Animation
    /// <summary>
    /// Performs no action; the entry's delay d alone produces the pause.
    /// </summary>
    public IEnumerator AnimationDelay(Dictionary<string, object> p)
    {
        yield break;
    }
    /// <summary>
    /// Loads an effect prefab named "Scenario_" + data. If that name does not exist, it tries the
    /// Kr, Jp or En prefix for the current language; any other language keeps the first name. The
    /// instance is renamed to data so AnimationScenarioHideEffect can find it.
    /// </summary>
    public IEnumerator AnimationScenarioShowEffect(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();

        string name = "Scenario_" + data;

        yield return StartCoroutine(Download.Instance.LoadData(name));
        if (!Download.Instance.Exists(name))
        {
            switch (LocalizeManager.Instance.Language)
            {
                case LocalLanguage.Korean:
                    name = "ScenarioKr_" + data;
                    break;
                case LocalLanguage.Japanese:
                    name = "ScenarioJp_" + data;
                    break;
                case LocalLanguage.English:
                    name = "ScenarioEn_" + data;
                    break;
            }
            yield return StartCoroutine(Download.Instance.LoadData(name));
        }

        GameObject effect = Instantiate(Download.Instance.GetData(name)) as GameObject;
        Function.AttachChild(effectGroup, effect);
        effect.name = data;

        // Two frames pass before the Animator's clip state is read. The coroutine then waits each
        // layer-0 clip's length in turn, so a waiting timeline entry lasts as long as those clips
        // combined.
        yield return null;
        yield return null;
        Animator anim = effect.GetComponent<Animator>();
        foreach (AnimationInfo animInfo in anim.GetCurrentAnimationClipState(0))
        {
            ClientManager.Instance.Log(animInfo.clip.length);
            yield return new WaitForSeconds(animInfo.clip.length);
        }
    }
    /// <summary>
    /// Shows illustration "Illust_" + p3 in the left texture slot. If p2 names a clip, it plays
    /// that clip on the slot parent's Animation and waits its length. An empty p3 does nothing at
    /// all, including the animation.
    /// </summary>
    public IEnumerator AnimationScenarioShowLeftTexture(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        string animation = p["p2"].ToString().Trim();
        string illust = p["p3"].ToString().Trim();

        if (!string.Empty.Equals(illust))
        {
            string name = "Illust_" + illust;
            yield return StartCoroutine(Download.Instance.LoadData(name));
            Texture image = Download.Instance.GetData(name) as Texture;
            textureLeft.GetComponent<UITexture>().mainTexture = image;
            textureLeft.SetActive(true);

            if (!string.Empty.Equals(animation))
            {
                textureLeft.transform.parent.animation.Play(animation);
                yield return new WaitForSeconds(textureLeft.transform.parent.animation.GetClip(animation).length);
            }
        }
    }
    /// <summary>
    /// Same steps as the left texture, applied to the right slot.
    /// </summary>
    public IEnumerator AnimationScenarioShowRightTexture(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        string animation = p["p2"].ToString().Trim();
        string illust = p["p3"].ToString().Trim();

        if (!string.Empty.Equals(illust))
        {
            string name = "Illust_" + illust;
            yield return StartCoroutine(Download.Instance.LoadData(name));
            Texture image = Download.Instance.GetData(name) as Texture;
            textureRight.GetComponent<UITexture>().mainTexture = image;
            textureRight.SetActive(true);

            if (!string.Empty.Equals(animation))
            {
                textureRight.transform.parent.animation.Play(animation);
                yield return new WaitForSeconds(textureRight.transform.parent.animation.GetClip(animation).length);
            }
        }
    }
    /// <summary>
    /// Same steps as the left texture, applied to the center slot.
    /// </summary>
    public IEnumerator AnimationScenarioShowCenterTexture(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        string animation = p["p2"].ToString().Trim();
        string illust = p["p3"].ToString().Trim();

        if (!string.Empty.Equals(illust))
        {
            string name = "Illust_" + illust;
            yield return StartCoroutine(Download.Instance.LoadData(name));
            Texture image = Download.Instance.GetData(name) as Texture;
            textureCenter.GetComponent<UITexture>().mainTexture = image;
            textureCenter.SetActive(true);

            if (!string.Empty.Equals(animation))
            {
                textureCenter.transform.parent.animation.Play(animation);
                yield return new WaitForSeconds(textureCenter.transform.parent.animation.GetClip(animation).length);
            }
        }
    }
    /// <summary>
    /// Shows the localized speaker name immediately. The name stays visible until
    /// AnimationScenarioHideText hides it together with the text.
    /// </summary>
    public IEnumerator AnimationScenarioShowName(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        data = LocalizeManager.Instance.GetScenarioString(data);
        name.text = data;
        nameGroup.SetActive(true);

        yield break;
    }
    /// <summary>
    /// Types the localized line one plain character per frame. A mouse release during typing shows
    /// the whole line at once. After typing, one frame passes so the same release is not counted,
    /// and then the coroutine waits for a new release to advance.
    /// </summary>
    public IEnumerator AnimationScenarioShowText(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        data = LocalizeManager.Instance.GetScenarioString(data);

        // The fade-in plays only when the text group was hidden, so consecutive lines do not
        // replay it.
        if (!textGroup.activeSelf)
        {
            textGroup.transform.parent.animation.Play("TextFadeIn");
            textGroup.SetActive(true);
        }

        text.text = string.Empty;

        // A '[' or '\\' starts a tag, which is collected up to the first ']' or 'n' character and
        // appended in one step without spending a frame. For "a[ff0000]b", 'a' is typed, the whole
        // tag appears at once, then 'b' is typed.
        bool tagSwitch = false;
        string tag = string.Empty;
        foreach (char c in data.ToCharArray())
        {
            if ('[' == c || '\\' == c)
            {
                tagSwitch = true;
            }
            if (tagSwitch)
            {
                tag += c;
                if (']' == c || 'n' == c && tagSwitch)
                {
                    tagSwitch = false;
                    text.text += tag;
                    tag = string.Empty;
                }
            }
            else
            {
                text.text += c;
                if (Input.GetMouseButtonUp(0))
                {
                    text.text = data;
                    break;
                }
                yield return null;
            }
        }
        yield return null;

        while (!Input.GetMouseButtonUp(0))
        {
            yield return null;
        }
    }
    /// <summary>
    /// Loads the background texture "Scenario_" + p3 with the same language fallback as effects,
    /// puts it on the "Texture" child and shows the background. An optional clip p2 plays on the
    /// background's own Animation. Any non-empty p4 then waits for a mouse release, even when p3
    /// was empty.
    /// </summary>
    public IEnumerator AnimationScenarioShowBackground(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        string animation = p["p2"].ToString().Trim();
        string texture = p["p3"].ToString().Trim();
        string mouseup = p["p4"].ToString().Trim();

        if (!string.Empty.Equals(texture))
        {
            string name = "Scenario_" + texture;

            yield return StartCoroutine(Download.Instance.LoadData(name));
            if (!Download.Instance.Exists(name))
            {
                switch (LocalizeManager.Instance.Language)
                {
                    case LocalLanguage.Korean:
                        name = "ScenarioKr_" + texture;
                        break;
                    case LocalLanguage.Japanese:
                        name = "ScenarioJp_" + texture;
                        break;
                    case LocalLanguage.English:
                        name = "ScenarioEn_" + texture;
                        break;
                }
                yield return StartCoroutine(Download.Instance.LoadData(name));
            }
            Texture image = Download.Instance.GetData(name) as Texture;
            Function.FindChild(background, "Texture").GetComponent<UITexture>().mainTexture = image;
            background.SetActive(true);

            if (!string.Empty.Equals(animation))
            {
                background.animation.Play(animation);
                yield return new WaitForSeconds(background.animation.GetClip(animation).length);
            }
        }
        if (!string.Empty.Equals(mouseup))
        {
            while (!Input.GetMouseButtonUp(0))
            {
                yield return null;
            }
        }
    }


    /// <summary>
    /// When the left slot is hidden and p3 gives a character id, it builds a fresh character, loads
    /// the base texture and three face textures in one batch, assigns them, shows the slot, starts
    /// face change p1 without waiting and plays clip p2. Otherwise it only changes the face of the
    /// existing character. p1 and p3 go through Convert.ToInt32, so non-empty values must be
    /// numeric.
    /// </summary>
    public IEnumerator AnimationScenarioShowLeftCharacter(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        string face = p["p1"].ToString();
        string animation = p["p2"].ToString().Trim();
        string character = p["p3"].ToString();

        ClientManager.Instance.Log(data);
        GameObject characterObject = null;
        if (!characterLeft.activeSelf && !string.Empty.Equals(character))
        {
            characterObject = Instantiate(Resources.Load("Prefab/UI/UIScenarioCharacter")) as GameObject;
            Function.RemoveChilds(characterLeft);
            Function.AttachChild(characterLeft, characterObject);

            Model.ScenarioCharacterData scenarioCharacterData = Cache.ScenarioCharacter.GetData(Convert.ToInt32(character));

            string[] nameArray = { "Illust_" + scenarioCharacterData.base_texture_name, "Illust_" + scenarioCharacterData.face1_texture_name, "Illust_" + scenarioCharacterData.face2_texture_name, "Illust_" + scenarioCharacterData.face3_texture_name };
            yield return StartCoroutine(Download.Instance.LoadData(nameArray));

            Texture baseTexture = Download.Instance.GetData(nameArray[0]) as Texture;
            Texture face1Texture = Download.Instance.GetData(nameArray[1]) as Texture;
            Texture face2Texture = Download.Instance.GetData(nameArray[2]) as Texture;
            Texture face3Texture = Download.Instance.GetData(nameArray[3]) as Texture;

            ClientManager.Instance.Log(scenarioCharacterData.base_texture_name + " / " + scenarioCharacterData.face1_texture_name + " / " + scenarioCharacterData.face2_texture_name + " / " + scenarioCharacterData.face3_texture_name);
            characterObject.GetComponent<ObjectScenarioCharacter>().characterBase.GetComponent<UITexture>().mainTexture = baseTexture;
            characterObject.GetComponent<ObjectScenarioCharacter>().face1.GetComponent<UITexture>().mainTexture = face1Texture;
            characterObject.GetComponent<ObjectScenarioCharacter>().face2.GetComponent<UITexture>().mainTexture = face2Texture;
            characterObject.GetComponent<ObjectScenarioCharacter>().face3.GetComponent<UITexture>().mainTexture = face3Texture;

            // This name lets the else branch find the object with FindChild on later calls.
            characterObject.name = "Character";

            if (!characterGroup.activeSelf)
            {
                characterGroup.SetActive(true);
            }

            characterLeft.SetActive(true);

            if (!string.Empty.Equals(face))
            {
                StartCoroutine(characterObject.GetComponent<ObjectScenarioCharacter>().ChangeFace(Convert.ToInt32(face)));
            }

            if (!string.Empty.Equals(animation))
            {
                characterLeft.transform.parent.animation.Play(animation);
                yield return new WaitForSeconds(characterLeft.transform.parent.animation.GetClip(animation).length);
            }
        }
        else
        {
            characterObject = Function.FindChild(characterLeft, "Character");
            ClientManager.Instance.Log(face);
            if (!string.Empty.Equals(face))
            {
                StartCoroutine(characterObject.GetComponent<ObjectScenarioCharacter>().ChangeFace(Convert.ToInt32(face)));
            }
        }
    }
    /// <summary>
    /// Mirrors the left-character steps for the right slot.
    /// </summary>
    public IEnumerator AnimationScenarioShowRightCharacter(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        string face = p["p1"].ToString();
        string animation = p["p2"].ToString().Trim();
        string character = p["p3"].ToString();

        ClientManager.Instance.Log(data);
        GameObject characterObject = null;
        if (!characterRight.activeSelf && !string.Empty.Equals(character))
        {
            characterObject = Instantiate(Resources.Load("Prefab/UI/UIScenarioCharacter")) as GameObject;
            Function.RemoveChilds(characterRight);
            Function.AttachChild(characterRight, characterObject);

            Model.ScenarioCharacterData scenarioCharacterData = Cache.ScenarioCharacter.GetData(Convert.ToInt32(character));

            string[] nameArray = { "Illust_" + scenarioCharacterData.base_texture_name, "Illust_" + scenarioCharacterData.face1_texture_name, "Illust_" + scenarioCharacterData.face2_texture_name, "Illust_" + scenarioCharacterData.face3_texture_name };
            yield return StartCoroutine(Download.Instance.LoadData(nameArray));

            Texture baseTexture = Download.Instance.GetData(nameArray[0]) as Texture;
            Texture face1Texture = Download.Instance.GetData(nameArray[1]) as Texture;
            Texture face2Texture = Download.Instance.GetData(nameArray[2]) as Texture;
            Texture face3Texture = Download.Instance.GetData(nameArray[3]) as Texture;

            characterObject.GetComponent<ObjectScenarioCharacter>().characterBase.GetComponent<UITexture>().mainTexture = baseTexture;
            characterObject.GetComponent<ObjectScenarioCharacter>().face1.GetComponent<UITexture>().mainTexture = face1Texture;
            characterObject.GetComponent<ObjectScenarioCharacter>().face2.GetComponent<UITexture>().mainTexture = face2Texture;
            characterObject.GetComponent<ObjectScenarioCharacter>().face3.GetComponent<UITexture>().mainTexture = face3Texture;

            characterObject.name = "Character";

            if (!characterGroup.activeSelf)
            {
                characterGroup.SetActive(true);
            }

            characterRight.SetActive(true);

            if (!string.Empty.Equals(face))
            {
                StartCoroutine(characterObject.GetComponent<ObjectScenarioCharacter>().ChangeFace(Convert.ToInt32(face)));
            }

            if (!string.Empty.Equals(animation))
            {
                characterRight.transform.parent.animation.Play(animation);
                yield return new WaitForSeconds(characterRight.transform.parent.animation.GetClip(animation).length);
            }
        }
        else
        {
            characterObject = Function.FindChild(characterRight, "Character");
            if (!string.Empty.Equals(face))
            {
                StartCoroutine(characterObject.GetComponent<ObjectScenarioCharacter>().ChangeFace(Convert.ToInt32(face)));
            }
        }
    }
    /// <summary>
    /// Shows the skip button when the scenario's enable_skip is positive. AnimationScenarioEnd
    /// hides it again.
    /// </summary>
    public IEnumerator AnimationScenarioStart(Dictionary<string, object> p)
    {
        if (0 < scenarioData.enable_skip)
        {
            skipBtn.SetActive(true);
        }
        yield break;
    }
    /// <summary>
    /// Destroys the effect child named data, if one exists.
    /// </summary>
    public IEnumerator AnimationScenarioHideEffect(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        if (Function.FindChild(effectGroup, data) != null)
        {
            Destroy(Function.FindChild(effectGroup, data));
        }
        yield break;
    }
    /// <summary>
    /// Hides the slot only when p2 names a clip: it plays the clip, waits its length, then
    /// deactivates the slot. With an empty p2 the slot stays visible.
    /// </summary>
    public IEnumerator AnimationScenarioHideLeftTexture(Dictionary<string, object> p)
    {
        string animation = p["p2"].ToString().Trim();

        if (!string.Empty.Equals(animation))
        {
            textureLeft.transform.parent.animation.Play(animation);
            yield return new WaitForSeconds(textureLeft.transform.parent.animation.GetClip(animation).length);
            textureLeft.SetActive(false);
        }
    }
    public IEnumerator AnimationScenarioHideRightTexture(Dictionary<string, object> p)
    {
        string animation = p["p2"].ToString().Trim();

        if (!string.Empty.Equals(animation))
        {
            textureRight.transform.parent.animation.Play(animation);
            yield return new WaitForSeconds(textureRight.transform.parent.animation.GetClip(animation).length);
            textureRight.SetActive(false);
        }
    }
    /// <summary>
    /// Unlike the other slots, it waits a fixed 0.5 s instead of the clip length before
    /// deactivating.
    /// </summary>
    public IEnumerator AnimationScenarioHideCenterTexture(Dictionary<string, object> p)
    {
        string animation = p["p2"].ToString().Trim();

        if (!string.Empty.Equals(animation))
        {
            textureCenter.transform.parent.animation.Play(animation);
            yield return new WaitForSeconds(0.5f);
            textureCenter.SetActive(false);
        }
    }
    public IEnumerator AnimationScenarioHideName(Dictionary<string, object> p)
    {
        yield break;
    }
    /// <summary>
    /// Fades out over a fixed 0.5 s, then hides both the text and the name. Nothing happens when
    /// the text is already hidden.
    /// </summary>
    public IEnumerator AnimationScenarioHideText(Dictionary<string, object> p)
    {
        if (textGroup.activeSelf)
        {
            textGroup.transform.parent.animation.Play("TextFadeOut");
            yield return new WaitForSeconds(0.5f);
            textGroup.SetActive(false);
            nameGroup.SetActive(false);
        }
    }
    /// <summary>
    /// As with the textures, an empty p2 leaves the background visible.
    /// </summary>
    public IEnumerator AnimationScenarioHideBackground(Dictionary<string, object> p)
    {
        string animation = p["p2"].ToString().Trim();

        if (!string.Empty.Equals(animation))
        {
            background.animation.Play(animation);
            yield return new WaitForSeconds(background.animation.GetClip(animation).length);
            background.SetActive(false);
        }
    }

    /// <summary>
    /// Deactivating the slot lets the next left-character show rebuild it from scratch.
    /// </summary>
    public IEnumerator AnimationScenarioHideLeftCharacter(Dictionary<string, object> p)
    {
        string animation = p["p2"].ToString().Trim();

        if (!string.Empty.Equals(animation))
        {
            characterLeft.transform.parent.animation.Play(animation);
            yield return new WaitForSeconds(characterLeft.transform.parent.animation.GetClip(animation).length);
            characterLeft.SetActive(false);
        }
    }

    public IEnumerator AnimationScenarioHideRightCharacter(Dictionary<string, object> p)
    {
        string animation = p["p2"].ToString().Trim();

        if (!string.Empty.Equals(animation))
        {
            characterRight.transform.parent.animation.Play(animation);
            yield return new WaitForSeconds(characterRight.transform.parent.animation.GetClip(animation).length);
            characterRight.SetActive(false);
        }
    }
    public IEnumerator AnimationScenarioHideCenterCharacter(Dictionary<string, object> p)
    {
        characterCenter.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Ends the scenario. If the scenario index is not defined in SelectionTypeTutorialEnum
    /// (Enum.GetName returns null), it reports completion, reloads user data and the completion
    /// list in that order, hides every layer, shows the rewards and then continues by condition. A
    /// defined index only hides the layers. ScenarioEndEvent is awaited last, and the global
    /// playing flag is cleared after it.
    /// </summary>
    public IEnumerator AnimationScenarioEnd(Dictionary<string, object> p)
    {
        if (currentScenarioEventCondition == ScenarioEventConditionEnum.CITY_SCENE_ENTER
            || currentScenarioEventCondition == ScenarioEventConditionEnum.BUILD_COMPLETE
            || currentScenarioEventCondition == ScenarioEventConditionEnum.QUESTMARK_CLICK || currentScenarioEventCondition == ScenarioEventConditionEnum.ADVENTURE_MAP_ENTER)
        {
            CityManager.Instance.cityEffect.enabled = true;
        }
        if (Enum.GetName(typeof(SelectionTypeTutorialEnum), this.scenarioData.scenario_index) == null)
        {
            //시나리오 완료
            yield return StartCoroutine(ClientManager.Instance.http.Request("/ScenarioComplete").DoPost());
            //재화 받아오기//
            yield return StartCoroutine(DataRequest.Instance.RequestUserData());
            //완료 리스트 업데이트//
            yield return StartCoroutine(DataRequest.Instance.RequestCompleteList("SCENARIO"));

            this.skipBtn.SetActive(false);
            this.characterLeft.SetActive(false);
            this.characterCenter.SetActive(false);
            this.characterRight.SetActive(false);
            this.characterGroup.SetActive(false);
            this.textureLeft.SetActive(false);
            this.textureCenter.SetActive(false);
            this.textureRight.SetActive(false);
            this.textGroup.SetActive(false);
            this.nameGroup.SetActive(false);
            this.tutorialLayer.SetActive(false);
            this.textureGroup.SetActive(false);
            this.effectGroup.SetActive(false);
            this.effect3DGroup.SetActive(false);
            this.background.SetActive(false);
            this.blackout.SetActive(false);
            scenarioBGM.SetActive(false);

            if (scenario.reward != null)
            {
                yield return StartCoroutine(RewardDisplay(scenario.reward));
                // Clearing the list after it is shown means a replay of the same result object
                // shows no rewards.
                scenario.reward.Clear();
            }

            // After a prologue scenario, it tries the user's current scenario index with the same
            // condition. That scenario plays only if its own event condition is also
            // PROLOGUE_SCENE_ENTER.
            if (currentScenarioEventCondition.Equals(ScenarioEventConditionEnum.PROLOGUE_SCENE_ENTER))
            {
                yield return StartCoroutine(StartScenario(ElhazData.userDataRenewal.data.current_scenario_index, currentScenarioEventCondition));
            }
            // After a city-entry scenario, the building list is requested again and stored in both
            // the global user data and the city data.
            if (currentScenarioEventCondition.Equals(ScenarioEventConditionEnum.CITY_SCENE_ENTER))
            {
                yield return StartCoroutine(ClientManager.Instance.http
                    .Request("/BuildingList")
                    .AddParam("user_index", CityManager.Instance.cityData.userIndex + "")
                    .DoPostVoidFunction((json) =>
                    {
                        ElhazData.userDataRenewal.building = Function.JsonDeserializeList<Packet2.BuildingData>(json);
                        CityManager.Instance.cityData.buildingList = ElhazData.userDataRenewal.building;
                    }));
            }

        }
        else
        {
            this.skipBtn.SetActive(false);
            this.characterLeft.SetActive(false);
            this.characterCenter.SetActive(false);
            this.characterRight.SetActive(false);
            this.characterGroup.SetActive(false);
            this.textureLeft.SetActive(false);
            this.textureCenter.SetActive(false);
            this.textureRight.SetActive(false);
            this.textGroup.SetActive(false);
            this.nameGroup.SetActive(false);
            this.tutorialLayer.SetActive(false);
            this.textureGroup.SetActive(false);
            this.effectGroup.SetActive(false);
            this.effect3DGroup.SetActive(false);
            this.background.SetActive(false);
            this.blackout.SetActive(false);
            scenarioBGM.SetActive(false);
        }

        // Callers set this hook through the property. It runs after all layers are hidden and
        // before isScenarioPlaying goes false.
        if (ScenarioEndEvent != null)
        {
            yield return StartCoroutine(ScenarioEndEvent());
        }
        ElhazData.isScenarioPlaying = false;
    }

    public IEnumerator AnimationScenarioShowBlackOut(Dictionary<string, object> p)
    {
        blackout.SetActive(true);
        yield break;
    }
    public IEnumerator AnimationScenarioHideBlackOut(Dictionary<string, object> p)
    {
        blackout.SetActive(false);
        yield break;
    }

    /// <summary>
    /// AnimationScenarioShowTutorialLayer raises this flag and waits until something outside this
    /// class sets it false; nothing in this class clears it.
    /// </summary>
    public bool isTutorialLayerActive = false;
    /// <summary>
    /// Parses p1 to p4 as the x, y, width and height of the tutorial block, then waits while
    /// isTutorialLayerActive stays true. With c true, the whole timeline pauses here.
    /// </summary>
    public IEnumerator AnimationScenarioShowTutorialLayer(Dictionary<string, object> p)
    {
        float x = float.Parse(p["p1"].ToString());
        float y = float.Parse(p["p2"].ToString());
        float width = float.Parse(p["p3"].ToString());
        float height = float.Parse(p["p4"].ToString());

        tutorialLayer.GetComponent<PopupTutorialLayer>().SetTutorialBlock(x, y, width, height);

        isTutorialLayerActive = true;
        while (isTutorialLayerActive)
        {
            yield return null;
        }
    }
    /// <summary>
    /// Only clears the block; isTutorialLayerActive is left unchanged.
    /// </summary>
    public IEnumerator AnimationScenarioHideTutorialLayer(Dictionary<string, object> p)
    {
        tutorialLayer.GetComponent<PopupTutorialLayer>().ClearTutorialBlock();
        yield break;
    }

    /// <summary>
    /// Uses the same loading and fallback as the 2D effect, but places the instance in the 3D group
    /// and returns right after creating it, with no wait on animation.
    /// </summary>
    public IEnumerator AnimationScenarioShow3DEffect(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();

        string name = "Scenario_" + data;

        yield return StartCoroutine(Download.Instance.LoadData(name));
        if (!Download.Instance.Exists(name))
        {
            switch (LocalizeManager.Instance.Language)
            {
                case LocalLanguage.Korean:
                    name = "ScenarioKr_" + data;
                    break;
                case LocalLanguage.Japanese:
                    name = "ScenarioJp_" + data;
                    break;
                case LocalLanguage.English:
                    name = "ScenarioEn_" + data;
                    break;
            }
            yield return StartCoroutine(Download.Instance.LoadData(name));
        }

        GameObject effect = Instantiate(Download.Instance.GetData(name)) as GameObject;
        Function.AttachChild(effect3DGroup, effect);
        effect.name = data;
    }
    public IEnumerator AnimationScenarioHide3DEffect(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();
        if (Function.FindChild(effect3DGroup, data) != null)
        {
            Destroy(Function.FindChild(effect3DGroup, data));
        }
        yield break;
    }
    /// <summary>
    /// Loads the clip from Resources under "Sound/BGM/" and swaps it in while the BGM object is
    /// inactive. The object is activated one frame after Play.
    /// </summary>
    public IEnumerator AnimationScenarioSoundPlay(Dictionary<string, object> p)
    {
        string data = p["data"].ToString();

        scenarioBGM.SetActive(false);
        AudioClip clip = (AudioClip)Resources.Load("Sound/BGM/" + data);
        scenarioBGM.GetComponent<AudioSource>().clip = clip;
        scenarioBGM.GetComponent<AudioSource>().Play();
        yield return null;
        scenarioBGM.SetActive(true);
        yield return null;
    }
    /// <summary>
    /// Leaves the BGM object active but silent and without a clip; AnimationScenarioEnd deactivates
    /// it.
    /// </summary>
    public IEnumerator AnimationScenarioSoundStop(Dictionary<string, object> p)
    {
        scenarioBGM.SetActive(true);
        scenarioBGM.GetComponent<AudioSource>().Stop();
        scenarioBGM.GetComponent<AudioSource>().clip = null;
        yield return null;
    }
    #endregion


    /// <summary>
    /// Coroutine signature for the end hook, so an assigned function can run its own steps inside
    /// AnimationScenarioEnd.
    /// </summary>
    public delegate IEnumerator EVENTFUNC();
    public EVENTFUNC ScenarioEndEvent { set; get; }
}
