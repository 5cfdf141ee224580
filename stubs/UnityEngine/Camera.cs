// Stand-in for the Unity engine (UnityEngine): Camera holding its values; its rays point at the object the host's finger is on. Renders nothing.
namespace UnityEngine {
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public float aspect = (float)Screen.width / Screen.height;

		// The first active, enabled camera tagged MainCamera.
		public static Camera main {
			get {
				foreach (GameObject go in EngineHost.live) {
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position) { return new Ray { camera = gameObject, target = EngineHost.FingerOn }; }
	}
}
