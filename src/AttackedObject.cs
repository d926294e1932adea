/*
 * Reacts to trigger contacts in two roles chosen by this object's own name. As a "BOUND_BODY" on a
 * character, contact with attack bounds records the hit type and restarts the hit effect. Contact
 * with "Bound_Attacked" or "BOUND_NONE_ACTION_EFFECT" advances the shared damage phase, and
 * "Bound_Attacked" also plays the matching hit animation. Other bounds set the forward flag or
 * slow time. characterDamageTrigger in AdventureManager works as a latch: entry consumes it once
 * and OnTriggerExit re-arms it. As an attack bound, the object finds its ProjectileObject on the
 * parent or grandparent and removes the projectile once a valid target is touched.
 */
using UnityEngine;
using System;
using Model;
using Packet2;

/// <summary>
/// 객체 데미지 입는 오브젝트
/// </summary>
public class AttackedObject : MonoBehaviour
{
	/// <summary>
	/// The character this body bound belongs to; its data set supplies the hit effect and the dead
	/// state.
	/// </summary>
	public CharacterObject characterObject;

	/// <summary>
	/// 트리거 체크
	/// </summary>
	private void OnTriggerEnter (Collider col)
	{					
		//캐릭터
		if ("BOUND_BODY".Equals (this.gameObject.name))
		{
			// Types 1 and 3 share the same recorded type, 1, so they play the same hit animation.
			if ("BOUND_ATK_TYPE1".Equals (col.name) || "BOUND_ATK_TYPE3".Equals (col.name))
			{
				//몬스터타격
				if (AdventureManager.Instance.characterDamageTrigger == true)
				{
					// The type is only recorded while the latch is armed, so an attack bound
					// entered after a hit is consumed cannot change the animation until exit
					// re-arms it.
					AdventureManager.Instance.characterAttackedType = 1;
				}
				
				//타격 이팩트
				if (characterObject.characterDataSet.attackedEffect != null)
				{
					// Switching off and then on restarts the effect even if it is still showing
					// from a previous hit.
					characterObject.characterDataSet.attackedEffect.SetActive (false);
					characterObject.characterDataSet.attackedEffect.SetActive (true);
				}
			}
			
			if ("BOUND_ATK_TYPE2".Equals (col.name))
			{
				//몬스터타격
				if (AdventureManager.Instance.characterDamageTrigger == true)
				{
					AdventureManager.Instance.characterAttackedType = 2;
				}
				
				//타격 이팩트
				if (characterObject.characterDataSet.attackedEffect != null)
				{
					characterObject.characterDataSet.attackedEffect.SetActive (false);
					characterObject.characterDataSet.attackedEffect.SetActive (true);
				}
			}
			
			
			// The dead check keeps a dead character from advancing the phase or playing hit
			// animations.
			if ("Bound_Attacked".Equals (col.name)
			    && null != characterObject
			    && !characterObject.characterDataSet.isDead)
			{
				// Example: the phase is 3 with the latch armed; entering makes it 4 and disarms
				// the latch. A second overlapping entry before any exit leaves it at 4.
				if (AdventureManager.Instance.characterDamageTrigger == true)
				{
					AdventureManager.Instance.characterDamagePhase++;	
					AdventureManager.Instance.characterDamageTrigger = false;
				}
				
				if (AdventureManager.Instance.characterAttackedType == 1)
				{
					// Stop first so the hit clip fades in from a still pose rather than blending
					// with a running clip. The clip name is the enum member's name, so the clips
					// must be named the same.
					gameObject.transform.parent.animation.Stop ();
					gameObject.transform.parent.animation.CrossFade (CharacterAnimEnum.Attacked_Type1.ToString ());					
				}
				else if (AdventureManager.Instance.characterAttackedType == 2)
				{
					gameObject.transform.parent.animation.Stop ();
					gameObject.transform.parent.animation.CrossFade (CharacterAnimEnum.Attacked_Type2.ToString ());				
				}
			}
			
			if ("BOUND_FORWARD".Equals (col.name))
			{
				AdventureManager.Instance.characterForwardTrigger = true;
			}
			
			if ("BOUND_SLOW".Equals (col.name))
			{
				// Slowed time stays in effect until OnTriggerExit from the same bound sets the
				// scale back to 1.
				Time.timeScale = 0.2f;
			}
			
			// Advances the phase like "Bound_Attacked", but with no animation or effect.
			if ("BOUND_NONE_ACTION_EFFECT".Equals (col.name))
			{
				if (AdventureManager.Instance.characterDamageTrigger == true)
				{
					AdventureManager.Instance.characterDamagePhase++;	
					AdventureManager.Instance.characterDamageTrigger = false;
				}
			}
		}
		
		//캐릭터의 공격 액션안에 넣어둔 BOUND_ATK에 반응하는 몬스터 바운드들
		//BOUND_ATK_TYPE1 ~ BOUND_ATK_TYPE3
		if ("BOUND_ATK_TYPE1".Equals (this.gameObject.name)
		  || "BOUND_ATK_TYPE2".Equals (this.gameObject.name)
		  || "BOUND_ATK_TYPE3".Equals (this.gameObject.name))
		{			
			ProjectileObject projectileObj = this.gameObject.transform.parent.GetComponent <ProjectileObject> ();
			
			if (null == projectileObj)
			{
				// Falls back to the grandparent for bounds nested one level deeper under the
				// projectile.
				projectileObj = this.gameObject.transform.parent.parent.GetComponent <ProjectileObject> ();
			}
			
			if (null != projectileObj && projectileObj.CheckBoundTarget (col.gameObject) == true)
			{
				projectileObj.DestroyProjectile ();
				// Turning off both the collider and the object stops this bound from registering
				// any more hits.
				this.gameObject.collider.enabled = false;
				this.gameObject.SetActive (false);
			}
		}
	}

	private void OnTriggerExit (Collider col)
	{
		if ("BOUND_BODY".Equals (this.gameObject.name))
		{
			if ("BOUND_ATK_TYPE1".Equals (col.name) ||
			    "BOUND_ATK_TYPE2".Equals (col.name) ||
			    "BOUND_ATK_TYPE3".Equals (col.name) ||
			    "BOUND_NONE_ACTION_EFFECT".Equals (col.name) ||
			    "Bound_Attacked".Equals (col.name))
			{
				// Re-arms the latch, allowing the next contact to record a type and advance the
				// phase.
				AdventureManager.Instance.characterDamageTrigger = true;
			}
			
			if ("BOUND_SLOW".Equals (col.name))
			{
				Time.timeScale = 1f;
			}
		}
	}

}
