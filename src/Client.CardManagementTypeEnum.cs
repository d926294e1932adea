// 카드 관리 타입 열거형
public enum CardManagementTypeEnum
{
	NONE                        = 0,    // 없음
	CARD_UPGRADE                = 1,    // 강화
	CARD_PROMOTION              = 2,    // 승급
	CARD_OPTION_ADD             = 3,    // 옵션 부여
	CARD_MIX                    = 4,    // 교배
	CARD_SALE                   = 5,    // 판매
    CARD_AWAKE                  = 6,    // 각성
}
