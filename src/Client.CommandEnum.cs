// 명령 열거형
public enum CommandEnum
{
	NONE                                        = 1000,		    // 없음
	ADD_ITEM                                    = 1001,		    // 아이템 획득
	REWARD_SET                                  = 1002,		    // 보상 설정    
	ADD_EFFECT                                  = 1003,		    // 효과 부여
	CHURCH_OPERATE_TIME_PERCENT_DECREASE        = 1004,		    // 건물(성당) 운영 단축
	MARKETPLACE_OPERATE_TIME_PERCENT_DECREASE   = 1005,		    // 건물(시장) 운영 단축
	PUB_OPERATE_TIME_PERCENT_DECREASE           = 1006,		    // 건물(주점) 운영 단축
	ITEM_USE                                    = 1007,             // 아이템 사용
    CHURCH_OPERATE_TIME_PERCENT_INCREASE        = 1008,             // 건물(성당) 운영 연장
    MARKETPLACE_OPERATE_TIME_PERCENT_INCREASE   = 1009,             // 건물(시장) 운영 연장
    PUB_OPERATE_TIME_PERCENT_INCREASE           = 1010,             // 건물(주점) 운영 연장
    ADD_EFFECT_MAX_LIMIT_STACK                  = 1011,		   	//효과 부여
    REMOVE_EFFECT                               = 1012,             // 효과 삭제
    ADD_MAP_AREA                                = 1013,             // 지역 획득
    ADD_USER_QUEUE                              = 1014,             // 유저 대기열
    ADD_TRACE                                   = 1015,             // 흔적 획득

	ALWAYS                                      = 2000,		    // 항시
	PROBABILITY                                 = 2101,		    // 일정 확률
	SERVLET_PATH                                = 2102,		    // 클라이언트 제어
	SERVLET_PARAMETER                           = 2103,		    // 클라이언트 제어 요청 파라미터 비교
	ITEM_COUNT                                  = 2104,		    // 아이템 개수
	ITEM_JOB                                    = 2105,		    // 아이템 직업
	ITEM_RACE                                   = 2106,		    // 아이템 종족
	ITEM_GRADE                                  = 2107,		    // 아이템 등급
	ITEM_LEVEL                                  = 2108,		    // 아이템 레벨
    ITEM_OWNER_ABILITY                          = 2109,         // 아이템 소유 능력
    CITY_OWNER                                  = 2111,		    // 도시 주인
    BUILDING_LEVEL                              = 2113,		    // 건물 레벨
    CITY_BUILDING_LEVEL                         = 2115,		    // 도시 건물 레벨
    EFFECT_COUNT                                = 2118,		    // 효과 개수
    GOLD_COUNT                                  = 2119,         // 골드 재화 개수
    CASH_COUNT                                  = 2120,         // 캐시 재화 개수
    COIN_COUNT                                  = 2121,         // 코인 재화 개수
    CP_COUNT                                    = 2122,         // CP 재화 개수
    SP_COUNT                                    = 2123,         // SP 재화 개수
    TP_COUNT                                    = 2124,         // TP 재화 개수
    AP_COUNT                                    = 2125,         // AP 재화 개수
    DP_COUNT                                    = 2126,         // DP 재화 개수
    TC_COUNT                                    = 2127,         // TC 재화 개수
    DC_COUNT                                    = 2128,         // DC 재화 개수
    TRACE_COUNT                                 = 2129,         // 흔적 개수
    PROBABILITY_TRIGGER_SECTION                 = 2130,         // 확률 구간
    MAP_AREA_LEVEL                              = 2132,         // 지역 레벨
    MAP_AREA_CLEAR                              = 2133,         // 지역 클리어
    TRACE_COUNT_ARGUMENTS                       = 2134,         // 흔적 파라미터 개수 비교
    SCORE                                       = 2135,         // 점수
}
