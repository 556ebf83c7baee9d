using UnityEngine;

public class HornScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Must sit directly under a Car. Disabling stops only the key polling; the Horn RPC still
		// plays.
		Car carScr = transform.parent.GetComponent<Car>();
		bool playerCar = carScr.playerCar;
		if(!playerCar){
			// disable
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Does not retrigger while playing. With connections the horn goes to all peers; otherwise
		// it plays locally.
		if(Input.GetButtonDown("Fire2") && !audio.isPlaying){
			if(Network.connections.Length >0){
			networkView.RPC("Horn", RPCMode.All);
			} else {
				Horn();
			}
		}
	}
	
	[RPC]
	void Horn(){
		if(!audio.isPlaying){
			audio.Play();
		}
	}
}
