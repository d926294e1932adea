namespace PatchLibrary
{
	/// <summary>
	/// 패치 결과 요약 코드.
	/// </summary>
	public enum ResultCode
	{
		NONE = 0,
	}
}
