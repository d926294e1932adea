/*
 * Confirmation popup that passes its provider to a callback, with 1 from Access and 0 from
 * NewAccount. Init sends input to the 2D UI only; Close restores that state and destroys the
 * popup. Without a callback and a provider, both buttons do nothing.
 */
using UnityEngine;
using System.Collections;

public class PopupAccountAccess : MonoBehaviour
{
    public delegate IEnumerator EventFunc(string provider, int value);
	private EventFunc Event_Func;
	private string provider = string.Empty;

	public void Init(EventFunc Event_Func, string provider)
	{
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);

		this.Event_Func = Event_Func;
		this.provider = provider;
	}

	private void Access()
	{
		CityManager.Instance.EventReceive(false);

		if(null != this.Event_Func && !string.IsNullOrEmpty(this.provider))
			StartCoroutine(this.Event_Func(provider, 1));
	}

	private void NewAccount()
	{
		CityManager.Instance.EventReceive(false);

		if(null != this.Event_Func && !string.IsNullOrEmpty(this.provider))
			StartCoroutine(this.Event_Func(this.provider, 0));
	}

	private void Close()
    {
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);
		GameObject.Destroy(this.gameObject);
    }
}
