/// <summary>
/// Scenario trigger conditions; NONE is zero, and 1, 3, 4 and 5 match NotificationLinkEnum.
/// </summary>
public enum ScenarioEventConditionEnum 
{ 
	NONE				= 0, 
	PROLOGUE_SCENE_ENTER	= 1, 
	CITY_SCENE_ENTER	= 2, 
	QUESTMARK_CLICK		= 3, 
	ADVENTURE_MAP_ENTER	= 4, 
	AREA_ENTER			= 5, 
	BOSS_ARRIVE			= 6, 
	BOSS_CLEAR			= 7, 
	BUILD_COMPLETE		= 8, 
	AFTER_NUMBER_OF_BOSS_ARRIVE	= 9, 
} 
