/// <summary>
/// Event kinds for collection, chest, monster and shrine, numbered 1 to 4.
/// </summary>
public enum EventEnum
{
	COLLECTION = 1, 
	CHEST = 2, 
	MONSTER = 3, 
	SHRINE = 4
} 
