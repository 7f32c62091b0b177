// Stand-in for Unity's physics (UnityEngine): colliders, rigidbodies, raycasts, collisions and triggers.
using System.Collections.Generic;
namespace UnityEngine {
	public struct Bounds {
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
	}
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
		public virtual Bounds bounds => Box(Vector3.zero, Vector3.zero);
		// World axis-aligned box around a local box (center, half size) turned and scaled with the transform.
		protected Bounds Box(Vector3 center, Vector3 half) {
			Vector3 s = transform.lossyScale, e = Vector3.zero;
			for (int i = 0; i < 3; i++) {
				Vector3 a = transform.rotation * Physics.Axis(i, Physics.C(half, i) * Physics.C(s, i));
				e += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
			}
			return new Bounds(transform.TransformPoint(center), e * 2f);
		}
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => Box(center, size * 0.5f);
	}
	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		public override Bounds bounds => Box(center, Vector3.one * radius + Physics.Axis(direction, System.Math.Max(height * 0.5f, radius) - radius));
	}
	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds => Box(center, new Vector3(radius, radius, radius));
	}
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[System.Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic, useGravity = true;
		public float mass = 1f;
		public RigidbodyConstraints constraints;
		Vector3 accel, impulse;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) accel += force; else impulse += force;
		}
		internal void Step(float dt) {
			if (!isKinematic) {
				velocity += ((useGravity ? Physics.gravity : Vector3.zero) + accel) * dt + impulse;
				int c = (int)constraints;
				// Only the freeze-position bits are applied, because rotation is never simulated
				// in this stub; the freeze-rotation flags therefore change nothing, unlike in
				// Unity.
				velocity = Vector3.Scale(velocity, new Vector3((c & 2) == 0 ? 1 : 0, (c & 4) == 0 ? 1 : 0, (c & 8) == 0 ? 1 : 0));
				transform.position += velocity * dt;
			}
			accel = impulse = Vector3.zero;
		}
	}
	public class Collision {
		public Collider collider;
	}
	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}
	public static class Physics {
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>(), triggers = new HashSet<(Collider, Collider)>();

		static List<Collider> Live() {
			List<Collider> l = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.enabled && c.gameObject.activeInHierarchy) l.Add(c);
			return l;
		}
		// Nearest hit along the ray, slab test against each collider's bounds; a ray starting inside a collider does not hit it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default(RaycastHit);
			Vector3 d = direction.normalized;
			foreach (Collider c in Live()) {
				if ((layerMask >> c.gameObject.layer & 1) == 0) continue;
				// Every collider is tested as its world axis-aligned box, so spheres, capsules and
				// turned boxes are hit at their box corners; Unity tests the true shapes.
				Bounds b = c.bounds; Vector3 mn = b.min, mx = b.max;
				float near = float.NegativeInfinity, far = float.PositiveInfinity; int axis = 0;
				for (int i = 0; i < 3; i++) {
					float o = C(origin, i), di = C(d, i);
					if (di == 0f) { if (o < C(mn, i) || o > C(mx, i)) far = -1f; continue; }
					float t1 = (C(mn, i) - o) / di, t2 = (C(mx, i) - o) / di;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > near) { near = t1; axis = i; }
					far = System.Math.Min(far, t2);
				}
				if (near > far || near < 0f || near > maxDistance || hitInfo.collider != null && near >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { point = origin + d * near, normal = Axis(axis, -System.Math.Sign(C(d, axis))), distance = near, collider = c };
			}
			return hitInfo.collider != null;
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) {
			RaycastHit hit;
			return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
		}
		internal static float C(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
		internal static Vector3 Axis(int i, float f) => new Vector3(i == 0 ? f : 0f, i == 1 ? f : 0f, i == 2 ? f : 0f);
		static float Gap(Bounds a, Bounds b, int k) => C(a.extents, k) + C(b.extents, k) - Mathf.Abs(C(a.center, k) - C(b.center, k));
		static void Send(Collider c, string message, object arg) {
			if (c == null) return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
		// Moves the body by its share of the overlap g along axis k, side s. Its share of the speed into the surface is
		// stopped; friction (Unity's default 0.6) slows the sliding by 0.6 of that.
		static void Push(Rigidbody r, int k, float s, float g, float share) {
			r.transform.position += Axis(k, s * g * share);
			float vn = C(r.velocity, k);
			if (vn * s >= 0f) return;
			Vector3 t = r.velocity - Axis(k, vn);
			r.velocity = t * System.Math.Max(0f, 1f - 0.6f * share * Mathf.Abs(vn) / t.magnitude) + Axis(k, vn * (1f - share));
		}
		/// <summary>Called by Host.Frame after the FixedUpdate messages (and by tests, as Unity allows): moves rigidbodies, sends collision and trigger messages.</summary>
		public static void Simulate(float deltaTime) {
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) if (r.gameObject.activeInHierarchy) r.Step(deltaTime);
			List<Collider> cols = Live();
			int n = cols.Count;
			Rigidbody[] rbs = new Rigidbody[n]; Bounds[] bs = new Bounds[n];
			for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; bs[i] = cols[i].bounds; }
			List<System.Action> send = new List<System.Action>();
			// Solid colliders of moving bodies: push out of other solids along the axis of least overlap.
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < n; i++) {
				Rigidbody r = rbs[i];
				if (r == null || r.isKinematic || cols[i].isTrigger) continue;
				for (int j = 0; j < n; j++) {
					if (cols[j].isTrigger || ReferenceEquals(rbs[j], r)) continue;
					int k = 0;
					for (int q = 1; q < 3; q++) if (Gap(bs[i], bs[j], q) < Gap(bs[i], bs[j], k)) k = q;
					float g = Gap(bs[i], bs[j], k);
					if (g < -0.01f) continue;
					if (!touching.Contains((cols[j], cols[i]))) touching.Add((cols[i], cols[j]));
					if (g <= 0f) continue;
					float s = C(bs[i].center, k) < C(bs[j].center, k) ? -1f : 1f;
					// A moving body on the other side takes part of the push: each moves by the other's part of their masses.
					Rigidbody o = rbs[j] != null && !rbs[j].isKinematic ? rbs[j] : null;
					float share = o == null ? 1f : o.mass / (r.mass + o.mass);
					Push(r, k, s, g, share);
					if (o != null) Push(o, k, -s, g, 1f - share);
					for (int m = 0; m < n; m++) if (ReferenceEquals(rbs[m], r) || ReferenceEquals(rbs[m], o)) bs[m] = cols[m].bounds;
				}
			}
			// Only new contacts send a message here: a contact that lasts or ends sends nothing,
			// whereas Unity also sends OnCollisionStay and OnCollisionExit.
			foreach (var p in touching) if (!contacts.Contains(p) && !contacts.Contains((p.Item2, p.Item1)))
				send.Add(() => { Send(p.Item1, "OnCollisionEnter", new Collision { collider = p.Item2 }); Send(p.Item2, "OnCollisionEnter", new Collision { collider = p.Item1 }); });
			contacts = touching;
			// Triggers: a trigger on either side, a rigidbody on at least one side, not both of one body.
			HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < n; i++) for (int j = i + 1; j < n; j++) {
				Collider a = cols[i], b = cols[j];
				if (!a.isTrigger && !b.isTrigger || ReferenceEquals(rbs[i], rbs[j])) continue;
				if (Gap(bs[i], bs[j], 0) < 0f || Gap(bs[i], bs[j], 1) < 0f || Gap(bs[i], bs[j], 2) < 0f) continue;
				inside.Add((a, b));
				string m = triggers.Contains((a, b)) || triggers.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter";
				send.Add(() => { Send(a, m, b); Send(b, m, a); });
			}
			foreach (var p in triggers) if (!inside.Contains(p) && !inside.Contains((p.Item2, p.Item1)))
				send.Add(() => { Send(p.Item1, "OnTriggerExit", p.Item2); Send(p.Item2, "OnTriggerExit", p.Item1); });
			triggers = inside;
			foreach (System.Action a in send) a();
		}
	}
}
