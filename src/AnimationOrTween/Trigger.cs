/*
 * Picks which input event starts a tween. The plain OnHover, OnPress, OnActivate and OnSelect
 * values sit beside True and False variants that split the same event by its boolean state.
 * Because every value is numbered explicitly, settings stored as integers in serialized components
 * keep their meaning if members are reordered.
 */
using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Trigger conditions allow you to specify when a tween should play.
	/// </summary>

	public enum Trigger
	{
		OnClick		= 0,	// Play when the collider gets clicked on
			OnHover		= 1,	// Play when the mouse hovers over the collider
			OnPress		= 2,	// Play when the mouse or touch is pressing down on the collider
			OnHoverTrue	= 3,	// Play when the mouse hovers over the object
			OnHoverFalse= 4,	// Play when the mouse stops hovering over the object
			OnPressTrue	= 5,	// Play when the mouse or touch starts pressing down on the collider
			OnPressFalse= 6,	// Play when the mouse or touch taps down on the collider
			OnActivate	= 7,	// Play when the collider gets activated (via EventDelegate.Activate for example)
			OnActivateTrue= 8,	// Play when the collider gets activated
			OnActivateFalse= 9,	// Play when the collider gets deactivated
			OnDoubleClick= 10,	// Triggered on double click.
			OnSelect	 = 11,	// Triggered on selection
			OnSelectTrue = 12,	// Triggered on selection = true
			OnSelectFalse= 13,	// Triggered on selection = false
	}
}
