/*
 * Shows an on-screen debug overlay whose content is chosen by _DisplayMode, which the
 * "NextDebugView" button steps through in Update. Update also measures frame rate over two-second
 * windows, and pauses that measurement while the loading screen is active. With object dumping
 * enabled in the OBJECTS view, "DumpObjectStats" logs every loaded object sorted by type, followed
 * by a per-type tally. OnGUI combines those FPS fields with live object counts and memory figures,
 * builds the text in one shared StringBuilder and draws it in boxes. Memory at the last transition
 * and the net object gain arrive through the OnMem*TransUpdate and OnObjectGainUpdate handlers,
 * and ResetFpsCount makes the next Update roll the lowest-FPS figure over.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;


/*****************************************************************************
 * Displays debug info on a Wii
 *****************************************************************************/
public class WiiDebugStats : MonoBehaviour
{
	/// <summary>
	/// Modes are visited in declaration order by incrementing the enum; COUNT only marks the end
	/// and is wrapped back to NONE.
	/// </summary>
	public enum DisplayMode
	{
		NONE,
		OBJECTS,
		MEMORY,
		PLAYERINFO,
		/// <summary>
		/// DEBUGLOG has no OnGUI case; selecting it only sets _Visible on the UiDebugLog component.
		/// </summary>
		DEBUGLOG,
		FPS,
		COUNT	// must be last
	}

	/// <summary>
	/// When the MEM2 total exceeds this value, the value is subtracted from the total before free
	/// MEM2 is computed.
	/// </summary>
	const uint MEM64 = 0x04000000;
	/// <summary>
	/// Thresholds in KB of free memory: above GOOD the box text is white, above WARNING yellow,
	/// otherwise magenta.
	/// </summary>
	const uint MEM1_GOOD = 2048; 		// KB
	const uint MEM1_WARNING = 1024;		// KB
											
	const uint MEM2_GOOD = 5120;    	// KB
	const uint MEM2_WARNING = 2048;  	// KB


	public GUISkin				_Skin;
	public DisplayMode			_DisplayMode			= DisplayMode.NONE;
	public bool					_EnableObjectDump		= false;
	public int					_BuildVer				= 17399;
	public Vector2				_Position;

	/// <summary>
	/// Static, so toggling pEnabled switches Update and OnGUI off for every instance at once.
	/// </summary>
	static bool					mEnabled				= true;

	Rect 						mLayoutArea;
	/// <summary>
	/// Filled by the object dump; an entry with a null type name marks the end of the valid
	/// entries.
	/// </summary>
	TypeInfo[] 					mTypeInfo				= new TypeInfo[128];	// Max arbitrary number
	StringBuilder 				mStringBuilder			= new StringBuilder();
	/// <summary>
	/// Largest free block in KB reported at the last transition; -1 is displayed as "NOT SET".
	/// </summary>
	int							mMem1LastTrans			= -1;
	int							mMem2LastTrans			= -1;
	int							mObjectGain				= 0;
	UiDebugLog					mDebugLog ;
	float						mUpdateInterval			= 2.0f;		// Expressed in seconds
	float						mLastInterval;						// Last known time an update was completed
	int							mFrames					= 0;		// track how many frames were processed
	float						mFps					= 0.0f;		// result of the last FPS calculation
	float						mLowestFps				= 1000.0f;  // Lowest FPS during the current game session
	float						mAverageFps				= 0.0f;     // Average Fps for the current game session
	float						mLastTransLowestFps		= 0.0f;     // Lowest recorded fps since the last Mem Transition
	/// <summary>
	/// Consumed and cleared by the next Update of an enabled instance.
	/// </summary>
	static bool					mResetFPS				= false;		// True when Transition occurs allowing us to reset FPS


	/// <summary>
	/// One run of same-typed objects from the sorted dump, with its length.
	/// </summary>
	struct TypeInfo
	{
		public string mTypeName;
		public int mTypeCount;
	}


	public static bool pEnabled {
		get {
			return mEnabled; }
		set { 
			mEnabled = value; }
	}

	//lazily fetches the UiDebugLog component attached to this object and caches it in mDebugLog
	public UiDebugLog pDebugLog {
		get {
			if (mDebugLog == null) {
				mDebugLog = this.GetComponent("UiDebugLog") as UiDebugLog;
			}
			return mDebugLog;
		}
	}

	void Start() {
		mLastInterval 	= Time.realtimeSinceStartup;
		mFrames = 0;
	}

