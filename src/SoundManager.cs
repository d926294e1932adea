/*
 * Audio switchboard shared by every scene. Audio components register themselves while enabled:
 * AudioObjectBGM adds its source as background music, AudioObjectEffect adds its source or NGUI
 * button sound as an effect. isPlayBGM and isPlayEffect are the option switches: setting one mutes
 * or unmutes every registered source of that kind and keeps the choice in PlayerPrefs, so a source
 * registered later starts in the same state. bgmVolume is the music volume the city HUD toggles
 * between 1 and 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	#region singleton

	private static SoundManager instance = null;
	private static readonly object lockObject = new System.Object();

	/// <summary>
	/// Found in the loaded scenes, or created on first use on its own persistent object.
	/// </summary>
	public static SoundManager Instance
	{
		get
		{
			lock (lockObject)
			{
				if (null == instance)
				{
					instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
					if (null == instance)
					{
						GameObject soundManager = new GameObject();
						soundManager.name = "SoundManager";
						instance = soundManager.AddComponent<SoundManager>();
					}
				}
				return instance;
			}
		}
	}

	#endregion

	// PlayerPrefs keys, stored as "True"/"False" like the other option switches.
	private const string bgmPlayKey = "BGMSound";
	private const string effectPlayKey = "EffectSound";

	private List<AudioSource> bgmSoundList = new List<AudioSource>();			// 배경음
	private List<AudioSource> effectSoundList = new List<AudioSource>();		// 효과음
	private List<UIButtonSound> buttonSoundList = new List<UIButtonSound>();	// 버튼 효과음

	private bool isLoad = false;
	private bool playBGM = true;
	private bool playEffect = true;

	/// <summary>
	/// Background music volume applied to every BGM source; 1 by default.
	/// </summary>
	public float bgmVolume { get; private set; }

	public bool isPlayBGM
	{
		get
		{
			Load();
			return playBGM;
		}
	}

	public bool isPlayEffect
	{
		get
		{
			Load();
			return playEffect;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		bgmVolume = 1f;
		Load();
	}

	/// <summary>
	/// Reads the two switches once; a missing key means the sound is on.
	/// </summary>
	private void Load()
	{
		if (isLoad)
		{
			return;
		}
		isLoad = true;
		playBGM = Boolean.Parse(PlayerPrefs.GetString(bgmPlayKey, Boolean.TrueString));
		playEffect = Boolean.Parse(PlayerPrefs.GetString(effectPlayKey, Boolean.TrueString));
	}

	#region BGM

	/// <summary>
	/// Registers a music source and gives it the current switch and volume before it plays.
	/// </summary>
	public IEnumerator AddBGMSound(AudioSource audioSource)
	{
		if (null == audioSource)
		{
			yield break;
		}

		if (!bgmSoundList.Contains(audioSource))
		{
			bgmSoundList.Add(audioSource);
		}

		audioSource.mute = !isPlayBGM;
		audioSource.volume = bgmVolume;
		yield break;
	}

	public void RemoveBGMSound(AudioSource audioSource)
	{
		bgmSoundList.Remove(audioSource);
	}

	public void SetBGMSoundPlay(bool isPlay)
	{
		Load();
		playBGM = isPlay;
		PlayerPrefs.SetString(bgmPlayKey, isPlay.ToString());

		// Sources destroyed without unregistering are dropped first.
		bgmSoundList.RemoveAll(d => null == d);
		for (int i = 0; i < bgmSoundList.Count; i++)
		{
			bgmSoundList[i].mute = !isPlay;
		}
	}

	public void SetBGMSoundVolume(float volume)
	{
		bgmVolume = volume;

		bgmSoundList.RemoveAll(d => null == d);
		for (int i = 0; i < bgmSoundList.Count; i++)
		{
			bgmSoundList[i].volume = volume;
		}
	}

	#endregion

	#region Effect

	public void AddEffectSound(AudioSource audioSource)
	{
		if (null == audioSource)
		{
			return;
		}

		if (!effectSoundList.Contains(audioSource))
		{
			effectSoundList.Add(audioSource);
		}
		audioSource.mute = !isPlayEffect;
	}

	/// <summary>
	/// An NGUI button sound plays only while the component is enabled, so the switch turns it on
	/// and off.
	/// </summary>
	public void AddEffectSound(UIButtonSound buttonSound)
	{
		if (null == buttonSound)
		{
			return;
		}

		if (!buttonSoundList.Contains(buttonSound))
		{
			buttonSoundList.Add(buttonSound);
		}
		buttonSound.enabled = isPlayEffect;
	}

	public void RemoveEffectSound(AudioSource audioSource)
	{
		effectSoundList.Remove(audioSource);
	}

	public void RemoveEffectSound(UIButtonSound buttonSound)
	{
		buttonSoundList.Remove(buttonSound);
	}

	public void SetEffectSoundPlay(bool isPlay)
	{
		Load();
		playEffect = isPlay;
		PlayerPrefs.SetString(effectPlayKey, isPlay.ToString());

		effectSoundList.RemoveAll(d => null == d);
		for (int i = 0; i < effectSoundList.Count; i++)
		{
			effectSoundList[i].mute = !isPlay;
		}

		buttonSoundList.RemoveAll(d => null == d);
		for (int i = 0; i < buttonSoundList.Count; i++)
		{
			buttonSoundList[i].enabled = isPlay;
		}
	}

	#endregion
}
