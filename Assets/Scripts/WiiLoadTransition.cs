/*
 * Runs in the intermediate transition level. On Awake it unloads the assets of the level just
 * left: its base level, the additive levels listed by RsResourceManager, and its numbered "_Ext"
 * levels. It then loads mNextLevel, either at Start or from Update once WiiLoadingScreen reports
 * its transition phase complete and, if mWaitForButton is set, the ContinueTransition button is
 * released. LoadNextLevel moves mNextLevel into mLastLevel, so the next Awake in this scene knows
 * what to unload.
 */
using UnityEngine;

public class WiiLoadTransition : MonoBehaviour
{
	public const string TRANSITION_LEVEL = "LoadTransition";

	/// <summary>
	/// Set by callers before entering the transition level; LoadNextLevel consumes it and clears
	/// it.
	/// </summary>
	public static string mNextLevel = "";

	/// <summary>
	/// Holds the level last loaded from here so the next Awake can unload it; Awake clears it
	/// afterward.
	/// </summary>
	private static string mLastLevel = "";
	public static bool mWaitForButton = false;
	/// <summary>
	/// Object count at the previous LoadNextLevel, used to report how many objects were gained
	/// since.
	/// </summary>
	private static int mLastObjectCount = 0;

	private void Awake ()
	{
		Debug.Log("TRANSITION FROM: " + mLastLevel + ", TO: " + mNextLevel);

		//work around for streaming assets taking 3D space in memory
		if (mLastLevel != "")
		{
			Application.UnloadLevelAssets(mLastLevel, true);
			// Extension levels are named base plus "_Ext1" through "_ExtN"; a count of 2 for "Foo"
			// unloads Foo_Ext1 and Foo_Ext2.
			int hadditiveLevelCount = ProductConfig.GetAdditiveLevelCount(mLastLevel);
			for (int i = 0; i < RsResourceManager.mAdditiveLevelList.Count; i++)
			{
				Application.UnloadLevelAssets(RsResourceManager.mAdditiveLevelList[i], true);
			}
			RsResourceManager.mAdditiveLevelList.Clear();
			for (int i = 0; i < hadditiveLevelCount; i++)
			{
				Application.UnloadLevelAssets(mLastLevel + "_Ext" + (i + 1), true);
			}

			Application.GarbageCollectUnusedAssets ();
		}
		mLastLevel = "";
	}

	private void Start()
	{
		// When the loading screen is active, or a button press is awaited, loading is left to
		// Update.
		if(mWaitForButton == false && WiiLoadingScreen.pActive == false)
			LoadNextLevel();
	}

	private void Update()
	{
		if(WiiLoadingScreen.pTransitionPhaseComplete == false)
			return;

		if(mWaitForButton == true)
		{
			// Skips a click already handled this frame, then marks it processed and resets axes so
			// the release isn't seen again in the next level.
			if(UiInterface.mClickProcessedFrame != Time.frameCount && Input.GetButtonUp("ContinueTransition") == true)
			{
				UiInterface.MarkInputProcessed();
				Input.ResetInputAxes();
				LoadNextLevel();
			}
		}
		else
		{
			LoadNextLevel();
		}
	}

	private int GetObjectCount()
	{
		Object[] objects = Object.FindObjectsOfTypeAll(typeof(Object));
		if(objects != null)
			return objects.Length;
		return 0;
	}

	private void LoadNextLevel()
	{
		// Counts every loaded object, assets included.
		int currentObjectCount = GetObjectCount();

		GameObject statsGO = GameObject.Find("PfWiiDebugStats");
		if(statsGO != null)
		{
			// Memory and object stats go to a debug stats object only if one is in the scene.
			statsGO.SendMessage("OnMem1TransUpdate", (int)WiiPerf.GetLargestFreeBlock(1u), 	SendMessageOptions.DontRequireReceiver);
			statsGO.SendMessage("OnMem2TransUpdate", (int)WiiPerf.GetLargestFreeBlock(2u), 	SendMessageOptions.DontRequireReceiver);
			statsGO.SendMessage("OnObjectGainUpdate", (currentObjectCount - mLastObjectCount), 						SendMessageOptions.DontRequireReceiver);
			statsGO.SendMessage("ResetFpsCount");
		}

		mLastObjectCount = currentObjectCount;

		mLastLevel = mNextLevel;
		mNextLevel = "";

		// With no next level set, only an error is logged and the scene stays.
		if(mLastLevel != "")
		{
			Application.LoadLevel(mLastLevel);
		}
		else
			Debug.LogError("ERROR: NEXT LEVEL NOT SPECIFIED IN TRANSITION LEVEL!!");
	}
}
