// Stand-in for the game engine's physics: rigid bodies moved each fixed step with gravity, box and
// sphere colliders, trigger and collision messages, pushes apart, raycasts and the legacy particle
// emitter's collision message. Plain and written from what the scripts of src/ call. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size * 0.5f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		internal static Bounds Around(IEnumerable<Vector3> points)
		{
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			foreach (Vector3 p in points)
				for (int i = 0; i < 3; i++) { lo[i] = Math.Min(lo[i], p[i]); hi[i] = Math.Max(hi[i], p[i]); }
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
		public override string ToString() => $"Center: {center}, Extents: {extents}";
	}

	public class Rigidbody : Component
	{
		Vector3 v, force, torque;
		bool kinematic;
		/// <summary>
		/// A body sleeps here only after Sleep, and it wakes when it is moved, pushed or touched by
		/// an awake dynamic body; Unity also puts slow bodies to sleep on its own.
		/// </summary>
		internal bool sleeping;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public float mass = 1, angularDrag = 0.05f, maxAngularVelocity = 7;

		public Rigidbody() { Physics.Hook(); }

		public Vector3 velocity { get => v; set { v = value; if (value != Vector3.zero) sleeping = false; } }
		public bool isKinematic { get => kinematic; set { if (value && !kinematic) { v = angularVelocity = Vector3.zero; } kinematic = value; sleeping = false; } }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: if (!kinematic) v += f / mass; break;
				case ForceMode.VelocityChange: if (!kinematic) v += f; break;
			}
		}
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * f, mode);
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			sleeping = false;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += mode == ForceMode.Force ? t / mass : t;
			else if (!kinematic) angularVelocity += mode == ForceMode.Impulse ? t / mass : t;
		}
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * t, mode);
		public void Sleep() { sleeping = true; v = angularVelocity = Vector3.zero; }

		/// <summary>One fixed step: the forces added since the last one, gravity, drag, then the move.</summary>
		internal void Step(float dt)
		{
			if (kinematic || sleeping) { force = torque = Vector3.zero; return; }
			v += (force + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			angularVelocity += torque * dt;
			force = torque = Vector3.zero;
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			transform.position += v * dt;
			float w = angularVelocity.magnitude;
			if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Collider() { Physics.Hook(); }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.gameObject.GetComponent<Rigidbody>(); if (r) return r; }
				return null;
			}
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		internal bool Alive => !destroyed && enabled && gameObject && gameObject.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				var corners = new List<Vector3>();
				for (int i = 0; i < 8; i++)
					corners.Add(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return Bounds.Around(corners);
			}
		}

		/// <summary>The box in the world: its center, its rotation and its half size.</summary>
		internal void World(out Vector3 c, out Quaternion rotation, out Vector3 half)
		{
			c = transform.TransformPoint(center);
			rotation = transform.rotation;
			Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal void World(out Vector3 c, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
		public override Bounds bounds { get { World(out Vector3 c, out float r); return new Bounds(c, Vector3.one * 2 * r); } }
	}

	/// <summary>What a collision message carries: the other collider and its body.</summary>
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
		public Transform transform => gameObject.transform;
	}

	/// <summary>
	/// This hit carries only the collider and what follows from it, while Unity's hit also gives
	/// the point, normal and distance.
	/// </summary>
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
		public Transform transform => rigidbody ? rigidbody.transform : collider ? collider.transform : null;
	}

	/// <summary>The legacy particle emitter: while it emits, its object gets OnParticleCollision for what its collider overlaps.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public ParticleEmitter() { Physics.Hook(); }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider a, Collider b, bool trigger)> pairs = new HashSet<(Collider, Collider, bool)>();

		static Physics()
		{
			Engine.PhysicsStep += Step;
			Engine.Reset += () => { pairs.Clear(); gravity = new Vector3(0, -9.81f, 0); };
		}
		internal static void Hook() { }

		static List<GameObject> Live() => Engine.Objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();
		static List<Collider> Colliders() => Live().SelectMany(g => g.Live.OfType<Collider>()).Where(c => c.enabled).ToList();
		static bool Dynamic(Rigidbody rb) => rb && !rb.isKinematic;

		static void Step(float dt)
		{
			foreach (Rigidbody rb in Live().SelectMany(g => g.Live.OfType<Rigidbody>()).ToList()) rb.Step(dt);

			List<Collider> all = Colliders();
			List<Rigidbody> bodies = all.Select(c => c.attachedRigidbody).ToList();
			var now = new List<((Collider a, Collider b, bool trigger) key, Vector3 va, Vector3 vb)>();
			var contacts = new List<(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (!ra && !rb || ra && ReferenceEquals(ra, rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
					if (!Contact(a, b, out Vector3 n, out float depth)) continue;
					Vector3 va = ra ? ra.velocity : Vector3.zero, vb = rb ? rb.velocity : Vector3.zero;
					if (!trigger) contacts.Add((ra, rb, n, depth));
					now.Add(((a, b, trigger), va, vb));
				}
			foreach (var (ra, rb, n, depth) in contacts) Resolve(ra, rb, n, depth);

			foreach (var (key, va, vb) in now)
			{
				if (!key.a.Alive || !key.b.Alive) continue;
				string name = (key.trigger ? "OnTrigger" : "OnCollision") + (pairs.Contains(key) ? "Stay" : "Enter");
				Send(key.a, key.b, name, key.trigger, vb - va);
				if (key.a.Alive && key.b.Alive) Send(key.b, key.a, name, key.trigger, va - vb);
			}
			var current = now.Select(p => p.key).ToHashSet();
			foreach (var key in pairs.Where(k => !current.Contains(k)).ToList())
				if (key.a.Alive && key.b.Alive)
				{
					string name = key.trigger ? "OnTriggerExit" : "OnCollisionExit";
					Send(key.a, key.b, name, key.trigger, Vector3.zero);
					Send(key.b, key.a, name, key.trigger, Vector3.zero);
				}
			pairs = current;

			foreach (ParticleEmitter e in Live().SelectMany(g => g.Live.OfType<ParticleEmitter>()).Where(e => e.emit).ToList())
			{
				Collider own = e.gameObject.GetComponent<Collider>();
				if (!own || !own.Alive) continue;
				Bounds ob = own.bounds;
				foreach (GameObject other in Colliders().Where(c => c.gameObject != e.gameObject && c.bounds.Intersects(ob)).Select(c => c.gameObject).Distinct().ToList())
					Engine.Message(e.gameObject, "OnParticleCollision", other);
			}
		}

		/// <summary>The message to the object of the collider (and its body's object when that is another one) about the other collider.</summary>
		static void Send(Collider self, Collider other, string name, bool trigger, Vector3 relative)
		{
			Rigidbody otherBody = other.attachedRigidbody;
			object arg = trigger ? (object)other : new Collision { collider = other, rigidbody = otherBody, relativeVelocity = relative };
			Engine.Message(self.gameObject, name, arg);
			Rigidbody body = self.attachedRigidbody;
			if (body && body.gameObject != self.gameObject) Engine.Message(body.gameObject, name, arg);
		}

		/// <summary>Whether the two touch, with the direction from a to b and how deep they are inside each other.</summary>
		static bool Contact(Collider a, Collider b, out Vector3 n, out float depth)
		{
			if (a is SphereCollider sa && b is SphereCollider sb)
			{
				sa.World(out Vector3 ca, out float ra); sb.World(out Vector3 cb, out float rb);
				Vector3 d = cb - ca;
				float dist = d.magnitude;
				n = dist > 1e-6f ? d / dist : Vector3.up;
				depth = ra + rb - dist;
				return depth > 0;
			}
			if (a is SphereCollider s1 && b is BoxCollider b1) return SphereBox(s1, b1, out n, out depth);
			if (a is BoxCollider b2 && b is SphereCollider s2) { bool hit = SphereBox(s2, b2, out n, out depth); n = -n; return hit; }
			// Every other pair, box against box included, is tested as world-aligned bounds and
			// pushed apart along the axis of least overlap. A rotated box therefore touches sooner
			// here than in Unity, which collides the oriented shapes.
			Bounds A = a.bounds, B = b.bounds;
			n = Vector3.zero; depth = float.MaxValue;
			for (int k = 0; k < 3; k++)
			{
				float o = Math.Min(A.max[k], B.max[k]) - Math.Max(A.min[k], B.min[k]);
				if (o <= 0) return false;
				if (o < depth) { depth = o; n = Vector3.zero; n[k] = B.center[k] >= A.center[k] ? 1 : -1; }
			}
			return true;
		}

		/// <summary>A sphere against a box in the box's own frame; the direction goes from the sphere to the box.</summary>
		static bool SphereBox(SphereCollider s, BoxCollider box, out Vector3 n, out float depth)
		{
			s.World(out Vector3 c, out float r);
			box.World(out Vector3 bc, out Quaternion rot, out Vector3 half);
			Vector3 local = Quaternion.Inverse(rot) * (c - bc), q = local;
			for (int k = 0; k < 3; k++) q[k] = Mathf.Clamp(local[k], -half[k], half[k]);
			Vector3 d = local - q;
			float dist = d.magnitude;
			if (dist > 1e-6f) { n = rot * (-d / dist); depth = r - dist; return depth > 0; }
			int axis = 0;
			for (int k = 1; k < 3; k++) if (half[k] - Math.Abs(local[k]) < half[axis] - Math.Abs(local[axis])) axis = k;
			Vector3 ln = Vector3.zero;
			ln[axis] = local[axis] >= 0 ? -1 : 1;
			n = rot * ln;
			depth = half[axis] - Math.Abs(local[axis]) + r;
			return true;
		}

		/// <summary>Pushes the bodies apart along n (from a to b); they lose the speed with which they approach each other.</summary>
		static void Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
		{
			bool ma = Dynamic(ra), mb = Dynamic(rb);
			if (ma && ra.sleeping && mb && !rb.sleeping) ra.sleeping = false;
			if (mb && rb.sleeping && ma && !ra.sleeping) rb.sleeping = false;
			// Two dynamic bodies each take half of the push and half of the closing speed whatever
			// their masses, and nothing slows sliding; Unity weighs the response by mass and
			// applies the default material's friction.
			float share = ma && mb ? 0.5f : 1;
			float closing = Vector3.Dot((ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero), n);
			if (ma)
			{
				ra.transform.position -= n * depth * share;
				if (closing > 0) ra.velocity -= n * closing * share;
			}
			if (mb)
			{
				rb.transform.position += n * depth * share;
				if (closing > 0) rb.velocity += n * closing * share;
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
		{
			hitInfo = default;
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				// The ray is tested against each collider's world-aligned bounds, so a sphere or a
				// rotated box is hit as its enclosing box, unlike Unity, which tests the shape
				// itself.
				Bounds b = c.bounds;
				float enter = float.MinValue, exit = float.MaxValue;
				for (int k = 0; k < 3; k++)
				{
					if (Math.Abs(dir[k]) < 1e-9f)
					{
						if (origin[k] < b.min[k] || origin[k] > b.max[k]) { exit = -1; break; }
						continue;
					}
					float t1 = (b.min[k] - origin[k]) / dir[k], t2 = (b.max[k] - origin[k]) / dir[k];
					enter = Math.Max(enter, Math.Min(t1, t2));
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				// A ray that starts inside a collider does not hit it.
				if (enter < 0 || enter > exit || enter > best || found && enter == best) continue;
				best = enter; found = true;
				hitInfo = new RaycastHit { collider = c };
			}
			return found;
		}
	}
}
