/// <summary>
/// Travel event codes of the adventure process (event_index), dispatched by AdventureManager.StartEvent.
/// GOLD, TREASURE, MONSTER and HOLYPLACE share the codes 1 to 4 of EventEnum (collection, chest,
/// monster, shrine), as the travel event table uses them; DARKSTONE and BOSS follow at 5 and 6.
/// </summary>
public enum TravelEventEnum
{
	GOLD		= 1, 
	TREASURE	= 2, 
	MONSTER		= 3, 
	HOLYPLACE	= 4, 
	DARKSTONE	= 5, 
	BOSS		= 6
} 
