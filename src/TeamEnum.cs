/// <summary>
/// Team groups by post: hunter, attack and defense, numbered 1 to 3.
/// </summary>
public enum TeamEnum 
{
	HUNTER_POST = 1, 
	ATTACK_POST = 2, 
	DEFENSE_POST = 3,
} 
