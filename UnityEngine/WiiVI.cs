/*
 * Gives static native access to video output: read-only tvFormat and scanMode getters that return
 * the nested enums, plus calls for the trap filter and screen dimming.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine
{
	public class WiiVI
	{
		public enum ScanMode
		{
			Interlace,
			NonInterlace,
			Progressive,
		}

		/// <summary>
		/// Default is 0, TenMinutes 1 and FifteenMinutes 2; SetTimeToDimming both takes and returns
		/// this type.
		/// </summary>
		public enum TimeToDim
		{
			Default,
			TenMinutes,
			FifteenMinutes,
		}

		/// <summary>
		/// Members are numbered 0 to 5 in declared order, so EURGB60 is 5.
		/// </summary>
		public enum TvFormat
		{
			NTSC,
			PAL,
			MPAL,
			DEBUG,
			DEBUG_PAL,
			EURGB60,
		}

		public static extern TvFormat tvFormat {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern ScanMode scanMode {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void SetTrapFilter (bool enable);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void EnableDimming (bool enable);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void ResetDimmingCount();

		/// <summary>
		/// ResetDimmingCount and GetDimmingCount are separate native calls that share no managed
		/// state.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern int GetDimmingCount();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern TimeToDim SetTimeToDimming (TimeToDim timeToDim);
	}
}
