/*
 * Registers this object's AudioSource with the sound manager's background-music set on enable and
 * starts playback, then unregisters it on disable; without a manager instance or an AudioSource
 * nothing happens.
 */
using UnityEngine; 

public class AudioObjectBGM : MonoBehaviour
{
	private AudioSource audioSource = null;

	void OnEnable()
	{
		if ( null != SoundManager.Instance )
		{
			AudioSource audioSource = gameObject.GetComponent<AudioSource>();

			if ( null != audioSource )
			{
				this.audioSource = audioSource;

				// The registration coroutine is only started here, so Play runs at once without
				// waiting for it.
				StartCoroutine( SoundManager.Instance.AddBGMSound( audioSource ) );

				audioSource.Play();
			}
		}
	}

	void OnDisable()
	{
		if ( null != SoundManager.Instance && null != audioSource )
			SoundManager.Instance.RemoveBGMSound( audioSource );
	}
	
	void Destroy()
	{
		OnDisable();
	}
}
