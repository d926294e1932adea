/*
 * Stays visible while isPlay is true. OnEnable sets it to true, and once it turns false the next
 * Update hides the object and stores the text of bool false under the FirstScenario preference.
 */
using UnityEngine;

public class FirstScenarioAnimation : MonoBehaviour 
{
    [SerializeField] 
    private bool isPlay = false;

    public bool IsPlay
    {
        get
        {
            return isPlay;
        }
    }

    private void OnEnable()
    {
        isPlay = true;
    }

	
	// Update is called once per frame
	void Update () 
    {
        if (!IsPlay)
        {
            SkipScenario();
        }
	}

    private void SkipScenario()
    {
        isPlay = false;
        gameObject.SetActive(false);
        PlayerPrefs.SetString("FirstScenario", false.ToString());
    }
}
