// Stand-in for the engine's Application, Time, Debug and Resources (not the real engine).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXWebPlayer, WindowsWebPlayer, WiiPlayer }

	public sealed class Application
	{
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WiiPlayer; } }
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { World.sLoads.Add(new KeyValuePair<string, int>(name, 0)); }
		public static void LoadLevelAdditive(string name) { World.sLoads.Add(new KeyValuePair<string, int>(name, 1)); }
		// the console's restart: everything goes and the first level is built again
		public static void Execute(string args) { World.sLoads.Add(new KeyValuePair<string, int>(null, 2)); }
		public static void UnloadLevelAssets(string name, bool all) { }
		public static void EnableLoadingScreen(int mode) { }
		public static void GarbageCollectUnusedAssets() { }
	}

	// one frame is 1/60 s of game time, scaled by timeScale; the real time follows the frames too
	public sealed class Time
	{
		internal static int sFrame;
		internal static double sTime, sLevel;
		internal static float sDelta = 1f / 60f;
		internal static bool sInFixed;

		public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return (float)sTime; } }
		public static float timeSinceLevelLoad { get { return (float)(sTime - sLevel); } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return sFrame; } }
		public static float realtimeSinceStartup { get { return sFrame / 60f; } }
	}

	public sealed class Debug
	{
		public static void Log(object message) { EngineHost.WriteLog(Text(message)); }
		public static void LogWarning(object message) { EngineHost.WriteLog("Warning: " + Text(message)); }
		public static void LogError(object message) { EngineHost.WriteLog("Error: " + Text(message)); }
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public class YieldInstruction { }

	// files under EngineHost.ResourcesFolder (text, blank textures and clips)
	public sealed class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(EngineHost.ResourcesFolder, Path.GetDirectoryName(path)), name = Path.GetFileName(path);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, name + ".*"))
				{
					Object o = FileAsset(f, name);
					if (o != null)
						return o;
				}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		// a file as the asset of that name its extension makes it: a TextAsset, a blank texture or a blank clip (else null)
		internal static Object FileAsset(string file, string name)
		{
			Object asset = null;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".txt": case ".xml": case ".bytes": case ".csv":
					return new TextAsset(name, File.ReadAllBytes(file));
				case ".png": case ".jpg": case ".tga": case ".psd":
					asset = new Texture2D(1, 1);
					break;
				case ".wav": case ".ogg": case ".mp3": case ".aif":
					asset = new AudioClip();
					break;
			}
			if (asset != null)
				asset.name = name;
			return asset;
		}
	}
}
