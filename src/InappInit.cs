/*
 * Keeps one instance alive across scene loads and starts the in-app store once. Any later
 * duplicate destroys itself.
 */
using UnityEngine;

public class InappInit : MonoBehaviour {

	public static InappInit Instance = null;
	
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			name = "InappInit";
			DontDestroyOnLoad(gameObject);
			
			Torvevan.InappStore.Intialize();
		}
		else
		{
			GameObject.Destroy(gameObject);
		}
	}
}
