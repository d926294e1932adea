// 캐릭터 상태 열거형
public enum CharacterStateEnum
{
    NONE             = 0x00000000,  // 없음
    LIVE             = 0x00000001,  // 생존
    DEATH            = 0x00000002,  // 사망
}
