/*
 * Static entry points into native input handling for controllers, the balance board, the pointer,
 * rumble and speaker audio; every member is an InternalCall, and no managed state is kept. Most
 * per-controller calls take a uint chan, while ControlMotor and the rumble and remote audio calls
 * take an int chan, so a loop using one counter type must cast for the other group. Some features
 * come as request and query pairs, such as RequestPadInfo, IsPadInfoReady and GetPadInfo, and no
 * managed code ties their order together.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine
{
	public class WiiInput
	{
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void Reset();

		/// <summary>
		/// The four Set*Param calls share one shape, a channel, a play_radius and a sensitivity,
		/// all passed to native code unchecked.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetPosParam (uint chan, float play_radius, float sensitivity);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetHoriParam (uint chan, float play_radius, float sensitivity);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetDistParam (uint chan, float play_radius, float sensitivity);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetAccParam (uint chan, float play_radius, float sensitivity);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetBtnRepeat (uint chan, float delay_sec, float pulse_sec);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetObjInterval (float interval);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetSensorHeight (uint chan, float level);

		/// <summary>
		/// Returns an int status from native code, which is not interpreted here.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern int CalibrateDPD (uint chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void EnableDPD (uint chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void DisableDPD (uint chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void EnableAimingMode (uint chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void DisableAimingMode (uint chan);

		/// <summary>
		/// Both bounds are bytes, so each lies between 0 and 255; min is not checked against max
		/// here.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetFSStickClamp (byte min, byte max);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void EnableStickCrossClamp();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void DisableStickCrossClamp();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern SensorBarPosition GetSensorBarPosition();

		/// <summary>
		/// Three separate native calls; nothing in managed code makes RequestPadInfo run before
		/// IsPadInfoReady or GetPadInfo.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern bool IsPadInfoReady(uint chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern WiiErrorStatus RequestPadInfo (uint chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern WiiPadInfo GetPadInfo (uint chan);

		/// <summary>
		/// This method and the rumble and remote audio methods below take an int chan, not the uint
		/// used by the calls above.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void ControlMotor(int chan, bool enabled);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern bool IsMotorEnabled();

		/// <summary>
		/// bits is a separate argument, not derived from data.Length; a 2-byte array spans 16 bits,
		/// but no managed check compares the two.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void PlayRumbleMotor (int chan, byte[] data, int bits);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void StopRumbleMotorPlayback (int chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern bool IsRumbleMotorPlaybackPlaying (int chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void PlayRemoteAudio (int chan, AudioClip audioClip, int priority);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void StopRemoteAudio (int chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern bool IsRemoteAudioPlaying (int chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetRemoteAudioVolume (int chan, float volume);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern float GetRemoteAudioVolume (int chan);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetMouseSensitivity (Vector2 sensitivity);

		/// <summary>
		/// Native get and set of an int, with no managed range check.
		/// </summary>
		public static extern int mouseController {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			set;
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetMouseButtonMapping (int mouseButton, WiiButton wiiButton);

		/// <summary>
		/// Values run from Disabled at 0 to Disabling at 4, in declared order.
		/// </summary>
		public enum Status
		{
			Disabled,
			Enabling,
			Enabled,
			Setup,
			Disabling,
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void Disconnect (uint index);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern WiiInput.Status GetStatus();

		/// <summary>
		/// The device type comes back through the out parameter, while the return value is a
		/// separate error status.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern WiiErrorStatus Probe (uint chan, out WiiDevType type);

		/// <summary>
		/// Native flag with get and set; the balance board members below are further native calls,
		/// and no managed code links them to this flag.
		/// </summary>
		public static extern bool allowWiiBalanceBoard {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			set;
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetBalanceBoardZeroValues();

		public static extern bool balanceBoardCalibrating {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern WiiBalanceBoard GetWiiBalanceBoardState();

		/// <summary>
		/// Takes a uint index, the same parameter type that Disconnect uses.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern WiiRemote GetControllerState(uint index);
	}
}
