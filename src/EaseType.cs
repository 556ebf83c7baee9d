/*
 * Lists easing modes, such as the one passed to the fade coroutines.
 */
using UnityEngine;

public enum EaseType
{
	None,
	In,
	Out,
	InOut
}
