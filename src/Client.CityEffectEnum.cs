// 도시 효과 열거형
public enum CityEffectEnum
{
    DAILY										= 0,	// 날씨 맑음
    RAINY										= 1,	// 약한 비
    WINTTER										= 2,	// 눈
    RAINYHEAVY                                  = 3,    // 폭우
    DESERT                                      = 4,    // 건조한 바람
    FIRE                                        = 5,    // 불바람
}
