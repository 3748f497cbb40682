// The host's handle on the stand-in engine's Wii layer (not the real engine): the remotes, the board, the NAND and disc
// folders and the objects of the bundles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// the folders on this machine that hold the console's NAND and the disc (settings: Reset keeps them)
		public static string NandFolder = "nand", DvdFolder = "Assets/DVD";
		// objects the host built for a bundle (prefabs built in code), by bundle path without the leading '/'
		internal static Dictionary<string, List<Object>> mBundleAssets = new Dictionary<string, List<Object>>();
		// each remote's and each Nunchuk's acceleration at the frame before
		static Vector3[] mLastAcceleration = new Vector3[8];

		// the remote of each channel as the scripts read it: set its fields (acceleration, position, verticalOrientation,
		// nunchuk, deviceType, error...) here; the buttons go through PressWii/ReleaseWii/SetRemote, and the
		// acceleration speeds are worked out at each frame start
		public static WiiRemote[] WiiRemotes { get { return WiiInputNative.mRemotes; } }

		// what WiiPerf reports as the largest free block of MEM1 (heap 1) or MEM2 (heap 2)
		public static void SetLargestFreeBlock(uint heap, uint bytes) { WiiPerfNative.mFree[heap] = bytes; }

		// remote 0 connected, the others absent, no board, batteries full, plenty of memory, PlayerPrefs empty, no
		// bundle objects
		static partial void ResetWii()
		{
			for (int i = 0; i < 4; i++)
			{
				DisconnectRemote(i);
				WiiInputNative.mBattery[i] = 4;
			}
			Array.Clear(mLastAcceleration, 0, 8);
			ConnectRemote(0, WiiDevType.CORE);
			WiiInputNative.mBoard = null;
			SetLargestFreeBlock(1, 0x1000000);
			SetLargestFreeBlock(2, 0x3000000);
			WiiInputNative.mZero = new double[4];
			WiiInputNative.mMouseController = 0;
			PlayerPrefs.mValues.Clear();
			mBundleAssets.Clear();
		}

		// latches the buttons the host holds, so GetButtonDown/Up are true during the one frame after a change
		static partial void NewFrameWii()
		{
			for (int i = 0; i < 4; i++)
			{
				ref WiiRemote r = ref WiiInputNative.mRemotes[i];
				r.mPrevButtons = r.mButtons;
				r.mButtons = WiiInputNative.mHeld[i];
				r.accelerationSpeed = (r.acceleration - mLastAcceleration[i]).magnitude;
				r.nunchuk.accelerationSpeed = (r.nunchuk.acceleration - mLastAcceleration[i + 4]).magnitude;
				mLastAcceleration[i] = r.acceleration;
				mLastAcceleration[i + 4] = r.nunchuk.acceleration;
			}
		}

		// sets the buttons held and the acceleration of remote chan
		public static void SetRemote(int chan, Vector3 acceleration, params WiiButton[] held)
		{
			WiiInputNative.mHeld[chan] = 0;
			foreach (WiiButton b in held)
				PressWii(chan, b);
			WiiInputNative.mRemotes[chan].acceleration = acceleration;
		}

		public static void PressWii(int chan, WiiButton button) { WiiInputNative.mHeld[chan] |= 1 << (int)button; }
		public static void ReleaseWii(int chan, WiiButton button) { WiiInputNative.mHeld[chan] &= ~(1 << (int)button); }

		// a remote (CORE, or NUNCHUK with a Nunchuk...) on channel chan
		public static void ConnectRemote(int chan, WiiDevType type)
		{
			WiiInputNative.mRemotes[chan].deviceType = type;
			WiiInputNative.mRemotes[chan].error = WiiErrorStatus.NO_ERROR;
		}

		public static void DisconnectRemote(int chan) { WiiInputNative.Disconnect((uint)chan); }
		public static void SetBattery(int chan, int level) { WiiInputNative.mBattery[chan] = level; }

		// the weights on the board's sensors (the board joins on channel 3); the scripts read them less the zero values
		public static void SetBoard(double topRight, double bottomRight, double topLeft, double bottomLeft)
		{
			WiiInputNative.mBoard = new double[] { topRight, bottomRight, topLeft, bottomLeft };
			ConnectRemote(3, WiiDevType.BALANCE);
		}

		// an object that LoadAssetBundle(bundlePath).Load(name) gives
		public static void AddBundleAsset(string bundlePath, string name, Object asset)
		{
			string key = bundlePath.TrimStart('/');
			if (!mBundleAssets.ContainsKey(key))
				mBundleAssets[key] = new List<Object>();
			asset.name = name;
			mBundleAssets[key].Add(asset);
		}
	}
}
