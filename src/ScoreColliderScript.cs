/*
 * Trigger that passes a player car its localized message and a first-hit flag, at most once per 3
 * seconds; while an RPC-started event colors it blue, a hit ends the event and reports it to
 * Events.
 */
using UnityEngine;

public class ScoreColliderScript : MonoBehaviour
{
	public bool isLooping = false;

	float lastTime;
	
	bool isRunningEvent = false;
	Color orgColor = Color.red;

	public string doneAlready = "0";
	public string message = string.Empty;

	void Awake ()
	{
		doneAlready = "0";

		if (!isLooping) {
			networkView.group = 3;
		}
		
		message = Language.Get(message);
	}

	public void Start ()
	{
		doneAlready = "0";
	}

	[RPC]
	public void StartGAPEvent ()
	{
		Debug.Log("started event on " + name);
		isRunningEvent = true;
		
		ColorChilds(Color.blue);
	}
	
	public void OnTriggerEnter(Collider collision)
	{
		// With a hit at 10.0, another hit at 12.5 is skipped.
		if (lastTime > Time.time - 3.0f) {
			return;
		}

		Transform colTransform = collision.transform;		
		Car carScript = colTransform.root.GetComponent<Car>();
		if (carScript == null || !carScript.playerCar) {
			return;
		}
		
		if (isRunningEvent) {
			if (Network.connections.Length > 0) {
				// With peers connected, all of them clear the event; offline, it clears only
				// locally.
				networkView.RPC("ClearEvent", RPCMode.All);
			} else {
				ClearEvent();
			}
			Events.SP.FinishedPurpleGapEvent(Network.player);
		}

		lastTime = Time.time;

		string[] atts = new string[2];
		atts[0] = message;
		atts[1] = doneAlready;
		// Set after copying, so only the first hit passes "0".
		doneAlready = "1";

		if (isLooping) {
			carScript.HitScoreLoopingCollider(atts);
		} else {	
			carScript.HitScoreCollider(atts);
		
			if (carScript.playerCar) {
				// Stored so ClearEvent restores green, not red, after a later event.
				orgColor = Color.green;
				ColorChilds(Color.green);
			}
		}
	}

	[RPC]
	public void ClearEvent ()
	{
		isRunningEvent = false;
		ColorChilds(orgColor);
	}

	public void ColorChilds (Color newColor)
	{
		foreach (Transform child in transform) {
			child.renderer.material.SetColor("_Color", newColor);		
			child.renderer.material.SetColor("_Emission", newColor);		
		}
	}
}
