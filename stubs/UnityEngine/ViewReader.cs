// Stand-in for the Unity engine (UnityEngine): reads a view (src/Resources/**/*.view), the plain text form of a prefab, into an inactive template.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	internal static class ViewReader {
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		// One object a line, children indented one tab under their parent; the first line is the root.
		internal static GameObject Read(string file) {
			var open = new List<GameObject>();
			var sets = new List<(GameObject go, string key, string value, int line)>();
			string[] lines = File.ReadAllLines(file);
			for (int n = 0; n < lines.Length; n++) {
				string line = lines[n];
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				int depth = 0;
				while (line[depth] == '\t') depth++;
				List<string> tokens = Tokens(line.Substring(depth));
				if (depth > open.Count || (depth == 0 && open.Count > 0)) throw Error(file, n, "bad indentation");
				var go = new GameObject(tokens[0], false);
				if (depth > 0) go.transform.Attach(open[depth - 1].transform);
				open.RemoveRange(depth, open.Count - depth);
				open.Add(go);
				for (int i = 1; i < tokens.Count; i++) {
					string t = tokens[i];
					int eq = t.IndexOf('=');
					if (eq < 0) {   // a component (one already added as required by another is not added twice)
						Type type = FindType(t) ?? throw Error(file, n, "no component type " + t);
						if (go.GetComponent(type)?.GetType() != type) go.AddComponent(type);
						continue;
					}
					string key = t.Substring(0, eq), value = t.Substring(eq + 1);
					switch (key) {
						case "active": go.m_active = bool.Parse(value); break;
						case "tag": go.tag = value; break;
						case "layer": go.layer = int.Parse(value); break;
						case "position": go.transform.localPosition = (Vector3)Value(value, typeof(Vector3), null); break;
						case "scale": go.transform.localScale = (Vector3)Value(value, typeof(Vector3), null); break;
						default: sets.Add((go, key, value, n)); break;
					}
				}
			}
			if (open.Count == 0) throw Error(file, 0, "empty view");
			GameObject root = open[0];
			foreach (var s in sets) {
				try { Set(s.go, s.key, s.value, root.transform); }
				catch (Exception e) { throw Error(file, s.line, s.key + ": " + e.Message); }
			}
			return root;
		}

		static Exception Error(string file, int line, string message) { return new InvalidDataException(file + ":" + (line + 1) + ": " + message); }

		// Space-separated; double quotes keep spaces and are removed.
		static List<string> Tokens(string line) {
			var tokens = new List<string>();
			var current = new System.Text.StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in line) {
				if (ch == '"') { quoted = !quoted; any = true; }
				else if ((ch == ' ' || ch == '\t') && !quoted) {
					if (any) tokens.Add(current.ToString());
					current.Clear();
					any = false;
				} else { current.Append(ch); any = true; }
			}
			if (any) tokens.Add(current.ToString());
			return tokens;
		}

		// A component type by simple name, from any loaded assembly (the game's and the plugins' are loaded on demand).
		internal static Type FindType(string name) {
			if (types.TryGetValue(name, out Type found)) return found;
			for (int pass = 0; pass < 2 && found == null; pass++) {
				if (pass == 1) foreach (string a in new[] { "Assembly-CSharp", "Plugins" }) try { Assembly.Load(a); } catch (Exception) { }
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
					Type[] all;
					try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
					foreach (Type t in all) if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
					if (found != null) break;
				}
			}
			if (found != null) types[name] = found;
			return found;
		}

		// "Type.member=value" on the object's component of that type.
		static void Set(GameObject go, string key, string value, Transform root) {
			int dot = key.IndexOf('.');
			if (dot < 0) throw new InvalidDataException("unknown token");
			Type type = FindType(key.Substring(0, dot)) ?? throw new InvalidDataException("no component type " + key.Substring(0, dot));
			Component c = go.GetComponent(type) ?? throw new InvalidDataException("the object has no " + type.Name);
			string member = key.Substring(dot + 1);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo f = c.GetType().GetField(member, flags);
			if (f != null) { f.SetValue(c, Value(value, f.FieldType, root)); return; }
			PropertyInfo p = c.GetType().GetProperty(member, flags);
			if (p == null || !p.CanWrite) throw new InvalidDataException("no member " + member + " on " + c.GetType().Name);
			p.SetValue(c, Value(value, p.PropertyType, root));
		}

		// Paths in the view for objects and components ("." is the root), comma lists for arrays, lists and vectors.
		static object Value(string v, Type t, Transform root) {
			Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (element != null) {
				string[] parts = v.Length == 0 ? new string[0] : v.Split(',');
				IList list = t.IsArray ? (IList)Array.CreateInstance(element, parts.Length) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < parts.Length; i++) {
					object e = Value(parts[i].Trim(), element, root);
					if (t.IsArray) list[i] = e; else list.Add(e);
				}
				return list;
			}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
				// A reference is a name path of children from the root, and the first child of a
				// matching name wins, unlike a Unity prefab's serialized references.
				Transform found = v == "." ? root : root.Find(v);
				if (found == null) throw new InvalidDataException("no object at path " + v);
				if (t == typeof(GameObject)) return found.gameObject;
				return found.GetComponent(t) ?? throw new InvalidDataException(v + " has no " + t.Name);
			}
			if (t == typeof(string)) return v;
			if (t.IsEnum) return Enum.Parse(t, v, true);
			if (t == typeof(bool)) return bool.Parse(v);
			if (t.IsPrimitive) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			// An asset reference gives a new blank object of that type named by the value, where a
			// Unity prefab points to the asset itself.
			if (typeof(Object).IsAssignableFrom(t)) {
				Object placeholder = (Object)Activator.CreateInstance(t);
				placeholder.name = v;
				return placeholder;
			}
			if (t.IsValueType) {
				string[] parts = v.Split(',');
				var args = new object[parts.Length];
				var argTypes = new Type[parts.Length];
				for (int i = 0; i < parts.Length; i++) { args[i] = float.Parse(parts[i], CultureInfo.InvariantCulture); argTypes[i] = typeof(float); }
				ConstructorInfo ctor = t.GetConstructor(argTypes) ?? throw new InvalidDataException(t.Name + " takes no " + parts.Length + " numbers");
				return ctor.Invoke(args);
			}
			throw new InvalidDataException("cannot set a " + t.Name + " from a view");
		}
	}
}
