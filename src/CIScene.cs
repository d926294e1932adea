/*
 * Plays the intro animation and then moves on to the patch scene. Start fits the panel to the
 * screen; each frame Update checks whether the animation has stopped, and once it has, saves the
 * chosen server type to PlayerPrefs, sets the language to Korean, starts localization and loads
 * "PatchScene".
 */
using UnityEngine; 


public class CIScene : MonoBehaviour
{
    public GameObject  panel;
	public Animation ciTexture;
	
	public GameObject languageSelectPopup;
	public GameObject serverSelectPopup;
	
	public ServerTypeEnum serverType = ServerTypeEnum.SERVER_LOAD_VALANCE;
	
    void Start()
    {
        ResolutionManager.Instance.SetResolution(panel);
    }
	
	void Update()
	{
		if(!ciTexture.isPlaying)
		{
			// Stored as its integer value under "ServerType", so the next scene can read it back
			// as the enum.
			PlayerPrefs.SetInt("ServerType", (int)serverType);
			
			SelectKorean();
		}
		
		return;
	}
	
	void SelectKorean()
	{
		LocalizeManager.Instance.Language = LocalLanguage.Korean;
		LocalizeManager.Instance.Init();
		Application.LoadLevel("PatchScene");
	}
	
	void SelectJapanese()
	{
		LocalizeManager.Instance.Language = LocalLanguage.Japanese;
		LocalizeManager.Instance.Init();
		Application.LoadLevel("PatchScene");
	}
}
