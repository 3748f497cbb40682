/*
 * Static native hooks for performance and memory reporting: load figures as floats, memory counts
 * as uints for two heaps, audio voice counts and garbage collector heap sizes. There are also
 * switches for on-screen bars and for logging. Every member is an InternalCall, so the managed
 * class keeps no state and does no conversion.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine
{
	public class WiiPerf
	{
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void TargetFramerateRatio(int ratio);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void Enable (bool enable);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void DisplayBars (bool display);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void DisplayMemoryBars (bool display);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern float ProcessorLoad();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern float GpuLoad();

		/// <summary>
		/// The Memory1 and Memory2 figures come from four separate native calls returning uint, and
		/// no managed method combines them.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern uint Memory1Allocated();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern uint Memory2Allocated();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern uint Memory1Total();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern uint Memory2Total();

		/// <summary>
		/// heap is a plain uint, not the AlignedBuffer.Memory enum, so no type check ties it to a
		/// named region.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern uint GetLargestFreeBlock (uint heap);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void WriteMemoryAllocationInfo();

		public static extern uint allocatedAudioVoices {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern uint maxAudioVoices {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Both counts are ints passed through with no managed check for zero or negative values.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void ProfileMainLoop(int reportCount, int averageFrames);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public static extern void WriteMonoStatistics();

		/// <summary>
		/// An int rather than a bool, read and written natively.
		/// </summary>
		public static extern int dumpGCAllocationStacktrace {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// gcHeapSize and gcHeapUsedSize are separate native reads, so the two figures come from
		/// two distinct calls.
		/// </summary>
		public static extern uint gcHeapSize {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern uint gcHeapUsedSize {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern bool logObjectLifetime {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			set;
		}
	}
}
