// Stand-in for the Unity engine (UnityEngine): GameObject with name, tag, layer, active state and components. Renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool m_active = true;
		internal bool live;   // in the scene; views' templates are not
		internal bool keep;   // DontDestroyOnLoad
		readonly Transform m_transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live) {
			this.name = name;
			m_transform = new Transform();
			Attach(m_transform);
			if (live) EngineHost.Bring(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return live && !destroyed && ActiveChain; } }
		internal bool ActiveChain { get { return m_active && (m_transform.m_parent == null || m_transform.m_parent.gameObject.ActiveChain); } }

		public void SetActive(bool value) {
			if (m_active == value) return;
			m_active = value;
			EngineHost.Refresh(this);
		}

		internal void Attach(Component c) { c.m_gameObject = this; components.Add(c); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		// Components the type requires ([RequireComponent]) are added first, as in Unity.
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			EngineHost.Refresh(this, c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		// Depth first, this object included; only objects that are active (in their own hierarchy).
		public T GetComponentInChildren<T>() {
			if (!ActiveChain) return default(T);
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in m_transform.children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) {
			if (!includeInactive && !go.ActiveChain) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.m_transform.children) Collect(child.gameObject, includeInactive, list);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;   // inactive objects get no messages
			if (activeInHierarchy) foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) received |= EngineHost.Call(b, methodName, value == null ? null : new[] { value });
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null); }
		/// <summary>
		/// Each object is sent its message with DontRequireReceiver, so nothing is logged when no
		/// script in the hierarchy has the method; Unity's BroadcastMessage defaults to
		/// RequireReceiver and logs an error then.
		/// </summary>
		public void BroadcastMessage(string methodName, object value) {
			if (!activeInHierarchy) return;
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in m_transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, value);
		}

		// Active objects only.
		public static GameObject Find(string name) {
			// Only the object's own name is compared, so a name containing '/' matches no path in
			// this stub, whereas Unity's Find walks the hierarchy along such a path.
			foreach (GameObject go in EngineHost.live) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
