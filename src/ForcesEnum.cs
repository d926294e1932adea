/// <summary>
/// Side codes, with NONE at -1, so zero, the default, names no side.
/// </summary>
public enum ForcesEnum 
{ 
	NONE= -1, 
	ALLY = 1, 
	ENEMY = 2
} 
