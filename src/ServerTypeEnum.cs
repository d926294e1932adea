/// <summary>
/// A single server type code, SERVER_LOAD_VALANCE, at 99; zero names no member.
/// </summary>
public enum ServerTypeEnum
{
	SERVER_LOAD_VALANCE = 99
	
} 
