/// <summary>
/// Enchant stat targets; only the first value is explicit, so the rest run 2 to 4.
/// </summary>
public enum EnchantEnum
{
	ENCHANT_ATTACK =1, 
	ENCHANT_DEFENSE,
	ENCHANT_MENTAL, 
	ENCHANT_LEADERSHIP, 
		
} 
