// Stand-in for the engine's Wii disc files (not the real engine): the disc is the folder EngineHost.DvdFolder, files open
// and read at once, and absent files are absent.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class WiiDrive
	{
		public enum State { READY, OPENING, NO_FILE }
	}

	public sealed class WiiDVDFile
	{
		string mPath;

		public WiiDVDFile(string path)
		{
			mPath = DvdPath(path);
			if (File.Exists(mPath))
				size = (int)new FileInfo(mPath).Length;
		}

		public int size { get; private set; }
		public WiiDrive.State state { get { return File.Exists(mPath) ? WiiDrive.State.READY : WiiDrive.State.NO_FILE; } }

		public void ReadAsync(AlignedBuffer buffer, int bufferOffset, int fileOffset, int length)
		{
			if (!File.Exists(mPath))
				return;
			byte[] data = File.ReadAllBytes(mPath), to = AlignedBufferNative.Get(buffer.ptr);
			Array.Copy(data, fileOffset, to, bufferOffset, Math.Min(length, Math.Min(data.Length - fileOffset, to.Length - bufferOffset)));
		}

		// the folder on this machine of a disc path
		internal static string DvdPath(string path) { return Path.Combine(EngineHost.DvdFolder, path.TrimStart('/')); }

		// a bundle is the folder of that path (its index on the disc is not needed here)
		public static AssetBundle LoadAssetBundle(string path, uint index, int flags, AssetBundleBuffer buffer = null)
		{
			string key = path.TrimStart('/');
			if (!Directory.Exists(DvdPath(key)) && !EngineHost.mBundleAssets.ContainsKey(key))
				return null;
			return new AssetBundle(key);
		}

		// the bundle's objects stay where they are: nothing to free
		public static void UnloadAssetBundle(string path, int index) { }
	}
}
