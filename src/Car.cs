/*
 * Drives a networked car. For the local player, FixedUpdate turns keys and tilt into steering,
 * motor and boost input. The same inputs reach remote copies through OnSerializeNetworkView. These
 * inputs rotate the wheel transforms and feed a simulated motorSpeed into the driven Wheel
 * scripts. Update handles resets, the stuck hint, the boost bar and scoring of rotation while
 * airborne, and score colliders call the HitScore methods. Start reads playerCar, so
 * SetIsLocalPlayer has to run first for the player-only setup to happen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Car : MonoBehaviour {
	
	public bool frontWheelSteering;
	public bool rearWheelSteering = false;
	public bool playerCar = false;		// true if user is driving the car
	public bool frontWheelDrive;
	public bool rearWheelDrive = false;
	public float minSteeringAngle;
	public float maxSteeringAngle;
	public float highSpeed;		// speed at which the wheel have minSteeringAngle
	public float motorDrag;
	public float motorMass = 1.0f;
	public float maxAcceleration;
	public float maxMotorSpeed;
	public float minTorque;
	public float maxTorque;
	public float motorInput = 1.0f;
	public float maxEnginePitch = 1;
	public float minEnginePitch = 0.1f;
	
	/// <summary>
	/// Boost fuel in seconds of use. speedBoost drains by fixedDeltaTime while boosting and
	/// otherwise refills at speedBoostRegenerateRate per second, so with the defaults an empty tank
	/// refills in 5/0.25 = 20 seconds.
	/// </summary>
	public float maxSpeedBoostTime = 5f;
	public float speedBoostRegenerateRate = 0.25f;
	/// <summary>
	/// Scales the motorInput target during boost; with the default of 50 the forward target is 50*3
	/// = 150.
	/// </summary>
	public float speedBoostEffect = 50f;
	/// <summary>
	/// Multiplies both maxTorque and maxMotorSpeed while boosting.
	/// </summary>
	public float maxSpeedBoostEffect = 1.15f;

	private Rigidbody myRigidbody;
	public Vector3 centerOfMass;
	private Transform wheelFL, wheelFR, wheelBL, wheelBR;
	private Wheel scriptWheelFL, scriptWheelFR, scriptWheelBL, scriptWheelBR;

	// variables and properties
	public float steeringInput = 0.0f;
	public float motorTorque;
	public float motorAccel;
	/// <summary>
	/// Simulated motor speed, integrated each FixedUpdate and copied to the driven wheels; it is
	/// reset to 0 if it becomes NaN.
	/// </summary>
	public float motorSpeed;
	public float steeringAngle;
	bool usingSpeedBoost = false;
	private float lastResetTime = 0;
	private bool hasUsedSpeedboost = false;
	public bool destroyingMe=false;
	public bool okToDelete = false;
	public GUITexture boostGUI;
	public float speedBoost = 0;
	public ParticleEmitter boostParticleEmitter;
	
	// other stuff
	private SmoothFollow smoothCameraScript;
	private Transform myTrans;
	private Scoreboard scoreboard;

	List<AudioClip> crashSounds = new List<AudioClip>();
	AudioSource crashAudio;
	/// <summary>
	/// Time of the last crash sound, used to allow at most one sound per 50 ms.
	/// </summary>
	private float lastTime=0;
	/// <summary>
	/// Only the player car refreshes this, at the start of each FixedUpdate, for the crash check.
	/// </summary>
	private float lastSpeed;
	private float lastStuckTime;
	private Vector3 lastPosition;
	
	bool wasFlying=false;
	/// <summary>
	/// Total rotation in degrees summed while the front-left wheel reports flying; it is kept after
	/// landing until the next takeoff.
	/// </summary>
	float flyAngle=0;
	Quaternion lastFlyRotation;
	private float lastStuckMessage;
	private  float lastMotorInput;

	/// <summary>
	/// Points to the Car that ran Awake most recently.
	/// </summary>
	public static Car SP;

	void Awake(){
		SP = this;
		scoreboard = Scoreboard.SP;
		// In levels 0 and 1 the car is scenery: networking components, audio, horn, flames and
		// this script are removed, and rotation is frozen.
		if(Application.loadedLevel<=1){
			enabled = false;
			Destroy(GetComponent<CarNetworkInit>());
			Destroy(GetComponent<NetworkRigidbody>());
			Destroy(GetComponent<NetworkRigidbody>());
			Destroy(audio);
		    rigidbody.freezeRotation = true;

			var componantes = gameObject.GetComponents<NetworkView>();
			foreach( var comp in componantes){
				Destroy(comp);
			}
			
			Destroy(transform.Find("horn").gameObject);
			Destroy(transform.Find("BoostFlames").gameObject);
			Destroy(this);
			return;
		}
		var cols = GetComponentsInChildren<Collider>();
		foreach( Collider col in cols){
			col.gameObject.tag="Player";
		}
		crashSounds.Add((AudioClip)Resources.Load("Sounds/crash3", typeof(AudioClip)));
		crashAudio = gameObject.AddComponent<AudioSource>();

		// find wheels
		scriptWheelFL = FindWheel(WheelType.FrontLeft);
		scriptWheelFR = FindWheel(WheelType.FrontRight);
		scriptWheelBL = FindWheel(WheelType.BackLeft);
		scriptWheelBR = FindWheel(WheelType.BackRight);
		// FindWheel returns null for a missing type, so all four typed Wheel children must exist.
		wheelFL = scriptWheelFL.transform;
		wheelFR = scriptWheelFR.transform;
		wheelBL = scriptWheelBL.transform;
		wheelBR = scriptWheelBR.transform;
		if (frontWheelDrive) 
			scriptWheelFL.driven = scriptWheelFR.driven = true;
		if (rearWheelDrive)
			scriptWheelBL.driven = scriptWheelBR.driven = true;
			
		myTrans = transform;
		lastPosition = myTrans.position;
		myRigidbody = rigidbody;
	}

	public void  OnCollisionEnter  ( Collision collisionInfo ){
			// Volume is impact speed divided by 30 and clamped to 0..1, so 15 m/s gives 0.5. After
			// more than a second without a crash sound, the volume is raised by 10%.
			float vol = collisionInfo.relativeVelocity.magnitude/30;
			vol = Mathf.Clamp(vol, 0.0f, 1.0f);
			
			
			float currentSpeed = rigidbody.velocity.magnitude;
			if(currentSpeed > lastSpeed*.9f){
				return; // discard, speed must have decreased in oppsotite direction
			}
			if(vol <= 0.05f || lastTime >= Time.time-0.050f){
				return; // too soon
			}
			
			if(lastTime <  Time.time-1) vol *=1.1f;
			crashAudio.pitch = Random.Range(0.5f, 1.3f);
			crashAudio.PlayOneShot(crashSounds[Random.Range(0, crashSounds.Count)], vol);
			lastTime = Time.time;
	}

	/// <summary>
	/// Returns the first child Wheel whose type matches, or null.
	/// </summary>
	Wheel FindWheel(WheelType searchWheelType)
	{
		foreach (Wheel aWheelScript in GetComponentsInChildren<Wheel>())
		{
			if (aWheelScript.wheelType == searchWheelType)
				return aWheelScript;
		}
		return null;
	}
	
	/// <summary>
	/// For the local player, hands cameraModes to the main camera's SmoothFollow, which FixedUpdate
	/// later calls for FOV changes.
	/// </summary>
	public void SetIsLocalPlayer(bool value){
		if(value){
			// find camera-script
			smoothCameraScript = Camera.main.transform.GetComponent<SmoothFollow>();
			smoothCameraScript.SetCameraModes(cameraModes);
		}
		
		playerCar=value;
	}

	
	/// <summary>
	/// Player cars find the boost bar, then wait 20 seconds and show the hint only if boost was
	/// never used.
	/// </summary>
	IEnumerator Start() {
		rigidbody.centerOfMass = new Vector3(0f, 0f, 0f);
		speedBoost = 0;
		boostParticleEmitter.emit=false;
		if(playerCar){
			boostGUI = GameObject.Find("BoostGUI").GetComponent<GUITexture>();
			yield return new WaitForSeconds (20);
			// tell the player he can use his spacebar
			if(!hasUsedSpeedboost){
				StartCoroutine(scoreboard.NewScoreMessage("Press the spacebar for a speedboost!",5));
			}
		}
	}
	
	/// <summary>
	/// Needs at least one object tagged Spawnpoint; it picks one at random and clears both
	/// velocities.
	/// </summary>
	public void SpawnCar(){
		GameObject[] spawnpoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
		GameObject randomSpawnpoint= spawnpoints[Random.Range(0, spawnpoints.Length)];
		myTrans.position = randomSpawnpoint.transform.position;
		myTrans.rotation = randomSpawnpoint.transform.rotation;
		myRigidbody.velocity =Vector3.zero;
		myRigidbody.angularVelocity = Vector3.zero;
	}
	
	/// <summary>
	/// Ignored within 2 seconds of the last reset. Lifts the car 2.5 units and shifts x and z by an
	/// integer from -2 to 1. It faces a fixed point, randomises the yaw while keeping pitch and
	/// roll, and stops all motion.
	/// </summary>
	public void resetCar(){
		if(lastResetTime > Time.time-2)return;
		lastResetTime = Time.time;
		scriptWheelFL.SetFlying(false);
		myTrans.position+=new Vector3(Random.Range(-2,2),2.5f,Random.Range(-2,2));
		myTrans.LookAt(new Vector3(240,0,400));
		myTrans.localEulerAngles = new Vector3(myTrans.localEulerAngles.x, Random.Range(0,360),myTrans.localEulerAngles.z);
		myRigidbody.velocity =Vector3.zero;
		myRigidbody.angularVelocity = Vector3.zero;
		Scoreboard.newRecordMessage=string.Empty;
	}
	
	void Update(){
		if(playerCar){
		
			// Distance moved since last frame; lastPosition is saved at the end of this block.
			float dist = Vector3.Distance(myTrans.position, lastPosition);
			
			// remote teleporter when driving over the edge
			if(myTrans.position.y<-2 || myTrans.position.y>=150){
				resetCar();
			}
			
			// reset car when stuck
			if(lastStuckMessage < Time.time-5 && myTrans.up.y <=-.7f && dist <= .1f){
				if(lastStuckTime==0){
					lastStuckTime=Time.time;
				}
				// if we are stuck for 2 seconds
				if(lastStuckTime < Time.time-2){
					StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("RESET_HINT"),4));
					lastStuckMessage = Time.time;
				}
			} else {
				// car has no problem
				lastStuckTime=0;
			}
			
			// manual reset car button
			if(Input.GetKeyDown("r")  && !Chat.usingChat){
				resetCar();
			}
			
			// calculate boost residue
			float boostResidue = speedBoost / maxSpeedBoostTime;
			if(boostGUI!=null){
				int width = (int)(boostResidue*75f);
				boostGUI.pixelInset = new Rect(boostGUI.pixelInset.x, boostGUI.pixelInset.y, width, boostGUI.pixelInset.height); 
			} else {
				Debug.LogError("NO BOOSTGUI!");
			}
			lastPosition=myTrans.position;
		}
		// update particle stuff
		if(usingSpeedBoost){
			boostParticleEmitter.emit=true;
		} else {
			boostParticleEmitter.emit=false;
		}
		
		// calculate degrees upside down
		if(scriptWheelFL.IsFlying()){
			// start new count is you just started flying
			if(!wasFlying){
				lastFlyRotation = myTrans.rotation;
				flyAngle=0;
				wasFlying = true;
			}
			
			flyAngle += Quaternion.Angle(myTrans.rotation, lastFlyRotation);
			lastFlyRotation = myTrans.rotation;
		} else {
			// On landing, the total is rounded to one decimal. Player flights of 360 degrees or
			// more score flyAngle*0.02 points, so 720 degrees gives 14.
			flyAngle = Mathf.Round(flyAngle*10)/10;
			if(playerCar && wasFlying && flyAngle>=360){
				// send score
				scoreboard.AddScore((int)(flyAngle*0.02f));
				if(Scoreboard.bestAngles < flyAngle){
					Scoreboard.bestAngles = flyAngle;
					StartCoroutine(scoreboard.NewScoreMessage(Language.Get("SCORE_NEWBESTANGLE").Replace("${X}",flyAngle+""),3));
				} else if(flyAngle >=360){
					StartCoroutine(scoreboard.NewScoreMessage(Language.Get("SCORE_DEGREES").Replace("${X}",flyAngle+""),3));
				}
				Scoreboard.lastAngles = flyAngle;
			}
			wasFlying = false;
		}
	}
	
	// the SmoothCamera-script needs to know how the camera wants to behave
	public CameraMode[] cameraModes;
	
	// network stuff
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		float curSteeringInput=0;
		float curMotorInput=0;
		bool curUsingSpeedBoost=false;
		 
		// client sends its input while the server listnes
		if (stream.isWriting) {
			curUsingSpeedBoost = usingSpeedBoost;
			curMotorInput = motorInput;
			curSteeringInput = steeringInput;
			stream.Serialize(ref curUsingSpeedBoost);
			stream.Serialize(ref curMotorInput);
			stream.Serialize(ref curSteeringInput);
		} else {
			stream.Serialize(ref curUsingSpeedBoost);
			stream.Serialize(ref curMotorInput);
			stream.Serialize(ref curSteeringInput);
			steeringInput = curSteeringInput;
			motorInput = curMotorInput;
			usingSpeedBoost = curUsingSpeedBoost;
		}
	}

	/// <summary>
	/// str[0] is the message shown. When the count reaches totalLoopings, a 1000-point bonus is
	/// added.
	/// </summary>
	public void HitScoreLoopingCollider(string[] str){
		// called with parameter; "Mini Loopings|1"
		if(playerCar){
			string title = str[0];
			StartCoroutine(scoreboard.NewScoreMessage(title, 3f));
			scoreboard.AddScore(25);
			// str[1] can be 1 or 0 depending on wether it was a gap
			if(str[1]=="0"){
				Scoreboard.loopingCount ++;
				if(Scoreboard.loopingCount==Scoreboard.totalLoopings){
					scoreboard.AddScore(1000);
					StartCoroutine(scoreboard.NewScoreMessage(Language.Get("FOUND_ALL_LOOPINGS"),6f));
				}
			}
		}
		
	}
	/// <summary>
	/// Same scoring as HitScoreLoopingCollider, but it counts toward gaps.
	/// </summary>
	public void HitScoreCollider(string[] str){
		if(playerCar){
			StartCoroutine(scoreboard.NewScoreMessage(str[0],4f));
			scoreboard.AddScore(25);
			if(str[1]=="0"){
				Scoreboard.gapCount ++;
				if(Scoreboard.gapCount==Scoreboard.totalGaps){
					scoreboard.AddScore(1000);
					StartCoroutine(scoreboard.NewScoreMessage(Language.Get("FOUND_ALL_GAPS"),6f));
				}
			}
		}
	}

	void FixedUpdate () {
		// handle player input
		if (playerCar) {
			lastSpeed = rigidbody.velocity.magnitude;
			// get input
			steeringInput = Input.acceleration.y* 4f + Input.GetAxis("Horizontal");
			bool boosting = false;
			motorInput = Input.GetAxis("Vertical");
			boosting = Input.GetAxis("SpeedBoost")!=0;

			// check if we want to speedboost
			if(boosting && !Chat.usingChat){
				// check if we have fuel (boostresidue)
				if(speedBoost>0){
					hasUsedSpeedboost = true;
					usingSpeedBoost = true;
					speedBoost -= Time.fixedDeltaTime;
					// Reversing under boost pushes motorInput further negative each step. Forward
					// boost eases it from last step's value toward 150 by fixedDeltaTime of the
					// distance, 2% at a 0.02 s step.
					if(motorInput<0){
						motorInput -= Time.fixedDeltaTime* speedBoostEffect * 3f;
					} else {
						motorInput = Mathf.Lerp(lastMotorInput, 1* speedBoostEffect * 3f, Time.fixedDeltaTime);
					}
				} else {
					usingSpeedBoost = false;
				}
			} else {
				usingSpeedBoost=false;
				// also regenerate boost
				if(speedBoost<maxSpeedBoostTime){
					speedBoost+= Time.fixedDeltaTime * speedBoostRegenerateRate;
				}
			}
			// Passes speed as a fraction of highSpeed.
			smoothCameraScript.ChangeFOV(rigidbody.velocity.magnitude / highSpeed);
		}
		
		// steer
		if (frontWheelSteering) {
			// x is steeringInput*steeringAngle/90 and z is 1 minus its absolute value. For
			// example, input 1 with a 45 degree angle gives (0.5, 0, 0.5), a 45 degree yaw.
			Quaternion q = Quaternion.LookRotation(
				new Vector3(steeringInput * (steeringAngle / 90),	// this wat the wheels will turn
					0, 1.0f + -1.0f * Mathf.Abs(steeringInput * (steeringAngle / 90)))); // this will make the wheels stand straigt up when turning
			wheelFL.localRotation = q;
			wheelFR.localRotation = q;
		}
		if (rearWheelSteering) {
			// The negated x turns the rear wheels opposite to the front.
			Quaternion q = Quaternion.LookRotation(
				new Vector3(-steeringInput * (steeringAngle / 90),	// this wat the wheels will turn
					0, 1.0f + -1.0f * Mathf.Abs(steeringInput * (steeringAngle / 90)))); // this will make the wheels stand straigt up when turning
			wheelBR.localRotation = q;
			wheelBL.localRotation = q;
		}

		if (frontWheelDrive || rearWheelDrive) {
			if(float.IsNaN(motorSpeed)){
				Debug.LogWarning("CORRECTING motorSpeed!");
				motorSpeed = 0;
			}
			// drive wheels
			float tempMaxTorque = maxTorque;
			if(usingSpeedBoost)tempMaxTorque*=maxSpeedBoostEffect;
			float tempMaxMotorSpeed = maxMotorSpeed;
			if(usingSpeedBoost)tempMaxMotorSpeed*=maxSpeedBoostEffect;
			// Torque falls linearly from maxTorque/30 at rest to minTorque/30 at top speed and
			// scales with input size. Lerp clamps its factor, so the end values hold beyond top
			// speed or in reverse.
			motorTorque = Mathf.Lerp(tempMaxTorque/30, minTorque/30, motorSpeed/tempMaxMotorSpeed) * Mathf.Abs(motorInput);
			// The floor keeps motorTorque at 1 or more for the divisions in the drag line and in
			// AddForceOnMotor.
			if(motorTorque < 1) // prevent wheel locking
				motorTorque = 1;
			// Acceleration fades from maxAcceleration to 0 as |motorSpeed| nears top speed.
			motorAccel = Mathf.Lerp(maxAcceleration, 0, Mathf.Abs(motorSpeed/tempMaxMotorSpeed));
			// pitch engine sound (for realistic boll-roller audio fun)
			float enginepitch = minEnginePitch +Mathf.Abs(motorSpeed/tempMaxMotorSpeed)*(maxEnginePitch-minEnginePitch);
			audio.pitch = enginepitch;
			
			// Computed after this step's steering, so the new range applies on the next
			// FixedUpdate.
			steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, rigidbody.velocity.magnitude/highSpeed);
			float motorPush = motorInput*(motorAccel/motorMass)*Time.fixedDeltaTime; // how much torque the wheels will have
			motorSpeed +=motorPush; // the push added to the original speed

			// wheel physics stuffs
			if (frontWheelDrive) 
				scriptWheelFL.speed = scriptWheelFR.speed = motorSpeed;
			if (rearWheelDrive)
				scriptWheelBL.speed = scriptWheelBR.speed = motorSpeed;
			
			// Drag grows with motorSpeed and shrinks with torque, so with little input (torque
			// near 1) the motor slows fastest.
			float motorLosing = motorSpeed*(motorDrag/motorTorque)*Time.fixedDeltaTime; // how much speed the wheels will loose
			motorSpeed -= motorLosing; // the drag being applied to original speed
		}
		// Kept for the boost Lerp on the next step.
		lastMotorInput= motorInput;
	}
	public void AddForceOnMotor(float force){
		// Divides by the current motorTorque, which is at least 1 after any FixedUpdate with a
		// drive enabled.
		motorSpeed+=force/motorTorque;
	}
}

/// <summary>
/// Camera settings edited in the inspector and passed to SmoothFollow through Car.cameraModes.
/// </summary>
[System.Serializable]
public class CameraMode {
	public bool parentTheTarget;
	public float distance = 10.0f;
	public float height = 6.0f;
	public float rotationDamping = 0.8f;
	public float heightDamping = 1.0f;
	public float addHeightToTarget = 2.0f;
	public float normalFOV = 60f;
	public float zoomedFOV = 100f;
	public Vector3 parentLocalPosition = new Vector3(-0.0066994284f, 0.6595289f, -1.336453f);
	public Vector3 parentLocalEulerAngles = new Vector3(-5, 0, 0);
}
