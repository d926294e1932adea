// 카드 목록 드랍 타입 열거형
public enum CardDropTypeEnum
{
    NONE                        = -1,   // 선택한 카드 없음
    CARD_UPGRADE_BASE           = 1,    // [카드 강화] 본체 선택
    CARD_UPGRADE_OFFER          = 2,    // [카드 강화] 재료 선택
    CARD_PROMOTION_BASE         = 3,    // [카드 승급] 재료 선택
    OPTION_ADD_BASE             = 4,    // [옵션 부여] 본체 선택 
    OPTION_ADD_OFFER            = 5,    // [옵션 부여] 재료 선택
    CARD_DECK                   = 6,    // [카드 덱] 전환
    CARD_SALE_OFFER             = 7,    // [카드 판매] 재료 선택
    CARD_MIX_OFFER              = 8,    // [카드 교배] 재료 선택
    CARD_TRAINING               = 9,    // [카드 학습] 
    CARD_PROMOTION_OFFER        = 10,   // [카드 승급] 본체 선택
    CARD_AWAKE_OFFER            = 11,   // [카드 각성] 재료 선택
}