	/// <summary>
	/// Orders objects by full type name, then by object name, so a sorted array groups each type
	/// into one contiguous run. A null object compares as the empty string and so sorts ahead of
	/// the named ones.
	/// </summary>
	public static int ObjectComparison(Object inObj1, Object inObj2)
	{
		string type1;
		string type2;
		
		type1 = inObj1 != null ? inObj1.GetType().ToString() : "";
		type2 = inObj2 != null ? inObj2.GetType().ToString() : "";

		int result = string.Compare(type1, type2);
		if (result == 0)
		{
			type1 = inObj1 != null ? inObj1.name : "";
			type2 = inObj2 != null ? inObj2.name : "";

			result = string.Compare(type1, type2);
		}
		return result;
	}

	/// <summary>
	/// Expects a boxed int byte count, and unboxing anything else throws. It is stored in KB, so
	/// 3145728 becomes 3072. In the editor the call is ignored and the view keeps showing "NOT
	/// SET".
	/// </summary>
	void OnMem1TransUpdate(System.Object inLargestFreeBlock)
	{
		if (!Application.isEditor)
		{
			mMem1LastTrans = (int)inLargestFreeBlock / 1024;
		}
	}


	void OnMem2TransUpdate(System.Object inLargestFreeBlock)
	{
		if (!Application.isEditor)
		{
			mMem2LastTrans = (int)inLargestFreeBlock / 1024;
		}
	}

	/// <summary>
	/// Expects a boxed int; it is shown as NET OBJECT GAIN in the memory view.
	/// </summary>
	void OnObjectGainUpdate(System.Object inGain)
	{
		mObjectGain = (int)inGain;
	}

	public void ResetFpsCount()
	{
		mResetFPS = true;
	}
	
	void Update()
	{
		
		if (mEnabled)
		{
			if (Input.GetButtonUp("NextDebugView"))
			{
				// Landing on DEBUGLOG shows the log and every other mode hides it; stepping past
				// FPS reaches COUNT, which wraps to NONE.
				_DisplayMode++;

				if (_DisplayMode == DisplayMode.DEBUGLOG)
				{
					pDebugLog._Visible = true;
				}
				else
				{
					pDebugLog._Visible = false;


					if (_DisplayMode >= DisplayMode.COUNT)
					{
						_DisplayMode = DisplayMode.NONE;
					}
				}
			}

			// Enables logging of all instance type information present in the game-space.  This information is 
			// written to the debug log.  In addition to this the logging process will tally the number of instances of [type X] 
			if (_DisplayMode == DisplayMode.OBJECTS && _EnableObjectDump)
			{
				if (Input.GetButtonUp("DumpObjectStats"))
				{
					// After sorting, each type is one contiguous run, so a type change inside the
					// loop means the previous run is complete.
					Object[] objects = Object.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

					Array.Sort(objects, ObjectComparison);
		
					Type prevType = null;
					Type type = null;

					int count = 0;
					int typeIndex = 0;
				
					Debug.Log("<<>><<>><<>><<>><<>> Begin Object List <<>><<>><<>><<>><<>>");
					Debug.Log(">>>>>>>>>> Format: Type, Name");
	
					foreach (Object myObject in objects) 
					{
		
						if (myObject != null)
						{
							type = myObject.GetType();
		
							// A type change with count above zero flushes the finished run into
							// mTypeInfo and logs its total before the new run starts.
							if (!type.Equals(prevType) && count != 0) 
							{
								string prevTypeName		= prevType == null ? "NULL" : prevType.ToString();

								// Runs beyond the array capacity are still logged but are left out
								// of the table, and an error is logged.
								if (typeIndex < mTypeInfo.Length)
								{
									mTypeInfo[typeIndex].mTypeName 		= prevTypeName;
									mTypeInfo[typeIndex].mTypeCount		= count;
									typeIndex++;
								}
								else
								{
									Debug.LogError("ERROR: TYPE COUNT EXCEEDS LIMIT OF " + mTypeInfo.Length);
								}

								Debug.Log("-->-->-->-->--> " + prevTypeName + " Count: " + count);
								count = 0;
							}
							Debug.Log(type + ",\t\t" + myObject.name);
							prevType = type;
							count++;
						}
		
						else 
							Debug.Log("NULL");
					}

					if (count != 0 && typeIndex < mTypeInfo.Length)
					{
						mTypeInfo[typeIndex].mTypeName 		= prevType.ToString();
						mTypeInfo[typeIndex].mTypeCount		= count;
						typeIndex++;
					}

					// Terminates the table so that the stats loop below stops here and ignores
					// stale entries left by an earlier, longer dump.
					if (typeIndex < mTypeInfo.Length)
					{
						mTypeInfo[typeIndex].mTypeName = null;
					}

					// typeIndex is reused to count the entries printed below.
					typeIndex = 0;

					Debug.Log("<--><--><--><--><--> End Object List <--><--><--><--><-->");
					Debug.Log("++>++>++>++>++> Begin Type Stats <++<++<++<++<++");
					
					Debug.Log(">>>>>>>>>> Format: Type = Count");
	
					foreach (TypeInfo info in mTypeInfo)
					{
						if (info.mTypeName == null)
						{
							break;
						}

						Debug.Log(info.mTypeName + "\t= " + info.mTypeCount);
						typeIndex++;
					}
					Debug.Log(">>>>>>>>>> TypeCount: " + typeIndex);
					Debug.Log("-->-->-->-->--> End Type Stats <--<--<--<--<--");
				}
			}

			// Check if we need to reset the FPS count
			if(mResetFPS == true)
			{
				// Keeps the lowest FPS since the previous reset for display, then restarts
				// tracking at 1000, which any real measurement will undercut.
				mLastTransLowestFps = mLowestFps;
				mLowestFps = 1000.0f;
				mResetFPS = false;
			}

			if(WiiLoadingScreen.pActive == false)
			{
				// Track the FPS
				mFrames++;
				float timeNow = Time.realtimeSinceStartup;
				// Frames are averaged over a window longer than mUpdateInterval; for example, 61
				// frames in 2.03 s gives about 30.05 FPS.
				if (timeNow > mLastInterval + mUpdateInterval)
				{
					mFps = (float) mFrames / (timeNow - mLastInterval);
					mFrames = 0;
					mLastInterval = timeNow;
					if(mFps < mLowestFps)
					{
						mLowestFps = mFps;
					}

					//Update the average
					if(mAverageFps == 0)
					{
						mAverageFps = mFps;
					}
					else
					{
						mAverageFps = (mFps + mAverageFps)/2;
					}
				}
			}
			else
			{
				// While loading, the window keeps restarting, so loading frames never reach the
				// FPS figures.
				mLastInterval 	= Time.realtimeSinceStartup;
				mFrames = 0;
			}
		}
	}
	
