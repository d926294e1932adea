/// <summary>
/// Visual effect kinds, with NONE at zero, so an unset field means no effect.
/// </summary>
public enum EffectTypeEnum
{
	NONE	= 0, 
	ATTACK 	= 1, 
	ATTACKED = 2, 
	PROJECTILE = 3, 
	WARP = 4
} 
