// 전투 타입 열거형
public enum BattleEnum
{
	BOSS		= 1,
	PVP			= 2,
	RAID		= 3,
}
