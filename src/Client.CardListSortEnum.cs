// 카드 목록 분류 열거형
public enum CardListSortEnum
{
    KNIGHT                      = 0,    // 기사 카드
    HUNTER                      = 1,    // 사냥꾼 카드
    ENCHANT                     = 3,    // 마법사 카드
    SCHOLAR                     = 2,    // 학자 카드
    ALL                         = 4,    // 전체 카드
}
