// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): CanvasScaler and RectTransform, holding sizes only. Renders/plays nothing.
namespace UnityEngine {
	// Kept as a plain component beside the object's Transform: callers use only sizeDelta and gameObject.
	public class RectTransform : Component {
		public Vector2 sizeDelta { get; set; }
	}
}

namespace UnityEngine.UI {
	public class CanvasScaler : Behaviour {
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}
}
