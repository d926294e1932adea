/// <summary>
/// Top-level item categories, numbered 1 to 8, with no zero member.
/// </summary>
public enum ItemTypeEnum 
{ 
	CARD	= 1, 
	ITEM	= 2, 
	SYSTEM	= 3, 
	WEAPON	= 4, 
	ARMOR	= 5, 
	TABARD	= 6, 
	ELEMENTAL	= 7, 
	ENCHANT	= 8, 
} 
