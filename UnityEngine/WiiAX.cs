/*
 * Exposes one static float, masterVolume, whose get and set both go straight to native code with
 * no managed range check.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine
{
	public class WiiAX
	{
		public static extern float masterVolume {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			set;
		}
	}
}
