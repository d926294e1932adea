/// <summary>
/// Notification kinds: new content in 1 to 6, per-building battle and support histories in 7 to 15,
/// help prompts split across 16 to 19 and 23 to 25, completions in 20 to 22, inventory warnings at
/// 26 and 27, and the scenario guide set apart at 99.
/// </summary>
public enum NotificationEnum
{
	NEW_CARD					= 1, 
	NEW_FRIEND					= 2, 
	REQUEST_FRIEND				= 3, 
	NEW_POST					= 4, 
	NEW_MESSAGE					= 5, 
	COLLECTION_COMPLETE			= 6, 

	ATTACK_POST_BATTLE_HISTORY	= 7, 
	ATTACK_POST_SUPPORT_HISTORY	= 8, 
	DEFENSE_POST_BATTLE_HISTORY	= 9, 
	DEFENSE_POST_SUPPORT_HISTORY	= 10, 
	HUNTER_POST_SUPPORT_HISTORY	= 11, 
	TRAINING_POST_SUPPORT_HISTORY	= 12, 
	CHURCH_SUPPORT_HISTORY		= 13, 
	MARKETPLACE_SUPPORT_HISTORY	= 14, 
	PUB_SUPPORT_HISTORY			= 15, 

	HELP1						= 16, 
	HELP2						= 17,
	HELP3						= 18, 
	HELP4						= 19, 

	OPERATE_COMPLETE			= 20, 
	SCENARIO_COMPLETE			= 21, 
	TRAINING_COMPLETE			= 22,
	HELP5						= 23, 
	HELP6						= 24, 
	HELP7						= 25, 
	
	USER_ITEM_EXIST				= 26, 
	USER_CP_OVER				= 27, 


	SCENARIO_GUIDE				= 99, 
}
