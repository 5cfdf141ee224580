// Stand-in for the Unity engine (UnityEngine): colliders, the finger's raycast, trigger overlaps, and Rigidbody as a value holder (no forces simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	// A ray remembers the camera that made it and the object the device stand-in's finger was on at that moment.
	public struct Ray {
		internal GameObject camera, target;
	}

	public struct RaycastHit {
		internal Transform m_transform;
		public Transform transform { get { return m_transform; } }
	}

	public class Collider : Component {
		bool m_enabled = true;
		// A collider turned off leaves its contacts: turned on again, it enters what it overlaps anew.
		public bool enabled {
			get { return m_enabled; }
			set {
				m_enabled = value;
				if (!value) Physics.contacts.RemoveWhere(pair => ReferenceEquals(pair.Item1, this) || ReferenceEquals(pair.Item2, this));
			}
		}
		public bool isTrigger;
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
	}

	public class Rigidbody : Component {
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 velocity, angularVelocity;

		static float Scale(ForceMode mode, float mass) {
			return mode == ForceMode.VelocityChange ? 1f : mode == ForceMode.Impulse ? 1f / mass
				: mode == ForceMode.Acceleration ? Time.deltaTime : Time.deltaTime / mass;
		}
		public void AddForce(Vector3 force, ForceMode mode) { velocity = velocity + force * Scale(mode, mass); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
		public void AddTorque(float x, float y, float z, ForceMode mode) { angularVelocity = angularVelocity + new Vector3(x, y, z) * Scale(mode, mass); }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		// A collider among the camera's children (an overlay in front of everything) is hit first; otherwise the object
		// under the finger, when it is active, has an enabled collider and its layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			if (ray.camera) foreach (Collider c in ray.camera.GetComponentsInChildren<Collider>(false))
				if (!ReferenceEquals(c.gameObject, ray.camera) && Hits(c, layerMask, ref hitInfo)) return true;
			if (ray.target) foreach (Collider c in ray.target.GetComponents<Collider>())
				if (Hits(c, layerMask, ref hitInfo)) return true;
			return false;
		}

		static bool Hits(Collider c, int layerMask, ref RaycastHit hitInfo) {
			GameObject go = c.gameObject;
			if (!c.enabled || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) return false;
			hitInfo.m_transform = go.transform;
			return true;
		}

		// ---- triggers: once a frame, OnTriggerEnter to both objects of each new overlapping pair ----

		internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		struct Shape { public Collider c; public Vector3 center, half; public bool sphere, body; }

		internal static void Triggers() {
			var shapes = new List<Shape>();
			foreach (GameObject go in EngineHost.live) {
				if (!go.activeInHierarchy) continue;
				bool body = go.GetComponent<Rigidbody>() != null;
				foreach (Collider c in go.GetComponents<Collider>()) {
					if (!c.enabled) continue;
					Vector3 s = c.transform.lossyScale;
					s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
					var sh = new Shape { c = c, body = body, sphere = c is SphereCollider };
					sh.center = c.transform.position + Vector3.Scale(c.LocalCenter, c.transform.lossyScale);
					sh.half = sh.sphere ? Vector3.one * (((SphereCollider)c).radius * Math.Max(s.x, Math.Max(s.y, s.z)))
						: Vector3.Scale(c.LocalSize, s) * 0.5f;
					shapes.Add(sh);
				}
			}
			var now = new HashSet<(Collider, Collider)>();
			var entered = new List<(Collider, Collider)>();
			for (int i = 0; i < shapes.Count; i++) for (int j = i + 1; j < shapes.Count; j++) {
				Shape a = shapes[i], b = shapes[j];
				if (ReferenceEquals(a.c.gameObject, b.c.gameObject) || !(a.c.isTrigger || b.c.isTrigger || a.body || b.body) || !Overlap(a, b)) continue;
				now.Add((a.c, b.c));
				if (!contacts.Contains((a.c, b.c)) && !contacts.Contains((b.c, a.c))) entered.Add((a.c, b.c));
			}
			contacts.Clear();
			contacts.UnionWith(now);
			foreach (var (a, b) in entered) {
				Send(a, b);
				Send(b, a);
			}
		}

		// The collider's object gets the message, and so does the object of the Rigidbody it belongs to (its own or a parent's).
		static void Send(Collider to, Collider other) {
			if (!to) return;
			to.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
			for (Transform t = to.transform.parent; t != null && to.GetComponent<Rigidbody>() == null; t = t.parent) {
				if (t.GetComponent<Rigidbody>() != null) {
					t.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
					break;
				}
			}
		}

		// Touching is not overlapping: the shapes must go into each other by more than a rounding error.
		static bool Overlap(Shape a, Shape b) {
			Vector3 d = a.center - b.center, h = a.half + b.half;
			if (Math.Abs(d.x) >= h.x * 0.9999f || Math.Abs(d.y) >= h.y * 0.9999f || Math.Abs(d.z) >= h.z * 0.9999f) return false;
			if (!a.sphere && !b.sphere) return true;
			if (a.sphere && b.sphere) return d.magnitude < h.x * 0.9999f;
			Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
			Vector3 p = new Vector3(Mathf.Clamp(s.center.x, box.center.x - box.half.x, box.center.x + box.half.x),
				Mathf.Clamp(s.center.y, box.center.y - box.half.y, box.center.y + box.half.y),
				Mathf.Clamp(s.center.z, box.center.z - box.half.z, box.center.z + box.half.z));
			return (s.center - p).magnitude < s.half.x * 0.9999f;
		}
	}
}
