// Stand-in for the Unity engine (UnityEngine): WWW; there is no network, so a request is done at once with an error. Renders/plays nothing.
namespace UnityEngine {
	public class WWW {
		public WWW(string url) { }
		public bool isDone { get { return true; } }
		public string error { get { return "no network"; } }
		public Texture2D texture { get { return null; } }
	}
}
