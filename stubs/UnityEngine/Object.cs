// Stand-in for the Unity engine (UnityEngine): Object, its lifetime (Destroy, DontDestroyOnLoad) and Instantiate's deep copy. Renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string m_name = "";
		internal bool destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) {
			bool an = !Alive(a), bn = !Alive(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) EngineHost.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = GameObjectOf(target);
			// For an object that is not a root, this stub keeps its root's whole hierarchy across
			// scene loads, unlike Unity, which applies DontDestroyOnLoad only to root objects and
			// warns otherwise.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		static GameObject GameObjectOf(Object o) { return o as GameObject ?? (o as Component)?.gameObject; }

		// Copies the whole hierarchy of the original (a GameObject or a component's GameObject) with its components;
		// references into the copied hierarchy point at the copies. The copy is live: Awake/OnEnable run once it is built.
		static Object Clone(Object original) {
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = GameObjectOf(original);
			if (src == null) {
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, map);
			foreach (var pair in map) CopyFields(pair.Key, pair.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = src.transform.position;
			EngineHost.Bring(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_active = src.m_active;
			Transform s = src.transform, t = go.transform;
			t.localPosition = s.localPosition;
			t.localScale = s.localScale;
			t.localEulerAngles = s.localEulerAngles;
			map[src] = go;
			map[s] = t;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in s.children) CopyTree(child.gameObject, map).transform.Attach(t);
			return go;
		}

		static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

		// All instance fields are copied; arrays and lists are copied element by element. Other objects that the
		// copy's own field initializers made (collections, helpers) stay the copy's own, and events are not copied.
		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map) {
			// Private fields that are not serialized are copied here too, unlike Unity's
			// Instantiate, which copies only serialized fields and leaves other fields at the
			// values the new instance set up itself.
			for (Type t = src.GetType(); t != null && !coreTypes.Contains(t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(src);
					if (v is Object o) v = Remap(o, map);
					else if (v is Array a) {
						a = (Array)a.Clone();
						for (int i = 0; i < a.Length; i++) if (a.GetValue(i) is Object e) a.SetValue(Remap(e, map), i);
						v = a;
					} else if (v is IList l && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
						IList n = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object e in l) n.Add(e is Object eo ? Remap(eo, map) : e);
						v = n;
					} else if (v is Delegate || (v != null && !f.FieldType.IsValueType && !(v is string) && f.GetValue(dst) != null)) continue;
					f.SetValue(dst, v);
				}
			}
		}

		static Object Remap(Object o, Dictionary<Object, Object> map) { return map.TryGetValue(o, out Object n) ? n : o; }
	}
}
