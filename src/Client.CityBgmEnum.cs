// 도시 bgm 열거형
public enum CityBgmEnum
{
	DEFUALT										= 0,	// 평상시
	SAD                                         = 1,    // 슬픔
    DESTROY                                     = 2,    // 파괴
}
