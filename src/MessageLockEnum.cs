/// <summary>
/// Message lock state; zero means unlocked, which is also the default.
/// </summary>
public enum MessageLockEnum 
{ 
	UNLOCK	= 0, 
	LOCK	= 1, 
} 
