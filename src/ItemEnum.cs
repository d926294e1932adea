/// <summary>
/// Item codes: currencies and stats in 1 to 14, pieces in 21 to 26, and numbered items whose names
/// repeat their values. The numbered items are listed out of numeric order, so never assume a
/// sorted run.
/// </summary>
public enum ItemEnum 
{
	GOLD	= 1, 
	CASH	= 2, 
	COIN	= 3, 
	CP		= 4, 
	SP		= 5, 
	TP		= 6, 
	AP		= 7, 
	DP		= 8, 
	TC		= 9,
	DC		= 10, 
	EXP		= 11, 
	ADV		= 12, 
	DUR		= 13, 
	SOUL	= 14, 
	
	PIECE1	= 21, 
	PIECE2	= 22, 
	PIECE3	= 23,
	PIECE4	= 24, 
	PIECE5	= 25, 
	PIECE6	= 26, 
	
	ITEM1023 = 1023, 
	ITEM1024 = 1024, 
	ITEM1025 = 1025, 
	ITEM1026 = 1026, 
	ITEM1027 = 1027, 
	
	ITEM1007 = 1007, 
	ITEM1008 = 1008, 
	ITEM1009 = 1009, 
	ITEM1018 = 1018, 
	ITEM1019 = 1019, 
	ITEM1020 = 1020, 
	ITEM1030 = 1030, 
	ITEM1031 = 1031, 
} 
