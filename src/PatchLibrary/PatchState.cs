namespace PatchLibrary
{
	/// <summary>
	/// 패치 진행 상태.
	/// READY → CALL_PATCH_LIST → COMPARE_PATCH_LIST → DOWNLOAD → END_PROCESS, 어느 단계에서든 FAIL 또는 INVALID_STATE.
	/// NONE 은 아직 시작하지 않은 상태(필드의 기본값).
	/// </summary>
	public enum PatchState
	{
		NONE = 0,
		READY,
		CALL_PATCH_LIST,
		COMPARE_PATCH_LIST,
		DOWNLOAD,
		END_PROCESS,
		FAIL,
		INVALID_STATE,
	}
}
