// Stand-in for the Unity engine (UnityEngine): the host's seams (scenes, frames, the device stand-in) and the engine's frame loop:
// messages found by reflection, Invoke, coroutines, triggers and end-of-frame destroys. Renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static float FrameLength = 1f / 30f;
		public static GameObject FingerOn;
		public static bool InternetReachable = true;
		public static bool QuitRequested;

		internal static readonly List<GameObject> live = new List<GameObject>();   // creation order
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Inv> invokes = new List<Inv>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string pendingScene;
		static bool inFrame, backPending;

		class Inv { public MonoBehaviour owner; public string name; public float at, repeat; }

		public static void SetDataPath(string dir) {
			Directory.CreateDirectory(dir);
			Application.persistentDataPath = Path.GetFullPath(dir);
			PlayerPrefs.Load();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Called mid-frame (Application.LoadLevel), the load happens at the end of the frame, as in Unity.
		public static void LoadScene(string name) {
			if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			if (inFrame) pendingScene = name;
			else DoLoadScene(name);
		}

		static void DoLoadScene(string name) {
			foreach (GameObject root in RootObjects()) if (!root.keep) DestroyNow(root);
			scenes[name]();   // the host builds objects inactive and activates them once set up, as a scene load wakes them
		}

		public static void RunFrame() {
			inFrame = true;
			Input.back = backPending;
			backPending = false;
			Time.Advance(FrameLength);
			Physics.Triggers();
			List<MonoBehaviour> all = Behaviours();
			foreach (MonoBehaviour b in all) if (b.on && !b.started && !b.destroyed) { b.started = true; Call(b, "Start", null); }
			foreach (MonoBehaviour b in all) if (b.on && b.started && !b.destroyed) Call(b, "Update", null);
			RunInvokes();
			RunCoroutines(false);
			RunCoroutines(true);
			for (int i = 0; i < destroys.Count; ) {
				var d = destroys[i];
				if (d.Value > Time.time) { i++; continue; }
				destroys.RemoveAt(i);
				DestroyNow(d.Key);
			}
			inFrame = false;
			Input.back = false;
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; DoLoadScene(s); }
		}

		public static void RunSeconds(float seconds) {
			for (int n = (int)Math.Round(seconds / FrameLength); n > 0; n--) RunFrame();
		}

		public static void PressBack() { backPending = true; }

		// The device sends the app to the background and back: OnApplicationPause(true/false).
		public static void ApplicationPause(bool paused) { CallActive("OnApplicationPause", new object[] { paused }); }

		public static void Quit() {
			CallActive("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void CallActive(string name, object[] args) {
			foreach (MonoBehaviour b in Behaviours()) if (b.gameObject.activeInHierarchy && !b.destroyed) Call(b, name, args);
		}

		public static List<GameObject> RootObjects() { return live.FindAll(go => go.transform.m_parent == null); }

		// Everything is destroyed as when the app closes (OnDisable, OnDestroy), newest first so that a popup goes before
		// the screen under it, then all state is cleared.
		public static void Reset() {
			List<GameObject> roots = RootObjects();
			roots.Reverse();
			foreach (GameObject root in roots) DestroyNow(root);
			live.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); scenes.Clear();
			Physics.contacts.Clear();
			Resources.cache.Clear();
			pendingScene = null;
			backPending = Input.back = QuitRequested = false;
			InternetReachable = true;
			FingerOn = null;
			Time.Reset();
		}

		static List<MonoBehaviour> Behaviours() {
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in live) foreach (Component c in go.components) if (c is MonoBehaviour b) list.Add(b);
			return list;
		}

		static List<GameObject> Tree(GameObject root) {
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++) foreach (Transform c in list[i].transform.children) list.Add(c.gameObject);
			return list;
		}

		// ---- lifetime ----

		// Puts a newly built hierarchy into the scene, then wakes it.
		internal static void Bring(GameObject root) {
			foreach (GameObject go in Tree(root)) { go.live = true; live.Add(go); }
			Refresh(root);
		}

		// Brings the messages of a hierarchy (or of one component) in line with its active/enabled state:
		// Awake once when first active, OnEnable/OnDisable on changes; an inactive object's coroutines stop.
		internal static void Refresh(GameObject root, Component only = null) {
			if (root.destroyed || !root.live) return;
			foreach (GameObject go in Tree(root)) {
				foreach (Component c in go.components.ToArray()) {
					if (!(c is MonoBehaviour b) || b.destroyed || (only != null && !ReferenceEquals(c, only))) continue;
					if (!b.awoken && go.activeInHierarchy) { b.awoken = true; Call(b, "Awake", null); }
					bool on = go.activeInHierarchy && b.m_enabled && !b.destroyed;
					if (on && !b.on) { b.on = true; Call(b, "OnEnable", null); }
					else if (!on && b.on) { b.on = false; Call(b, "OnDisable", null); }
					if (!go.activeInHierarchy) StopCoroutines(b, r => true);
				}
			}
		}

		internal static void ScheduleDestroy(Object o, float t) { destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				List<GameObject> tree = Tree(go);
				foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b) Kill(b);
				foreach (GameObject g in tree) {
					g.destroyed = true;
					live.Remove(g);
					foreach (Component c in g.components) c.destroyed = true;
				}
				go.transform.Attach(null);
			} else if (o is Component c) {
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (c is MonoBehaviour b) Kill(b);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else o.destroyed = true;
		}

		static void Kill(MonoBehaviour b) {
			if (b.destroyed) return;
			if (b.on) { b.on = false; Call(b, "OnDisable", null); }
			if (b.awoken) Call(b, "OnDestroy", null);
			b.destroyed = true;
			StopCoroutines(b, r => true);
			CancelInvoke(b, null);
		}

		// ---- messages ----

		// A method by name on the script's class or its bases, any access; one with the given parameter count preferred.
		static MethodInfo Method(Type type, string name, int argc) {
			var key = (type, name, argc);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo best = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1 && (best == null || m.GetParameters().Length == argc)) best = m;
			return methods[key] = best;
		}

		// Calls a message if the script has it; a method returning IEnumerator is started as a coroutine.
		internal static bool Call(MonoBehaviour b, string name, object[] args) {
			MethodInfo m = Method(b.GetType(), name, args == null ? 0 : args.Length);
			if (m == null) return false;
			if (Run(b, m, args) is IEnumerator routine) StartCoroutine(b, routine, null);
			return true;
		}

		// Game code's exceptions are printed, as Unity does, and do not stop the frame loop.
		static object Run(MonoBehaviour b, MethodInfo m, object[] args) {
			ParameterInfo[] ps = m.GetParameters();
			object[] actual = null;
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				actual = new[] { args != null ? args[0] : pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			try {
				return m.Invoke(b, actual);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
			} catch (ArgumentException e) {
				Debug.LogError("Failed to call function " + m.Name + " of class " + b.GetType().Name + ": " + e.Message);
			}
			return null;
		}

		// Like Unity's console: the exception and the game's frames of its stack.
		internal static void LogException(Exception e) {
			string[] frames = Array.FindAll((e.StackTrace ?? "").Split('\n'), l => !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.EngineHost."));
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", frames));
		}

		internal static IEnumerator CallForRoutine(MonoBehaviour b, string name, object value) {
			MethodInfo m = Method(b.GetType(), name, value == null ? 0 : 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			return (IEnumerator)Run(b, m, value == null ? null : new[] { value });
		}

		// ---- Invoke (scaled time) ----

		internal static void AddInvoke(MonoBehaviour b, string name, float time, float repeat) {
			if (Method(b.GetType(), name, 0) == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called."); return; }
			invokes.Add(new Inv { owner = b, name = name, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour b, string name) { invokes.RemoveAll(i => ReferenceEquals(i.owner, b) && (name == null || i.name == name)); }
		internal static bool IsInvoking(MonoBehaviour b, string name) { return invokes.Exists(i => ReferenceEquals(i.owner, b) && (name == null || i.name == name)); }

		static void RunInvokes() {
			foreach (Inv i in invokes.ToArray()) {
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				if (!i.owner.destroyed) Call(i.owner, i.name, null);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name) {
			if (routine == null) { Debug.LogError("Coroutine continue failure: routine is null"); return null; }
			if (b.destroyed || !b.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b, methodName = name };
			c.routines.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour b, Predicate<Coroutine> which) {
			foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, b) && which(c)) c.done = true;
		}

		// Runs a coroutine up to its next yield; a yielded IEnumerator runs nested until it ends.
		static void Step(Coroutine c) {
			while (!c.done) {
				IEnumerator e = c.routines.Peek();
				bool more;
				try { more = e.MoveNext(); } catch (Exception ex) { LogException(ex); c.done = true; return; }
				if (c.done) return;
				if (!more) {
					c.routines.Pop();
					if (c.routines.Count == 0) c.done = true;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { c.routines.Push(nested); continue; }
				c.waitingFor = y;
				c.yieldFrame = Time.frameCount;
				c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
				return;
			}
		}

		static bool Ready(Coroutine c) {
			object w = c.waitingFor;
			if (w is WaitForEndOfFrame) return false;
			if (w is Coroutine other) return other.done;
			if (Time.frameCount <= c.yieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt;
			PropertyInfo isDone = w?.GetType().GetProperty("isDone");   // WWW, AsyncOperation
			return isDone == null || isDone.PropertyType != typeof(bool) || (bool)isDone.GetValue(w);
		}

		static void RunCoroutines(bool endOfFrame) {
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && (endOfFrame ? c.waitingFor is WaitForEndOfFrame : Ready(c))) Step(c);
			coroutines.RemoveAll(c => c.done);
		}
	}
}
