// Stand-in for the engine's Wii movie player (not the real engine): a movie has no file, so it ends as soon as it plays.
namespace UnityEngine
{
	public sealed class WiiMoviePlayer
	{
		public static void Prepare(string path, bool loop, int flags) { EngineHost.WriteLog("WiiMoviePlayer: " + path + " (no file: it ends at once)"); }
		public static void Play(int x, int y, int width, int height) { }
		public static void Stop() { }
		public static bool IsPlaying() { return false; }
	}
}
