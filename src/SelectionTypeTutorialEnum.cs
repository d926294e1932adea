/// <summary>
/// Tutorial IDs 10001 to 10016; the building menu entries are declared out of numeric order, so
/// their declared order does not follow their values.
/// </summary>
public enum SelectionTypeTutorialEnum
{
	CARD_AWAKE			= 10001, 
	CARD_PROMOTION		= 10002, 
	EQUIPMENT_UPGRADE	= 10003, 
	EQUIPMENT_PROMOTION	= 10004, 
	FRIEND_MANAGEMENT	= 10005, 
	FRIEND_CITY			= 10006, 
	COLLECTION			= 10007, 
	ATTACK_POST_ENTER	= 10008, 
	INVENTORY			= 10009,
	ATTACK_POST_MENU	= 10013,
	DEFENSE_POST_MENU	= 10012,
	HUNTER_POST_MENU	= 10010,
	TRAINING_POST_MENU	= 10016,
	CHURCH_MENU			= 10011,
	PUB_MENU			= 10014,
	MARKETPLACE_MENU	= 10015
} 
