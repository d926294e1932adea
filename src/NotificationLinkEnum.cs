/// <summary>
/// Link targets whose values match ScenarioEventConditionEnum; 2 is skipped and NONE is zero.
/// </summary>
public enum NotificationLinkEnum
{
	NONE					= 0, 
	PROLOGUE_SCENE_ENTER	= 1, 
	QUESTMARK_CLICK			= 3, 
	ADVENTURE_MAP_SCENE_ENTER	= 4, 
	AREA_ENTER				= 5, 
	
} 
