// Stand-in for the engine's audio types (not the real engine): they keep their state and sound nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, time;
		public bool loop;

		// from Play until Stop or Pause: no time passes for a sound
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}
}
