// Stand-in for the native side of 003's WiiPerf (not the real engine): plain figures.
namespace UnityEngine
{
	static class WiiPerfNative
	{
		public static uint Memory1Allocated() { return 0x800000; }
		public static uint Memory2Allocated() { return 0x1000000; }
		public static uint Memory1Total() { return 0x1800000; }
		public static uint Memory2Total() { return 0x4000000; }
		internal static uint[] mFree = new uint[3];
		public static uint GetLargestFreeBlock(uint heap) { return mFree[heap]; }
		// the console's memory report, into the log
		public static void WriteMemoryAllocationInfo()
		{
			EngineHost.WriteLog("MEM1 allocated " + Memory1Allocated() + " of " + Memory1Total() + ", MEM2 allocated " + Memory2Allocated() + " of " + Memory2Total());
		}
	}
}
