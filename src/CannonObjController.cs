/*
 * Drives a group of cannons, one per direct child, fired in a shuffled order. Awake caches each
 * child's Animation and its named effect object, and collects every Animator, Animation and
 * ParticleSystem under those effects so SetEffectSpeed can retime them together. Play restarts the
 * firing coroutine. The coroutine enables each cannon's "BOUND_ATK_TYPE2" collider while firing
 * and disables all of them once every animation has stopped. IsPlaying is true from the first shot
 * until that point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CannonObjController : MonoBehaviour
{
	/// <summary>
	/// The delay between shots is drawn from this range in seconds and then divided by
	/// ElhazData.gameSpeed.
	/// </summary>
	public float rateRangeMin = 0.5f;
	public float rateRangeMax = 1f;

	/// <summary>
	/// Replaced in Awake; both arrays follow child order, so an index refers to the same cannon in
	/// each.
	/// </summary>
	public Animation[] cannonAni;
	public GameObject[] effect;
	private int maxCount;

	private bool isPlaying;

	/// <summary>
	/// Shared across all cannons' effects, and filled only once, in Awake.
	/// </summary>
	private List<Animator> animList = new List<Animator>();
	private List<Animation> aniList = new List<Animation>();
	private List<ParticleSystem> particleList = new List<ParticleSystem>();

	public bool IsPlaying
	{
		get {return isPlaying;}
	}

	private void Awake ()
	{		
		maxCount = transform.childCount;
		cannonAni = new Animation[maxCount];
		effect = new GameObject[maxCount];
		
		for (int index = 0; maxCount > index; index++)
		{
			cannonAni[index] = transform.GetChild (index).animation;
			effect[index] = Function.FindChild (cannonAni[index].gameObject, "MainEffectCharacterCannonAttack");

			cannonAni[index].Stop ();
			SetEffect (effect[index]);
			// The effect is hidden until this cannon fires.
			effect[index].SetActive (false);
		}
	}

	public void Play ()
	{
		// Cleared before the restart so callers see no play in progress while the new sequence is
		// reshuffling.
		isPlaying = false;
		
		// Stopping by name works because the coroutine is also started by name, so a second Play
		// cancels the running sequence instead of overlapping it.
		StopCoroutine ("PlayCannonAni");
		StartCoroutine ("PlayCannonAni");
	}

	private IEnumerator PlayCannonAni ()
	{
		for (int index = 0; maxCount > index; index++)
		{
			cannonAni[index].Stop ();
			effect[index].SetActive (false);
		}

		List<int> randomIndex = new List<int>();
		
		int count = 0;
		//이상하게 랜덤으로 했는데 숫자가 연속으로 같은게 나옴.
		//그래서 MaxCount 수 만큼 랜덤값을 돌리지만 숫자가 겹치는 경우는 다시 돌림
		while (maxCount > count)
		{
			int index = Random.Range (0, maxCount);
			if (randomIndex.Contains (index)) continue;
			
			randomIndex.Add (index);
			count++;
		}

		isPlaying = true;
		
		for (int index = 0; maxCount > index; index++)
		{
			Function.FindChild (cannonAni[randomIndex[index]].gameObject, "BOUND_ATK_TYPE2").collider.enabled = true;
			cannonAni[randomIndex[index]].Play ();
			effect[randomIndex[index]].SetActive (true);

			float rateTime = Random.Range (rateRangeMin, rateRangeMax);
			// Example: a draw of 0.8 at gameSpeed 2 waits 0.4 seconds. The wait also follows the
			// last shot.
			yield return new WaitForSeconds (rateTime / ElhazData.gameSpeed);
		}

		// Polls once per frame until no cannon animation is still running.
		while (true)
		{
			bool playCheck = false;
			for (int index = 0; maxCount > index; index++)
			{
				if (cannonAni[randomIndex[index]].isPlaying)
				{
					playCheck = true;
					break;
				}
			}

			if (!playCheck) break;

			yield return null;
		}

		isPlaying = false;

		for (int index = 0; maxCount > index; index++)
		{
			Function.FindChild (cannonAni[randomIndex[index]].gameObject, "BOUND_ATK_TYPE2").collider.enabled = false;
		}
	}

	private void SetEffect (GameObject effectObj)
	{
		// Recursion through child objects relies on the Contains checks: the components found
		// again under a child are skipped, which ends the recursion.
		if (effectObj)
		{
			Animator[] animArray = effectObj.GetComponentsInChildren <Animator> ();
			
			for (int count = 0; count < animArray.Length; count++)
			{
				if (!animList.Contains (animArray[count]))
				{
					animList.Add (animArray[count]);
					SetEffect (animArray[count].gameObject);
				}
			}
			
			Animation[] aniArray = effectObj.GetComponentsInChildren <Animation> ();
			
			for (int count = 0; count < aniArray.Length; count++)
			{
				if (!aniList.Contains (aniArray[count]))
				{
					aniList.Add (aniArray[count]);
					SetEffect (aniArray[count].gameObject);
				}
			}
			
			ParticleSystem[] particleArray = effectObj.GetComponentsInChildren <ParticleSystem> ();
			
			for (int count = 0; count < particleArray.Length; count++)
			{
				if (!particleList.Contains (particleArray[count]))
				{
					particleList.Add (particleArray[count]);
					SetEffect (particleArray[count].gameObject);
				}
			}
		}
	}

	public void SetEffectSpeed (float speed)
	{
		foreach (Animator anim in animList)
		{
			anim.speed = speed;
		}
		
		foreach (Animation ani in aniList)
		{
			// Iterating an Animation yields its clip states, so every clip gets the speed.
			foreach (AnimationState a in ani)
			{
				a.speed = speed;
			}
		}
		
		foreach (ParticleSystem particle in particleList)
		{
			particle.playbackSpeed = speed;
		}
	}
}
