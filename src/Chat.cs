using UnityEngine;

/// <summary>
/// The chat line. Nothing in the game opens it, so usingChat stays false and the keys that
/// Car, FPSCounter and SmoothFollow read are never taken by typing.
/// </summary>
public class Chat : MonoBehaviour {
	public static bool usingChat = false;
}
