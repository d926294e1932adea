// 지역 속성 열거형
public enum AreaPropertyEnum
{
	FIELD		= 1,
	GATE		= 2,
}
