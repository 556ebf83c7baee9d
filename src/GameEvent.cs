/*
 * Names game events and pairs each with a same-named timeout value.
 */
using UnityEngine;

public enum GameEvent
{
	purplegap,
	checkpointrace,
	pickupevent,
	scoregain
}

public enum GameEventTimeouts 
{
	purplegap = 240,
	checkpointrace = 300,
	pickupevent = 240,
	scoregain = 180
}
