/// <summary>
/// Score counter codes with gaps at 1, 2, 5, 8, 23 and 35, and a jump to 67 for ATTEND_COUNT. They
/// are grouped by theme: battles and inventory, travel and discoveries, building level-ups,
/// acquisitions, gold use, friends, enchants, upgrades and mixes, mission periods and specific
/// trainings. Look values up by name, because neighbouring names do not imply neighbouring codes.
/// </summary>
public enum ScoreEnum 
{ 
	OFFENSE_COUNT				= 3, 
	DEFENSE_COUNT				= 4, 
	CARD_INVENTORY_EXTEND		= 6, 
	EQUIP_INVENTORY_EXTEND		= 7, 

	VICTORY_COUNT				= 9, 
	DEFEAT_COUNT				= 10, 
	TRAVEL_COUNT				= 11, 
	FIND_SHRINE_COUNT			= 12,
	
	CITY_COLLAPSE_COUNT			= 13, 
	COLLECTION_OFFENSE_COUNT	= 14, 
	COLLECTION_DEFENSE_COUNT	= 15, 
	
	HUNTER_POST_LEVELUP_COUNT	= 16, 
	ATTACK_POST_LEVELUP_COUNT	= 17,
	DEFENSE_POST_LEVELUP_COUNT	= 18,
	
	CHURCH_LEVELUP_COUNT		= 19, 
	PUB_LEVELUP_COUNT			= 20,
	MARKETPLACE_LEVELUP_COUNT	= 21,
	
	TRAINING_POST_LEVELUP_COUNT = 22, 
	TRAINING_POST_TRAINING_COUNT= 24, 
	BUILDING_REPAIR_COUNT		= 25, 
	
	
	CARD_GET_COUNT				= 26, 
	ITEM_GET_COUNT				= 27, 
	
	TOTAL_USE_GOLD				= 28,
	
	FRIEND_ACCEPT_COUNT			= 29,
	FRIEND_SUPPORT_COUNT		= 30, 
	
	CARD_ENCHANT_COUNT			= 31,
	EQUIP_ENCHANT_COUNT			= 32,
	
	CARD_SUMMON_COUNT			= 33,
	FIND_CHEST_COUNT			= 34, 
	
	OPERATE_COMPLETE_COUNT		= 36, 
	
	CARD_UPGRADE_COUNT			= 37, 
	EQUIP_UPGRADE_COUNT			= 38, 
	AREA_COMPLETE_COUNT			= 39, 
	CARD_MIX_COUNT			= 40, 
	EQUIP_MIX_COUNT			= 41, 
	WEEK_MISSION_COUNT			= 42, 
	MONTH_MISSION_COUNT			= 43, 
	DAY_MISSION_COUNT				= 44, 
	MONTH_DAY_MISSION_COUNT				= 45, 
	TRAINING_POST_TRAINING7				= 46, 
	TRAINING_POST_TRAINING8				= 47, 
	TRAINING_POST_TRAINING9				= 48, 
	ATTEND_COUNT				= 67, 
} 
