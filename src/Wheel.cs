using UnityEngine;

public class Wheel : MonoBehaviour {
	public WheelType wheelType;
	public Transform wheelGraphicTransform;
	
	public float mass = 1f;
	
	public float wheelRadius = 0.25f;	// radius of the wheel

	public float suspensionRange = 0.27f;	// 0.2 is standard (max distance between spring rest point and max compression)
	public float suspensionForce = 190f;	// the springforce (bigger number inside the shocking absorber / stronger springs)
	public float suspensionDamp = 40f;		// the dampening force on the spring (bigger number prevents uncontrolled oscillations)
	public float compressionFrictionFactor = 0.7f; // friction is smaller when wheel is lifted (more compression)
	
	public float sidewaysFriction = 60f;	// standard friction when driving in straight lines (ajust until wheel grip feels "right")
	public float sidewaysDamp = 20f;		// wheel sideways damp element - how fast the wheel comes to rest
	public float sidewaysSlipVelocity = 3f;		// what speed it should be 100% slipping (crappy traction)
	public float sidewaysSlipForce = 20f;		// the percentage amount of slipp
	public float sidewaysSlipFriction = 20f;	// friction when slipping
	public float sidewaysStiffnessFactor = 0.3f; // if this is the only value set, it's exactly like THE "stiffness setting" in traditional standard wheelcolliders - ultra simple drifting ;)
	
	public float forwardFriction = 40f;
	public float forwardSlipVelocity = 7f;
	public float forwardSlipForce = 50f;
	public float forwardSlipFriction = 5f;
	public float forwardStiffnessFactor = 0.5f;
	
	public float frictionSmoothing = 1f;	// can soften some abrupt friction switches

	private RaycastHit hit;
	
	
	private Rigidbody parent;
	private float wheelCircumference;						// used for wheel rotation
	
	public float speed = 0f;
	private float usedSideFriction = 0f;
	private float usedForwardFriction = 0f;
	private float sideSlip = 0f;							// percent of the wheel slipping sideways
	private float forwardSlip = 0f;							// percent of the wheel slipping forward
	

	private Car car;
	public bool isLocalPlayer = false;
	public bool driven = false;
	public bool brake = false;
	public bool skidbrake = false;
	private bool trackHighscore = false;

	private void Awake(){
		parent = transform.root.GetComponentInChildren<Rigidbody>();

		wheelCircumference = wheelRadius*Mathf.PI*2f;
		myTrans = transform;
		// Places this transform where the graphic was, then reparents the graphic under it, so the
		// two move together.
		myTrans.parent = wheelGraphicTransform.parent;
		myTrans.localPosition = wheelGraphicTransform.localPosition;
		car = myTrans.root.GetComponent<Car>();
		wheelGraphicTransform.parent = myTrans;
		GameObject wheelRaycastCollider = new GameObject("WheelRaycastCollider");
		Transform wheelRayTrans = wheelRaycastCollider.transform;
		wheelRayTrans.parent = myTrans;
		wheelRayTrans.localPosition = new Vector3(0f, 0f, 0f);
		// The raycast collider is rolled 90 degrees and flipped 180 on some corners so it faces
		// the same way on both sides of the car.
		wheelRayTrans.localEulerAngles = new Vector3(wheelRayTrans.localEulerAngles.x, 0f, 90f);
		if(wheelGraphicTransform.parent.localEulerAngles.y == 0f){
			if(wheelType == WheelType.FrontRight || wheelType == WheelType.FrontLeft)
				wheelRayTrans.localEulerAngles += new Vector3(0f, 180f, 0f);
		}
		if(wheelType == WheelType.FrontRight || wheelType == WheelType.BackLeft)
			wheelRayTrans.localEulerAngles += new Vector3(0f, 180f, 0f);
		wheelRayTrans.localScale = new Vector3(1f, 1f, 1f);
		WheelCollider wheelCollider = wheelRaycastCollider.AddComponent<WheelCollider>();
		wheelCollider.radius = wheelRadius;

		if(wheelType == WheelType.FrontLeft){
			// Only the front-left wheel records air time and jumps, so each jump is scored once
			// per car.
			trackHighscore = true;
		}

		if(!GameSetup.SP || !GameSetup.SP.thisLevelsWheelSlipPrefab){
			if(Application.loadedLevel > 1)	Debug.LogWarning("ARTIST: Wheel slip prefab is empty for this level!!");
		} else {
			slipParticlePrefab = GameSetup.SP.thisLevelsWheelSlipPrefab;
		}
		if(Application.loadedLevel <= 1) return;
	}

