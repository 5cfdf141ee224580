// The host: does the engine's and the device's part of a run (scenes, frames, finger, back key, network) and prints what a person would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Host {
	TextWriter output;
	string dataDir;
	public bool Finished;

	public Host(string dataDir, TextWriter output) {
		EngineHost.Reset();
		this.dataDir = dataDir;
		this.output = output;
	}

	public static void Run(TextReader commands, TextWriter output, string dataDir) {
		Host host = new Host(dataDir, output);
		host.Start();
		string line;
		while (!host.Finished && (line = commands.ReadLine()) != null) {
			host.Run(line);
		}
		if (!host.Finished) {
			host.Run("quit");
		}
	}

	// Loads "Loading" as the device does at launch and runs until the main scene's screens are up.
	public void Start() {
		EngineHost.SetDataPath(Path.GetFullPath(dataDir));
		Scenes.Register();
		EngineHost.LoadScene("Loading");
		for (int i = 0; i < 300 && (TopScreen == string.Empty || GameObject.Find("loadingScreen") != null); i++) {
			EngineHost.RunFrame();
		}
		EngineHost.RunSeconds(1f);
		output.WriteLine("top: " + TopScreen);
	}

	public string TopScreen {
		get { return PopupManager.sInstance != null ? PopupManager.sInstance.getItemOnStack() : string.Empty; }
	}

	static GameObject TopObject() {
		return PopupManager.sInstance != null ? PopupManager.sInstance.getTopScreen() : null;
	}

	public void Run(string command) {
		string[] a = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) {
			return;
		}
		try {
			switch (a[0]) {
			case "tap":
				Finger(a[1], pos => Gesture.RaiseTap(pos));
				break;
			case "drag":
				Vector2 delta = new Vector2(Number(a[2]), Number(a[3]));
				Finger(a[1], pos => Gesture.RaiseDrag(pos, delta));
				break;
			case "back":
				EngineHost.PressBack();
				for (int i = 0; i < 5; i++) {
					EngineHost.RunFrame();
				}
				break;
			case "wait":
				EngineHost.RunSeconds(Number(a[1]));
				break;
			case "offline":
				EngineHost.InternetReachable = false;
				break;
			case "online":
				EngineHost.InternetReachable = true;
				break;
			case "pause":
				EngineHost.ApplicationPause(true);
				break;
			case "resume":
				EngineHost.ApplicationPause(false);
				break;
			case "show":
				Show();
				break;
			case "quit":
				EngineHost.Quit();
				Finished = true;
				break;
			default:
				output.WriteLine("error: unknown command " + a[0]);
				break;
			}
		} catch (Exception e) {
			output.WriteLine("error: " + command + ": " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
		}
		if (EngineHost.QuitRequested && !Finished) {
			output.WriteLine("the game quit");
			EngineHost.Quit();
			Finished = true;
		}
		output.WriteLine("top: " + TopScreen);
	}

	static float Number(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// The finger goes on NAME, the input library raises its events, and half a second of frames lets the tap effect and handler run.
	void Finger(string name, Action<Vector2> raise) {
		GameObject go = Find(name);
		if (go == null) {
			output.WriteLine("error: no active object " + name);
			return;
		}
		EngineHost.FingerOn = go;
		raise(new Vector2(go.transform.position.x, go.transform.position.y));
		EngineHost.RunSeconds(0.5f);
		EngineHost.RunFrame();
		EngineHost.FingerOn = null;
	}

	// The topmost screen's first match, else the match in the newest root object (drawn in front).
	static GameObject Find(string name) {
		GameObject top = TopObject();
		GameObject found = top != null ? FindUnder(top.transform, name) : null;
		List<GameObject> roots = EngineHost.RootObjects();
		for (int i = roots.Count - 1; i >= 0 && found == null; i--) {
			found = FindUnder(roots[i].transform, name);
		}
		return found;
	}

	static GameObject FindUnder(Transform t, string name) {
		if (!t.gameObject.activeInHierarchy) {
			return null;
		}
		if (Ends(t, name)) {
			return t.gameObject;
		}
		for (int i = 0; i < t.childCount; i++) {
			GameObject found = FindUnder(t.GetChild(i), name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	// NAME, or a path as show prints it (Container_3/btnPower), matched against the end of the object's path.
	static bool Ends(Transform t, string path) {
		int cut = path.LastIndexOf('/');
		if (t == null || t.name != path.Substring(cut + 1)) {
			return false;
		}
		return cut < 0 || Ends(t.parent, path.Substring(0, cut));
	}

	// Active root objects, the screen stack, then what is visible: the top screen and the objects that are not screens under it (covered screens by their buttons).
	void Show() {
		List<GameObject> roots = EngineHost.RootObjects().FindAll(r => r.activeInHierarchy);
		output.WriteLine("objects: " + string.Join(", ", roots.ConvertAll(r => r.name)));
		List<GameObject> screens = new List<GameObject>(PopupManager.sScreenFlowStack).FindAll(s => s != null);
		screens.Reverse();
		output.WriteLine("screens: " + string.Join(" > ", screens.ConvertAll(s => s.name)));
		GameObject top = TopObject();
		foreach (GameObject root in roots) {
			List<string> lines = new List<string>();
			Texts(root.transform, string.Empty, lines);
			if (root != top && screens.Contains(root)) {
				lines = lines.FindAll(l => l.StartsWith("  button ")).ConvertAll(l => l.Substring(l.LastIndexOf('/') + 1).Replace("  button ", ""));
				output.WriteLine("[" + root.name + "] behind, buttons: " + string.Join(", ", lines));
			} else if (lines.Count > 0) {
				output.WriteLine("[" + root.name + "]");
				lines.ForEach(output.WriteLine);
			}
		}
	}

	static void Texts(Transform t, string path, List<string> lines) {
		for (int i = 0; i < t.childCount; i++) {
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) {
				continue;
			}
			string p = path + c.name;
			string text = null;
			Renderer r = c.GetComponent<Renderer>();
			if (r == null || r.enabled) {
				if (c.GetComponent<TextMesh>() != null) {
					text = c.GetComponent<TextMesh>().text;
				} else if (c.GetComponent<EasyFontTextMesh>() != null) {
					text = c.GetComponent<EasyFontTextMesh>().Text;
				}
			}
			tk2dSprite sprite = c.GetComponent<tk2dSprite>();
			if (sprite != null && sprite.spriteName != string.Empty && (r == null || r.enabled)) {
				text = "<" + sprite.spriteName + ">";
			}
			bool button = c.GetComponent<Collider>() != null && c.GetComponent<Collider>().enabled;
			if (button || !string.IsNullOrEmpty(text)) {
				lines.Add("  " + (button ? "button " : "") + p + (string.IsNullOrEmpty(text) ? "" : ": \"" + text.Replace("\n", " ") + "\""));
			}
			Texts(c, p + "/", lines);
		}
	}
}
