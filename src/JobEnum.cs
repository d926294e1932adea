/// <summary>
/// Character classes, with ENCHANT at zero, so a default value reads as ENCHANT.
/// </summary>
public enum JobEnum 
{ 
	ENCHANT	= 0, 
	KNIGHT	= 1, 
	HUNTER	= 2, 
	SCHOLAR = 3, 
} 
