/// <summary>
/// Item property codes 1 to 4; INHERIT_UNIQUE is its own code, not a sum of flags.
/// </summary>
public enum ItemPropertyEnum
{
	GENERAL			=	1, 
	INHERIT			=	2, 
	UNIQUE			=	3, 
	INHERIT_UNIQUE	=	4, 
} 
