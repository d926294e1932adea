/*
 * Shows a floating battle number over a 3D target in the 2D UI. SetDamage stores the target,
 * places the label at once, picks the label set for the current language and turns the critical,
 * added-factor, block and immune markers on or off; Update then keeps the label over the target
 * each frame. Attack values are orange and every other type is drawn green.
 */
using UnityEngine;
using System.Collections;

public class UIBattleDamage : MonoBehaviour {

	// SetDamage 의 damageType
	public static class DamageState {
		public const int Damage = 1;
		public const int Heal = 2;
	}
		
	public UIAtlas		fontBattleDamage;
	public UILabel		damageText;
	public GameObject	criticalAttackText;
	public GameObject	criticalHealText;
	public GameObject	blockText;
	public GameObject	immuneText;
	public GameObject	addAttackText;
	public GameObject	addHealText;
	
	public GameObject	criAtkKr;
	public GameObject	criAtkJp;
	public GameObject	criAtkEn;
	public GameObject	criHealKr;
	public GameObject	criHealJp;
	public GameObject	criHealEn;
	public GameObject	blockKr;
	public GameObject	blockJp;
	public GameObject	blockEn;
	public GameObject	immuneKr;
	public GameObject	immuneJp;
	public GameObject	immuneEn;
	public GameObject	addAtkKr;
	public GameObject	addAtkJp;
	public GameObject	addAtkEn;
	public GameObject	addHealKr;
	public GameObject	addHealJp;
	public GameObject	addHealEn;
	
	public GameObject	targetObj;
	
	private void Update()
	{
		if(targetObj != null)
		{
			Vector3 vec = new Vector3();
			// Maps the target's world position to the 3D camera's viewport, then back to a world
			// point of the 2D camera, keeping this object's own z so it stays at its UI depth.
			vec = AdventureManager.Instance.current3dCam.WorldToViewportPoint(targetObj.transform.position);
			vec.z = 0;
			vec = AdventureManager.Instance.current2dCam.ViewportToWorldPoint(vec);
			vec.z = transform.position.z;
			transform.position = vec;
		}
	}
	
	// 데미지 처리
	public IEnumerator SetDamage(int damageType,int damage, bool isCritical, bool isBlock, bool isImmune, bool isAddFactor, GameObject targetObj)
	{
		this.targetObj = targetObj;
		// Called directly so the label is placed on the first frame instead of one frame late.
		Update();
		
		// Each case turns on that language's label variants and turns off the other two; a
		// language not listed leaves every variant as it was.
		switch (LocalizeManager.Instance.Language)
		{
			case LocalLanguage.Korean :
			{
				criAtkKr.SetActive(true);
				criHealKr.SetActive(true);
				blockKr.SetActive(true);
				immuneKr.SetActive(true);
				addAtkKr.SetActive(true);
				addHealKr.SetActive(true);
				criAtkJp.SetActive(false);
				criHealJp.SetActive(false);
				blockJp.SetActive(false);
				immuneJp.SetActive(false);
				addAtkJp.SetActive(false);
				addHealJp.SetActive(false);
				criAtkEn.SetActive(false);
				criHealEn.SetActive(false);
				blockEn.SetActive(false);
				immuneEn.SetActive(false);
				addAtkEn.SetActive(false);
				addHealEn.SetActive(false);
			} break;
			
			case LocalLanguage.Japanese :
			{
				criAtkJp.SetActive(true);
				criHealJp.SetActive(true);
				blockJp.SetActive(true);
				immuneJp.SetActive(true);
				addAtkJp.SetActive(true);
				addHealJp.SetActive(true);
				criAtkKr.SetActive(false);
				criHealKr.SetActive(false);
				blockKr.SetActive(false);
				immuneKr.SetActive(false);
				addAtkKr.SetActive(false);
				addHealKr.SetActive(false);
				criAtkEn.SetActive(false);
				criHealEn.SetActive(false);
				blockEn.SetActive(false);
				immuneEn.SetActive(false);
				addAtkEn.SetActive(false);
				addHealEn.SetActive(false);
			} break;
			
			case LocalLanguage.English :
			{
				criAtkEn.SetActive(true);
				criHealEn.SetActive(true);
				blockEn.SetActive(true);
				immuneEn.SetActive(true);
				addAtkEn.SetActive(true);
				addHealEn.SetActive(true);
				criAtkJp.SetActive(false);
				criHealJp.SetActive(false);
				blockJp.SetActive(false);
				immuneJp.SetActive(false);
				addAtkJp.SetActive(false);
				addHealJp.SetActive(false);
				criAtkKr.SetActive(false);
				criHealKr.SetActive(false);
				blockKr.SetActive(false);
				immuneKr.SetActive(false);
				addAtkKr.SetActive(false);
				addHealKr.SetActive(false);
			} break;
		}
		
		// Any damageType other than ATTACK is treated as a heal, so the critical and added-factor
		// markers switch to their heal variants.
		if(damageType == (int)AttackTypeEnum.ATTACK)
		{
			criticalAttackText.SetActive(isCritical);
			criticalHealText.SetActive(false);
		}else
		{
			criticalAttackText.SetActive(false);
			criticalHealText.SetActive(isCritical);
		}
		
		if(damageType == (int)AttackTypeEnum.ATTACK)
		{
			addAttackText.SetActive(isAddFactor);
			addHealText.SetActive(false);
		}else
		{
			addHealText.SetActive(isAddFactor);
			addAttackText.SetActive(false);
		}
		
		// Block and immune markers do not depend on the damage type.
		blockText.SetActive(isBlock);
		immuneText.SetActive(isImmune);
		damageText.text = damage.ToString();
		
		if(damageType == (int)AttackTypeEnum.ATTACK)
			damageText.color = new Color(1f, 0.564f, 0f);
		else
			damageText.color = new Color(0.098f, 1f, 0.45f);
		
		// The coroutine finishes on its first step; all work above runs at once.
		yield break;
	}
}
