/*
 * Drives a persistent full-screen fade overlay through a fixed sequence of phases during a level
 * change. Create activates the single instance registered in Awake, resets its fields and picks a
 * starting phase. Update then advances mCurrentPhase in enum order: fade out while a forced save
 * finishes, wait for the transition level, an optional global-data step, wait for the target
 * level, load "_Ext" additive levels and wait for FadeOutAndDestroy, then fade in and deactivate.
 * Global volume follows the overlay alpha, and engine loading mode is on between the end of fade
 * out and the start of fade in.
 */
using UnityEngine;

public class WiiLoadingScreen : MonoBehaviour
{
	public Texture	_FadeTexture;
	public float	_FadeTime;
	public Color	_FadeColor = Color.black;

	private static WiiLoadingScreen mInstance = null;

	public delegate void LoadEvent(string inLevel);

	public enum Phase
	{
		INACTIVE = 0,
		FADE_OUT,
		WAIT_FOR_LOADING_TRANSITION,
		LOAD_GLOBAL_DATA,
		WAIT_FOR_NEXT_LEVEL,
		WAIT_FOR_FADE_IN_AND_DESTROY,
		FADE_IN_AND_DESTROY
	}

	private Phase mCurrentPhase;
	private float mStartTime;
	private float mEndTime;

	public static bool pActive
	{
		// True while the game object is active, which Create sets and the final phase clears.
		get { return mInstance != null && mInstance.gameObject.active == true; }
	}

	public static bool pTransitionPhaseComplete
	{
		// True from WAIT_FOR_NEXT_LEVEL onward; WiiLoadTransition waits on this before loading.
		get { return mInstance != null && mInstance.mCurrentPhase > Phase.LOAD_GLOBAL_DATA; }
	}

	private string mTransitionLevel = WiiLoadTransition.TRANSITION_LEVEL;
	public string pTransitionLevel
	{
		get { return mTransitionLevel; }
		set { mTransitionLevel = value; }
	}

	private string mLevelToLoad = "";
	private LoadEvent mLoadCallback = null;
	private bool mMarkForFadeOut = false;
	private bool mLoadGlobalData = false;
	public bool pLoadGlobalData
	{
		get { return mLoadGlobalData; }
		set { mLoadGlobalData = value; }
	}
	private int mAdditiveLevelCount = 0;
	private bool mLoadingModeActive = false;

	private void Awake()
	{
		// A duplicate only logs an error; the first instance stays registered.
		if(mInstance != null)
			Debug.LogError("ERROR: There is more than one instance of the loading screen!!");
		else
		{
			DontDestroyOnLoad(gameObject);
			// Starts hidden; only Create activates it.
			gameObject.active = false;
			mInstance = this;
		}
	}

	private void OnGUI()
	{
		GUI.depth = 1;
		GUI.skin = null;

		// The alpha of _FadeColor sets the overlay's opacity.
		GUI.color = _FadeColor;

		Rect hrec = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(hrec, _FadeTexture);
	}

	private void EnableLoadingMode()
	{
		// Volume is zeroed on every call, but the engine loading screen is switched on only once
		// per activation.
		SnChannel.pGlobalVolume = 0.0f;

		if(mLoadingModeActive == true)
			return;

		mLoadingModeActive = true;
		Application.EnableLoadingScreen(2);
	}

	private void DisableLoadingMode()
	{
		if(mLoadingModeActive == false)
			return;

		mLoadingModeActive = false;
		Application.EnableLoadingScreen(0);
	}

	private void Update()
	{
		Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ " +
					"LOAD SCREEN - " +
					"PHASE: " + mCurrentPhase + ", " + 
					"START: " + mStartTime + ", " + 
					"END: " + mEndTime + ", " + 
					"TIME: " + Time.time);

