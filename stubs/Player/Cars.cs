// Stand-in for the car resources (Cars/1..Cars/51) and the garage's car data: each car is built
// from the game's own Car, Wheel and helper classes, tuned so that it drives.
using UnityEngine;

namespace StandInPlayer
{
	static class Cars
	{
		/// <summary>Car 48 is free; the others cost more with each type, the first few less than
		/// the starting credits.</summary>
		public static CarInfo Info(int n, int type)
		{
			CarInfo info = new CarInfo();
			int[] basePrice = { 50, 200, 500, 1000, 2000, 3000, 5000 };
			int[] step = { 25, 50, 50, 100, 100, 100, 0 };
			int first = new[] { 1, 6, 11, 21, 31, 41, 51 }[type];
			info.creditsCost = n == 48 || n == 0 ? 0 : basePrice[type] + step[type] * (n - first);
			info.speedStars = 1 + type * 4 / 6;
			info.accelStars = 1 + n % 5;
			info.boostStars = 1 + n * 2 % 5;
			return info;
		}

		public static GameObject Prefab(int n)
		{
			GameObject car = new GameObject("Car " + n);
			Transform t = car.transform;
			Rigidbody body = car.AddComponent<Rigidbody>();
			body.mass = 40f;
			// The wheels sit inside the body's box, so that the box, not the wheels, meets the ground on a hard landing.
			BoxCollider box = Levels.Box(car, new Vector3(2f, 0.8f, 4f), false);
			box.center = new Vector3(0, 0.3f, 0);
			AudioSource engine = car.AddComponent<AudioSource>();
			engine.clip = Levels.Clip("engine", 2f);
			engine.loop = true;

			Car c = car.AddComponent<Car>();
			c.frontWheelSteering = true;
			c.rearWheelDrive = true;
			c.minSteeringAngle = 4f;
			c.maxSteeringAngle = 20f;
			c.highSpeed = 40f;
			c.motorDrag = 1f;
			c.maxAcceleration = 60f;
			c.maxMotorSpeed = 40f;
			c.minTorque = 60f;
			c.maxTorque = 300f;
			c.maxEnginePitch = 2f;
			c.minEnginePitch = 0.6f;
			CameraMode follow = new CameraMode();
			CameraMode cockpit = new CameraMode();
			cockpit.parentTheTarget = true;
			c.cameraModes = new[] { follow, cockpit };
			car.AddComponent<CarNetworkInit>();
			car.AddComponent<NetworkRigidbody>();
			car.AddComponent<NetworkView>();

			Levels.Rend(Levels.Obj("Body", new Vector3(0, 0.45f, 0), t), 2);
			Wheel(car, WheelType.FrontLeft, new Vector3(-0.95f, 0, 1.4f));
			Wheel(car, WheelType.FrontRight, new Vector3(0.95f, 0, 1.4f));
			Wheel(car, WheelType.BackLeft, new Vector3(-0.95f, 0, -1.4f));
			Wheel(car, WheelType.BackRight, new Vector3(0.95f, 0, -1.4f));

			GameObject horn = Levels.Obj("horn", Vector3.zero, t);
			Levels.Sound(horn, "horn", 0.8f);
			horn.AddComponent<HornScript>();
			c.boostParticleEmitter = Levels.Obj("BoostFlames", new Vector3(0, 0.4f, -2.1f), t).AddComponent<ParticleEmitter>();
			GameObject tag = Levels.Obj("rotatedName", new Vector3(0, 1.8f, 0), Levels.Obj("playerName", new Vector3(0, 1.8f, 0), t).transform);
			tag.AddComponent<TextMesh>();
			tag.AddComponent<NameScript>();
			return car;
		}

		static void Wheel(GameObject car, WheelType type, Vector3 position)
		{
			GameObject graphic = Levels.Obj("Wheel graphic " + type, position, car.transform);
			Levels.Rend(graphic, 1);
			GameObject wheel = Levels.Obj("Wheel " + type, position, car.transform);
			Levels.Sound(wheel, "skid", 0.5f);
			Wheel w = wheel.AddComponent<Wheel>();
			w.wheelType = type;
			w.wheelGraphicTransform = graphic.transform;
			w.wheelRadius = 0.35f;
			w.suspensionRange = 0.6f;
			w.suspensionForce = 500f;
			w.suspensionDamp = 50f;
		}
	}
}
