/*
 * Holds the result of one damage calculation, its amount and the critical, block and added-damage
 * flags, all cleared by the constructor.
 */
using UnityEngine;
using Model;
using Packet2;
using Module;

/// <summary>
/// 배틀에서 계산된 데미지 정보
/// </summary>
internal class DamageSet
{
	public DamageSet ()
	{
		damage = 0f;
		isCritical = false;
		isBlock = false;
		isAddDamage = false;
	}
	
	public float damage { get; set; }
	public bool isCritical { get; set; }
	public bool isBlock { get; set; }
	public bool isAddDamage { get; set; }
}
