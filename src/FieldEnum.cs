/// <summary>
/// Battlefield terrain codes 1 to 8; there is no zero member, so a default value matches no
/// terrain.
/// </summary>
public enum FieldEnum
{
	FLATLAND		= 1, 
	FORESTLAND 		= 2, 
	DARKFORESTLAND	= 3, 
	CAVEDUNGEON		= 4, 
	FORTRESSOUTSIDE	= 5, 
	TOWNOUTSIDE		= 6, 
	GLENALPINE		= 7, 
	FORTINSIDE		= 8
} 
