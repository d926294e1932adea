/*
 * Pulls the live particles of the attached particle system toward a target each frame, zeroing
 * their velocity and easing their positions with Lerp or Slerp.
 */
using UnityEngine;

public class Convergence : MonoBehaviour
{
	#region Enum

	public enum Type
	{
		Lerp,
		Slerp
	} //? Type 목록

	#endregion
	#region Variable

	private ParticleSystem.Particle[] particles;

	public Convergence.Type convergenceType;
	public Transform target;
	public float speed = 1.0f;

	#endregion
	#region Unity default functions

	// Use this for initialization
	void Start ()
	{
		// 파티클들을 시스템 내에 잡아 먹혀 있으니 정보를 가져옵니다.
		particles = new ParticleSystem.Particle[particleSystem.maxParticles];	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( !target ) return;

		Vector3 targetPos = target.position;

		// In local simulation space the target is offset by this object's position so both are
		// measured in the same frame.
		if( particleSystem.simulationSpace.Equals( ParticleSystemSimulationSpace.Local ) )
		{
			// 효과의 위치에 영향 받지 않게 Local로 적용 되고 있을 경우라면
			targetPos -= transform.position;
		}

		int count = particleSystem.GetParticles( particles );

		for( int i = 0; i < count; ++i )
		{				
			// 파티클의 가속도를 무력화
			particles[i].velocity = Vector3.zero;
			switch( convergenceType )
			{
				case Convergence.Type.Lerp:
					// t = deltaTime × speed; at 60 fps with speed 1, each particle covers about
					// 1/60 of its remaining distance per frame.
					particles[i].position = Vector3.Lerp( particles[i].position, targetPos, Time.deltaTime * speed );
					break;
				case Convergence.Type.Slerp:
					particles[i].position = Vector3.Slerp( particles[i].position, targetPos, Time.deltaTime * speed );
					break;
			}
		}

		// 파티클의 변경된 정보 적용
		particleSystem.SetParticles( particles, count );					
	}

	#endregion
}
