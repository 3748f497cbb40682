// Stand-in for the engine's Application, Debug and asset types (not the real engine).
using System;

namespace UnityEngine
{
	public sealed class Application
	{
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get; internal set; } = "";
	}

	public sealed class Debug
	{
		public static void Log(object message) { EngineHost.WriteLog(message == null ? "Null" : message.ToString()); }
	}

	public class YieldInstruction { }

}