	private Transform myTrans;
	private Transform slipParticlePrefab;
	private Scoreboard scoreBoard;

	private void Start(){
		scoreBoard = Scoreboard.SP;
		isLocalPlayer = car.playerCar;
	}

	private bool flying = false;

	public void SetFlying(bool status){
		flying = status;
	}
	
	public bool IsFlying(){
		return flying;
	}

	Vector3 lastPosition;
	float lastGroundTouch = -1f;
	Vector3 lastGroundPos;
	Chat chatScript;

	void FixedUpdate(){

		Vector3 down = myTrans.TransformDirection(Vector3.down);
		
		// The ray reaches rest length plus radius; hits on the car's own hierarchy are skipped so
		// it cannot stand on itself.
		if(Physics.Raycast(myTrans.position, down, out hit, suspensionRange+wheelRadius) && hit.collider.transform.root != myTrans.root){
			
			if (isLocalPlayer && trackHighscore) {
				if (flying) {
					flying = false;
					// Air time is truncated to hundredths: 3.456 s becomes 3.45.
					float airTime = ((Mathf.Floor((Time.time - lastGroundTouch) * 100f) / 100f));
					// Only flights longer than 2 s and shorter than 30 s score. The int cast comes
					// before the multiply, so 3.45 s gives 30 points.
					if (airTime > 2f && airTime < 30f) {				
						scoreBoard.AddScore((int)airTime * 10);
						if (Scoreboard.bestAirTime < airTime && airTime > 2f) {				
							Scoreboard.bestAirTime = airTime;
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_NEWBESTAIRTIME").Replace("${X}",airTime+""),3f));
						} else if(airTime > 4f){
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_AIRTIME").Replace("${X}", airTime+""),3f));
						}
						Scoreboard.lastAirTime = airTime;
						
						// Distance is straight-line from the last ground point to landing,
						// truncated to hundredths. Half of it, truncated, is added as score.
						float distanceFlown = ((Mathf.Floor(Vector3.Distance(myTrans.position, lastGroundPos) * 100f) / 100f));
						scoreBoard.AddScore ((int)(distanceFlown * 0.5f));
						if (Scoreboard.bestJump < distanceFlown && distanceFlown > 50f) {
							Scoreboard.bestJump = distanceFlown;
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_NEWBESTJUMP").Replace("${X}", distanceFlown+""),3f));
						} else if(distanceFlown >= 50f){
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_JUMP").Replace("${X}", distanceFlown+""),3f));
						}
						Scoreboard.lastJump = distanceFlown;
					}

				} else if(sideSlip > 2f || forwardSlip >= 0.2f){
					if (!audio.isPlaying) {
						audio.Play ();
					}
				} else {
					audio.Stop ();
				}
			}

			if (slipParticlePrefab != null && sideSlip >= 2.5f && QualitySettings.currentLevel >= QualityLevel.Good){
				Instantiate(slipParticlePrefab, hit.point, Quaternion.identity);
			}

			//force calculation
			Vector3 force = parent.GetPointVelocity(hit.point);

			//at hit.distance == suspensionRange + wheelRadius the wheel is on the ground and no compression (no upwards push possible)
			float compression = hit.distance / (suspensionRange + wheelRadius);
			// Maps the hit distance to compression: 0 at full extension, 1 at the wheel center.
			// With range 0.27 and radius 0.25, a hit at 0.26 gives 0.5.
			compression = -compression + 1f;
			
			Vector3 suspensionVec = -down * compression * suspensionForce;
			
			//suspension springs internal dampening 
			Vector3 suspDampVec = transform.InverseTransformDirection(force);
			// Keeps only the local vertical velocity, so the damper resists bounce and leaves
			// forward and side motion alone.
			suspDampVec.z = 0f; suspDampVec.x = 0f;
			suspDampVec = transform.TransformDirection(suspDampVec) * -suspensionDamp;
			
			
			
			// A NaN speed would spread into every force below, so it is reset first.
			if(float.IsNaN(speed)) speed = 0f;
			float forwardVelocity = transform.InverseTransformDirection(force).z - speed;
			

			
			
			// The friction coefficient falls quadratically toward the slip friction as slip grows,
			// and the slip value from the previous step is used here.
			float usableFriction = Mathf.Lerp(forwardFriction, forwardSlipFriction, forwardSlip*forwardSlip);
			
			//friction is smaller when wheel is lifted (more compression)
			usableFriction = Mathf.Lerp(usableFriction, usableFriction * compression * 1f, compressionFrictionFactor);
			
			// Smoothing approaches the target by fixedDeltaTime/frictionSmoothing per step. Zero
			// or less disables it and also avoids dividing by zero.
			if(frictionSmoothing > 0f){
				usedForwardFriction = Mathf.Lerp(usedForwardFriction, usableFriction, Time.fixedDeltaTime / frictionSmoothing);
			} else {
				usedForwardFriction = usableFriction;
			}
			
			Vector3 forwardFrictionVec = transform.TransformDirection(new Vector3(0, 0, -forwardVelocity)) * usedForwardFriction;

			// Slip blends force-based and speed-based estimates by the stiffness factor, which
			// feeds next step's friction.
			forwardSlip = Mathf.Lerp(forwardFrictionVec.magnitude / forwardSlipForce, forwardVelocity / forwardSlipVelocity, forwardStiffnessFactor);


			//lateral friction
			
			float sideVelocity = transform.InverseTransformDirection(force).x;
			usableFriction = Mathf.Lerp(sidewaysFriction, sidewaysSlipFriction, sideSlip*sideSlip);
			usableFriction = Mathf.Lerp(usableFriction, usableFriction * compression * 1f, compressionFrictionFactor);
			
			if(frictionSmoothing > 0f){
				usedSideFriction = Mathf.Lerp(usedSideFriction, usableFriction, Time.fixedDeltaTime / frictionSmoothing);
			} else {
				usedSideFriction = usableFriction;
			}
			
			Vector3 sideFrictionVec = transform.TransformDirection(new Vector3(-sideVelocity, 0, 0)) * usedSideFriction;
			sideSlip = Mathf.Lerp(sideFrictionVec.magnitude / sidewaysSlipForce, sideVelocity / sidewaysSlipVelocity, sidewaysStiffnessFactor);


			
			
			//lateral (sideways) dampening 
			Vector3 sideDampVec = transform.InverseTransformDirection(force);
			// Keeps only the local sideways velocity for the lateral damper.
			sideDampVec.z = 0f; sideDampVec.y = 0f;
			sideDampVec = transform.TransformDirection(sideDampVec) * -sidewaysDamp;


			//force on parent
			parent.AddForceAtPosition(suspensionVec + suspDampVec + forwardFrictionVec + sideFrictionVec + sideDampVec, hit.point);
			
			if (driven) {
				// A driven wheel reports its ground speed mismatch to the motor. A free wheel
				// takes it into its own spin speed.
				car.AddForceOnMotor(forwardVelocity * usedForwardFriction * Time.fixedDeltaTime);
			} else {
				speed += forwardVelocity;
			}
			
			//the wheelgraphics don't know anything about phsyics, so we manually set the position of the wheelgraphics
			wheelGraphicTransform.position = transform.position + down * (hit.distance - wheelRadius);


		} else {
			// lastGroundTouch keeps moving forward while the wheel is barely moving, at most 0.01
			// units per step. Resting on something the ray misses is therefore not counted as air
			// time.
			float moved = Vector3.Distance(myTrans.position, lastPosition);
			if(!flying || moved <= 0.01f){
				lastGroundTouch = Time.time;
				lastGroundPos = myTrans.position;
			}
			if(!flying) flying = true;

			lastPosition = myTrans.position;

		}
		
		// One circumference of travel is one full turn. Speed is kept in the air, so the wheel
		// keeps spinning.
		wheelGraphicTransform.Rotate(-360f * (speed / wheelCircumference) * Time.fixedDeltaTime, 0f, 0f);
		
	}
}
