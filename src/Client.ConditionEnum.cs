// 조건열거형
public enum ConditionEnum
{
    ITEM_JOB_INDEX                              = 1,            // 아이템 적용 가능 직업 [1]
    ITEM_GENDER_INDEX                           = 2,            // 아이템 적용 가능 성별 [2]
    ITEM_GRADE_INDEX                            = 3,            // 아이템 적용 가능 등급 [3]
    ITEM_ITEM_INDEX                             = 4,            // 아이템 적용 가능 아이템 [4,5]
    ITEM_JOB_INDEX2                             = 5,            // 아이템 적용 가능 직업 [1]
    ITEM_GENDER_INDEX2                          = 6,            // 아이템 적용 가능 성별 [2]
    ITEM_GRADE_INDEX2                           = 7,            // 아이템 적용 가능 등급 [3]
    ITEM_ITEM_INDEX2                            = 8,            // 아이템 적용 가능 아이템 [4,5]
    ITEM_LEVEL_INDEX                            = 9,            // 아이템 적용 가능 레벨
    BUILDING_LEVEL_INDEX                        = 10,           // 건물 적용 가능 레벨
    AREA_LEVEL_INDEX                            = 11,           // 던전 적용 가능 레벨
    AREA_CLEAR                                  = 12,           // 던전 클리어 정보
}
