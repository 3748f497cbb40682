/*
 * Keeps one persistent object that renders an avatar into preassigned render textures for profile
 * slots, and records which profile index owns each texture. ProfileSnapEnable(true) must run
 * before TakeSnap after start or a level load: it clones _TargetObject into mAvatar and calls
 * SetupSnap, which sets up the camera and light. TakeSnap then loads that slot's head data onto
 * the avatar, points the camera at the slot's texture and appends a ProfileTexture entry.
 * IsProfileSnapTaken and DeleteSnap find and remove entries by profile index, and every static
 * member reaches state through mInstance, which Awake sets.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Links a render texture to the profile index it was rendered for and the UI item that asked for
/// it.
/// </summary>
public class ProfileTexture 
{
	public RenderTexture 	mTexture;
	public int 				mForProfileIdx;
	public UiItem 			mItem;
}

public class ProfileSnap : MonoBehaviour 
{
	static public ProfileSnap	mInstance;
	/// <summary>
	/// Indexed by profile index: TakeSnap renders slot inIdx into element inIdx.
	/// </summary>
	public RenderTexture[] 		_TargetTextures;
	public GameObject 			_TargetObject;
	public float				_CamZOffset = 1;
	/// <summary>
	/// Applied after LookAt, so it raises the camera without re-aiming it at the avatar.
	/// </summary>
	public float 				_CamYOffset = 1.3f;
	
	[System.NonSerialized]
	public List<ProfileTexture> mProfileTextures;
	
	Camera				mRenderCam;
	Light				mRenderLight;
	GameObject 			mAvatar;
	AvatarData        	mCurrentAvatar;
	
	/// <summary>
	/// True means the avatar clone must be rebuilt on the next ProfileSnapEnable(true); a level
	/// load sets it again.
	/// </summary>
	bool mInitAvatar = true;
	
	public static AvatarData pCurrentAvatar
	{
		get
		{
			return mInstance.mCurrentAvatar;
		}
	}
	
	public static GameObject pAvatar
	{
		get
		{
			return mInstance.mAvatar;
		}
	}
	
    void Awake () 
    {
        mInstance = this;
        
        mProfileTextures = new List<ProfileTexture>();
        
        // The object, its template and the textures all survive scene loads, so entries can keep
        // pointing at the same textures.
        DontDestroyOnLoad( gameObject );
        DontDestroyOnLoad( _TargetObject );
        
		for (int i = 0; i < _TargetTextures.Length; i++)
		{
			DontDestroyOnLoad(_TargetTextures[i]);	
		}
    }
	
	// Use this for initialization
	void Start () 
	{
		ProfileSnapEnable( false );
	}
	
	
	/// <summary>
	/// Returns the list position of the first entry for inIdx, not the profile index, or -1 when
	/// there is none.
	/// </summary>
	static public int IsProfileSnapTaken(int inIdx)
	{
		int lIdx = -1;
		for (int i = 0; i < mInstance.mProfileTextures.Count; i++)
		{
			if (mInstance.mProfileTextures[i].mForProfileIdx == inIdx)
			{
				lIdx = i;
				break;
			}
		}
		return lIdx;
	}
	
	static public void DeleteSnap(int inIdx)
	{
		int lIdx = IsProfileSnapTaken(inIdx);
		
		if (lIdx == -1)
		{
			return;
		}
		// Removes only the first matching entry; the texture itself stays in _TargetTextures for
		// reuse.
		mInstance.mProfileTextures.RemoveAt( lIdx );
	}
	
	
	public Texture TakeSnap (int inIdx, UiItem inItem, bool inCheckDuplicate)  
	{
		return TakeSnap(inIdx, inItem, inCheckDuplicate, false);
	}
	
	
	public Texture TakeSnap (int inIdx, UiItem inItem, bool inCheckDuplicate, bool inUseDefaultAvatar)  
	{
		int lIdx = IsProfileSnapTaken(inIdx);
		
		// With the check on, an existing texture is returned without re-rendering; with it off, a
		// further entry is appended even if one already exists for inIdx.
		if (inCheckDuplicate && lIdx != -1)
		{
			return mProfileTextures[lIdx].mTexture;
		}
		
		if (!inUseDefaultAvatar)
		{
			if ( inIdx >= ProfileDisplayData.pInstance.pHeadDataAt.Length || inIdx < 0 )
			{
				UtDebug.LogError( "Out of index!!!" );
				return null;
			}
			
			mCurrentAvatar = ProfileDisplayData.pInstance.pHeadDataAt[ inIdx ];		
			
			if ( mCurrentAvatar == null || mAvatar == null )
			{
				UtDebug.LogError( "Error!!! data is null" );
				return null;
			}
			
			
			AvAvatarProperties avAvatar = mAvatar.GetComponent(typeof(AvAvatarProperties)) as AvAvatarProperties;
			
			// The array is replaced on each call, so the avatar loads without these three parts.
			avAvatar._DontLoadParts = new string[3];
			
			avAvatar._DontLoadParts[0] = "Legs";                                     
			avAvatar._DontLoadParts[1] = "Feet";          
			avAvatar._DontLoadParts[2] = "Top";
		}
		else
		{
			mCurrentAvatar = AvatarData.CreateDefault();
		}
		mCurrentAvatar.Init( mAvatar );
		
		Debug.Log("TargetTextureIndex: " + inIdx);
		
		RenderTexture lTexture = null;
		// If inIdx is at least the texture count, lTexture stays null; the assert reports it, but
		// the entry is still added.
		if (inIdx < _TargetTextures.Length)
		{
			lTexture = _TargetTextures[inIdx];	
		}
		
		UtDebug.Assert(lTexture != null , " Render texture not defined!!!");
		
		// The camera keeps rendering into this texture until ProfileSnapEnable(false) clears
		// targetTexture.
		mRenderCam.targetTexture = lTexture;
		
		ProfileTexture lProfileTexture = new ProfileTexture();
		lProfileTexture.mTexture = lTexture;
		
		lProfileTexture.mForProfileIdx = inIdx;
		lProfileTexture.mItem = inItem;
		mProfileTextures.Add(lProfileTexture);
		
		return lTexture;
	}
	
	void SetupSnap ()
	{
		// The setup runs only once, because mRenderCam stays set after the first call.
		if (mRenderCam != null)
		{
			return;
		}
		
		
		GameObject snapCamera		= gameObject.transform.Find( "SnapCamera" ).gameObject;
		
		snapCamera.transform.position = mAvatar.transform.position + mAvatar.transform.forward*_CamZOffset;
		snapCamera.transform.LookAt(mAvatar.transform);
		snapCamera.transform.position += Vector3.up*_CamYOffset;
		
		
		mRenderCam = snapCamera.camera;
		
		// The shift builds a mask with only that layer's bit set, so layer 8 gives 256 and the
		// camera sees only Snapshot objects.
		mRenderCam.cullingMask = 1 << LayerMask.NameToLayer("Snapshot");
		mRenderCam.transform.parent = transform;
		
		GameObject golight		= gameObject.transform.Find( "Pointlight" ).gameObject;
		
		mRenderLight = golight.light;
		
		mRenderLight.type = LightType.Point;
		// The light sits at the camera position, so the avatar is lit from the viewing side.
		mRenderLight.transform.position = mRenderCam.transform.position;
		mRenderLight.transform.parent = transform;
		
		ProfileSnapEnable( false );
	}
	
	static public void ProfileSnapEnable(
										    bool inFlag
	                             	    )
	{
		if ( !inFlag &&
			 mInstance.mRenderCam != null )
		{
			mInstance.mRenderCam.targetTexture = null;	
		}
		
		if (inFlag &&
			 mInstance.mInitAvatar)
		{
			if ( mInstance.mAvatar != null )
			{
				DestroyImmediate( mInstance.mAvatar );
			}
			
			mInstance.mInitAvatar = false;
			mInstance.mProfileTextures.Clear();
			// The template is activated before cloning so the clone starts active, then
			// deactivated again so only the clone shows.
			mInstance._TargetObject.SetActiveRecursively(true);
			mInstance.mAvatar = Instantiate( mInstance._TargetObject ) as GameObject;
			mInstance.mAvatar.transform.parent = mInstance.transform;
			mInstance._TargetObject.SetActiveRecursively(false);
			mInstance.SetupSnap();
		}
		
		if ( mInstance != null )
		{
			mInstance.gameObject.SetActiveRecursively( inFlag );
			// Children follow inFlag, but the root stays active so this component keeps running
			// while hidden.
			mInstance.gameObject.active = true;
		}
		
	}
	
	public void OnLevelWasLoaded(int inIdx)
	{
		// After a scene change, the avatar is rebuilt on the next enable and old entries are
		// dropped.
		mInitAvatar = true;
		mProfileTextures.Clear();
	}
}
