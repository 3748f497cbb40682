// Stand-in for the native side of 003's WiiInput (not the real engine): the remotes and the board that the host sets.
using System;

namespace UnityEngine
{
	static class WiiInputNative
	{
		// what the scripts read this frame; the host's held buttons are latched into it at the frame start
		internal static WiiRemote[] mRemotes = new WiiRemote[4];
		internal static int[] mHeld = new int[4], mBattery = new int[4];
		// frames left of each remote's motor pattern (one bit a frame)
		internal static int[] mRumble = new int[4];
		internal static bool[] mAudio = new bool[4];
		internal static float[] mAudioVolume = new float[4];
		internal static WiiButton[] mMouseButtons = new WiiButton[2];
		// the board's own readings (null: no board) and the readings at the last zeroing
		internal static double[] mBoard, mZero = new double[4];
		internal static int mMouseController;
		internal static bool mAllowBoard;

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
		public static bool get_allowWiiBalanceBoard() { return mAllowBoard; }
		public static void set_allowWiiBalanceBoard(bool value) { mAllowBoard = value; }
		public static int get_mouseController() { return mMouseController; }
		public static void set_mouseController(int value) { mMouseController = value; }
		public static void SetMouseButtonMapping(int mouseButton, WiiButton wiiButton) { mMouseButtons[mouseButton] = wiiButton; }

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
			mRemotes[chan] = new WiiRemote { error = WiiErrorStatus.NODEVICE_ERR };
			mHeld[chan] = 0;
		}

		public static void ControlMotor(int chan, bool enabled) { }
		public static void PlayRumbleMotor(int chan, byte[] data, int bits) { mRumble[chan] = bits; }
		public static void StopRumbleMotorPlayback(int chan) { mRumble[chan] = 0; }
		public static bool IsRumbleMotorPlaybackPlaying(int chan) { return mRumble[chan] > 0; }
		public static void PlayRemoteAudio(int chan, AudioClip audioClip, int priority) { mAudio[chan] = true; }
		public static void StopRemoteAudio(int chan) { mAudio[chan] = false; }
		public static bool IsRemoteAudioPlaying(int chan) { return mAudio[chan]; }
		public static void SetRemoteAudioVolume(int chan, float volume) { mAudioVolume[chan] = volume; }
	}
}
