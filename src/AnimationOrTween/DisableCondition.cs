/*
 * Chooses when a panel is disabled relative to its toggle animation; the values mirror Direction,
 * with -1 for reverse, 1 for forward and 0, the default, for never.
 */
using UnityEngine;

namespace AnimationOrTween
{
		/// <summary>
		/// Action to perform relative to the toggling animation's state when the panel is disabled.
		/// </summary>

	public enum DisableCondition {
		DisableAfterReverse = -1, 	// Disable the panel after the animation plays in reverse (back to the original state)
			DoNotDisable = 0,			// Don't disable the panel after reverse animation is done
			DisableAfterForward = 1,	// Disable the panel after the forward animation is played
	}
}
