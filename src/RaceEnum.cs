/// <summary>
/// Character race and sex codes 1 and 2, with no zero member.
/// </summary>
public enum RaceEnum 
{ 
	HUMAN_MALE	= 1, 
	HUMAN_FMALE = 2, 
} 
