/*
 * Authenticates the user on Awake, scales the prologue panel to the screen, plays the prologue
 * scenario only when the saved scenario index is 1 to 5, and then always loads CityScene.
 */
using UnityEngine;
using System.Collections;

public class PrologueManager : MonoBehaviour
{

    void Awake()
    {
        Function.userAuthentication();
    }

    public ScenarioManager scenarioManager;
    public GameObject panel;

    IEnumerator Start()
    {
        ResolutionManager.Instance.SetResolution(panel);

        int scenarioIndex = ElhazData.userDataRenewal.data.current_scenario_index;

        // Index 0 or 6 and above skips the scenario.
        if (scenarioIndex > 0 && scenarioIndex < 6)
        {
            yield return StartCoroutine(scenarioManager.StartScenario(scenarioIndex,
                ScenarioEventConditionEnum.PROLOGUE_SCENE_ENTER));
        }

        // Runs only after the scenario coroutine has finished.
        Application.LoadLevel("CityScene");
    }
}
