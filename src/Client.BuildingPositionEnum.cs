// 건물 배치 열거형
public enum BuildingPositionEnum
{
	/// <summary>
	/// Slots run 1 to 7 with nothing at 0, so the default value names no member.
	/// </summary>
	POSITION1                   = 1,
	POSITION2					= 2,
	POSITION3					= 3,
	POSITION4					= 4,
	POSITION5					= 5,
	POSITION6					= 6,
	POSITION7					= 7
}
