// Stand-in for the native side of the engine Wii layer's WiiPerf (not the real engine): plain figures.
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
		public static void WriteMemoryAllocationInfo() { }
	}
}
