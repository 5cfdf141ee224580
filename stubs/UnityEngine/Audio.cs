// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource; a source keeps its state and "plays" for the clip's length in real time. Renders/plays nothing.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; set; }
	}

	public class AudioSource : Behaviour {
		bool playing;
		float started;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying { get { return playing && clip != null && (loop || Time.realtimeSinceStartup - started < clip.length); } }
		public void Play() { playing = true; started = Time.realtimeSinceStartup; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}
}
