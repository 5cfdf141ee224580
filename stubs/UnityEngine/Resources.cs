// Stand-in for the Unity engine (UnityEngine): Resources, loading the project's text files and views from ResourcesRoot; art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class TextAsset : Object {
		public string text { get; internal set; }
		public override string ToString() { return text; }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get { return true; } }
	}

	public static class Resources {
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A view gives its template (inactive, outside the scene), a text file a TextAsset; an art type that has no file
		// gives a blank placeholder of that type; otherwise null.
		public static Object Load(string path, Type systemTypeInstance) {
			Type type = systemTypeInstance;
			string file = Locate(path, type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type));
			if (file != null) {
				if (!cache.TryGetValue(file, out Object asset)) {
					if (file.EndsWith(".view", StringComparison.OrdinalIgnoreCase)) asset = ViewReader.Read(file);
					else asset = new TextAsset { text = File.ReadAllText(file) };
					asset.name = Path.GetFileNameWithoutExtension(file);
					cache[file] = asset;
				}
				if (type.IsInstanceOfType(asset)) return asset;
				if (asset is GameObject template && typeof(Component).IsAssignableFrom(type)) return template.GetComponent(type);
			}
			if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || !typeof(Object).IsAssignableFrom(type)) return null;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, false).AddComponent(type);
			Object placeholder = (Object)Activator.CreateInstance(type);
			placeholder.name = name;
			return placeholder;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		// Folder and file names match without regard to case; a view is preferred when an object is wanted.
		static string Locate(string path, bool preferView) {
			string dir = EngineHost.ResourcesRoot;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				if (!Directory.Exists(dir)) return null;
				string next = null;
				foreach (string d in Directory.GetDirectories(dir))
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return null;
				dir = next;
			}
			if (!Directory.Exists(dir)) return null;
			string found = null;
			foreach (string f in Directory.GetFiles(dir)) {
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)) continue;
				bool view = f.EndsWith(".view", StringComparison.OrdinalIgnoreCase);
				if (found == null || view == preferView) found = f;
			}
			return found;
		}
	}
}
