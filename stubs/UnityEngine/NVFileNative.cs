// Stand-in for the native side of the engine Wii layer's AlignedBuffer and NVFile (not the real engine): buffers are managed
// arrays, the NAND is the folder EngineHost.NandFolder, and every operation completes at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class AlignedBufferNative
	{
		static Dictionary<IntPtr, byte[]> mBuffers = new Dictionary<IntPtr, byte[]>();
		static long mNext;

		internal static byte[] Get(IntPtr ptr)
		{
			lock (mBuffers)
				return mBuffers[ptr];
		}

		public static IntPtr AllocBuffer(AlignedBuffer self, int size, AlignedBuffer.Memory mem, int alignmem)
		{
			lock (mBuffers)
			{
				IntPtr ptr = new IntPtr(++mNext * 32);
				mBuffers[ptr] = new byte[size];
				return ptr;
			}
		}

		public static void DestroyAlignedBuffer(AlignedBuffer self)
		{
			lock (mBuffers)
				mBuffers.Remove(self.ptr);
		}

		public static void CopyTo(AlignedBuffer self, byte[] destination, int source_offset, int copy_size)
		{
			Array.Copy(Get(self.ptr), source_offset, destination, 0, copy_size);
		}

		public static void CopyFrom(AlignedBuffer self, byte[] source, int source_offset, int this_offset, int copy_size)
		{
			Array.Copy(source, source_offset, Get(self.ptr), this_offset, copy_size);
		}
	}

	// what a file or directory object knows of its last operation
	sealed class NVState
	{
		public Error result;
		public FileStream file;
		public uint length;
	}

	static class NVBaseNative
	{
		static ConditionalWeakTable<NVBase, NVState> mStates = new ConditionalWeakTable<NVBase, NVState>();

		internal static NVState Of(NVBase self) { return mStates.GetValue(self, s => new NVState()); }

		// the file on this machine of a NAND path, relative paths starting at the root
		internal static string NandPath(string name) { return Path.Combine(EngineHost.NandFolder, name.TrimStart('/')); }

		public static bool get_success(NVBase self) { return Of(self).result == Error.OK; }
	}

	static class NVFileNative
	{
		static NVState Done(NVFile self, Error result)
		{
			NVState s = NVBaseNative.Of(self);
			s.result = result;
			if (s.file != null)
				s.length = (uint)s.file.Length;
			return s;
		}

		public static void ctor(NVFile self) { NVBaseNative.Of(self); }

		public static void Cleanup(NVFile self)
		{
			NVState s = NVBaseNative.Of(self);
			if (s.file != null)
				s.file.Dispose();
			s.file = null;
		}

		public static void CreateImpl(NVFile self, string name, int perm, byte attr)
		{
			string path = NVBaseNative.NandPath(name);
			if (File.Exists(path))
			{
				Done(self, Error.EXISTS);
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.Create(path).Dispose();
			Done(self, Error.OK);
		}

		// opening for WRITE starts the file over
		public static void OpenImpl(NVFile self, string name, Access access)
		{
			Cleanup(self);
			string path = NVBaseNative.NandPath(name);
			if (!File.Exists(path))
			{
				Done(self, Error.NOEXISTS);
				return;
			}
			NVState s = NVBaseNative.Of(self);
			s.file = new FileStream(path, FileMode.Open, access == Access.READ ? FileAccess.Read : FileAccess.ReadWrite);
			if (access == Access.WRITE)
				s.file.SetLength(0);
			Done(self, Error.OK);
		}

		public static void ReadImpl(NVFile self, IntPtr ptr, int size)
		{
			NVState s = NVBaseNative.Of(self);
			if (s.file == null)
			{
				Done(self, Error.INVALID);
				return;
			}
			byte[] buffer = AlignedBufferNative.Get(ptr);
			size = Math.Min(size, buffer.Length);
			s.file.ReadAtLeast(new Span<byte>(buffer, 0, size), size, false);
			Done(self, Error.OK);
		}

		public static void WriteImpl(NVFile self, IntPtr ptr, int size)
		{
			NVState s = NVBaseNative.Of(self);
			if (s.file == null || !s.file.CanWrite)
			{
				Done(self, s.file == null ? Error.INVALID : Error.ACCESS);
				return;
			}
			s.file.Write(AlignedBufferNative.Get(ptr), 0, size);
			Done(self, Error.OK);
		}

		public static void CloseImpl(NVFile self)
		{
			bool open = NVBaseNative.Of(self).file != null;
			Done(self, open ? Error.OK : Error.INVALID);
			Cleanup(self);
		}

		public static void GetLengthImpl(NVFile self) { Done(self, NVBaseNative.Of(self).file != null ? Error.OK : Error.INVALID); }
		public static uint get_length(NVFile self) { return NVBaseNative.Of(self).length; }
	}
}
