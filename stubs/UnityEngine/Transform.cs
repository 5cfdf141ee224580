// Stand-in for the Unity engine (UnityEngine): Transform hierarchy, position and scale (no rotation maths). Renders nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 m_position, m_scale = Vector3.one, m_euler;

		public Vector3 localPosition { get { return m_position; } set { m_position = value; } }
		public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }
		public Vector3 localEulerAngles { get { return m_euler; } set { m_euler = value; } }
		public Vector3 lossyScale { get { return m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); } }
		public Vector3 position {
			// World position is the parent's position plus the local position scaled by the
			// parent's lossyScale; Unity would also turn it by the parent's rotation.
			get { return m_parent == null ? m_position : m_parent.position + Vector3.Scale(m_position, m_parent.lossyScale); }
			set { m_position = m_parent == null ? value : Divide(value - m_parent.position, m_parent.lossyScale); }
		}
		public Vector3 eulerAngles {
			// Angles simply add up along the chain, where Unity composes the rotations.
			get { return m_parent == null ? m_euler : m_parent.eulerAngles + m_euler; }
			set { m_euler = m_parent == null ? value : value - m_parent.eulerAngles; }
		}
		public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public Transform parent { get { return m_parent; } set { SetParent(value); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			if (ReferenceEquals(p, m_parent)) return;
			Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
			Attach(p);
			if (worldPositionStays) {
				position = pos;
				eulerAngles = euler;
				m_scale = p == null ? scale : Divide(scale, p.lossyScale);
			}
			EngineHost.Refresh(gameObject);
		}
		internal void Attach(Transform p) {
			if (m_parent != null) m_parent.children.Remove(this);
			m_parent = p;
			if (p != null) p.children.Add(this);
		}

		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// A direct child by name, or a "a/b/c" path of children; inactive children too.
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }
	}
}
