// Stand-in for the engine's NAND and DVD file types (not the real engine).
using System;

namespace UnityEngine
{
	public sealed class Error { }
	public enum Access { READ, WRITE, READ_WRITE }
	public enum SeekMode { BEGIN, CURRENT, END }

	public sealed class WaitAsyncOperationFinish : YieldInstruction
	{
		public WaitAsyncOperationFinish(IntPtr operation) { }
	}
}