	void OnGUI()
	{
		
		
		
		
		if (mEnabled)
		{
			switch(_DisplayMode)
			{
				case DisplayMode.OBJECTS:
				{

					// Per-category counts, rebuilt from a fresh object scan on every OnGUI call.
					int textureCount 			= 0;
					int audioClipCount 			= 0;
					int meshCount 				= 0;
					int gameObjectCount 		= 0;
					int componentCount 			= 0;
					int nullCount 				= 0;

					Object[] objects			= Object.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
		
					foreach (Object myObject in objects) 
					{
						if(myObject == null)
						{
							nullCount++;
						}
						else
						{
							Type type					= myObject.GetType();

							// Each object falls into the first matching category only; objects
							// that match none still count towards "All".
							if(typeof(Texture).IsAssignableFrom(type))
							{
								textureCount++;
							}
							else if(typeof(AudioClip).IsAssignableFrom(type))
							{
								audioClipCount++;
							}
							else if(typeof(Mesh).IsAssignableFrom(type))
							{
								meshCount++;
							}
							else if(typeof(GameObject).IsAssignableFrom(type))
							{
								gameObjectCount++;
							}
							else if(typeof(Component).IsAssignableFrom(type))
							{
								componentCount++;
							}
						}
					}

					GUI.skin = _Skin;


					// Setting Length to zero clears the builder and reuses its buffer for each
					// box.
					mStringBuilder.Length = 0;
					mStringBuilder.Append("Object Stats:");
					mStringBuilder.Append("\nAll ");
					mStringBuilder.Append(objects.Length);
						
					mStringBuilder.Append("\nTextures ");
					mStringBuilder.Append(textureCount);

					mStringBuilder.Append("\nAudioClips ");
					mStringBuilder.Append(audioClipCount);

					mStringBuilder.Append("\nMeshes ");
					mStringBuilder.Append(meshCount);

					mStringBuilder.Append("\nGameObjects ");
					mStringBuilder.Append(gameObjectCount);

					mStringBuilder.Append("\nComponents ");
					mStringBuilder.Append(componentCount);

					mStringBuilder.Append("\nNulls ");
					mStringBuilder.Append(nullCount);
				
					GUILayout.BeginArea(mLayoutArea);
					GUILayout.Box(mStringBuilder.ToString());
					GUILayout.EndArea();
				}
				break;

				case DisplayMode.MEMORY:
				{
					// WiiPerf figures are divided by 1024 so that all values are shown in KB.
					uint mem1Allocated 	= WiiPerf.Memory1Allocated() / (uint)1024;
					uint mem1Free 		= (WiiPerf.Memory1Total() / (uint)1024) - mem1Allocated;

					uint mem2Allocated	= WiiPerf.Memory2Allocated() / (uint)1024;
					uint totalMem2		= WiiPerf.Memory2Total();

					if(totalMem2 > MEM64)
						totalMem2 -= MEM64;
				
					int mem2Free		= (int)(((totalMem2) / (uint)1024) - mem2Allocated);


					GUILayout.BeginArea(mLayoutArea);
					GUI.skin = _Skin;
					// The skin's box text colour is changed in place for each box, so the original
					// colour is saved here and put back after EndArea.
					Color oldColor = Color.white;

					if (_Skin != null)
					{
						oldColor = _Skin.box.normal.textColor;

						if(mem1Free > MEM1_GOOD)
						{
							_Skin.box.normal.textColor = Color.white;
						}
						else if(mem1Free > MEM1_WARNING)
						{
							_Skin.box.normal.textColor = Color.yellow;
						}
						else
						{
							_Skin.box.normal.textColor = Color.magenta;
						}
					}


					mStringBuilder.Length = 0;
					mStringBuilder.Append("MEM1 USED: ");
					mStringBuilder.Append(mem1Allocated);
					mStringBuilder.Append("\nMEM1 FREE: ");
					mStringBuilder.Append(mem1Free);
					mStringBuilder.Append("\nMEM1 FREE LAST TRANS: ");
					mStringBuilder.Append((mMem1LastTrans != -1) ? mMem1LastTrans.ToString() : "NOT SET");

					GUILayout.Box(mStringBuilder.ToString()); 



					if (_Skin != null)
					{
						if (mem2Free > MEM2_GOOD)
						{
							_Skin.box.normal.textColor = Color.white;
						}
						else if (mem2Free > MEM2_WARNING)
						{
							_Skin.box.normal.textColor = Color.yellow;
						}
						else
						{
							_Skin.box.normal.textColor = Color.magenta;
						}
					}

					mStringBuilder.Length = 0;
					mStringBuilder.Append("MEM2 USED: ");
					mStringBuilder.Append(mem2Allocated);
					mStringBuilder.Append("\nMEM2 FREE: ");
					mStringBuilder.Append(mem2Free);

					mStringBuilder.Append("\nMEM2 FREE LAST TRANS: ");
					mStringBuilder.Append((mMem2LastTrans != -1) ? mMem2LastTrans.ToString() : "NOT SET");
					mStringBuilder.Append("\nNET OBJECT GAIN: ");
					mStringBuilder.Append(mObjectGain);

					GUILayout.Box(mStringBuilder.ToString()); 

					// The FPS box that follows is always drawn in white.
					if (_Skin != null)
					{
						_Skin.box.normal.textColor = Color.white;
					}


	
					mStringBuilder.Length = 0;
					mStringBuilder.Append("FPS = " + mFps.ToString("f2"));
					mStringBuilder.Append("\nLowest FPS = " + mLowestFps.ToString("f2"));
					mStringBuilder.Append("\nLast Trans FPS = " + mLastTransLowestFps.ToString("f2"));
					mStringBuilder.Append("\nAverage FPS = " + mAverageFps.ToString("f2"));
					GUILayout.Box(mStringBuilder.ToString()); 


					GUILayout.EndArea();


					if (_Skin != null)
					{
						_Skin.box.normal.textColor = oldColor;
					}
				}
				break;

				case DisplayMode.PLAYERINFO:
				{
					// If the avatar or its object is missing, the case breaks before BeginArea, so
					// nothing is drawn and no layout area is left open.
					AvAvatar avatar = PlayerManager.GetAvatar(0);

					if(avatar == null) break;

					GameObject obj = avatar.pObject;
					GameObject cameraObj = avatar.pAvatarCam;
						
					if(obj == null) break;

					mStringBuilder.Length = 0;
					mStringBuilder.Append("BUILD VER: " + _BuildVer);
					mStringBuilder.Append("\nAvatar Pos " + obj.transform.position.ToString());
					
					// The camera line is left out when the avatar has no camera object.
					if(cameraObj != null)
					{
						mStringBuilder.Append("\nCam Pos " + cameraObj.transform.position.ToString());
					}

					GUILayout.BeginArea(mLayoutArea);

					GUILayout.Box(mStringBuilder.ToString());

					GUILayout.EndArea();
				}
				break;

				case DisplayMode.FPS:
				{
					// Shows the same FPS fields as the memory view, which Update refreshes after
					// each window.
					mStringBuilder.Length = 0;
					mStringBuilder.Append("FPS = " + mFps.ToString("f2") +
					                       "\n Lowest FPS = " + mLowestFps.ToString("f2") +
					                       " \n Last Trans FPS = " + mLastTransLowestFps.ToString("f2") +
					                       "\n Average FPS = " + mAverageFps.ToString("f2"));

					GUILayout.BeginArea(mLayoutArea);

					GUILayout.Box(mStringBuilder.ToString());

					GUILayout.EndArea();
				}
				break;
			}
		}
		}
}
