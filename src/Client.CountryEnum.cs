// 국가 열거형
public enum CountryEnum
{
    KR = 1,
    JP = 2,
    CN = 3,
}
