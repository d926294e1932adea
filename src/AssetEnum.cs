/// <summary>
/// Asset building indexes; the sanctuary is building 1, whose level drives the deck.
/// </summary>
public enum AssetEnum
{
	BUILDING_1_SANCTUARY = 1
} 
