/*
 * Shows the localized access-terms and personal-information texts and fits each label's touch box
 * to its text. Once both checkboxes are ticked, it runs the caller's agreement coroutine and then
 * hides itself. Awake fetches the two texts and Init puts them in the labels, so Init has to run
 * after Awake.
 */
using UnityEngine;
using System.Collections;

public class AccessTermsMenuManager : MonoBehaviour
{

	public delegate IEnumerator IENUMERATOR();
	IENUMERATOR Agreement_Event;

	bool isInit = false;

	string accessTermsText;
	string personalInformationText;

	public UILabel labelAccessTerms;
	public UILabel labelPersonalInformation;
	public UICheckbox checkboxAccessTerms;
	public UICheckbox checkboxPersonalInformation;

	UIPanel uiPanel;

	public float panelAlpha
	{
		set
		{
			if (null != uiPanel)
			{
				uiPanel.alpha = value;
			}
		}
	}

	void Awake()
	{
		// If the manager has not loaded its system strings yet, these lookups return the keys
		// themselves.
		accessTermsText = LocalizeManager.Instance.GetSystemString("ACCESS_TERMS_TEXT");
		personalInformationText = LocalizeManager.Instance.GetSystemString("PERSONAL_INFORMATION_TEXT");
	}

	public void Init(IENUMERATOR Agreement_Event)
	{
		isInit = false;
		this.Agreement_Event = Agreement_Event;

		labelAccessTerms.text = accessTermsText;
		labelPersonalInformation.text = personalInformationText;

		BoxCollider collider = labelAccessTerms.GetComponent<BoxCollider>();
		// The box is 21.5 wide with its x center at half that width, and its y center is minus
		// half the text height, so it spans from y 0 down to minus the height; a height of 3 gives
		// center (10.75, -1.5, 0) and size (21.5, 3, 1).
		collider.center = new Vector3(10.75f, -(labelAccessTerms.relativeSize.y / 2), 0f);
		collider.size = new Vector3(21.5f, labelAccessTerms.relativeSize.y, 1f);

		collider = labelPersonalInformation.GetComponent<BoxCollider>();
		collider.center = new Vector3(10.75f, -(labelPersonalInformation.relativeSize.y / 2), 0f);
		collider.size = new Vector3(21.5f, labelPersonalInformation.relativeSize.y, 1f);

		isInit = true;
	}

	IEnumerator OnAgreementCheck()
	{
		if (isInit && checkboxAccessTerms.isChecked && checkboxPersonalInformation.isChecked)
		{
			// Cleared before the yield so that a second check during the agreement coroutine does
			// nothing.
			isInit = false;
			yield return StartCoroutine(Agreement_Event());
			yield return new WaitForSeconds(0.5f);
			gameObject.SetActive(false);
		}
	}

	void AccessTermsViewWholeContents()
	{
		Application.OpenURL("http://elhaz.torvevan.example/terms.html");
	}

	void PersonalInformationViewWholeContents()
	{
		Application.OpenURL("http://elhaz.torvevan.example/privacy_agreement.html");
	}
}
