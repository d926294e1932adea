/// <summary>
/// Shop tabs 1 to 6, with NULL at -1 for no category; zero names no member.
/// </summary>
public enum ShopCategotyEnum 
{ 
	NULL = -1, 
	CARD = 1, 
	EQUIP = 2, 
	ITEM = 3, 
	EL = 4, 
	GOLD = 5, 
	ETC = 6,
	
} 
