// Stand-in for the engine's audio types (not the real engine): they keep their state and sound nothing; every clip is
// blank, so one played once has played its length by the next frame.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, time;
		public bool loop, playOnAwake = true;

		// from Play (of a clip) until Stop or Pause, or until a clip played once has ended
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}
}
