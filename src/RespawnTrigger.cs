using UnityEngine;

public class RespawnTrigger : MonoBehaviour {
	void OnTriggerEnter (Collider collision) {
		Transform objectHit = collision.transform;
		
		Car car;
		// Uses the root of whatever entered. Only the local player's car respawns.
		car = objectHit.root.GetComponent<Car>();
		if(car == null || !car.playerCar) return;
		car.SpawnCar();
	}
}
