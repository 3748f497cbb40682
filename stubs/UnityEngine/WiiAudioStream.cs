// Stand-in for the engine's Wii streamed audio (not the real engine): keeps its state and sounds nothing.
namespace UnityEngine
{
	public sealed class WiiAudioStream
	{
		public WiiAudioStream(string name, int priority, float volume)
		{
			this.volume = volume;
			playing = active = true;
		}

		public bool playing { get; private set; }
		public bool active { get; private set; }
		public bool paused { get; set; }
		public bool looped { get; set; }
		public float volume { get; set; }
		public uint position { get { return 0; } }
		public uint length { get { return 0; } }

		public void Stop() { playing = active = false; }
	}
}
