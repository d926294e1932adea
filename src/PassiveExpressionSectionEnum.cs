/// <summary>
/// Moments when a passive takes effect; ALWAYS is zero and so is the default.
/// </summary>
public enum PassiveExpressionSectionEnum 
{
	ALWAYS		= 0, 
	BEGIN_TURN	= 1, 
	CRITICAL	= 2,
	LINE_BUFF	= 3, 
	DEAD		= 4, 
	ATTACKED	= 5, 
	BLOCK		= 6, 
	COUNTER		= 7, 
	HEALTH_BELOW_50	= 8, 
	HEALTH_BELOW_30	= 9
} 
