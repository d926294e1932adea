using UnityEngine;
using System.Collections;

/* @brief : 투사체 제어용 변수, 함수 */
public class ProjectileObject : MonoBehaviour {
	
	public float projecTileSpeed = 0.5f;	// 투사체 이동 속도
	public float destroyDelayTime = 1.0f;	// 투사체 제거 딜레이 타임
	public GameObject projectile;
	public Transform bound;
	public float distOffset = 0f;			// 타겟에서 떨어지는 거리
	private int projectileType;
	public bool afterMotion;				// 후속 모션 사용 여부
	
	/* @brief  : 캐릭터 데이터셋 */
	private CharacterDataSet casterDataSet;
	private CharacterDataSet targetDataSet;
	
	/* @brief : 타겟 캐릭터 설정 함수 */
	public void SetTargeting( CharacterDataSet casterDataSet, CharacterDataSet targetDataSet )
	{
		SetTargeting( casterDataSet , targetDataSet, 1);
	}
	
	/* @brief : 타겟 캐릭터 설정 함수 */
	public void SetTargeting( CharacterDataSet casterDataSet, CharacterDataSet targetDataSet , int projectileType)
	{
		// 시전자 데이터
		this.casterDataSet = casterDataSet;
		// 타겟 데이터 설정
		this.targetDataSet = targetDataSet;
		this.projectileType = projectileType;
		
		// 투사체 방향 전환
		gameObject.transform.localScale = new Vector3(-gameObject.transform.localScale.x ,gameObject.transform.localScale.y, gameObject.transform.localScale.z);
		// 투사체 시작 위치 설정
		gameObject.transform.position = casterDataSet.character.transform.position;
		
		gameObject.SetActive( false );
	}
	
	
	/* @brief : 투사체 파괴 과정 */
	public void DestroyProjectile()
	{
		// 발사체 비활성화
		projectile.SetActive( false );
		
		StartCoroutine( DestroyProjectileProcess() );
	}
	
	/* @brief : 투사체 파괴 처리 */
	private IEnumerator DestroyProjectileProcess()
	{
		// 후속 모션 재생
		if ( afterMotion )
		{
			GameObject afterMotionObj = Function.FindChild( gameObject, "AfterMotion" );
			if ( afterMotionObj != null )
				afterMotionObj.SetActive( true );
			
			yield return null;
			
			// 후속 모션 재생이 끝날 때까지 대기
			while( afterMotionObj != null && afterMotionObj.animation.isPlaying ) yield return null;
		}
		
		// 파괴 딜레이 시간 만큼 대기
		if ( destroyDelayTime > 0 )
			yield return new WaitForSeconds( destroyDelayTime / ElhazData.gameSpeed );
		
		// 이펙트 리스트에서 투사체 삭제
		AdventureManager.Instance.effectList.Remove( gameObject );
		
		// 투사체 파괴
		Destroy( gameObject );
	}
	
	
	/* @brief : 충돌체 객체로 타겟 피격 체크 */
	public bool CheckBoundTarget(GameObject boundObject)
	{
		// 현재 타겟 설정 확인
		if ( targetDataSet.data != null )
		{
			// 현재 타겟의 바운드 확인
			if ( boundObject == targetDataSet.boundBody.gameObject )
				return true;
		}
		return false;
	}
	
	
	/* @brief : 오브젝트 발사 처리 */
	public IEnumerator FireObject()
	{
		// 프로젝타입 타입 : 1 직선
		if(projectileType > 0)
		{
			switch(projectileType)
			{
				case 1:
				{
					// 투사체 활성화
					projectile.SetActive( true );
					
					if(null != bound)
					{
						bound.localPosition = Vector3.forward * distOffset * 5f;
					}
					// 대상 검증
					GameObject character = casterDataSet.character;
					
					// 움직임 대상 위치
					Vector3 moveTargetPos = character.transform.position;
					
					// 집중 대상 위치
					Vector3 focusTargetPos = targetDataSet.character.transform.position;
					
					// 이동 방향 검증
					Vector3 direction = ( focusTargetPos - moveTargetPos ).normalized;
					
					// 거리 검증
					float distance = Mathf.Max( 0f, Vector3.Distance( moveTargetPos, focusTargetPos ) - distOffset );
					float speed = 0f;
					
					// 정면 시선 변경
					transform.LookAt(targetDataSet.character.transform.position);
					
					// 목표 위치에 도착할 때까지 반복하여 이동
					while( distance != speed )
					{
						// 거리 간격 계산 ( 게임스피드, 투사체 속도 반영 )
						speed += distance * Time.deltaTime * ElhazData.gameSpeed * ( 1 / projecTileSpeed );
						// 거리 최소 최대 값 
						speed = Mathf.Clamp( speed, 0, distance );
						// 실제 움직임 처리
						transform.position = moveTargetPos + direction * speed;
						
						yield return null;
					}
					
					// 투사체 각도 초기화
					gameObject.transform.localRotation = Quaternion.Euler( new Vector3( 0, 180f, 0 ) );
					break;
				}
			}
			
			AdventureManager.Instance.characterForwardTrigger = false;
		}
	}
}
