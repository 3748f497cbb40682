/*
 * Keeps one static table from resource URL to load state and routes loading, unloading and level
 * changes through it. An entry is an RsResource while a load is queued, a WiiResource once loaded,
 * or null if the load failed. An RsResource queues itself with RsWiiLoader; when that callback
 * runs it loads synchronously, replaces itself in the table with the result, and notifies every
 * waiting callback and queued bundle asset. Level changes go through a loading screen into
 * LoadLevelCallback. That either clears non-persistent entries and switches to the LoadTransition
 * scene, or writes the target level to PlayerPrefs for ProcessReset to pick up after an app reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class RsResourceManager
{
	/// <summary>
	/// Parsed once from the BundleData text resource by pBundleData; GetObject uses it to turn a
	/// bundle path into a DVD file name and index.
	/// </summary>
	private static WiiBundleData mBundleData = null;

	/// <summary>
	/// Passed to WiiDVDFile.LoadAssetBundle when set; when null the loader is called without a
	/// buffer.
	/// </summary>
	private static AssetBundleBuffer mAssetBundleBuffer = null;

	/// <summary>
	/// Keyed by the exact URL string passed in, so two spellings of one path are separate entries;
	/// assets fetched from a bundle are not stored here, only the bundle itself.
	/// </summary>
	private static Dictionary<string, object> mLoadedResources = new Dictionary<string, object>();

	/// <summary>
	/// Captured when the class is first initialised; within this class it changes only in
	/// LoadLevelCallback and ProcessReset.
	/// </summary>
	private static string mCurrentLevel = Application.loadedLevelName;
	/// <summary>
	/// Non-empty while a LoadLevel request is in flight; LoadLevel ignores new requests until
	/// LoadLevelCallback clears it on the in-place switch path.
	/// </summary>
	private static string mLevelToLoad = "";
	private static WiiLoadingScreen mLevelProgress = null;
	/// <summary>
	/// Set to the outgoing level before each in-place switch and before an app reset; read back
	/// through pLastLevel.
	/// </summary>
	private static PersistString mLastLevel = new PersistString("Rs_mLastLevel", "");
	/// <summary>
	/// Appended by LoadLevelAdditive; this class never removes names from it.
	/// </summary>
	public static List<string> mAdditiveLevelList = new List<string>();

	public static bool mResetFlag = false; // Setting this to true makes the next level load reset the app.

	public static string pCurrentLevel
	{
		get { return mCurrentLevel; }
	}

	public static string pLastLevel
	{
		get { return mLastLevel; }
	}

	public static WiiBundleData pBundleData
	{
		get
		{
			if (mBundleData == null)
			{
				// Object here is UnityEngine.Object. A missing resource leaves mBundleData null,
				// so the load is tried again on the next access.
				Object bundleDataAsset = Resources.Load("BundleData");
				if (bundleDataAsset != null)
				{
					mBundleData = WiiBundleData.Load(((TextAsset)bundleDataAsset).bytes);

					Resources.UnloadAsset(bundleDataAsset); // free memory
				}
				else
					Debug.LogError("ERROR: FAILED TO LOAD WII BUNDLE DATA!!");
			}

			return mBundleData;
		}
	}

	public static AssetBundleBuffer pAssetBundleBuffer
	{
		get
		{
			return mAssetBundleBuffer;
		}
		set
		{
			mAssetBundleBuffer = value;
		}
	}

	/// <summary>
	/// Reads state from the table alone: no entry gives NONE, a null entry (failed load) gives
	/// ERROR, a queued RsResource gives PROGRESS and anything else gives COMPLETE.
	/// </summary>
	public static RsResourceLoadEvent GetCurrentLoadEvent(string inURL)
	{
		object _object;

		if (mLoadedResources.TryGetValue(inURL, out _object))
		{
			if (_object == null)
				return RsResourceLoadEvent.ERROR;
			if (_object.GetType().Equals(typeof(RsResource)))
				return RsResourceLoadEvent.PROGRESS;
			else
				return RsResourceLoadEvent.COMPLETE;
		}
		else
		{
			return RsResourceLoadEvent.NONE;
		}
	}

	/// <summary>
	/// Picks the type from the text after the last dot, lower-cased: "Data/Foo.PNG" gives "png" and
	/// IMAGE. With no dot, LastIndexOf returns -1, index becomes 0 and the whole URL is tested.
	/// That case, like any unlisted extension, stays NONE.
	/// </summary>
	public static object Load(string inURL, RsResourceEventHandler inCallback)
	{
		string URL = inURL;
		int index = URL.LastIndexOf('.')+1;
		string type = URL.Substring(index);

		// Just to be safe!!
		type = type.ToLower();

		RsResourceType _type = RsResourceType.NONE;

		switch (type)
		{
			case "unity3d":
				_type = RsResourceType.ASSET_BUNDLE;
				break;
			case "xml":
				_type = RsResourceType.XML;
				break;
			case "jpg":
			case "png":
				_type = RsResourceType.IMAGE;
				break;
			case "ogg":
				_type = RsResourceType.AUDIO;
				break;
			case "txt":
				_type = RsResourceType.TEXT_ASSET;
				break;
		}

		return Load(inURL, inCallback, _type);
	}

	/// <summary>
	/// Returns a value at once only when the URL has already settled; a first request, or one still
	/// queued, returns null and the result arrives through inCallback. For a settled entry the
	/// callback runs synchronously before returning, with ERROR and a null object for a failed
	/// load.
	/// </summary>
	public static object Load(string inURL, RsResourceEventHandler inCallback, RsResourceType inType)
	{
		object _object = null;

		// Quick locate
		if (mLoadedResources.TryGetValue(inURL, out _object))
		{
			// Determine what to return: an existing WiiResource, an RsResource that's still loading, the object within a WiiResource

			if (_object != null)
			{
				System.Type type = _object.GetType();

				if (type.Equals(typeof(RsResource)))
				{
					// Still loading, return null
					if (inCallback != null)
					{
						RsResource resource = (RsResource)_object;
						resource.AddDelegate(inCallback);
					}

					return null;
				}
				else if (type.Equals(typeof(WiiResource)))
				{
					// Unwraps to the typed value, so callers get bytes, text, a Texture or an
					// RsBundle rather than the wrapper. For the audio and movie types this is
					// null, which the next step reports as ERROR.
					_object = ((WiiResource)_object).GetValue();
				}
			}

			if (inCallback != null)
				inCallback.DynamicInvoke(inURL, _object == null ? RsResourceLoadEvent.ERROR : RsResourceLoadEvent.COMPLETE, 1f, _object);

			Debug.Log("RsResourceManager already loaded " + inURL);

			return _object;
		}

		// The RsResource constructor queues its own load with RsWiiLoader, so this entry marks the
		// URL as in progress until RsResource.EventHandler replaces it.
		mLoadedResources[inURL] = new RsResource(inURL, inCallback, inType);

		return null;
	}

	/// <summary>
	/// Releases a loaded WiiResource with ReleaseImmediate and drops the entry whatever its state.
	/// An entry removed while still queued is written back by RsResource.EventHandler when its load
	/// runs.
	/// </summary>
	public static void Unload(string inURL)
	{
		object _object = null;

		// Quick locate
		if (mLoadedResources.TryGetValue(inURL, out _object))
		{
			if (_object != null)
			{
				WiiResource resource = _object as WiiResource;
				if (resource != null)
				{
					resource.ReleaseImmediate();
				}
			}

			Debug.Log("[-][-][-][-][-][-][-] Removing reference to asset: " + inURL);

			mLoadedResources.Remove(inURL);
		}
	}

	/// <summary>
	/// Only a loaded WiiResource can be flagged; absent, queued or failed entries return false.
	/// Flagged entries survive the cleanup in LoadLevelCallback.
	/// </summary>
	public static bool SetDontDestroy(string inURL, bool inDontDestroy)
	{
		object _object = null;

		// Quick locate
		if (mLoadedResources.TryGetValue(inURL, out _object))
		{
			if (_object != null)
			{
				WiiResource resource = _object as WiiResource;
				if (resource != null)
				{
					resource.pDontDestroy = inDontDestroy;
					return true;
				}
			}
		}

		return false;
	}

	public static object LoadAssetFromBundle(string inAssetPath)
	{
		return LoadAssetFromBundle(inAssetPath, null);
	}

	/// <summary>
	/// Expects exactly three slash-separated parts: "Levels/Town.unity3d/Door" gives bundle key
	/// "Levels/Town.unity3d" and asset "Door". Any other count asserts and returns null.
	/// </summary>
	public static object LoadAssetFromBundle(string inAssetPath, System.Type inType)
	{
		string[] parts = inAssetPath.Split(new char[] { '/' });

		UtDebug.Assert(parts.Length == 3, "MALFORMED ASSET PATH: " + inAssetPath);

		if (parts.Length == 3)
			return LoadAssetFromBundle(parts[0] + "/" + parts[1], parts[2], inType);

		return null;
	}

	/// <summary>
	/// Synchronous lookup only: returns null when the bundle is absent, still queued or failed, and
	/// never starts a load.
	/// </summary>
	public static object LoadAssetFromBundle(string inBundlePath, string inAssetName, System.Type inType)
	{
		object _object;

		if (mLoadedResources.TryGetValue(inBundlePath, out _object))
		{
			WiiResource resource = _object as WiiResource;
			if (resource != null)
			{
				RsBundle bundle = resource.GetValue() as RsBundle;
				if (bundle != null)
				{
					if (inType != null)
						return bundle.Load(inAssetName, inType);
					else
						return bundle.Load(inAssetName);
				}
				else
					Debug.LogError("ERROR: Object not an RsBundle: " + inBundlePath);
			}
		}

		return null;
	}

	/// <summary>
	/// If the bundle is loaded, the asset is fetched at once and the callback runs before
	/// returning. If the bundle is queued, the asset request joins that RsResource. If the bundle
	/// was never requested, a bundle load starts with this asset attached. Callbacks receive
	/// bundleURL + "/" + assetName as their URL.
	/// </summary>
	public static object LoadAssetFromBundle(string inBundleURL, string inAssetName, RsResourceEventHandler inCallback, System.Type inType)
	{
		object _object;

		if (mLoadedResources.TryGetValue(inBundleURL, out _object))
		{
			// The current state of the object will determine what we send back to the client

			RsBundle bundle = null;

			// Already loaded
			WiiResource resource = _object as WiiResource;
			if (resource == null)
				Debug.Log("NOTE: Bundle " + inBundleURL + " is not ready yet, Asset: " + inAssetName);
			else
				bundle = resource.GetValue() as RsBundle;
		
			if (bundle != null)
			{
				object _return = null;

				if (inType != null)
					_return = bundle.Load(inAssetName, inType);
				else
					_return = bundle.Load(inAssetName);

				if (inCallback != null)
				{
					string assetLoadUrl = inBundleURL + "/" + inAssetName;

					if (_return != null)
						inCallback.DynamicInvoke(assetLoadUrl, 
								   RsResourceLoadEvent.COMPLETE, 1.0f, _return);
					else
					{
						Debug.LogError("ERROR: Asset not found: " + inAssetName + ", AssetBundle: " + inBundleURL);
						inCallback.DynamicInvoke(assetLoadUrl, RsResourceLoadEvent.ERROR, 0f, null);
					}
				}

				return _return;
			}
			else
			{
				// Still queued
				if (_object != null && _object.GetType().Equals(typeof(RsResource)))
				{
					if (inCallback != null)
					{
						RsResource _resource = (RsResource)_object;
						_resource.AddAsset(inAssetName, inCallback, inType);
					}

					return null;
				}
				else
				{
					// Reached for a failed (null) entry or for a loaded resource that is not a
					// bundle.
					Debug.LogError("ERROR: Object not an AssetBundle: " + inBundleURL);

					if (inCallback != null)
						inCallback.DynamicInvoke(inBundleURL + "/" + inAssetName, RsResourceLoadEvent.ERROR, 0f, null);
				}
			}
		}
		else
		{
			// The bundle load itself gets no callback; only the request attached by AddAsset is
			// notified. An empty asset name attaches nothing, so no callback will follow.
			RsResource resource = new RsResource(inBundleURL, null, RsResourceType.ASSET_BUNDLE);
			resource.AddAsset(inAssetName, inCallback, inType);

			// Replace placeholder
			mLoadedResources[inBundleURL] = resource;
		}

		return null;
	}

	/// <summary>
	/// Keys are gathered first and removed afterwards because a Dictionary cannot be changed while
	/// it is enumerated. Only loaded bundles are touched; queued, failed and non-bundle entries
	/// stay in the table.
	/// </summary>
	public static void UnloadBundles()
	{
		List<string> stuffToDelete = new List<string>();

		foreach (KeyValuePair<string, object> pair in mLoadedResources)
		{
			if (pair.Value != null)
			{
				WiiResource resource = pair.Value as WiiResource;
				RsBundle bundle = resource != null ? resource.GetValue() as RsBundle : null;
				// Important note: RsResouces do not contain bundles, only WiiResources
				if (bundle != null)
				{
					Debug.Log("<>*<>*<>*<>*<>*<> Unloading bundle: " + pair.Key);

					bundle.Unload();

					stuffToDelete.Add(pair.Key);
				}
			}
		}

		foreach (string s in stuffToDelete)
		{
			mLoadedResources.Remove(s);
		}
	}

	public static void ClearResetValues() // DEBUG
	{
		Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* CLEARING RESET VALUES!");

		UtPersistentTypes.ClearAll();
	}

	/// <summary>
	/// A non-empty "load_level" value in PlayerPrefs, written by AppReset, marks a pending reset.
	/// </summary>
	public static bool IsResetEnabled()
	{
		if (PlayerPrefs.HasKey("load_level"))
		{
			string level = PlayerPrefs.GetString("load_level");
			return level != null && level != "";
		}
		
		return false;
	}

	/// <summary>
	/// Consumes the request left by AppReset. The key is cleared first so the same level is not
	/// reloaded on the next start. Bundles are then unloaded, and a loading screen is shown whose
	/// callback loads the requested level with Application.LoadLevel.
	/// </summary>
	public static void ProcessReset()
	{
		if (IsResetEnabled())
		{
			string level = PlayerPrefs.GetString("load_level");

			Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* RESET DETECTED, PREVIOUS LEVEL: " + mLastLevel);
			Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* RESET DETECTED, LOADING LEVEL: " + level);

			// Clear level
			PlayerPrefs.SetString("load_level", "");

			mCurrentLevel = level;

			UnloadBundles();

			// Setup a level progress bar
			// Instantiate object, init callback
			mLevelProgress = WiiLoadingScreen.Create(mCurrentLevel,
				                                 new WiiLoadingScreen.LoadEvent(ResetLoadLevelCallback),
			                                 	 WiiLoadingScreen.Phase.WAIT_FOR_LOADING_TRANSITION,
			                                    Application.loadedLevelName);
		}
	}

	private static void ResetLoadLevelCallback(string inLevel)
	{
		Application.LoadLevel(inLevel);
	}

	// Reset app with the last loaded scene playing in the background
	public static void AppReset(int inFadeTime, Vector2 inTexturePosition, string[] inTextureFileList)
	{
		AppReset(mCurrentLevel, inFadeTime, inTexturePosition, inTextureFileList);
	}

	/// <summary>
	/// Stores the outgoing level in mLastLevel, and the target in the "load_level" key that
	/// IsResetEnabled and ProcessReset read back.
	/// </summary>
	public static void AppReset(string inLoadLevel, int inFadeTime, Vector2 inTexturePosition, string[] inTextureFileList)
	{
		mLastLevel.pValue = mCurrentLevel;

		// Set the level that we're loading after the reset
		PlayerPrefs.SetString("load_level", inLoadLevel);

		Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* RESET AT LEVEL: " + pCurrentLevel);
		Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* LOAD LEVEL: " + inLoadLevel);

		// Should be last
		Application.Execute("");
	}

	/// <summary>
	/// Loads on top of the current scene with no loading screen and no table cleanup.
	/// </summary>
	public static void LoadLevelAdditive(string levelName)
	{
		mAdditiveLevelList.Add(levelName);

		Application.LoadLevelAdditive(levelName);
	}

	/// <summary>
	/// Only one switch runs at a time: a call made while mLevelToLoad is set is dropped. The
	/// loading screen calls LoadLevelCallback when it finishes; if no screen could be created, the
	/// callback runs at once.
	/// </summary>
	public static void LoadLevel(string inLevel)
	{
		if (mLevelToLoad != "")
			return;

		mLevelToLoad = inLevel;

		// Setup a level progress bar

		// Instantiate object, init callback
		mLevelProgress = WiiLoadingScreen.Create(inLevel, 
			                                 new WiiLoadingScreen.LoadEvent(LoadLevelCallback),
			                                 WiiLoadingScreen.Phase.FADE_OUT);

		// Level progress will be null if prefab not loaded
		if (mLevelProgress == null)
			LoadLevelCallback(inLevel);
	}

	/// <summary>
	/// Only on the web player platforms, where it requests "RS_DATA/&lt;level&gt;.unity3d", whose
	/// extension makes Load treat it as an asset bundle. Elsewhere it returns null and never calls
	/// inCallback.
	/// </summary>
	public static object PreloadLevel(string inLevel, RsResourceEventHandler inCallback)
	{
		if (Application.platform == RuntimePlatform.OSXWebPlayer ||
			Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			string assetBundleURL = "RS_DATA/" + inLevel + ".unity3d";

			return Load(assetBundleURL, inCallback);
		}

		return null;
	}

	public static void DestroyLoadScreen()
	{
		if (mLevelProgress != null)
		{
			mLevelProgress.FadeOutAndDestroy();
			mLevelProgress = null;
		}
	}

	/// <summary>
	/// Chooses an app reset when the product config requires one for this pair of levels or
	/// mResetFlag is set, and an in-place switch otherwise.
	/// </summary>
	private static void LoadLevelCallback(string inLevel)
	{
		UtDebug.Assert(inLevel == mLevelToLoad);

		// Determine if this level change requires an app reset
		bool resetRequired = ProductConfig.DoesLevelChangeRequireReset(mCurrentLevel, inLevel);

		if (!Application.isEditor)
		{
			// Output a memory stat at level load
			uint memBlock = WiiPerf.GetLargestFreeBlock(1);
			Debug.Log("MEM1 LARGEST BLOCK AVAILABLE ON LEVEL LOAD: " + memBlock.ToString());

			memBlock = WiiPerf.GetLargestFreeBlock(2);
			Debug.Log("MEM2 LARGEST BLOCK AVAILABLE ON LEVEL LOAD: " + memBlock.ToString());
		}

		if (resetRequired || mResetFlag)
		{
			AppReset(inLevel,
				ProductConfig.pResetFadeTime,
				ProductConfig.pResetTexturePosition,
				ProductConfig.pResetTextureNames);

			mResetFlag = false;
		}
		else
		{
			// mLastLevel is updated before mCurrentLevel is overwritten, so it holds the level
			// being left.
			mLastLevel.pValue = mCurrentLevel;			
			mCurrentLevel = mLevelToLoad;

			// Force this to be unsloaded!!!
			mpPath.Uninitialize();

			Debug.Log("ATTENTION >>>>>>>>>>>>>>>>>>> Cleaning up level: " + mLastLevel);

			// Delete anything not flagged to survive the level change
			List<string> stuffToDelete = new List<string>();

			// Every entry except a loaded WiiResource flagged pDontDestroy is removed, including
			// queued RsResources and failed nulls. Unflagged resources go through Release first.
			// Removal waits for the second loop because the Dictionary cannot change during
			// enumeration.
			foreach (KeyValuePair<string, object> pair in mLoadedResources)
			{
				if (pair.Value != null)
				{
					WiiResource resource = pair.Value as WiiResource;
					if (resource != null)
					{
						if (resource.pDontDestroy)
							continue;
						else
							resource.Release();
					}
				}

				stuffToDelete.Add(pair.Key);
			}

			foreach (string s in stuffToDelete)
			{
				Debug.Log("[-][-][-][-][-][-][-] Removing reference to asset: " + s);

				mLoadedResources.Remove(s);
			}

			// Trigger the load transition
			WiiLoadTransition.mNextLevel = mCurrentLevel;
			// The target goes to WiiLoadTransition, and the LoadTransition scene is loaded instead
			// of the target itself. Clearing mLevelToLoad afterwards lets LoadLevel accept the
			// next request.
			Application.LoadLevel("LoadTransition");

			mLevelToLoad = "";
		}
	}


	public static void LoadApp(string inApp)
	{
		Debug.LogError("ERROR: LoadApp NOT IMPLEMENTED!: " + inApp);
	}


	/// <summary>
	/// Both helpers return the URL unchanged.
	/// </summary>
	private static string ResolveURL(string inURL)
	{
		return ParseURL(inURL);
	}

	private static string ParseURL(string inURL)
	{
		return inURL;
	}

	//
	// INTERNAL CLASSES
	// ---------------------------------------------------------
	//

	public class WiiResource
	{
		/// <summary>
		/// An RsBundle for bundles, otherwise the UnityEngine.Object returned by Resources.Load.
		/// </summary>
		object mObject;
		RsResourceType mType;

		/// <summary>
		/// Read by LoadLevelCallback; set through SetDontDestroy and reset to false when a
		/// non-bundle object is released.
		/// </summary>
		bool mDontDestroy = false;


		public WiiResource(object inObject, RsResourceType inType)
		{
			mObject = inObject;
			mType = inType;
		}
		
		public bool pDontDestroy
		{
			get
			{
				return mDontDestroy;
			}
			set
			{
				mDontDestroy = value;
			}
		}

		/// <summary>
		/// Bundles are unloaded through RsBundle but keep their reference. Other objects are passed
		/// to Resources.UnloadAsset and then cleared. Unload uses this; level cleanup uses Release.
		/// </summary>
		public void ReleaseImmediate()
		{
			RsBundle bundle = mObject as RsBundle;
			if (bundle != null)
			{
				bundle.Unload();
			}
			else
			{
				Debug.Log("!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^! WiiResource released immediate: " + (mObject == null ? "NULL" : ((Object)mObject).name));
				Resources.UnloadAsset((Object)mObject);
				mObject = null;
				mDontDestroy = false;
			}
		}

		/// <summary>
		/// Differs from ReleaseImmediate only for non-bundle objects, whose reference is dropped
		/// without calling Resources.UnloadAsset.
		/// </summary>
		public void Release()
		{
			RsBundle bundle = mObject as RsBundle;
			if (bundle != null)
			{
				bundle.Unload();
			}
			else
			{
				Debug.Log("!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^! WiiResource released non-immediate (clear reference): " + (mObject == null ? "NULL" : ((Object)mObject).name));
				mObject = null;
				mDontDestroy = false;
			}
		}

		/// <summary>
		/// Converts by mType: XML gives the TextAsset bytes, TEXT_ASSET its text, IMAGE a Texture,
		/// ASSET_BUNDLE the RsBundle, and the audio and movie types null. An unlisted type such as
		/// NONE gives bytes for a TextAsset and the object itself otherwise. A cast throws if mType
		/// does not match what was loaded.
		/// </summary>
		public object GetValue()
		{
			object _object = null;

			if (mObject != null)
			{
				switch (mType)
				{
				case RsResourceType.ASSET_BUNDLE:
					_object = (RsBundle)mObject;
					break;
				case RsResourceType.XML:
					_object = ((TextAsset)mObject).bytes;
					break;
				case RsResourceType.IMAGE:
					_object = (Texture)mObject;
					break;
				case RsResourceType.TEXT_ASSET:
					_object = ((TextAsset)mObject).text;
					break;
				case RsResourceType.AUDIO:
					break;
				case RsResourceType.NONSTREAMING_AUDIO:
					break;
				case RsResourceType.MOVIE:
					break;
				default:
					if (mObject.GetType().Equals(typeof(TextAsset)))
						_object = ((TextAsset)mObject).bytes;
					else
						_object = mObject;
					break;
				}
			}

			return _object;
		}
	}


	/// <summary>
	/// Placeholder held in the table while a load is queued; it collects whole-resource callbacks
	/// and, for bundles, per-asset requests until its queued EventHandler runs.
	/// </summary>
	private class RsResource
	{
		RsResourceEventHandler mEventDelegate = null;
		RsResourceType mType;
		AssetList mAssets = null;


		private string mURL = "";

		public RsResource (string inURL, RsResourceEventHandler inCallback, RsResourceType inType)
		{
			mEventDelegate += inCallback;

			mURL = inURL;

			mType = inType;

			// RsWiiLoader calls EventHandler from a later Update, one queued load per frame; the
			// actual load happens inside that call.
			RsWiiLoader.Load(EventHandler);
		}

		public void AddAsset(string inAsset, RsResourceEventHandler inCallback, System.Type inAssetType)
		{
			if (inAsset != null && inAsset != "")
			{
				if (mAssets == null)
					mAssets = new AssetList();

				mAssets.AddAsset(inAsset, inCallback, inAssetType);
			}
		}

		public void AddDelegate(RsResourceEventHandler inCallback)
		{
			mEventDelegate += inCallback;
		}

		/// <summary>
		/// The event argument is ignored; the load runs synchronously through GetObject. The table
		/// entry is overwritten before callbacks run, so a callback that calls Load for the same
		/// URL sees the finished result, not this placeholder.
		/// </summary>
		public void EventHandler(RsResourceLoadEvent inEvent)
		{
			object _object = GetObject();

			if (_object != null)
			{
				// Replace the loading object with the actual object
				RsResourceManager.mLoadedResources[mURL] = _object;

				// Resolve this down to just the object
				if (_object.GetType().Equals(typeof(WiiResource)))
					_object = ((WiiResource)_object).GetValue();

				if (mEventDelegate != null)
					mEventDelegate.DynamicInvoke(mURL, RsResourceLoadEvent.COMPLETE, 1f, _object);

				if (mAssets != null)
				{
					mAssets.Process(mURL, RsResourceLoadEvent.COMPLETE, 1f, _object);
				}
			}
            else
            {
				RsResourceManager.mLoadedResources[mURL] = _object; // null now

				if (mEventDelegate != null)
					mEventDelegate.DynamicInvoke(mURL, RsResourceLoadEvent.ERROR, 1f, _object);

				if (mAssets != null)
					mAssets.Process(mURL, RsResourceLoadEvent.ERROR, 1f, _object);
            }
		}

		/// <summary>
		/// Splits the URL on dots, accepts one or two parts and uses the first as the lookup path:
		/// "Levels/Town.unity3d" gives "Levels/Town". A URL with more than one dot fails and
		/// returns null.
		/// </summary>
		public object GetObject()
		{
			object _object = null;

			string[] parts = mURL.Split(new char[] {'.'});

			if (parts != null && parts.Length > 0 && parts.Length <= 2)// .unity3d OR .unity3d.[.xml|.jpg]
			{
				if (mType == RsResourceType.ASSET_BUNDLE)
				{
					// Bundles are found through the bundle table and read from the DVD under
					// /unity/Data by entry name and index. Other types come from Resources.Load
					// with the extension removed.
					WiiBundleEntry entry = pBundleData.FindEntryFromPath(parts[0]);

					if (entry != null)
					{
						string dvdLoadPath = "/unity/Data/" + entry.Name;

						Debug.Log("<><><><><><><><><><><><><> ASSET BUNDLE PATH TO LOAD: " + dvdLoadPath + ", INDEX: " + entry.Index);

						// Allocation counters are sampled before and after, so the logs show the
						// memory each bundle load took.
						uint memory1Allocated = WiiPerf.Memory1Allocated();
						uint memory2Allocated = WiiPerf.Memory2Allocated();

						if (RsResourceManager.pAssetBundleBuffer != null)
						{
							AssetBundle bundle = WiiDVDFile.LoadAssetBundle(dvdLoadPath, (uint)entry.Index, 0xFFFF, RsResourceManager.pAssetBundleBuffer);
							
							_object = new WiiResource(RsBundle.CreateReference(bundle, dvdLoadPath, (int)entry.Index), mType);
						}
						else
						{
							_object = new WiiResource(RsBundle.CreateReference(WiiDVDFile.LoadAssetBundle(dvdLoadPath, (uint)entry.Index, 0xFFFF), dvdLoadPath, (int)entry.Index), mType);
						}
						
						Debug.Log("<><><><><><><><><><><><><> MEM1 USED FOR BUNDLE LOAD: " + (WiiPerf.Memory1Allocated() - memory1Allocated));
						Debug.Log("<><><><><><><><><><><><><> MEM2 USED FOR BUNDLE LOAD: " + (WiiPerf.Memory2Allocated() - memory2Allocated));
					}
					else
					{
						Debug.LogError("ERROR: ASSET BUNDLE NOT FOUND: " + parts[0]);
					}
				}
				else
				{
					Object asset = Resources.Load(parts[0]);
					if (asset != null)
						_object = new WiiResource(asset, mType);
				}
			}

			if (_object != null)
				Debug.Log("RsResourceManager loaded asset at " + mURL);
			else
				Debug.LogError("ERROR: RsResourceManager load failed for asset at " + mURL);

			return _object;
		}
	}


	/// <summary>
	/// Per-asset requests made against a bundle before it finished loading; each is served from the
	/// bundle once the bundle arrives.
	/// </summary>
	private class AssetList
	{
		private class Asset
		{
			public string mName = "";
			public System.Type mType = null;
			public RsResourceEventHandler mEventDelegate = null;

			public Asset (string inName, RsResourceEventHandler inCallback, System.Type inType)
			{
				mName = inName;
				mType = inType;

				mEventDelegate = inCallback;
			}

			/// <summary>
			/// Each request is reported under bundleURL + "/" + name. On COMPLETE the object must
			/// be exactly an RsBundle; a wrong type or a missing asset becomes ERROR with progress
			/// 0.
			/// </summary>
			public void Process(string inBundleURL, RsResourceLoadEvent inEvent, float inProgress, object inBundle)
			{
				if (mEventDelegate != null)
				{
					string assetLoadUrl = inBundleURL + "/" + mName;

					switch (inEvent)
					{
						case RsResourceLoadEvent.PROGRESS:
							mEventDelegate.DynamicInvoke(assetLoadUrl, RsResourceLoadEvent.PROGRESS, inProgress, null);
							break;
						case RsResourceLoadEvent.COMPLETE:
							if (inBundle.GetType().Equals(typeof(RsBundle)) == false)
							{
								Debug.LogError("ERROR: Object not an RsBundle: " + inBundleURL);
								mEventDelegate.DynamicInvoke(assetLoadUrl, RsResourceLoadEvent.ERROR, 0f, null);
							}
							else
							{
								object _object = null;
								if (mType != null)
									_object = ((RsBundle)inBundle).Load(mName, mType);
								else
									_object = ((RsBundle)inBundle).Load(mName);

								if (_object != null)
									mEventDelegate.DynamicInvoke(assetLoadUrl, RsResourceLoadEvent.COMPLETE, inProgress, _object);
								else
								{
									Debug.LogError("ERROR: Asset not found: " + mName + ", AssetBundle: " + inBundleURL);
									mEventDelegate.DynamicInvoke(assetLoadUrl, RsResourceLoadEvent.ERROR, 0f, null);
								}
							}
							break;
						case RsResourceLoadEvent.ERROR:
							mEventDelegate.DynamicInvoke(assetLoadUrl, RsResourceLoadEvent.ERROR, 0f, null);
							break;
					}
				}
			}
		}


		private List<Asset> mList = new List<Asset>();


		public void AddAsset(string inName, RsResourceEventHandler inCallback, System.Type inType)
		{
			mList.Add(new Asset(inName, inCallback, inType));
		}

		/// <summary>
		/// Requests are notified in the order they were added.
		/// </summary>
		public void Process(string inBundleURL, RsResourceLoadEvent inEvent, float inProgress, object inBundle)
		{
			foreach (Asset asset in mList)
			{
				asset.Process(inBundleURL, inEvent, inProgress, inBundle);
			}
		}
	}
}
