/*
 * Gives read-only static access to console settings: each getter is a native call that returns one
 * of the nested enums, and nothing is cached on the managed side.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine
{
	public class WiiConsoleSettings
	{
		/// <summary>
		/// None of these enums set explicit values, so members count up from 0 in declared order;
		/// for example, Language.Korean is 9 and SoundMode.Surround is 2.
		/// </summary>
		public enum AspectRatio
		{
			Apect4x3,
			Apect16x9,
		}

		public enum EuRgb60
		{
			Off,
			On,
		}

		public enum Language
		{
			Japanese,
			English,
			German,
			French,
			Spanish,
			Italian,
			Dutch,
			SimplefiedChinese,
			TraditionalChinese,
			Korean,
		}

		public enum ProgressiveMode
		{
			Off,
			On,
		}

		public enum SoundMode
		{
			Mono,
			Stereo,
			Surround,
		}

		public static extern AspectRatio aspectRatio {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern EuRgb60 euRgb60Mode {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern Language language {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern ProgressiveMode progressiveMode {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern SoundMode soundMode {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}
	}
}
