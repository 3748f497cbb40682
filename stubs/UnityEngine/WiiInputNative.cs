// Stand-in for the native side of the engine Wii layer's WiiInput (not the real engine): the remotes and the board that the host sets.
using System;

namespace UnityEngine
{
	static class WiiInputNative
	{
		// what the scripts read this frame; the host's held buttons are latched into it at the frame start
		internal static WiiRemote[] mRemotes = new WiiRemote[4];
		internal static int[] mHeld = new int[4], mBattery = new int[4];
		// the board's own readings (null: no board) and the readings at the last zeroing
		internal static double[] mBoard, mZero = new double[4];
		internal static int mMouseController;

		public static WiiRemote GetControllerState(uint index) { return mRemotes[index]; }

		public static WiiErrorStatus Probe(uint chan, out WiiDevType type)
		{
			type = mRemotes[chan].deviceType;
			return mRemotes[chan].error;
		}

		public static WiiBalanceBoard GetWiiBalanceBoardState()
		{
			WiiBalanceBoard board = new WiiBalanceBoard();
			board.mWeights = new double[4];
			board.error = mBoard == null ? WiiErrorStatus.NODEVICE_ERR : WiiErrorStatus.NO_ERROR;
			for (int i = 0; i < 4 && mBoard != null; i++)
			{
				board.mWeights[i] = mBoard[i] - mZero[i];
				board.tgcWeight += board.mWeights[i];
			}
			return board;
		}

		public static void SetBalanceBoardZeroValues()
		{
			if (mBoard != null)
				Array.Copy(mBoard, mZero, 4);
		}

		public static bool get_balanceBoardCalibrating() { return false; }
		public static void set_allowWiiBalanceBoard(bool value) { }
		public static int get_mouseController() { return mMouseController; }
		public static void set_mouseController(int value) { mMouseController = value; }
		public static void SetMouseButtonMapping(int mouseButton, WiiButton wiiButton) { }

		public static bool IsPadInfoReady(uint chan) { return true; }
		public static WiiErrorStatus RequestPadInfo(uint chan) { return mRemotes[chan].error; }

		public static WiiPadInfo GetPadInfo(uint chan)
		{
			WiiPadInfo info = new WiiPadInfo();
			info.asyncResult = mRemotes[chan].error;
			info.batteryLevel = mBattery[chan];
			info.lowBattery = mBattery[chan] <= 1;
			return info;
		}

		// forgets this frame's button edges, as the engine's input reset does
		public static void Reset()
		{
			for (int i = 0; i < 4; i++)
				mRemotes[i].mPrevButtons = mRemotes[i].mButtons;
		}

		public static void Disconnect(uint chan)
		{
			mRemotes[chan] = new WiiRemote { deviceType = WiiDevType.NONE, error = WiiErrorStatus.NODEVICE_ERR };
			mHeld[chan] = 0;
		}

		// the remotes' motors and speakers do nothing
		public static void PlayRumbleMotor(int chan, byte[] data, int bits) { }
		public static void StopRumbleMotorPlayback(int chan) { }
		public static void PlayRemoteAudio(int chan, AudioClip audioClip, int priority) { }
		public static void StopRemoteAudio(int chan) { }
	}
}
