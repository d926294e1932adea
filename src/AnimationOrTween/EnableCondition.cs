/*
 * Panel enable behaviour before playing; DoNothing is zero and therefore the default.
 */
using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Action to perform when the panel gets enabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,	// Don't change the enabled state of the panel
			EnableThenPlay = 1,	// Enable the panel, then play the animation
	}
}
