/*
 * Attendance popup that fills each day slot from the reward table and, when not in review mode,
 * stamps today's slot. Awake turns on 2D input and turns off 3D input for the city; Close destroys
 * the popup and then either runs the callback passed to Init or turns 3D input back on. The close
 * button is enabled from the start in review mode, and otherwise only after the stamp animation
 * has run its length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Model;
using Packet;

public class PopupAttendance : MonoBehaviour
{
	public ListItemAttendance[] list;
	
	private bool isEndEffect = false;
	
	public delegate void VOID();
	
	VOID CloseEvent;
	
	public Collider closeBtn;
	
	private void Awake()
	{
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);
	}
	
	private Animator anim;
	
	public void Init(VOID CloseEvent , bool isReview , int count, int attendIndex)
	{
		this.CloseEvent = CloseEvent;
		closeBtn.enabled = isReview;
		
		if (list != null)
		{
			// count is the number of days attended; with count 3, dayCount is 2, so slots 0 to 2
			// (days 1 to 3) are shown checked and slot 2 is stamped.
			int dayCount = count - 1;
			
			List<AttendRewardData> rewardList = Cache.AttendReward.GetList(attendIndex);
			
			// Rewards are sorted by ascending day so index i lines up with slot i; the list needs
			// at least as many entries as there are slots, or indexing throws.
			rewardList.Sort(delegate(AttendRewardData x, AttendRewardData y) 
            {
				return x.day.Equals(y.day) ? 0 : x.day < y.day ? -1 : 1;
			});
			
			for (int i = 0; list.Length > i; i++)
			{
				bool isCheck = (i <= dayCount);
				
				list[i].SetData(i+1, rewardList[i].icon_item_index, isCheck, isReview);
				
				if(!isReview)
				{
					// The anim null check limits the stamp animation to a single slot per Init.
					if(anim == null && i.Equals(dayCount))
					{
						anim = list[i].PlayAni();
						
						StartCoroutine(EffectEndCheck());
					}
				}
			}
		}
	}
	
	private IEnumerator EffectEndCheck()
	{
		float waitSeconds   = 0f;
		float rateTime      = 0f;
		
		// The state length can be zero on the first frame, so this waits until the animator
		// reports a positive length.
		waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length;
		
		while ( 0f >= waitSeconds )
		{
			yield return null;
			
			waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length;
		}
		
		rateTime += Time.deltaTime;
		
		// Adds up frame time until it reaches the animation length, e.g. a 1.5 s clip at 0.5 s per
		// frame ends after three frames.
		while ( waitSeconds > rateTime )
		{
			yield return null;
			
			rateTime += Time.deltaTime;
		}
		
		closeBtn.enabled = true;
	}
	
	void Close()
	{
		Destroy(gameObject);
		
		if(CloseEvent != null)
			CloseEvent();
		else
			CityManager.Instance.EventReceive3D(true);
	}
}
