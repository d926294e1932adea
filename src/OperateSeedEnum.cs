/// <summary>
/// Three operation seed choices, numbered 1 to 3, with no zero member.
/// </summary>
public enum OperateSeedEnum
{
	SEED1		= 1, 
	SEED2		= 2, 
	SEED3		= 3
} 
