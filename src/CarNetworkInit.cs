/*
 * Sets up a networked car as either the local player's car or a remote copy, and exchanges display
 * names over RPC. SetOwner(true) reads the saved name, makes the camera follow and disables
 * NetworkRigidbody so local physics drive. SetOwner(false) keeps NetworkRigidbody on. askName
 * answers the asking player with a setName call.
 */
using UnityEngine;

public class CarNetworkInit : MonoBehaviour {
	public string thisName = "Bugged name";
	// Use this for initialization
	public void SetOwner (bool amOwner) {
		if(amOwner){
			thisName = PlayerPrefs.GetString("playerName");
			Car carScript = GetComponent<Car>();
			carScript.SetIsLocalPlayer(true);
			Camera.main.SendMessage("SetTarget", transform);
			MonoBehaviour networkedRigidbody = GetComponent<NetworkRigidbody>();
			networkedRigidbody.enabled = false;
			Transform nameTag = transform.Find("playerName");
			if(nameTag != null) Destroy(nameTag.gameObject);
		} else {
			// random name so we dont get clones of the same car and gets confused on what to remove
			name = name+"Remote"+Random.Range(1, 10) ;
			Car carScript = GetComponent<Car>();
			carScript.SetIsLocalPlayer(false);
			MonoBehaviour networkedRigidbody = GetComponent<NetworkRigidbody>();
			networkedRigidbody.enabled = true;
		}
	}
	[RPC]
	public void setName (string name){
		thisName = name;
		// Requires a playerName/rotatedName child that has a TextMesh.
		Transform tfm = transform.Find("playerName/rotatedName");
		TextMesh tMesh = tfm.GetComponent<TextMesh>();
		tMesh.text = name;
	}
	[RPC]
	public void askName(NetworkPlayer asker){
		networkView.RPC("setName", asker, thisName);
	}
}
