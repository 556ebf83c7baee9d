// Stand-in for the game engine's API: plain rigid-body physics. Bodies are integrated each fixed
// step, their box corners are kept out of static boxes, and triggers report boxes that enter them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public bool useGravity = true;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool freezeRotation;
		Vector3 com;
		bool comSet;
		Vector3 force, torque;

		public Vector3 centerOfMass
		{
			get { return comSet ? com : Box() != null ? Box().center : Vector3.zero; }
			set { com = value; comSet = true; }
		}

		internal BoxCollider Box() { return GetComponent<BoxCollider>(); }
		internal Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void AddForceAtPosition(Vector3 f, Vector3 position)
		{
			force += f;
			torque += Vector3.Cross(position - worldCenterOfMass, f);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
		}

		/// <summary>The inertia of a solid box the size of the body's collider, about its own axes.</summary>
		Vector3 Inertia()
		{
			BoxCollider b = Box();
			Vector3 s = b != null ? Vector3.Scale(b.size, transform.lossyScale) : Vector3.one;
			float k = mass / 12f;
			return new Vector3(k * (s.y * s.y + s.z * s.z), k * (s.x * s.x + s.z * s.z), k * (s.x * s.x + s.y * s.y));
		}

		/// <summary>The change of angular velocity that a world-space angular impulse gives.</summary>
		internal Vector3 InverseInertia(Vector3 worldImpulse)
		{
			if (freezeRotation) return Vector3.zero;
			Quaternion r = transform.rotation;
			Vector3 l = Quaternion.Inverse(r) * worldImpulse;
			Vector3 i = Inertia();
			return r * new Vector3(l.x / i.x, l.y / i.y, l.z / i.z);
		}

		internal void Integrate(float dt)
		{
			// Gravity is fixed here at 9.81 downward on y, unlike Unity, which applies the
			// settable Physics.gravity.
			if (useGravity) velocity += new Vector3(0f, -9.81f, 0f) * dt;
			velocity += force / mass * dt;
			angularVelocity += InverseInertia(torque * dt);
			force = torque = Vector3.zero;
			if (freezeRotation) angularVelocity = Vector3.zero;
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			Vector3 c = worldCenterOfMass;
			Vector3 offset = transform.position - c;
			Quaternion turn = Quaternion.identity;
			float w = angularVelocity.magnitude;
			if (w > 1e-6f) turn = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity);
			transform.rotation = turn * transform.rotation;
			transform.position = c + velocity * dt + turn * offset;
		}

		internal void ApplyImpulse(Vector3 impulse, Vector3 point)
		{
			velocity += impulse / mass;
			angularVelocity += InverseInertia(Vector3.Cross(point - worldCenterOfMass, impulse));
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal Vector3 HalfExtents { get { return Vector3.Scale(size, transform.lossyScale) * 0.5f; } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal Vector3[] Corners()
		{
			Vector3[] c = new Vector3[8];
			Vector3 h = size * 0.5f;
			for (int i = 0; i < 8; i++)
				c[i] = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
			return c;
		}
	}

	/// <summary>Holds a radius only; the game's own wheel code does the wheel physics.</summary>
	public class WheelCollider : Collider
	{
		public float radius;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		const float friction = 0.6f;
		static HashSet<long> contacts = new HashSet<long>();
		static HashSet<long> overlaps = new HashSet<long>();
		static Dictionary<Object, int> ids = new Dictionary<Object, int>();
		static List<Posed> posed;

		/// <summary>A box collider's pose, taken once a step.</summary>
		class Posed
		{
			public BoxCollider box;
			public Rigidbody body;
			public Vector3 center, half;
			public Quaternion rotation, inverse;
			public float reach;

			public Posed(BoxCollider b)
			{
				box = b;
				body = BodyOf(b);
				center = b.WorldCenter;
				half = b.HalfExtents;
				rotation = b.transform.rotation;
				inverse = Quaternion.Inverse(rotation);
				reach = half.magnitude;
			}

			public Vector3 Local(Vector3 world) { return inverse * (world - center); }
			public bool Contains(Vector3 world)
			{
				Vector3 l = Local(world);
				return Math.Abs(l.x) < half.x && Math.Abs(l.y) < half.y && Math.Abs(l.z) < half.z;
			}
		}

		static int Id(Object o)
		{
			int id;
			if (!ids.TryGetValue(o, out id)) { id = ids.Count + 1; ids[o] = id; }
			return id;
		}

		static long Pair(Object a, Object b) { return ((long)Id(a) << 32) | (uint)Id(b); }

		/// <summary>The box colliders of the scene as they stand; taken again after each step.</summary>
		static List<Posed> Boxes()
		{
			if (posed != null) return posed;
			posed = new List<Posed>();
			foreach (GameObject go in Engine.Scene())
			{
				if (!go.activeSelf || go.destroyed) continue;
				foreach (Component c in go.components)
				{
					BoxCollider b = c as BoxCollider;
					if (b != (object)null && b.enabled && !b.destroyed) posed.Add(new Posed(b));
				}
			}
			return posed;
		}

		/// <summary>What moved since the boxes were taken is taken again.</summary>
		internal static void Moved() { posed = null; }

		static Rigidbody BodyOf(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody r = t.GetComponent<Rigidbody>();
				if (r) return r;
			}
			return null;
		}

		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			List<Posed> boxes = Boxes();
			HashSet<long> newContacts = new HashSet<long>(), newOverlaps = new HashSet<long>();
			foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				body.Integrate(dt);
				BoxCollider box = body.Box();
				if (box == null || !box.enabled) continue;
				foreach (Posed s in boxes)
				{
					// Only boxes with no rigidbody on them or above them stop a body, so
					// rigidbodies pass through each other in this stub, unlike Unity, which
					// collides them.
					if (s.box.isTrigger || s.body != null) continue;
					Vector3 hit;
					if (!Resolve(body, box, s, out hit)) continue;
					long key = Pair(box, s.box);
					newContacts.Add(key);
					if (contacts.Contains(key)) continue;
					Collision info = new Collision();
					info.relativeVelocity = hit;
					info.collider = s.box;
					// OnCollisionEnter goes only to the moving body here; Unity also sends it to
					// the object that is hit, and sends OnCollisionStay and OnCollisionExit, which
					// this stub never sends.
					body.gameObject.SendMessage("OnCollisionEnter", info);
				}
				Posed moved = new Posed(box);
				foreach (Posed t in boxes)
				{
					if (!t.box.isTrigger || t.body == body || (t.center - moved.center).magnitude > t.reach + moved.reach || !Overlap(moved, t)) continue;
					long key = Pair(box, t.box);
					newOverlaps.Add(key);
					if (overlaps.Contains(key)) continue;
					// Only entries are reported in this stub; Unity also sends OnTriggerStay while
					// the boxes overlap and OnTriggerExit when they part.
					t.box.gameObject.SendMessage("OnTriggerEnter", box);
					body.gameObject.SendMessage("OnTriggerEnter", t.box);
				}
			}
			contacts = newContacts;
			overlaps = newOverlaps;
			posed = null;
		}

		/// <summary>Pushes the body's corners out of a static box along its nearest face and takes away
		/// their speed into that face, with friction. Gives the speed of the hit.</summary>
		static bool Resolve(Rigidbody body, BoxCollider box, Posed s, out Vector3 hitVelocity)
		{
			hitVelocity = Vector3.zero;
			if ((box.WorldCenter - s.center).magnitude > s.reach + box.HalfExtents.magnitude) return false;
			bool touched = false;
			Vector3 h = s.half;
			float hitSpeed = -1f;
			foreach (Vector3 corner in box.Corners())
			{
				Vector3 l = s.Local(corner);
				if (Math.Abs(l.x) >= h.x || Math.Abs(l.y) >= h.y || Math.Abs(l.z) >= h.z) continue;
				int axis = 0;
				float depth = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					float d = h[i] - Math.Abs(l[i]);
					if (d < depth) { depth = d; axis = i; }
				}
				Vector3 ln = Vector3.zero;
				ln[axis] = l[axis] >= 0 ? 1f : -1f;
				Vector3 n = s.rotation * ln;
				body.transform.position += n * depth;
				Vector3 p = corner + n * depth;
				Vector3 v = body.GetPointVelocity(p);
				float vn = Vector3.Dot(v, n);
				touched = true;
				if (vn >= 0f) continue;
				if (v.magnitude > hitSpeed) { hitSpeed = v.magnitude; hitVelocity = v; }
				Vector3 r = p - body.worldCenterOfMass;
				float k = 1f / body.mass + Vector3.Dot(n, Vector3.Cross(body.InverseInertia(Vector3.Cross(r, n)), r));
				float j = -vn / k;
				body.ApplyImpulse(n * j, p);
				Vector3 vt = body.GetPointVelocity(p);
				vt -= n * Vector3.Dot(vt, n);
				float speed = vt.magnitude;
				if (speed > 1e-4f)
				{
					Vector3 dir = vt / speed;
					float kt = 1f / body.mass + Vector3.Dot(dir, Vector3.Cross(body.InverseInertia(Vector3.Cross(r, dir)), r));
					body.ApplyImpulse(-dir * Math.Min(speed / kt, friction * j), p);
				}
			}
			return touched;
		}

		/// <summary>Separating-axis test of two oriented boxes.</summary>
		static bool Overlap(Posed a, Posed b)
		{
			Vector3[] axes = { a.rotation * Vector3.right, a.rotation * Vector3.up, a.rotation * Vector3.forward, b.rotation * Vector3.right, b.rotation * Vector3.up, b.rotation * Vector3.forward };
			List<Vector3> tests = new List<Vector3>(axes);
			for (int i = 0; i < 3; i++)
				for (int j = 3; j < 6; j++)
				{
					Vector3 c = Vector3.Cross(axes[i], axes[j]);
					if (c.sqrMagnitude > 1e-6f) tests.Add(c.normalized);
				}
			Vector3 d = b.center - a.center;
			foreach (Vector3 axis in tests)
			{
				float pa = 0f, pb = 0f;
				for (int i = 0; i < 3; i++)
				{
					pa += a.half[i] * Math.Abs(Vector3.Dot(axes[i], axis));
					pb += b.half[i] * Math.Abs(Vector3.Dot(axes[i + 3], axis));
				}
				if (Math.Abs(Vector3.Dot(d, axis)) > pa + pb) return false;
			}
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance);
		}

		/// <summary>The nearest non-trigger box along the ray; a box the ray starts in is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			float best = distance;
			bool found = false;
			foreach (Posed b in Boxes())
			{
				if (b.box.isTrigger) continue;
				Vector3 toBox = b.center - origin;
				float along = Vector3.Dot(toBox, dir);
				if (along < -b.reach || along > best + b.reach || (toBox - dir * along).magnitude > b.reach || b.Contains(origin)) continue;
				float t;
				Vector3 normal;
				if (!Slab(b, origin, dir, out t, out normal) || t > best) continue;
				best = t;
				found = true;
				hitInfo.distance = t;
				hitInfo.point = origin + dir * t;
				hitInfo.normal = normal;
				hitInfo.collider = b.box;
			}
			return found;
		}

		static bool Slab(Posed b, Vector3 origin, Vector3 dir, out float hit, out Vector3 normal)
		{
			Vector3 o = b.Local(origin), d = b.inverse * dir, h = b.half;
			float near = 0f, far = float.MaxValue;
			int axis = -1;
			float sign = 1f;
			hit = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (Math.Abs(o[i]) > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
				if (t1 > near) { near = t1; axis = i; sign = s; }
				if (t2 < far) far = t2;
				if (near > far) return false;
			}
			if (axis < 0) return false;
			hit = near;
			Vector3 ln = Vector3.zero;
			ln[axis] = sign;
			normal = b.rotation * ln;
			return true;
		}
	}
}
