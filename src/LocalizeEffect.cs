/*
 * In Awake, activates exactly one of three assigned objects to match the current language and
 * deactivates the other two; for any language outside these three cases, nothing changes.
 */
using UnityEngine;

public class LocalizeEffect : MonoBehaviour
{

	public GameObject objectKr;
	public GameObject objectJp;
	public GameObject objectEn;

	void Awake()
	{
		switch (LocalizeManager.Instance.Language)
		{
		case LocalLanguage.Korean:
			objectKr.SetActive(true);
			objectJp.SetActive(false);
			objectEn.SetActive(false);
			break;
		case LocalLanguage.Japanese:
			objectKr.SetActive(false);
			objectJp.SetActive(true);
			objectEn.SetActive(false);
			break;
		case LocalLanguage.English:
			objectKr.SetActive(false);
			objectJp.SetActive(false);
			objectEn.SetActive(true);
			break;
		}
	}
}
