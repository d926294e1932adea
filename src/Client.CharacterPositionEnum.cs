// 캐릭터 배치 열거형
public enum CharacterPositionEnum
{
	/// <summary>
	/// NONE is -1, not 0, so the default value of this type names no member. The positions run 1 to
	/// 8.
	/// </summary>
	NONE                                    = -1,
	POSITION1                               = 1,
	POSITION2								= 2,
	POSITION3								= 3,
	POSITION4								= 4,
	POSITION5								= 5,
	POSITION6								= 6,
	POSITION7								= 7,
	POSITION8								= 8,
}
