using UnityEngine;

/// <summary>
/// 전투 HUD 의 카드 슬롯. 아군 캐릭터 하나의 썸네일과 스킬 준비 표시를 가진다.
/// 스킬이 준비되면 자동전투일 때는 바로 예약하고, 아니면 준비 표시를 켜고 슬롯 터치를 기다린다.
/// </summary>
public class BattleCardSlot : MonoBehaviour
{
	public UITexture thumbnail;
	public GameObject readySkill;

	// 이 슬롯의 캐릭터
	private CharacterDataSet dataSet;

	public void SetCardSlot(CharacterDataSet dataSet)
	{
		this.dataSet = dataSet;

		Texture texture = ElhazData.cardThumbnail[dataSet.data.item_index] as Texture;
		if (null != texture)
		{
			thumbnail.mainTexture = texture;
		}
		thumbnail.color = dataSet.isDead ? new Color(0.25f, 0.25f, 0.25f) : Color.white;
		readySkill.SetActive(false);
	}

	/// <summary>
	/// 스킬 사용 가능. 자동전투면 바로 예약, 수동이면 준비 표시.
	/// </summary>
	public void OnSkillReady()
	{
		if (AdventureManager.Instance.auto.isChecked)
		{
			readySkill.SetActive(false);
			AdventureManager.Instance.ReserveActiveAbility(dataSet.targetIndex);
		}
		else
		{
			readySkill.SetActive(true);
		}
	}

	// 슬롯 터치 (NGUI OnClick) : 준비된 스킬을 예약한다.
	private void OnClick()
	{
		if (null == dataSet || false == readySkill.activeSelf)
		{
			return;
		}

		if (AdventureManager.Instance.isPlayBattle && false == dataSet.isDead)
		{
			readySkill.SetActive(false);
			AdventureManager.Instance.ReserveActiveAbility(dataSet.targetIndex);
		}
	}

	public void UseSkill()
	{
		readySkill.SetActive(false);
	}

	public void IsDead()
	{
		readySkill.SetActive(false);
		thumbnail.color = new Color(0.25f, 0.25f, 0.25f);
	}

	public void BattleEnd()
	{
		readySkill.SetActive(false);
	}
}
