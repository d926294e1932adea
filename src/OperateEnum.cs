/// <summary>
/// Building operation kinds for church, marketplace and pub, numbered 1 to 3.
/// </summary>
public enum OperateEnum 
{
	CHURCH_OPERATE		= 1, 
	MARKETPLACE_OPERATE	= 2, 
	PUB_OPERATE			= 3
} 
