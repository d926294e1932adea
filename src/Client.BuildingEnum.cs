// 건물 열거형
public enum BuildingEnum
{
	NONE                        = 0,
	HUNTER_POST                 = 1,    // 사냥꾼 초소
	ATTACK_POST                 = 2,    // 공격대 주둔지
	DEFENSE_POST                = 3,    // 방위대 주둔지
	TRAINING_POST               = 4,    // 훈련대 주둔지
	CHURCH                      = 5,    // 성당
	MARKETPLACE                 = 6,    // 시장
	PUB                         = 7,    // 주점
	Tutorial                    = 8,    // 튜토리얼
	BuildingCampfire            = 9,    // 모닥불
	BuildingCookFire            = 10,   // 요리 화덕
	BuildingSeed                = 11,   // 씨앗
}
