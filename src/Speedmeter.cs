/*
 * Turns this needle's z angle to follow the speed of the car given to SetCar.
 */
using UnityEngine;

public class Speedmeter : MonoBehaviour {

	public Car car;
	Transform trans;
	Rigidbody carsRigidbody;

	private void Awake(){
		trans = transform;

	}

	public void SetCar(Car car){
		this.car = car;
		carsRigidbody = car.GetComponent<Rigidbody>();
	}

	
	private void Update(){
		if(!car)
			return;

		// 50 units per second maps to 210 degrees, so 25 gives 105.
		float speed = (carsRigidbody.velocity.magnitude / 50f) * 210f;
		if(speed < 0f) speed *= -1f;
		trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, speed);
	}

}
