// The host's handle on the stand-in engine (not the real engine): what the start and the tests use to drive it.
using System;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// receives each line that the game logs
		public static Action<string> LogHandler;

		internal static void WriteLog(string line)
		{
			if (LogHandler != null)
				LogHandler(line);
		}

		// sets the buttons held and the acceleration of remote chan; the buttons of the frame before give the edges
		public static void SetRemote(int chan, Vector3 acceleration, params WiiButton[] held)
		{
			WiiRemote remote = WiiInputNative.mRemotes[chan];
			remote.mPrevButtons = remote.mButtons;
			remote.mButtons = 0;
			foreach (WiiButton b in held)
				remote.mButtons |= 1 << (int)b;
			remote.acceleration = acceleration;
			WiiInputNative.mRemotes[chan] = remote;
		}
	}
}
