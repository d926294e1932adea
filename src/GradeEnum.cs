/// <summary>
/// Card grades ordered NORMAL to LEGEND by value, so numeric comparisons follow that order.
/// </summary>
public enum GradeEnum 
{ 
	NORMAL		= 1, 
	RARE		= 2, 
	SPECIAL		= 3, 
	HERO		= 4, 
	SUPER_HERO	= 5, 
	LEGEND		= 6, 
} 
