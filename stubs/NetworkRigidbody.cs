// Stand-in for the engine's networking example NetworkRigidbody, which smooths a remote car's
// body from the states its owner sends. There are no remote peers here, so it does nothing.
using UnityEngine;

public class NetworkRigidbody : MonoBehaviour {
}
