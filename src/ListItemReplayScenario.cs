/*
 * SetData shows either the replay object or the limit object, keeps the scenario index for
 * ReplayScenario to pass to CityManager, and sets the label.
 */
using UnityEngine;

public class ListItemReplayScenario : MonoBehaviour
{
    private const string title = "[E6C69B]%s[-]";
    private const string condition = "[D2D2D2]%s[-]";

    public GameObject replay;
    public GameObject limit;
    public UILabel buttonName;

    private int scenarioIndex;

    public void SetData(bool isActive, string text, int scenarioIndex)
    {
        replay.SetActive(isActive);
        limit.SetActive(!isActive);
        this.scenarioIndex = scenarioIndex;
        // Active rows use the title colour tag and inactive rows use the condition tag; "%s" is
        // replaced by the given text.
        buttonName.text = (isActive ? title : condition).Replace("%s", text);
    }

    private void ReplayScenario()
    {
        CityManager.Instance.ReplayScenario(scenarioIndex);
    }
}
