/*
 * Tracks one reward object in the 3D city scene: whether it has been received or has expired, an
 * optional UI icon shown over it, and its idle animation loop. SetData stores the reward values.
 * SetObj binds the scene object, gathers its animation clip names and starts the idle state
 * machine through the Run delegate, which Update calls until the reward is received. Harvest and
 * Scrap clear Run, mark the reward received and destroy the icon. The clip list is read by
 * position up to index 3, so the object needs four distinct clips.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Packet2;

public class GoodsInfo 
{
	private delegate void VOID();
	
	/// <summary>
	/// Unity's bool conversion of obj is false once the object is destroyed, so this is true while
	/// the object lives or after the reward is received.
	/// </summary>
	public	bool	isCreated		{ get { return isReceived || (bool)obj ; } }
	public	bool	IsSupported		{ get { return (0 < supportIndex);  } }
	/// <summary>
	/// Expire must have been called and the reward must have no support index; a supported reward
	/// never counts as expired.
	/// </summary>
	public	bool	isExpired		{ get{ return isExpire && (0 >= supportIndex); } }
	/// <summary>
	/// Marks the start of the current idle interval that IdleCheck measures.
	/// </summary>
	private	long	tick			{ get; set; }		//틱 시간을 고정화 시키기 위함
	public	long	UserContinueIndex	{ get{ return userContinueIndex; } }

	public 				int			classIndex		=	0;
	/// <summary>
	/// Defaults to true, so until SetData runs, Update, Attach and IconBindView do nothing.
	/// </summary>
	public 				bool 		isReceived 		= 	true ;			//해당 보상을 수령 했는지 확인
	/// <summary>
	/// 보상을 눌렀을때 이펙트 처리
	/// </summary>
	public IEnumerator SetAttachEffect(GameObject effect)
	{
		if(obj)
		{
			Function.AttachChild(obj, effect);

			Animator animator = effect.GetComponent<Animator>();
			
			if(( animator != null ))
			{
				float waitSeconds	= 0 , rateTime	= 0 ;
				// Waits frames until the animator reports a non-zero state length, then counts
				// deltaTime up to that length, leaving early if the effect is deactivated.
				while(0 >= (waitSeconds = animator.GetCurrentAnimatorStateInfo( 0 ).length))
				{ yield return null ; }

				while( waitSeconds > (rateTime += Time.deltaTime))
				{
					if(effect.activeSelf == false) break;

					yield return null;
				}			
			}
			else { yield return new WaitForSeconds(1.0f); }			
			yield return null;
		}
		
		// The effect is destroyed on every path, including when obj is already gone.
		GameObject.Destroy( effect);
	}
	/// <summary>
	/// 보상 정보 세팅
	/// </summary>
	public 	void 	SetData(long supportIndex , long userContinueIndex, int supportThumbnail, int classIndex )
	{
		isReceived		=	false;
		this.classIndex		=	GetClassIndex(classIndex);
		this.supportIndex	=	supportIndex;
		this.userContinueIndex	=	userContinueIndex;
		this.supportThumbnail	=	supportThumbnail;
	}
	/// <summary>
	///  보상 오브젝트 세팅
	/// </summary>
	public	void	SetObj( UnityEngine.GameObject obj)
	{
		this.obj			=	obj;
		iconCenter		=	Function.FindChild(obj , "ThumbnailCoodinate");

		if(obj.animation != null)
		{
			aniName		= 	new List<string>();
			foreach(AnimationState  ani  in obj.animation) 
			{
				string 	aniClipName	=	ani.name;
				// Clip names are de-duplicated, so the positions used later refer to distinct
				// clips.
				if(aniName.Contains(aniClipName)== false)
				{ aniName.Add(aniClipName); }
			}

			if(aniName != null)
			{	this.obj.animation.CrossFade(aniName[0]); }
			
		}

		// Restarting tick here makes the first idle decision come about half a second after
		// binding.
		tick			=	DateTime.Now.Ticks;
		Run 			= 	new VOID(IdleCheck);

		// SetData can arrive before the object exists, so a known support is applied here once obj
		// is set.
		if(supportIndex >0)
		{	SetSupport(supportIndex, supportThumbnail);	}
	}
	/// <summary>
	/// 보상 서포트 추가 처리
	/// </summary>	
	public void SetSupport(long supportIndex , int supportThumbnail)
	{
		this.supportIndex	=	supportIndex;
		this.supportThumbnail	=	supportThumbnail;
		
		if(isReceived == false)
		{
			if(Run == null)
			{	Run = new VOID(IdleCheck);}

			// The support thumbnail is only built when the supporter is someone other than the
			// current city's user.
			if(supportIndex.Equals( CityManager.Instance.cityData.userIndex) == false )
			{		
				// Another icon, such as the expiry icon, is replaced by the support thumbnail.
				if(iconContainer && iconContainer.name.Contains("RewardThumbnail_") == false)
				{	GameObject.Destroy( iconContainer );  iconContainer = null; }

				if(!iconContainer)
				{
					iconContainer	= GameObject.Instantiate(Resources.Load("Prefab/UI/UIRewardSupportThumbnail")) 	as UnityEngine.GameObject;
					iconContainer.name	= "RewardThumbnail_" + obj.name;

					Function.AttachChild(CityManager.Instance.uiSubObj , iconContainer, false);

					SetIconPos();
					RewardSupportThumbnail support	=	iconContainer.GetComponent<RewardSupportThumbnail>();
					support.Init(supportIndex);

					if(ElhazData.cardThumbnail.ContainsKey(supportThumbnail))
					{	
						Texture texture				=	ElhazData.cardThumbnail[supportThumbnail]	as Texture;
						UITexture textureThumbnail	=	Function.FindChild(iconContainer, "TextureThumbnail").GetComponent<UITexture>();

						textureThumbnail.mainTexture = texture;	
					}
				}
			}
		}
	}
	/// <summary>
	/// 보상 기간이 지났을때 만료 처리
	/// </summary>	
	public void	Expire()
	{
		
		isExpire                =       true;

		if(isExpired && isReceived == false)
		{			
			if(aniName != null)
			{	obj.animation.CrossFade(aniName[1]);	}			

			// If an icon already exists, for example a support thumbnail, no expiry icon is added.
			if(!iconContainer)
			{
				iconContainer	= GameObject.Instantiate(Resources.Load("Prefab/UI/UIRewardExpire")) 	as UnityEngine.GameObject;
				iconContainer.name	= "RewardExpire";

				Function.AttachChild(CityManager.Instance.uiSubObj , iconContainer, false);

				SetIconPos();
			}
		}		
	}
	/// <summary>
	/// Run 딜리게이트 동작
	/// </summary>	
	public void Update()
	{
		if(Run != null && isReceived == false )
		{	Run();	} 
	}
	/// <summary>
	/// 보상 받기 처리
	/// </summary>	
	public	void	Harvest()
	{
		Run			=	null;

		isReceived		=	true;
		if(iconContainer) 	GameObject.Destroy(iconContainer);
		
		if(aniName != null)
		{	obj.animation.Play(aniName[2]);		}	
	}
	/// <summary>
	/// 보상 삭제 or 보상지급 실패시
	/// </summary>	
	public	void	Scrap()
	{
		Run			=	null;

		isReceived		=	true;
		if(iconContainer) 	GameObject.Destroy(iconContainer);	
		
		if(aniName != null)
		{	obj.animation.Play(aniName[1]);		}	
	}
	/// <summary>
	/// 해당 보상 Object HIde
	/// </summary>	
	public	void	HideObj()
	{
		if(obj)		UnityEngine.GameObject.Destroy(obj);
	}
	/// <summary>
	/// 2D 오브젝트를 3D 에 맞게 이동시키는
	/// </summary>	
	public	void	IconBindView(Camera camera2d, Camera camera3d)
	{
		if(isReceived == false && iconCenter && iconContainer && null != camera2d 
			&& null != camera3d)
		{
			Function.Link3DPointTo2DPoint(camera3d, camera2d, iconCenter.transform
		      							,	iconContainer.transform );
		}
	} 

	public bool IsAttach()
	{
		// Once true, the flag stays latched and the parent is not checked again.
		if(isAttach == false && obj && isReceived == false)	
		{	isAttach		= (null != obj.transform.parent) ;		}
		
		return isAttach;
	}
	/// <summary>
	/// 3D 씬에 붙이는 처리
	/// </summary>	
	public	void	Attach(GameObject parent)
	{
		if(obj && isReceived == false )
		{	Function.AttachChild(parent, obj, false);}		
	}
	//###################################################################
	#region PRIVATE

	private int GetClassIndex(int value)
	{
		int classIndex = 0;

		// Raw values below 3 give class 1, 3 and 4 give class 2, and 5 or more give class 3; for
		// example, 4 maps to 2.
		if(3> value)
		{ classIndex = 1; }
		else if(5 > value)
		{ classIndex = 2; }			
		else
		{ classIndex = 3; }
		
		return 	classIndex;
	}


	private void IdleCheck()
	{
		if(isExpired == false)
		{
			// Ticks are 100 ns each; a difference of 6,000,000 ticks gives 0.6 s, which passes the
			// 0.5 s check.
			double gap 		= 	(double)(DateTime.Now.Ticks - tick) / TimeSpan.TicksPerSecond;

			if(0.5f <=  gap  )
			{
				float rand	=	UnityEngine.Random.Range(0.0f,100.0f);
				// In about 85% of checks the base idle clip replays and the interval restarts.
				// Otherwise clip 3 plays and ChangeIdleCheck takes over; tick is not reset in that
				// case, so the next IdleCheck decides right away.
				if(rand >15.0f)
				{
					tick		=	DateTime.Now.Ticks;

					if(aniName != null)
					{	obj.animation.CrossFade(aniName[0]);}		
				}
				else
				{
					Run 	=	new VOID(ChangeIdleCheck);
					if(aniName != null)
					{	obj.animation.CrossFade(aniName[3]);}
				}
			}
		}
		else
		{
			if(aniName != null && obj.animation.IsPlaying(aniName[1]) == false)
			{
				obj.animation.Play(aniName[1]);			
			}			
		}		
	}

	private	void ChangeIdleCheck()
	{
		// Waits for clip 3 to finish, then returns to IdleCheck, or cross-fades to clip 1 if the
		// reward expired meanwhile.
		if(aniName != null && obj.animation.IsPlaying(aniName[3]) == false)
		{
			if(isExpired== false)
			{	Run	=	new VOID(IdleCheck); }
			else
			{ obj.animation.CrossFade(aniName[1]); }
		}
	}

	private	void	SetIconPos()
	{
		if(isSetIconPos == false)
		{
			isSetIconPos	=	true;
			// Each new icon is pushed along z by the shared operateSupportPos, which then grows by
			// 4. With a value of 8, this icon is moved by 8 and the next one by 12.
			iconContainer.transform.localPosition	+=	Vector3.forward* CityManager.Instance.operateSupportPos;
			iconPos			=	iconContainer.transform.localPosition.z;

			CityManager.Instance.operateSupportPos +=4;
		}
		else
		{
			// Later calls keep the depth stored on the first call.
			iconContainer.transform.localPosition	=	new Vector3(	iconContainer.transform.localPosition.x
											, 	iconContainer.transform.localPosition.y
											,	iconPos);
		}
	}

	private 	long 	supportIndex 			; 
	private  	int		supportThumbnail 		;
	private 	GameObject	iconCenter 			;
	private	GameObject	iconContainer 			;
	private 	GameObject 	obj						;
	/// <summary>
	/// Holds the current step of the idle state machine; null stops it.
	/// </summary>
	private 	VOID		Run 					;
	private 	bool		isExpire 				;
	private 	List<string> aniName				;
	private 	bool		isSetIconPos				;
	private 	float		iconPos					;
	private		bool		isAttach				;
	private 	long		userContinueIndex			;



	#endregion	
}
