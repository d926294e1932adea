/// <summary>
/// Variable keys for card upgrade and promotion, numbered 10 to 12.
/// </summary>
public enum VariableEnum 
{ 
	CARD_UPGRADE_OPERATE	= 10, 
	CARD_UPGRADE_CHARGE		= 11, 
	CARD_PROMOTION_CHARGE	= 12, 
} 
