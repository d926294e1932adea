/// <summary>
/// Building operation kinds for church, marketplace and pub, numbered 1 to 3. OPERATE_SUPPORT is
/// matched by name only, against the section of a support action.
/// </summary>
public enum OperateEnum 
{
	CHURCH_OPERATE		= 1, 
	MARKETPLACE_OPERATE	= 2, 
	PUB_OPERATE			= 3, 
	OPERATE_SUPPORT		= 4
} 
