/// <summary>
/// Effect-set categories for active actions, buffs, debuffs, passive kinds and synergy, numbered
/// contiguously from zero.
/// </summary>
public enum EffectSetPropertyEnum
{
	ACTIVE_ATTACK 		= 0, 
	ACTIVE_HEAL 		= 1, 
	ACTIVE_SPELL 		= 2, 
	BUFF_STRENGTH 		= 3, 
	BUFF_CURE		 	= 4, 
	DEBUFF_DAMAGE		= 5, 
	DEBUFF_CONFUSE 		= 6, 
	DEBUFF_WEAKNESS 	= 7, 
	PASSIVE 			= 8, 
	PASSIVE_NONE_ACTION = 9, 
	PASSIVE_ACTION 		= 10, 
	SYNERGY = 11
} 
