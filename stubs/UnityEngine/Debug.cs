// Stand-in for the Unity engine (UnityEngine): Debug, printing log lines to standard error. Renders/plays nothing.
using System;

namespace UnityEngine {
	public static class Debug {
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}
}
