/*
 * Play directions: Reverse is -1, Toggle is 0 and the default, and Forward is 1.
 */
using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Direction in which to play the animation.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
			Toggle = 0,
			Forward = 1,
	}
}
