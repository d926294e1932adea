/// <summary>
/// Season and event codes: GENERAL at 1, then four seasons and two holidays.
/// </summary>
public enum SeasonEnum 
{ 
	GENERAL		= 1, 
	SPRING		= 2, 
	SUMMER		= 3, 
	AUTUMN		= 4, 
	WINTER		= 5, 
	HALLOWEEN	= 6, 
	CHRISTMAS	= 7, 
} 
