/// <summary>
/// Building assist kinds, numbered 1 to 7, with no zero member.
/// </summary>
public enum SupportEnum 
{ 
	DEFENSE_POST_ASSIST		= 1, 
	TRAINING_POST_ASSIST	= 2, 
	ATTACK_POST_ASSIST		= 3, 
	HUNTER_POST_ASSIST		= 4, 
	CHURCH_SALES_ASSIST		= 5, 
	MARKETPLACE_SALES_ASSIST		= 6, 
	PUB_SALES_ASSIST		= 7, 
} 
