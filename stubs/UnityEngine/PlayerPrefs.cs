// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in PlayerPrefs.txt in Application.persistentDataPath. Renders/plays nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class PlayerPrefs {
		// One line a key: type letter (i, f, s), tab, key, tab, value; tab, newline and backslash escaped.
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static string FilePath { get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Load() {
			prefs.Clear();
			string path = FilePath;
			if (path == null || !File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
				string[] p = line.Split('\t');
				if (p.Length != 3)
					continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				if (p[0] == "i")
					prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[0] == "f")
					prefs[key] = float.Parse(v, CultureInfo.InvariantCulture);
				else
					prefs[key] = v;
			}
		}

		/// <summary>
		/// Only this call writes the file, and it does nothing when persistentDataPath is empty;
		/// Unity also saves PlayerPrefs by itself when the application quits.
		/// </summary>
		public static void Save() {
			string path = FilePath;
			if (path == null)
				return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in prefs) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				} else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		/// <summary>
		/// This stub has no GetFloat, so a value set with SetFloat can be saved and loaded but
		/// never read back.
		/// </summary>
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static string GetString(string key, string defaultValue) { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
	}
}
