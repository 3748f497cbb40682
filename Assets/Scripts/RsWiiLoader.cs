/*
 * Runs one persistent loader object that does two jobs from its Update. It drains a queue of load
 * callbacks one per frame, calling each with COMPLETE, and it polls one asynchronous DVD file
 * read, reporting its result once. GetInstance creates the object on first use and keeps it across
 * scene loads. ReleaseFile must clear a file read before LoadFile accepts another, and GetFileData
 * copies the bytes out in between.
 */
using UnityEngine;
using System.Collections.Generic;

public class RsWiiLoader : MonoBehaviour 
{
	public const int READ_BUFFER_SIZE = 512 * 1024;

	public delegate void EventHandler(RsResourceLoadEvent inEvent); 

	internal WiiDVDFile mWiiFile = null;
	internal EventHandler mLoadFileHandler = null;

	internal List<EventHandler> mCallbacks = new List<EventHandler>();

	/// <summary>
	/// Allocated 32-byte aligned in Mem1. When a file does not fit it is replaced by a bigger
	/// buffer, which is kept for later reads.
	/// </summary>
	internal AlignedBuffer mReadBuffer = new AlignedBuffer(READ_BUFFER_SIZE,
                                                           AlignedBuffer.Memory.Mem1,
                                                           32);

	private static RsWiiLoader mInstance = null;


	internal void LoadFile_Internal(string inPath, EventHandler inCallback)
	{
		if (mWiiFile == null)
		{
			mLoadFileHandler = inCallback;

			mWiiFile = new WiiDVDFile(inPath);
			
			if (mWiiFile != null)
			{
				Debug.Log("<<^^>>-^^-<<^^>>-^^-<<^^>>-^^-<<^^>>-^^-<<^^>> CREATED FILE RFFERENCE FOR: " + inPath +
				          ", STATUS: " + mWiiFile.state.ToString() + ", SIZE: " + mWiiFile.size);

				// Reads are made in whole 32-byte units: a 1000-byte file gives (1000 + 31) & ~31
				// = 1024.
				int sizeRoundedUpTo32Bytes = (mWiiFile.size + 31) & ~31;
				if (sizeRoundedUpTo32Bytes > READ_BUFFER_SIZE)
					mReadBuffer = new AlignedBuffer(sizeRoundedUpTo32Bytes, AlignedBuffer.Memory.Mem1, 32);
				mWiiFile.ReadAsync(mReadBuffer, 0, 0, sizeRoundedUpTo32Bytes);
			}
			else
			{
				Debug.LogError("ERROR: UNABLE TO CREATE FILE REFERENCE FOR: " + inPath);
			}
		}
		else
			Debug.LogError("ERROR: PREVIOUS FILE MUST BE RELEASED BEFORE LOADING A NEW ONE!!");
	}

	/// <summary>
	/// Copies only the file's real size out of the padded buffer, leaving the rounding bytes
	/// behind; meaningful only between a completed read and ReleaseFile.
	/// </summary>
	internal byte[] GetFileData_Internal()
	{
		if (mWiiFile != null)
		{
			if (mReadBuffer != null)
			{
				byte[] buffer = new byte[mWiiFile.size];
				mReadBuffer.CopyTo(buffer, 0, buffer.Length);

				return buffer;
			}
			else
				Debug.LogError("ERROR: READ BUFFER IS NULL!!");
		}
		else
			Debug.LogError("ERROR: FILE REFERENCE IS NULL!!");

		return null;
	}

	internal static RsWiiLoader GetInstance()
	{
		if (mInstance == null)
		{
			GameObject wiiLoaderObject = new GameObject("WiiLoader");

			if (wiiLoaderObject != null)
			{
				GameObject.DontDestroyOnLoad(wiiLoaderObject);

				mInstance = (RsWiiLoader)wiiLoaderObject.AddComponent(typeof(RsWiiLoader));
			}
		}

		return mInstance;
	}

	public static void LoadFile(string inPath, EventHandler inCallback)
	{
		RsWiiLoader loader = GetInstance();

		if (loader != null)
			loader.LoadFile_Internal(inPath, inCallback);
    	else
        	Debug.LogError("ERROR: FAILED TO GET LOADER INSTANCE!!");
	}

	public static void Load(EventHandler inCallback)
	{
		RsWiiLoader loader = GetInstance();
		
		if (loader != null)
			loader.mCallbacks.Add(inCallback); // Calls to this function will continue to add callbacks to be called one at a time rather than trigger simultaneous loads
		else
			Debug.LogError("ERROR: FAILED TO GET LOADER INSTANCE!!");
	}

	public static bool LoadPending()
	{
		RsWiiLoader loader = GetInstance();
		
		if (loader != null)
			return loader.mCallbacks.Count > 0;
		else
			Debug.LogError("ERROR: FAILED TO GET LOADER INSTANCE!!");

		return false;
	}

	public static byte[] GetFileData()
	{
		RsWiiLoader loader = GetInstance();

		if (loader != null)
			return loader.GetFileData_Internal();
		else
			Debug.LogError("ERROR: FAILED TO GET LOADER INSTANCE!!");

		return null;
	}

	public static void ReleaseFile()
	{
		RsWiiLoader loader = GetInstance();

		if (loader != null)
		{
			Debug.Log("<<^^>>-^^-<<^^>>-^^-<<^^>>-^^-<<^^>>-^^-<<^^>> RELEASED FILE REFERENCE.");
			loader.mWiiFile = null; // This releases the file, at least according to the docs...
		}
		else
			Debug.LogError("ERROR: FAILED TO GET LOADER INSTANCE!!");
	}

	void OnApplicationQuit()
	{
		if (Application.isEditor)
		{
			// For now we only release bundles in the eidtor
			//	since the wii does its own memory handling atm

			RsResourceManager.UnloadBundles();
		}
	}

	void Update()
	{
        // The handler is taken and cleared before it is called, so it fires once when the file
        // leaves OPENING: COMPLETE if READY, ERROR for any other state.
        if (mLoadFileHandler != null && mWiiFile != null)
		{
            WiiDrive.State state = mWiiFile.state;
			switch (state)
			{
				case WiiDrive.State.OPENING:
					break;
				default:
                	EventHandler handler = mLoadFileHandler;
                	mLoadFileHandler = null;
                	handler(state == WiiDrive.State.READY ? RsResourceLoadEvent.COMPLETE : RsResourceLoadEvent.ERROR);
					break;
			}
        }

		// Only the first queued callback runs per frame, so N queued resource loads finish over N
		// frames.
		if (mCallbacks.Count > 0)
		{
			EventHandler callback = mCallbacks[0];
			mCallbacks.RemoveAt(0);

			if (callback != null)
				callback(RsResourceLoadEvent.COMPLETE);
		}
	}
}