		switch(mCurrentPhase)
		{
			case Phase.FADE_OUT:
				// A zero mStartTime marks the phase's first frame; the fade start also forces a
				// save.
				if(mStartTime == 0)
				{
					mStartTime = Time.time;
					mEndTime = mStartTime + _FadeTime;
					WiiManager.ForcedSaveRecord2();
				}

				// Alpha ramps from 0 to 1 over _FadeTime; with _FadeTime 2, 0.5 s in gives alpha
				// 0.25 and volume 0.75, and a zero _FadeTime skips the ramp.
				if(_FadeTime > 0.0f && Time.time < mEndTime)
				{
					float hlerp = Mathf.InverseLerp(mStartTime, mEndTime, Time.time);
					_FadeColor.a = Mathf.Lerp(0.0f, 1.0f, hlerp);
					SnChannel.pGlobalVolume = (1.0f - _FadeColor.a);
				}
				else if(WiiManager.pLastSaveComplete == false)
				{
					Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ SAVING IN PROGRESS!!");
				}
				else
				{
					mStartTime = 0.0f;
					mEndTime = 0.0f;
					_FadeColor.a = 1.0f;
					SnChannel.pGlobalVolume = 0.0f;

					mCurrentPhase++;

					// The callback runs once and is cleared, so the next phase won't repeat it.
					if(mLoadCallback != null)
					{
						mLoadCallback(mLevelToLoad);
						mLoadCallback = null;
					}

					EnableLoadingMode();
				}
				break;

			case Phase.WAIT_FOR_LOADING_TRANSITION:
				if(Application.loadedLevelName == mTransitionLevel)
				{
					EnableLoadingMode();

					// One-frame latch: the phase advances on the second frame the transition level
					// is loaded.
					if(mStartTime == 0)
						mStartTime = Time.time;
					else
					{
						mStartTime = 0.0f;
						mEndTime = 0.0f;

						mCurrentPhase++;

						if(mLoadCallback != null)
						{
							mLoadCallback(mLevelToLoad);
							mLoadCallback = null;
						}
					}
				}
				break;

			case Phase.LOAD_GLOBAL_DATA:
				EnableLoadingMode();
				// With pLoadGlobalData false the phase passes in one frame; when true it takes one
				// extra frame and clears the flag.
				if(mLoadGlobalData == true)
				{
					if(mStartTime == 0)
						mStartTime = Time.time;
					else
					{
						mStartTime = 0.0f;
						mEndTime = 0.0f;

						mCurrentPhase++;

						mLoadGlobalData = false;
					}
				}
				else
					mCurrentPhase++;
				break;

			case Phase.WAIT_FOR_NEXT_LEVEL:
				EnableLoadingMode();
				// Waits until a level other than the transition level is loaded, plus one more
				// frame.
				if(Application.loadedLevelName != mTransitionLevel)
				{
					if(mStartTime == 0)
						mStartTime = Time.time;
					else
					{
						mStartTime = 0.0f;
						mEndTime = 0.0f;

						mCurrentPhase++;
					}
				}
				break;

			case Phase.WAIT_FOR_FADE_IN_AND_DESTROY:
				EnableLoadingMode();
				// One additive level loads per frame, counting down; a count of 3 loads _Ext3,
				// _Ext2, then _Ext1, named after RsResourceManager.pCurrentLevel.
				if(mAdditiveLevelCount > 0)
				{
					string hlevelToLoad = RsResourceManager.pCurrentLevel + "_Ext" + mAdditiveLevelCount;

					Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ " + 
							"LOADING ADDITIVE LEVEL: " + hlevelToLoad);

					Application.LoadLevelAdditive(hlevelToLoad);
					
					mAdditiveLevelCount--;
				}
				else if(mMarkForFadeOut == true)
				{
					// Reached only after every additive level is loaded and FadeOutAndDestroy has
					// been called.
					mCurrentPhase++;
				}
				break;

			case Phase.FADE_IN_AND_DESTROY:
				DisableLoadingMode();
				if(mStartTime == 0)
				{
					mStartTime = Time.time;
					mEndTime = mStartTime + _FadeTime;
				}

				if(_FadeTime > 0.0f && Time.time < mEndTime)
				{
					float hlerp = Mathf.InverseLerp(mStartTime, mEndTime, Time.time);
					// Reverse ramp from opaque to clear, with volume rising as alpha falls.
					_FadeColor.a = Mathf.Lerp(1.0f, 0.0f, hlerp);
					SnChannel.pGlobalVolume = (1.0f - _FadeColor.a);
				}
				else
				{
					mStartTime = 0.0f;
					mEndTime = 0.0f;
					_FadeColor.a = 0.0f;
					SnChannel.pGlobalVolume = 1.0f;
					mCurrentPhase = Phase.INACTIVE;

					// Deactivating stops Update and OnGUI and makes pActive false.
					gameObject.active = false;

					Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ " +
							"LOAD SCREEN DESTROYED!!");
				}
				break;
		}

	}

	/// <summary>
	/// Only read in WAIT_FOR_FADE_IN_AND_DESTROY, and Create resets it, so it must be called after
	/// Create.
	/// </summary>
	public void FadeOutAndDestroy()
	{
		mMarkForFadeOut = true;
	}

	/// <summary>
	/// Uses WiiLoadTransition's default transition level.
	/// </summary>
	public static WiiLoadingScreen Create(string inLevel, LoadEvent inCallback, Phase inStartPhase)
	{
		return Create(inLevel, inCallback, inStartPhase, WiiLoadTransition.TRANSITION_LEVEL);
	}

	public static WiiLoadingScreen Create(string inLevel, LoadEvent inCallback, Phase inStartPhase, string inTransitionLevel)
	{
		Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ " + 
				"LOAD SCREEN CREATED!!");

		if(mInstance == null)
		{
			Debug.LogError("ERROR: Failed to find instance of WiiLoadingScreen script!");
			return null;
		}

		// Only one load runs at a time; a second request gets null.
		if(mInstance.gameObject.active == true)
		{
			Debug.LogError("ERROR: WiiLoadingScreen is already active!");
			return null;
		}

		mInstance.gameObject.active = true;
		mInstance.mStartTime = 0.0f;
		mInstance.mEndTime = 0.0f;
		mInstance.mMarkForFadeOut = false;
		mInstance.mTransitionLevel = inTransitionLevel;
		mInstance.mLevelToLoad = inLevel;
		mInstance.mAdditiveLevelCount = ProductConfig.GetAdditiveLevelCount(inLevel);
		mInstance.mLoadCallback = inCallback;
		mInstance.mCurrentPhase = inStartPhase;
		// Fade-out starts transparent and later phases start opaque; other phases keep the current
		// alpha.
		switch(inStartPhase)
		{
			case Phase.FADE_OUT:
				mInstance._FadeColor.a = 0.0f;
				break;
			case Phase.WAIT_FOR_LOADING_TRANSITION:
				mInstance._FadeColor.a = 1.0f;
				break;
			case Phase.WAIT_FOR_NEXT_LEVEL:
				mInstance._FadeColor.a = 1.0f;
				break;
			case Phase.WAIT_FOR_FADE_IN_AND_DESTROY:
			case Phase.FADE_IN_AND_DESTROY:
				mInstance._FadeColor.a = 1.0f;
				break;
		}

		return mInstance;
	}
}
