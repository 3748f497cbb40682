/*
 * Gives static native access to system button state and reset information, plus calls that leave
 * or restart the running program; nothing is stored in managed code.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine
{
	public class WiiOS
	{
		/// <summary>
		/// Values start at 1 rather than 0, so default(Setting) is 0, which names no member;
		/// ReturnToSettings passes on whatever value it gets.
		/// </summary>
		public enum Setting
		{
			Calendar = 1,
			Display = 2,
			Sound = 3,
			Parental = 4,
			Internet = 5,
			WC24 = 6,
			Update = 7,
		}

		public static extern bool resetButtonState {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern bool powerButtonState {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern uint resetCode {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern bool restarted {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void ReturnToMenu();

		/// <summary>
		/// Takes a uint code; resetCode is a separate uint getter, and no managed code links it to
		/// this call.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void Restart (uint code);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void RebootSystem();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void ShutdownSystem();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void ReturnToDataManager();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void ReturnToSettings (Setting setting);
	}
}
