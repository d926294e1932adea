using UnityEngine;
using System;
using Packet2;
using Model;

public class TrainingInfo 
{	
	//인덱스
	public	int 		trainingIndex	{ get{ return index; }  }
	//카드 인덱스
	public	long		userItemIndex	{ get{ return cardIndex; } }
	//훈련 남은 시간
	public	int			remainingTime	{ get{ return remaining-(int)((DateTime.Now.Ticks - gapTick)/ TimeSpan.TicksPerSecond) ; } } 

	//훈련 총 시간
	public	int			trainingSecond	{ get{ return totalTime; }  }
	//훈련 이후 광고 보상 골드
	public	int			costGold	{ get{ return gold;} }
	//훈련 이후 광고 보상 경험치
	public	int			rewardEXP	{ get{ return exp;} }

	//이름
	public	string		trainingName	{ get{ return name; } }
	//훈련 소 레벨 제한
	public	int			limitLevel	{ get{ return  limit; } }	
	//훈련 상태
	public	bool		isAvailable	{ get{ return  available;}  }	
	//훈련 광고 상품 인덱스
	public	int 		shopItemIndex	{ get{ return shopItem; } }

	/// <summary>
	/// 훈련 데이터 세팅
	/// </summary>	
	public	void	SetData( Model.TrainingData  cache, Packet2.ContinueData data, long gapTick)
	{
		remaining		=		0 ;
		cardIndex		=		0 ;
		
		if(data != null)
		{
			remaining	=		data.end_time_second;		
			ContinueArgsData	argData	= Function.JsonDeserialize<ContinueArgsData>(data.arguments);

			if(argData != null)
			{ cardIndex	=	argData.user_item_index; }
		}
		
		if(cache != null)
		{
			this.gapTick		=		gapTick	;
			index				=		cache.training_index;		
			name				=		cache.name ;
			gold				=		cache.gold ;
			exp					=		cache.reward_exp ;
			totalTime			=		cache.training_second;
						
			limit				=		cache.building_level_limit;
			shopItem			=		cache.buy_shop_item_index ;

			if(0 < cache.ref_score_index)
			{
				ScoreData	score	=	ElhazData.userDataRenewal.score.Find((ScoreData d)=>{ return d.score_index.Equals(cache.ref_score_index); } );
				int 		num		= 	(null != score) ? score.score : 0 ; 
				available		=	(0 < num)?		true :false;
			}
		}
	}
	/// <summary>
	/// 훈련 불가 여부 - 훈련 불가 상태이거나 건물 레벨이 제한보다 낮으면 true
	/// </summary>	
	public	bool	IsLimit(int buildingLevel)
	{
		return !(isAvailable && limitLevel <= buildingLevel );
	} 

	//###############################################################################################################################
	#region PRIVATE

	
	private 	int		index			;		//훈련 인덱스
	private 	long 	cardIndex		;		//훈련에 배치 되있는 카드 인덱스	
	private	string		name			= string.Empty;		//이름
	private 	int 		remaining 		;
	private 	long 		gapTick 		;
	private	int		totalTime		;		//훈련 총 시간	
	private 	int 		gold			;		//광고 보상 골드
	private	int		exp			;		//광고 보상 경험치	

	private	int 		limit 			;		//레벨 제한	
	private 	int 		shopItem		;		//광고 상품
	private	bool 		available 		= true;		//흔련 가능 여부

	#endregion
}
