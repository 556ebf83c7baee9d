/*
 * Places the main camera behind a target, using camera modes that the C key cycles while chat is
 * closed. A mode that parents the camera to the target fixes its local pose, and LateUpdate then
 * leaves it alone. Otherwise FixedUpdate raycasts to see whether the target is visible, and
 * LateUpdate damps yaw and height toward the target, pulling in and climbing while it is hidden.
 */
using UnityEngine;

// Damping the camera with some eased motion and springyness
	
[AddComponentMenu("Camera-Control/Smooth Follow")]


public class SmoothFollow : MonoBehaviour
{

	private Transform target;
	private Vector3 targetPos;
	private CameraMode[] CameraModes;
	private int currentMode = 0;
	
	private CameraMode currentCameraMode;
	private Camera cam;
	
	
	
	private void Awake()
	{
		cam = Camera.main;
		myTrans = transform;
	}

	private void Update(){
		// use C to switch camera mode
		if(Input.GetKeyDown("c") && !Chat.usingChat) {
			SwitchCamera(currentMode+1);
		}

	}
	
	
	// Dynamically switching between different cameras
	public void SwitchCamera ( int newMode  )
	{
		// Wraps the index: with three modes, mode 2 plus one gives 3 % 3 = 0. Parenting uses the
		// current target, so SetTarget should be called first.
		currentMode = newMode % cameraModes.Length;
		currentCameraMode = cameraModes[currentMode];
		if(currentCameraMode.parentTheTarget){
			transform.parent = target;
			transform.localPosition = currentCameraMode.parentLocalPosition;
			transform.localEulerAngles = currentCameraMode.parentLocalEulerAngles;
			currentCameraMode.zoomedFOV = currentCameraMode.normalFOV;
		} else {
			transform.parent = null;
		}
	}
	
	public void ChangeFOV(float speedPercent){
		// A speedPercent of 0 targets normalFOV and 1 targets zoomedFOV; each call closes a
		// quarter of the gap and snaps once within 0.5. With normal 60, zoomed 80 and speedPercent
		// 0.5 the target is 70, so a view of 60 becomes 62.5.
		float targetFOV = currentCameraMode.normalFOV + (currentCameraMode.zoomedFOV-currentCameraMode.normalFOV)*speedPercent;
		float distToTarget = targetFOV-cam.fieldOfView;
		if(Mathf.Abs(distToTarget) >= 0.5f){
			cam.fieldOfView += distToTarget * 0.25f;
		} else {
			cam.fieldOfView = targetFOV;
		}
	}
	
	
	public void SetTarget(Transform newTarget){
		target = newTarget;
	}
	
	public void SetCameraModes(CameraMode[] newCameraModes){
		cameraModes = newCameraModes;
		SwitchCamera(0);
	}
	
	Transform myTrans;
	CameraMode[] cameraModes;
	float keepDistance = 0f;
	
	private bool canSeeTarget = true;
	private float lastVisibleSwitch = -10f;

	void FixedUpdate(){
		Vector3 predictedDirection = (targetPos - myTrans.position);
		Ray ray = new Ray(myTrans.position, predictedDirection);
		RaycastHit hit;
		bool oldVis = canSeeTarget;
		canSeeTarget = false;
		// The target is visible only if a ray from the camera toward the target position from the
		// last LateUpdate hits a Player-tagged collider within 50 units.
		if(Physics.Raycast(ray, out hit, 50)){
			if(hit.collider.tag == "Player"){
				canSeeTarget = true;
			}
		}
		if(canSeeTarget && predictedDirection != Vector3.zero){
			// A second ray runs back from 3 units short of the target toward the camera; any other
			// collider in between hides the target.
			Ray ray2 = new Ray(targetPos + -predictedDirection.normalized * 3.0f, -predictedDirection);
			if(Physics.Raycast(ray2, out hit, predictedDirection.magnitude - 3.0f)){
				if(hit.collider.tag != "Player"){
					canSeeTarget = false;
				}
			}
		}
		// Switches in the first 5 seconds are not timestamped, so they cause no pull-in.
		if(oldVis != canSeeTarget && Time.time > 5f)
			lastVisibleSwitch = Time.time;
	}

	private void LateUpdate()
	{
		// Early out if we don't have a target
		if (!target || myTrans.parent) return;
		
		// Calculate the current rotation angles
		targetPos = target.position;
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = targetPos.y + currentCameraMode.height;
		
		float currentRotationAngle = myTrans.eulerAngles.y;
		float currentHeight = myTrans.position.y;
		
		// Damp the rotation around the y-axis
	    currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, currentCameraMode.rotationDamping * Time.deltaTime);
	
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, currentCameraMode.heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
	

		
		// Set the position of the camera on the x-z plane to:
		// Distance meters behind the target

		if(!myTrans.parent){
			// While the target is hidden, or for 0.6 seconds after a switch, the distance eases
			// toward zero and the camera climbs 15 units per second.
			if(!canSeeTarget || lastVisibleSwitch > Time.time - 0.6f) {
				keepDistance = Mathf.Lerp(keepDistance, 0f, Time.deltaTime * 0.5f);
				myTrans.position = targetPos;
				myTrans.position -= currentRotation * Vector3.forward * keepDistance;
				myTrans.position = new Vector3(myTrans.position.x, currentHeight, myTrans.position.z);
				myTrans.position += new Vector3(0f, Time.deltaTime * 15f, 0f);
			} else {
				keepDistance = Mathf.Lerp(keepDistance, currentCameraMode.distance, Time.deltaTime * 0.5f);
				myTrans.position = targetPos;
				myTrans.position -= currentRotation * Vector3.forward * keepDistance;
				myTrans.position = new Vector3(myTrans.position.x, currentHeight, myTrans.position.z);
			}
		}
		// Keeps the camera no lower than the target.
		if(currentHeight < targetPos.y)
			myTrans.position = new Vector3(myTrans.position.x, targetPos.y, myTrans.position.z);
		
		// Always look at the target
		Vector3 targetPositionAdjusted = targetPos;
		targetPositionAdjusted.y += currentCameraMode.addHeightToTarget;
		myTrans.LookAt (targetPositionAdjusted);
	}
	
	
}
