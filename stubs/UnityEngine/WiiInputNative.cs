// Stand-in for the native side of 003's WiiInput (not the real engine): the remotes and the board that the host sets.
using System;

namespace UnityEngine
{
	static class WiiInputNative
	{
		internal static WiiRemote[] mRemotes = new WiiRemote[4];
		static int mMouseController;

		public static WiiRemote GetControllerState(uint index) { return mRemotes[index]; }
		public static int get_mouseController() { return mMouseController; }
		public static void set_mouseController(int value) { mMouseController = value; }
	}
}
