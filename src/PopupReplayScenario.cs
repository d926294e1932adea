/*
 * Builds the scenario replay list on Awake from the cached scenario data plus an extra entry with
 * index 0, sorted by number. Rows with a negative number are skipped. Each remaining row is active
 * when its index is 0 or when a SCENARIO completion record with a completion time exists for it.
 * Close hides the popup and calls CityManager.EventReceive(true).
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupReplayScenario : MonoBehaviour
{
    public UIGrid grid;
    public TextAsset test;

    void Awake()
    {
        var obj = Resources.Load("Prefab/UI/ListItem/UIListItemReplayScenario");
        List<Model.ScenarioData> scenarioList = Cache.Scenario.data;

        scenarioList.Add(new Model.ScenarioData
        {
            scenario_index = 0,
            name = "SCENARIO_NAME0",
            number = 0 
        });

        // Sorts in ascending order of number, so the added entry with number 0 comes before any
        // positive number.
        scenarioList.Sort((x, y) =>
        {
            return x.number.Equals(y.number) ? 0 : (x.number < y.number ? -1 : 1);
        });

        var cl = ElhazData.userDataRenewal.complete.FindAll(d => d.section.Equals("SCENARIO"));

        int count = scenarioList.Count;
        for (int i = 0; count > i; i++)
        {
            if (-1 < scenarioList[i].number)
            {
                var copy = Instantiate(obj) as GameObject;
                int scenarioIndex = scenarioList[i].scenario_index;
                copy.name = "ListItemReplayScenario_" + scenarioIndex;
                Function.AttachChild(grid.gameObject, copy);

                var completeInfo = cl.Find(d=>d.index.Equals(scenarioIndex));
                bool isActive = scenarioIndex.Equals(0) || (null != completeInfo && !string.IsNullOrEmpty(completeInfo.complete_time));
                string name = LocalizeManager.Instance.GetScenarioString(scenarioList[i].name);
                string condition = LocalizeManager.Instance.GetScenarioString(scenarioList[i].entry_condition_text);
                // Active rows show the localized name; inactive rows show the localized entry
                // condition instead.
                copy.GetComponent<ListItemReplayScenario>().SetData(
                    isActive,
                    isActive ? name : condition,
                    scenarioIndex);
            }
        }
        grid.Reposition();
    }

    private void Close()
    {
        gameObject.SetActive(false);
        CityManager.Instance.EventReceive(true);
    }
}
