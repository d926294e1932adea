// 캐릭터 파츠 열거형
public enum CharacterParts
{
	/// <summary>
	/// CHARACTER_OBJECT is 0 and so the default value. The parts follow from 1, with separate left
	/// and right weapon slots.
	/// </summary>
	CHARACTER_OBJECT                        = 0,
	HEAD_PARTS                              = 1,
	BODY_PARTS                              = 2,
	WEAPON_PARTS                            = 3,
	WEAPON_LEFT_PARTS                       = 4,
	WEAPON_RIGHT_PARTS                      = 5,
}
