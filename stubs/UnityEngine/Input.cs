// Stand-in for the Unity engine (UnityEngine): keys of the device stand-in (the back key, pressed by the host).
namespace UnityEngine {
	public enum KeyCode { Escape = 27 }

	public static class Input {
		internal static bool back;
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && back; }
	}
}
