/// <summary>
/// Account setup steps; START jumps to 9, leaving 4 to 8 unused.
/// </summary>
public enum StepEnum 
{ 
	NAMMING = 1, 
	NEWBIE = 2, 
	CHOOSE_CITY = 3, 
	START = 9, 
} 
