// 카드 합성 타입 열거형
public enum CardMixTypeEnum
{
	CARD_UPGRADE                = 1,    // 강화
	CARD_PROMOTION              = 2,    // 승급
	OPTION_ADD                  = 3,    // 옵션 부여
	CARD_MIX                    = 4,    // 교배
}
