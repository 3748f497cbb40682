/*
 * Picks the avatar object the scene edits, shows it once its data is ready, and tears the scene
 * down on exit. Awake uses the scene object named PfBuildAvatar when it carries modifiable
 * AvAvatarProperties, and otherwise the level's _LocalAvatar. It then binds the slot's AvatarData
 * to that avatar and places it at the start marker. Start hides every renderer. Update reveals the
 * avatar and starts the idle loop on the first frame the data reports initialized, then starts
 * music and tutorials once the loading screen is gone. Other scripts reach this class through its
 * static fields and through the static wrappers, which do nothing until Awake has set mScript.
 */
using UnityEngine;

public class AvAvatarCreator : MonoBehaviour
{
	/// <summary>
	/// Avatar object being edited; the UI rotates it and the status window photographs it. It stays
	/// null if no avatar was found.
	/// </summary>
	static public GameObject mInstance = null;
	static public AvAvatarCreator mScript = null;
	static public GUISkin mDebugSkin = null;
	/// <summary>
	/// Loaded from the profile slot in Awake and written back to the display data in End;
	/// UiAVCreator polls its pIsInitialized to enable the OK button.
	/// </summary>
	static public AvatarData mAvatarData = null;

	public string _ExitToScene = "";
	public string _ReturnMarker = "";

	bool mMakeAvatarVisible = false;
	public SnSound _BackgroundMusic = null;
	public TextAsset _TutorialTextAsset = null;
	public Transform _AvatarStartMarker = null;
	public GameObject _LocalAvatar = null;
	public GUISkin _DebugSkin = null;
	bool mLocalAvatarInUse = false;
	
	bool mLoadingDone;
	
	AvAvatar mAvatar = null;

	public static TextAsset GetTutorialTable()
	{
		if (mScript)
		{
			return mScript._TutorialTextAsset;
		}
		
		return null;
	}
	
	public static void PlayAnimation(string inAnimName)
	{
		if (mScript)
		{
			mScript.PlayAnim(inAnimName);
		}
	}
	
	public static void EndScene()
	{
		if (mScript)
		{
			mScript.End();
		}
	}
	
	void Awake()
	{
		mAvatarData = PlayerManager.GetAvatarDataFromSlot(UiProfiles.pSlotIdx);
		UtDebug.Assert(mAvatarData != null, "NO AVATAR DATA AVAILABLE!!");
		
		GameObject avatarPrefab = GameObject.Find("PfBuildAvatar");
		mInstance = avatarPrefab;
		AvAvatarProperties avAvatarProperties = null;
		if (mInstance != null)
		{
			// see if we're dealing with a modifiable avatar
			avAvatarProperties = (AvAvatarProperties)mInstance.GetComponent(typeof(AvAvatarProperties));				
		}
		
		// The level's avatar replaces the scene one when no object was found, it lacks
		// AvAvatarProperties, or it is marked unmodifiable; without a _LocalAvatar, mInstance
		// keeps whatever Find returned.
		if (avatarPrefab == null || avAvatarProperties == null || avAvatarProperties._Modifiable == false)
		{
			if (_LocalAvatar != null)
			{
				// avatar specified in level is what we are going to use:
				mLocalAvatarInUse = true;
				
				// move this avatar to the start marker:
				if (_AvatarStartMarker != null)
				{
					_LocalAvatar.transform.position = _AvatarStartMarker.transform.position;
					_LocalAvatar.transform.rotation = _AvatarStartMarker.transform.rotation;
				}
				
				// activate actual avatar game object:
				_LocalAvatar.SetActiveRecursively(true);

				// assign avatar to be modified from loaded scene:
				mInstance = _LocalAvatar;
			}
		}

		if (mInstance != null)
		{
			mAvatar = mInstance.GetComponent("AvAvatar") as AvAvatar;
			if (mAvatarData != null)
			{
				mAvatarData.Init(mInstance);
			}
			
			if (_AvatarStartMarker != null)
			{
				mInstance.transform.position = _AvatarStartMarker.transform.position;
				mInstance.transform.rotation = _AvatarStartMarker.transform.rotation;
			}
		}

		mScript = this;
		mDebugSkin = _DebugSkin;
	}
	
