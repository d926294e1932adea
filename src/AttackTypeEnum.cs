/// <summary>
/// Damage text kinds of UIBattleDamage.SetDamage: attack 1, heal 2.
/// </summary>
public enum AttackTypeEnum
{
	ATTACK	= 1, 
	HEAL	= 2
} 
