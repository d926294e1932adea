using UnityEngine;

/// <summary>
/// 캐릭터 모델에 붙는 컴포넌트. 모델에서 자신의 전투 데이터셋으로 돌아가는 연결고리.
/// AttackedObject 가 피격 시 이 연결로 데이터셋의 피격 이펙트와 사망 여부를 읽는다.
/// </summary>
public class CharacterObject : MonoBehaviour
{
	// 이 모델을 가진 캐릭터의 전투 데이터셋
	public CharacterDataSet characterDataSet;

	// 사망 모션 재생 여부 (풀에서 다시 꺼낼 때 초기화)
	public bool isDeadMotion;
}
