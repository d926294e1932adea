// 카드 선택 타입 열거형
public enum CardSelectTypeEnum
{
	HUNTER_POST_DECK            = 1,    // 사냥꾼 초소 덱 카드 선택
	ATTACK_POST_DECK			= 2,    // 공격대 주둔지 덱 카드 선택
	DEFENSE_POST_DECK			= 3,    // 방위대 주둔지 덱 카드 선택
	TRAINING_POST_DECK			= 4,    // 훈련대 주둔지 덱 카드 선택
	CHURCH_DECK			        = 5,    // 성당 덱 카드 선택
	MARKETPLACE_DECK			= 6,    // 시장 덱 카드 선택
    PUB_DECK			        = 7,    // 주점 덱 카드 선택
    MESSAGE_ATTACH_CARD         = 101,  // 쪽지 카드 첨부
    CARD_UPGRADE_BASE           = 201,  // 강화 본체 카드 선택
    CARD_PROMOTION_BASE			= 205,  // 승급 본체 카드 선택
	OPTION_ADD_BASE				= 206,  // 옵션 부여 본체 카드 선택
	OPTION_ADD_OFFER			= 207,  // 옵션 부여 재료 카드 선택
    CARD_MANAGEMENT_OFFER       = 299,  // 카드 관리 재료 선택
    CARD_STORAGE                = 300   // 카드 창고
}
