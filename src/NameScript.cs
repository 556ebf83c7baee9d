/*
 * Turns this object to face the main camera every frame and removes the component once either
 * transform is gone.
 */
using UnityEngine;

public class NameScript : MonoBehaviour {
	Transform myTrans; 
	Transform camTrans;
	
	void Start () {
		// Cache transform for faster lookups.
		myTrans = transform;
		camTrans = Camera.main.transform;
	}

	void Update () {
		// Unity's destroyed-object check makes this true once the camera or this object has been
		// destroyed.
		if (!myTrans || !camTrans){
			Destroy(this);
			return;
		}

	    myTrans.LookAt (camTrans);
	}
}