	void Update()
	{
		// One-shot: the flag stops SetupAvatar from repeating after the data first reports
		// initialized.
		if (!mMakeAvatarVisible)
		{
			if (mAvatarData.pIsInitialized)
			{
				mMakeAvatarVisible = true;
				SetupAvatar();
			}
		}
		
		// Waits for the loading screen to close so music and tutorials do not start behind it;
		// mLoadingDone makes this run once.
		if (!mLoadingDone && !WiiLoadingScreen.pActive)
		{
			mLoadingDone = true;
			
			// Start background music
			if (_BackgroundMusic != null)
			{
				_BackgroundMusic.Play();
			}

			// When starting tnAVFirstTime returns false, tnAVRevisit is tried instead; nothing
			// starts when pLastLevel is empty or no tutorial table is set.
			if (RsResourceManager.pLastLevel != "" && _TutorialTextAsset != null && TutorialManager.StartTutorial(_TutorialTextAsset, "tnAVFirstTime", true, 2, null) == false)
			{
				TutorialManager.StartTutorial(_TutorialTextAsset, "tnAVRevisit", false, 2, null);
			}
		}
	}
		
	void SetupAvatar()
	{
		if (mInstance != null)
		{
			// Only the scene avatar gets its AvAvatar activated and its state set to IDLE; the
			// renderers that Start hid are re-enabled on either avatar.
			if (!mLocalAvatarInUse)
			{
				mAvatar.SetActive(true);
				mAvatar.pState = AvAvatarState.IDLE;
			}
			
			Component[] components = mInstance.GetComponentsInChildren(typeof(Renderer));
			foreach (Renderer renderer in components)
			{
				renderer.enabled = true;
			}
		
			PlayAnim("Idle");
		}		
	}
	
	void Start()
	{  
		// Keeps the avatar invisible until Update sees its data initialized.
		Component[] components = mInstance != null ? mInstance.GetComponentsInChildren(typeof(Renderer)) : new Component[0];
		foreach (Renderer renderer in components)
		{
			renderer.enabled = false;
		}

		RsResourceManager.DestroyLoadScreen();
		
		mMakeAvatarVisible = false;
	}

	void End()
	{   
		if (mLocalAvatarInUse)
		{
			mLocalAvatarInUse = false;
			
			_LocalAvatar.SetActiveRecursively(false);
		}
		
		if (_ReturnMarker != "" && mAvatar != null)
		{
			mAvatar.pStartLocation = _ReturnMarker;
	    }
		
		TutorialManager.StopTutorials();
		AvPartAssets.Release(); // required so next time we enter we start totally fresh
		// The display data is indexed by slot minus one, matching the indexing UiAVCreator uses
		// for display names.
		ProfileDisplayData.pInstance.SetAvatarDataAtIdx(UiProfiles.pSlotIdx-1, mAvatarData);
		ProfileDisplayData.Save();
		
		// An empty _ExitToScene returns to whichever level was loaded before this one.
		if (_ExitToScene != "")
		{
			RsResourceManager.LoadLevel(_ExitToScene);
		}
		else
		{
			RsResourceManager.LoadLevel(RsResourceManager.pLastLevel);
		}		
	}
	
	public void PlayAnim(string inAnimName) 
	{
	    if (mInstance != null)
	    {
	        //get a new animation object
	        AvAvatarAnimation anim = new AvAvatarAnimation(inAnimName);
	        // Looping with zero fade, so the idle clip takes over at once instead of blending.
	        anim.mWrapMode = WrapMode.Loop;
	        anim.mFadeLength = 0.0f;
	
         	//let the avatar know it should animate...
         	mInstance.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);
	    }
	}
	
} // AvAvatarCreator
