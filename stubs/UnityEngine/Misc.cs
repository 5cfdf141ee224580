// Stand-in for the Unity engine (UnityEngine): screen, system info, enums and attributes. Renders/plays nothing.
using System;

namespace UnityEngine {
	public static class Screen {
		/// <summary>
		/// Fixed at 720 by 1280 in this stub; Unity reports the real screen's size.
		/// </summary>
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
	}

	public static class SystemInfo {
		public static string operatingSystem { get { return "Android OS (stand-in device)"; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11 }
	public enum TextAlignment { Center = 1 }
	public enum TextAnchor { MiddleCenter = 4 }
	public enum FontStyle { Normal, Bold }
	public enum TextureFormat { RGBA32 = 4 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags] public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
