/// <summary>
/// Buttons a friend row shows: REMOVE for a friend (1), INVITE for a sent request (2), INVITED for a
/// received request (3), and NONE (the add button) for a search result.
/// </summary>
public enum BtnListItemType
{
	NONE	= 0, 
	REMOVE	= 1, 
	INVITE	= 2, 
	INVITED	= 3
} 
