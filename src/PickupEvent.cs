/*
 * Shows a pickup on the StartPickupEvent RPC and records the first player car that touches it,
 * directly when offline or via a buffered RPC to all peers, then hides it and reports the count to
 * Events.
 */
using UnityEngine;

public class PickupEvent : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance, and StartPickupEvent on any one of them resets
	/// it.
	/// </summary>
	static int pickedUp = 0;
	
	bool isRunningEvent;
	
	NetworkPlayer pickedUpBy;

	bool hasBeenPickedUp;

	public void Awake ()
	{
		networkView.group = 3;
	}

	public void Start ()
	{
		SetRenderers(false);
	}

	public bool WasPickedUp ()
	{
		return hasBeenPickedUp;
	}

	public NetworkPlayer GetPicker ()
	{
		return pickedUpBy;
	}
	
	[RPC]
	public void StartPickupEvent ()
	{
		pickedUp = 0;
		isRunningEvent = true;
		SetRenderers(true);
		hasBeenPickedUp = false;
	}
	
	public void OnTriggerEnter(Collider collision)
	{
		if (!isRunningEvent) {
			return;
		}
		
		Transform colTransform = collision.transform;		
		Car carScript = colTransform.root.GetComponent<Car>();
		if (carScript == null || !carScript.playerCar) {
			return;
		}

		hasBeenPickedUp = true;
		audio.Play();
		
		if (!Network.isServer && !Network.isClient) {
			PickedUp(Network.player);
		} else {
			networkView.RPC("PickedUp", RPCMode.AllBuffered, Network.player);
		}
	}
	
	[RPC]
	public void PickedUp (NetworkPlayer pakker)
	{
		// Calls after the first one are ignored.
		if (!isRunningEvent) {
			return;
		}

		hasBeenPickedUp = true;
		
		isRunningEvent = false;
		pickedUpBy = pakker;
		
		pickedUp++;
		ClearEvent();
		
		Events.SP.SetStatusInt(pickedUp);

		if (pickedUp >= Events.SP.GetEventParameter()) {
			// Only the server or an unconnected game finishes the event.
			if (Network.isServer || Network.connections.Length == 0) {
				Events.SP.FinishedPickupEvent();
			}
		}
	}

	[RPC]
	public void ClearEvent ()
	{
		isRunningEvent = false;
		SetRenderers(false);
	}
	
	public void SetRenderers (bool mode)
	{
		if (mode) {
	        gameObject.SetActiveRecursively(mode);
			return;
		}

		// Hiding deactivates only the children, so this object itself stays active.
		foreach (Transform child in transform) {
       		child.gameObject.SetActiveRecursively(mode);
		}
	}
}
