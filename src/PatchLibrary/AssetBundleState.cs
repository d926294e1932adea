namespace PatchLibrary
{
	/// <summary>
	/// 에셋번들 로드 상태: 준비, 로드중, 로드됨, 오류.
	/// </summary>
	public enum AssetBundleState
	{
		Ready,
		Loading,
		Loaded,
		Error,
	}
}
