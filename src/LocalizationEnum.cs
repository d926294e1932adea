/// <summary>
/// Language codes 1 to 3, in the same order and with the same values as LocalLanguage, but with no
/// zero member.
/// </summary>
public enum LocalizationEnum 
{
	KOREAN		= 1, 
	ENGLISH		= 2, 
	JAPANESE	= 3
} 
