/// <summary>
/// Languages with None at zero; the rest follow implicitly as 1 to 3, matching LocalizationEnum.
/// </summary>
public enum LocalLanguage
{
	None = 0, 
	Korean, 
	English,
	Japanese
} 
