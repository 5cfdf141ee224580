// Stand-in for the Unity engine (UnityEngine): Application, answering from the host's settings (scenes, data folder, network, URLs, quit).
using System.IO;

namespace UnityEngine {
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

	public static class Application {
		public static string persistentDataPath { get; internal set; } = Directory.GetCurrentDirectory();
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability {
			get { return EngineHost.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static void LoadLevel(string name) { EngineHost.LoadScene(name); }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { EngineHost.QuitRequested = true; }
	}
}
