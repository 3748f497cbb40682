// Stand-in for the engine's NAND file types that the engine Wii layer's NVFile uses (not the real engine).
using System;

namespace UnityEngine
{
	// the result of a NAND operation
	public enum Error { OK, NOEXISTS, EXISTS, ACCESS, INVALID }
	public enum Access { READ, WRITE }
	public enum SeekMode { }

	// NAND operations complete at once, so this is already finished: the coroutine goes on at the next frame
	public sealed class WaitAsyncOperationFinish : YieldInstruction
	{
		public WaitAsyncOperationFinish(IntPtr operation) { }
	}
}
