/*
 * Runs two optional coroutines in order, then deactivates the popup, which clears both.
 */
using UnityEngine;
using System.Collections;

public class PopupRequestedSupportFriend : MonoBehaviour {
	public delegate IEnumerator EVENT();

	public EVENT	OKkEvent		= null;
	public EVENT	OKkEndEvent		= null;

	public	PopupRequestedSupportFriend() {}

	void	OnDisable()
	{
		OKkEvent 	= null;
		OKkEndEvent	= null;
	}

	IEnumerator OK()
	{
		// Yielding waits for each coroutine to finish before the next starts.
		if (OKkEvent != null)
			yield return StartCoroutine(OKkEvent());
		
		if (OKkEndEvent != null)
			yield return StartCoroutine(OKkEndEvent());

		Close();
	}	

	private void Close()
	{
		gameObject.SetActive(false);
	}
}
