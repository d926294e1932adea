/*
 * Registers this object's AudioSource and UIButtonSound, whichever are present, as effect sounds
 * with the sound manager on enable, and removes them again on disable. Each component is handled
 * on its own, so an object with only one of them still registers that one.
 */
using UnityEngine;

public class AudioObjectEffect : MonoBehaviour
{
	private AudioSource 	audioSource 	= null;
	private UIButtonSound	buttonSound		= null;

	void OnEnable()
	{
		if ( null != SoundManager.Instance )
		{
			// The local shadows the field; the field is set only when a component is found, so
			// OnDisable removes only what was added.
			AudioSource audioSource = gameObject.GetComponent<AudioSource>();

			if ( null != audioSource )
			{
				this.audioSource = audioSource;

				SoundManager.Instance.AddEffectSound( audioSource );
			}

			UIButtonSound buttonSound = gameObject.GetComponent<UIButtonSound>();

			if ( null != buttonSound )
			{
				this.buttonSound = buttonSound;

				SoundManager.Instance.AddEffectSound( buttonSound );
			}
		}
	}

	void OnDisable()
	{
		if ( null != SoundManager.Instance )
		{
			if ( null != audioSource )
				SoundManager.Instance.RemoveEffectSound( audioSource );

			if ( null != buttonSound )
				SoundManager.Instance.RemoveEffectSound( buttonSound );
		}
	}
	
	void Destroy()
	{
		OnDisable();
	}
}
