// 제재 타입 열거형
public enum BanEnum
{
	FRIEND		= 1,
	MESSAGE		= 2,
	TRADE		= 3,
	TALK		= 4,
}
