/*
 * Star-bonus tier marker that shows one of three states (available, unavailable or claimed), plus
 * an optional reward icon group chosen by reward type.
 */
using UnityEngine;

public class StarBonusBtn : MonoBehaviour {
	public GameObject enable;
	public GameObject disable;
	public GameObject clear;
	
	public GameObject[] el;
	public GameObject[] h_greade_card;
	public GameObject[] exp_card;
	
	
	/// <summary>
	/// Tier of this marker; GetStarBonus casts it to int, giving BRONZE 0 up to PLATINUM 3.
	/// </summary>
	public StarGradeEnum starGrade;
	
	public enum StarGradeEnum
	{
		BRONZE,
		SILVER,
		GOLD,
		PLATINUM
	}
	
	public enum RewardTypeEnum
	{
		NONE,
		El,
		H_GRADE_CARD,
		EXP_CARD
	}
	
	// 출력 버튼 설정 함수
	public void SetStarBonusBtn(bool isEnable, bool isClear)
	{
		// NONE leaves the reward icon groups exactly as they were.
		SetStarBonusBtn(isEnable, isClear, RewardTypeEnum.NONE);
	}
	
	public void SetStarBonusBtn(bool isEnable, bool isClear, RewardTypeEnum rewardType)
	{
		if (!rewardType.Equals(RewardTypeEnum.NONE))
		{
			// The chosen group's objects are shown and the other two groups hidden.
			switch (rewardType)
			{
			// El
			case RewardTypeEnum.El:
				for (int i=0; i<el.Length; i++) {
					el[i].SetActive(true);
				}
				for (int i=0; i<h_greade_card.Length; i++) {
					h_greade_card[i].SetActive(false);
				}
				for (int i=0; i<exp_card.Length; i++) {
					exp_card[i].SetActive(false);
				}
				break;
			// H_GRADE_CARD
			case RewardTypeEnum.H_GRADE_CARD:
				for (int i=0; i<el.Length; i++) {
					el[i].SetActive(false);
				}
				for (int i=0; i<h_greade_card.Length; i++) {
					h_greade_card[i].SetActive(true);
				}
				for (int i=0; i<exp_card.Length; i++) {
					exp_card[i].SetActive(false);
				}
				break;
			// EXP_CARD
			case RewardTypeEnum.EXP_CARD:
				for (int i=0; i<el.Length; i++) {
					el[i].SetActive(false);
				}
				for (int i=0; i<h_greade_card.Length; i++) {
					h_greade_card[i].SetActive(false);
				}
				for (int i=0; i<exp_card.Length; i++) {
					exp_card[i].SetActive(true);
				}
				break;
			}
		}
		
		// When not enabled, only the disable object shows, whatever isClear says. When enabled,
		// clear shows if claimed and enable shows otherwise.
		if (isEnable) {
			// 획득 했으면
			if (isClear) {
				enable.SetActive(false);
				disable.SetActive(false);
				clear.SetActive(true);
			}
			// 획득하지 못했으면
			else {
				enable.SetActive(true);
				disable.SetActive(false);
				clear.SetActive(false);
			}
		}
		else {
			enable.SetActive(false);
			disable.SetActive(true);
			clear.SetActive(false);
		}
	}
}
