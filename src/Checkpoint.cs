/*
 * Runs a checkpoint race whose progress lives in static fields shared by every Checkpoint.
 * StartCPEvent arms each checkpoint and turns it green. The player car's first pass turns them all
 * white, and after that only yellow, active checkpoints count. Each counted pass hides that
 * checkpoint, reports the count to Events.SP and activates the nearest unpassed one, until the
 * count reaches the number of checkpoints.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {

	bool isRunningEvent = false;
	public static int passedCheckpoints = 0;



	private bool activeCP = false;
	private bool hasPassed = false;
	public static bool hasBeganCPEvent = false;
	public static int totalCheckpoints = 0;

	private void Awake(){
		networkView.group = 3;
		// Every instance writes the same static value, the number of Checkpoint objects in the
		// scene, which is the pass count needed to finish.
		totalCheckpoints = FindObjectsOfType(typeof(Checkpoint)).Length;
		renderer.enabled = false;
	}

	[RPC]
	static void SelectNextActiveCheckpoint() {
		
		// Checkpoints 9999 or more units from the camera are never chosen.
		float closestDist = 9999f;
		Checkpoint closestCP = null;

		Transform cameraTrans = Camera.main.transform;
		
		GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
		foreach(GameObject cp in checkpoints){
			float dist = Vector3.Distance(cameraTrans.position, cp.transform.position);

			Checkpoint cpScript = cp.GetComponent<Checkpoint>();
			if(dist < closestDist && !cpScript.HasPassed() && !cpScript.IsActive()){
				closestDist = dist;
				closestCP = cpScript;
			}
		}
		if(closestCP) closestCP.SetActive();
	}

	static void SetAllWhite(){
		GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
		foreach(GameObject cp in checkpoints){
			cp.GetComponent<Checkpoint>().ColorChilds(Color.white);
		}
	}



	private bool HasPassed(){
		return hasPassed;
	}

	
	private bool IsActive(){
		return activeCP;
	}
	
	private void SetActive(){
		activeCP = true;
		ColorChilds(Color.yellow);
	}


	[RPC]
	void StartCPEvent(){
		hasBeganCPEvent = false;
		passedCheckpoints = 0;
		isRunningEvent = true;
		renderer.enabled = true;
		ColorChilds(Color.green);
		activeCP = hasPassed = false;
	}

	
	void OnTriggerEnter(Collider collision) {
		// Before the first counted pass any armed checkpoint counts; after it, only active ones
		// do.
		if(!isRunningEvent || (!activeCP && hasBeganCPEvent)){
			return;
		}
		Transform trans = collision.transform;
		Car carScript = trans.root.GetComponent<Car>();
		if(!carScript || !carScript.playerCar)
			return;
		hasPassed = true;
		audio.Play();
		if(!hasBeganCPEvent){
			hasBeganCPEvent = true;
			SetAllWhite();
		}
		passedCheckpoints++;
		ClearEvent();
		Events.SP.SetStatusInt(passedCheckpoints);
		if(passedCheckpoints >= totalCheckpoints){
			Events.SP.FinishedCPEvent(Network.player);
		} else {
			SelectNextActiveCheckpoint();
			// This runs only on the first pass, so a second checkpoint is activated; the call
			// above already marked the nearest one active, so this picks the next nearest.
			if(passedCheckpoints <= 1)
				SelectNextActiveCheckpoint(); // keep lucky ones activated
		}
	}

	[RPC]
	void ClearEvent (){
		isRunningEvent = false;
		renderer.enabled = false;
	}

	void ColorChilds(Color newColor){
		renderer.material.SetColor("_Color", newColor);
		renderer.material.SetColor("_Emission", newColor);
	}
}
