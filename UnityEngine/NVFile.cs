/*
 * Managed wrappers over native file and directory handles, where every real operation is an
 * InternalCall into the runtime. AlignedBuffer carries a native pointer and a byte size, and
 * NVFile.Read and Write pass that pointer to native code rather than a managed array. Each public
 * NVFile or NVDirectory operation first runs its private native Impl method and then builds a
 * WaitAsyncOperationFinish from the stored handle, so the caller gets a wait object instead of a
 * result. Outcome and progress are read afterwards through NVBase's native success, result,
 * asyncResult and completed getters.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine
{
	/// <summary>
	/// Holds a native memory block as a raw pointer plus the byte size given at construction;
	/// managed code never touches the memory itself and goes through CopyTo, CopyFrom or ptr.
	/// </summary>
	public class AlignedBuffer
	{
		/// <summary>
		/// Chooses the memory region AllocBuffer draws from; Mem1 is 0 and Mem2 is 1, the values
		/// handed to native code.
		/// </summary>
		public enum Memory
		{
			Mem1,
			Mem2
		}

		private IntPtr m_Ptr;
		/// <summary>
		/// Byte count recorded by the constructor; length returns it unchanged, and it is never
		/// refreshed from native memory.
		/// </summary>
		private int m_Size;

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern IntPtr AllocBuffer (int size, AlignedBuffer.Memory mem, int alignmem);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void DestroyAlignedBuffer();

		/// <summary>
		/// Native copies between this buffer and a managed array; no managed check compares the
		/// offsets or copy_size with length or with the array size.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public extern void CopyTo (byte[] destination, int source_offset, int copy_size);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public extern void CopyFrom (byte[] source, int source_offset, int this_offset, int copy_size);

		/// <summary>
		/// Asks native code for a fresh block of size bytes with the given alignment; the returned
		/// pointer is stored as is, with no check for zero.
		/// </summary>
		public AlignedBuffer (int size, AlignedBuffer.Memory mem, int alignment)
		{
			m_Size = size;
			m_Ptr = AllocBuffer (size, mem, alignment);
		}

		/// <summary>
		/// Wraps a pointer that already exists; nothing is allocated, and ptr and size are stored
		/// exactly as given.
		/// </summary>
		public AlignedBuffer (IntPtr ptr, int size)
		{
			m_Size = size;
			m_Ptr = ptr;
		}

		public int length {
			get {
				return m_Size;
			}
		}

		public IntPtr ptr {
			get {
				return m_Ptr;
			}
		}

		/// <summary>
		/// The only release path, since AlignedBuffer has no Dispose; it runs for buffers from
		/// either constructor, so the native block lives until the garbage collector finalizes this
		/// object.
		/// </summary>
		~AlignedBuffer()
		{
			DestroyAlignedBuffer();
		}
	}

	/// <summary>
	/// Shared status surface whose four getters are native and take no arguments, so their values
	/// come from native state for this instance; Dispose is an empty hook that NVFile and
	/// NVDirectory extend.
	/// </summary>
	public class NVBase : IDisposable
	{
		public extern bool success {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public extern Error result {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public extern Error asyncResult {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public extern bool completed {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Does nothing here; the derived classes call it last, after their own Cleanup.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}

	public class NVFile : NVBase
	{
		/// <summary>
		/// Native file handle; managed code in this class only reads it to pass to each
		/// WaitAsyncOperationFinish and never assigns it.
		/// </summary>
		private IntPtr m_File;

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public extern NVFile();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void Cleanup();

		/// <summary>
		/// Releases native state at once; Cleanup can run again later from the finalizer, because
		/// finalization is not suppressed here.
		/// </summary>
		public override void Dispose()
		{
			Cleanup();
			base.Dispose();
		}

		~NVFile()
		{
			Cleanup();
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void CreateImpl (string name, int perm, byte attr);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void OpenImpl (string name, Access access);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void ReadImpl (IntPtr ptr, int size);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void WriteImpl (IntPtr ptr, int size);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void CloseImpl();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void GetLengthImpl();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void TellImpl();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void SeekImpl (int offset, SeekMode mode);

		/// <summary>
		/// Native getters with no arguments; no managed method here writes or caches these values.
		/// </summary>
		public extern uint length {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public extern uint position {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public extern uint readWriteBytes {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Each wrapper calls its Impl first and reads m_File afterwards, so a handle set by the
		/// native call is the one the wait object receives; swapping the two steps would capture
		/// the earlier value.
		/// </summary>
		public WaitAsyncOperationFinish Create (string name, int perm, byte attr)
		{
			CreateImpl (name, perm, attr);
			return new WaitAsyncOperationFinish (m_File);
		}

		public WaitAsyncOperationFinish Open (string name, Access access)
		{
			OpenImpl (name, access);
			return new WaitAsyncOperationFinish (m_File);
		}

		/// <summary>
		/// A null buffer throws NullReferenceException at buffer.ptr before any native call; size
		/// is passed through unchanged and is never compared with buffer.length.
		/// </summary>
		public WaitAsyncOperationFinish Read (AlignedBuffer buffer, int size)
		{
			ReadImpl (buffer.ptr, size);
			return new WaitAsyncOperationFinish (m_File);
		}

		public WaitAsyncOperationFinish Write (AlignedBuffer buffer, int size)
		{
			WriteImpl (buffer.ptr, size);
			return new WaitAsyncOperationFinish (m_File);
		}

		public WaitAsyncOperationFinish Close()
		{
			CloseImpl();
			return new WaitAsyncOperationFinish (m_File);
		}

		/// <summary>
		/// Only the wait object is returned, not the length itself.
		/// </summary>
		public WaitAsyncOperationFinish GetLength()
		{
			GetLengthImpl();
			return new WaitAsyncOperationFinish (m_File);
		}

		public WaitAsyncOperationFinish Tell()
		{
			TellImpl();
			return new WaitAsyncOperationFinish (m_File);
		}

		public WaitAsyncOperationFinish Seek (int offset, SeekMode mode)
		{
			SeekImpl (offset, mode);
			return new WaitAsyncOperationFinish (m_File);
		}
	}

	/// <summary>
	/// Same pattern as NVFile, with m_Directory as the handle passed to each
	/// WaitAsyncOperationFinish.
	/// </summary>
	public class NVDirectory : NVBase
	{
		private IntPtr m_Directory;

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public extern NVDirectory();

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void Cleanup();

		public override void Dispose()
		{
			Cleanup();
			base.Dispose();
		}

		~NVDirectory()
		{
			Cleanup();
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void ReadImpl (string name);

		/// <summary>
		/// Synchronous native call that returns the names as an array, unlike Read, which only
		/// returns a wait object.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		public extern string[] GetDirectoryContent();

		public WaitAsyncOperationFinish Read (string name)
		{
			ReadImpl (name);
			return new WaitAsyncOperationFinish (m_Directory);
		}

		/// <summary>
		/// Static native getters, so they need no NVDirectory instance.
		/// </summary>
		public static extern string current {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		public static extern string home {
			[MethodImplAttribute (MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void CreateImpl (string name, int perm, byte attr);

		[MethodImplAttribute (MethodImplOptions.InternalCall)]
		private extern void ChangeCurrentImpl (string name);

		public WaitAsyncOperationFinish Create (string name, int perm, byte attr)
		{
			CreateImpl (name, perm, attr);
			return new WaitAsyncOperationFinish (m_Directory);
		}

		public WaitAsyncOperationFinish ChangeCurrent (string name)
		{
			ChangeCurrentImpl (name);
			return new WaitAsyncOperationFinish (m_Directory);
		}
	}
}
