/*
 * Runs one player's ring-flying minigame, in which an avatar glides along -z over a loop of track
 * pieces. Input steers it and speeds it up, rings award score, distance awards score and blockers
 * knock it back. Init wires up the avatar, wing pack, ghost copy, shuffled track, rings and camera
 * in a fixed order. Update then drives speed, movement, track recycling and ring resizing each
 * frame between countdown end and timer end. Keyboard keys or other FlyingEvents pass through
 * OnInputEvent into ProcessReceivedGesture. In two-player mode each instance drives a translucent
 * copy of its avatar inside the other instance, and the shuffled piece order is a static array
 * shared by all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlyingRing : GameInstance
{	
	/// <summary>
	/// Length of one track piece along z, 184.4 units; piece offsets, the recycle threshold and the
	/// start of mZDisp are all multiples of it.
	/// </summary>
	private const float SINGLE_TILE_LENGTH = 200f * 0.922f;
	
	
	GameSIDWrapper sid = new GameSIDWrapper(GameSIDConfig.OBJECTIVE, GameSIDConfig.FLYING, GameSIDConfig.NONE);
	GamePIDWrapper pidToStart = new GamePIDWrapper(GamePIDConfig.OBJECTIVE, GamePIDConfig.FLYING, GamePIDConfig.NONE, GamePIDConfig.NOT_APPLICABLE);

	
	//Events
	public enum FlyAction
	{
		LEFT,
		RIGHT,
		FLAP,
		CLIMB,
		DIVE,
		END,
	}
	
	/// <summary>
	/// Lists every FlyAction name before END, so END serves as the count: this returns LEFT, RIGHT,
	/// FLAP, CLIMB and DIVE.
	/// </summary>
	public override string[] pEventNames
    {
        get
        {
			int x = (int)FlyAction.END;
			string[] buffer = new string[x];
			
			for(int i = 0; i < x; ++i)
			{
				buffer[i] = ((FlyAction)i).ToString();
			}
			
			return buffer;
		}
	}
	
    public class FlyingEvent : InputEvent
	{
		FlyAction mAction = FlyAction.END;
		
        internal FlyingEvent(FlyAction inAction)
		{
            mAction = inAction;
        }

        public FlyAction pAction
		{
            get {return mAction;}
        }
    }
	
	//Flying objects
	[System.Serializable]
	public class Track
	{
		public GameObject[] _Pieces;
	}
	
	/// <summary>
	/// Links a spawned ring or blocker to the array index of the track piece it sits on, so it can
	/// be found again when that piece is recycled.
	/// </summary>
	private class ObjectInfo
	{
		public uint mTrackId;
		public GameObject mObject;
		public Component[] mComponents;
	}
	
	public Track _Track;
	public Transform _AvatarStartPos;
	public GameObject _FlyingRings;
	public GameObject _Blockers;
	
	//Flying settings
	[System.Serializable]
	public class Difficulty
	{
		public float _Drag;
		public float _RingDisplacement;
	}
	
	[System.Serializable]
	public class Difficulties
	{
		public Difficulty _Easy;
		public Difficulty _Medium;
		public Difficulty _Hard;
	}
	
	public float _MinimumSpeed;
	public float _MaximumSpeed;
	public float _BoostSpeed;
	public float _FlapSpeed;
	public float _Drag;
	public float _HeightLimit;
	public float _MaxTurnDegree;
	public float _ScoreDistanceMeter;
	
	public BlobToObject _BlobToObject;
	public int _GameTime;
	public float _TurnStep;
	
	int mGroundLayer;
	
	/// <summary>
	/// Shuffled piece order, static so instances lay out and recycle pieces alike; slot 0 always
	/// holds 0, so piece 0 is the fixed anchor and is never moved.
	/// </summary>
	static int[] mRandomIndexes = null;
	
	public Difficulties _Difficulties;
	
	AvAvatar mAvatar = null;
	
	FlyingRingScoring mScoring;
	
	List<ObjectInfo> mRings = new List<ObjectInfo>();
	List<ObjectInfo> mBlockers = new List<ObjectInfo>();
	
	Difficulty mCurrentDifficulty;
	
	//Avatar variabes
	Transform mAvatarTransform;	
	Transform mAvatarLegs;
	Transform mWingPack;
	
	/// <summary>
	/// One tile toward -z, the direction of flight; pieces are laid out and recycled by adding it.
	/// </summary>
	Vector3 mOffSet = new Vector3(0f, 0f, -SINGLE_TILE_LENGTH);
	/// <summary>
	/// Position of the piece placed farthest along -z; each recycled piece goes one mOffSet beyond
	/// it.
	/// </summary>
	Vector3 mMaxOffSet;
	Vector3 mAvatarPos;
	
	Quaternion mAvatarInitRotation;
	
	//Avatar flying values
	float mSpeed;
	
	//Moving Environment variables
	float mZDisp;
	
	//Ring counter.
	float mOneByThirdOfPath;
	
	//Travelled distance;
	float mDistance;
	
	/// <summary>
	/// Slot in mRandomIndexes of the next piece to recycle; cycles through 1 to Length-1 and skips
	/// the anchor slot 0.
	/// </summary>
	int mIndex;
	
	bool mGameStarted;
	
	bool mGameEnded;
	
	//Clone
	AvAvatar mCloneAvatar;
	FlyingRing mCloneRef;
	Transform mCloneWingPack;
	Transform mCloneAvatarTransform;
	
	Quaternion mTargetRot;
	
	Transform mWingPackLeft;
	Transform mWingPackRight;
	
	/// <summary>
	/// Rings collected since the last blocker hit or the last feedback; two in a row trigger
	/// GameManager feedback.
	/// </summary>
	int mRingsCollected;
	
	/// <summary>
	/// Bank amount written into the turn axis x; only MoveLeftOrRight changes it, within -0.1 to
	/// 0.1, so it carries over between turns.
	/// </summary>
	float mBankX;
	
	//Audio Clips
	[System.Serializable]
	public class GameSounds
	{
		public AudioClip _BullsEye;
		public AudioClip _Collision;
		public AudioClip _Countdown;
	}
	
	public GameSounds _GameSounds;
	
	/// <summary>
	/// Time.time after which the glide loop may replace the flap animation.
	/// </summary>
	float mFlapToIdleTime;
	
	CharacterController mCharacterController;
	
	float mFlapAnimLength;
	
	float mLeftDist;
	float mRightDist;
	
	#region Inherited Function
	
	/// <summary>
	/// Hides the base Awake and only declares the supported input styles as a bit mask: nunchuk
	/// with or without balance board.
	/// </summary>
	private new void Awake()
	{
		mInputStylesSupported = (int)InputStyle.NUNCHUK | (int)InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
	}
	
	/// <summary>
	/// Pre-initialize
	/// </summary>
	public override void PreInit()
	{
		Debug.Log("Called");
		LoadAvatar();
	}
	
	/// <summary>
	/// Initialize
	/// </summary>
	public override void Init()
	{
        // Order matters here. The difficulty must be known before InitAvatar reads its ring
        // displacement, and InitAvatar sets mAvatarTransform for SearchAndReference.
        // SearchAndReference finds mWingPack, which the ResetGame animation call and the flap
        // length below use.
        GetDifficulty();
		InitAvatar();	
		SearchAndReference();
		InstantiateClone();
		SetUpTrack();
		ResetGame();
		AddRings();
        InitFollowCamera();
		// Bit mask with only the Ground layer set.
		mGroundLayer = 1 << LayerMask.NameToLayer("Ground");
	
		// Stored so a flap keeps playing for one full cycle before the glide loop returns.
		mFlapAnimLength = mWingPack.animation["FlyFlap"].length;

        if (_BlobToObject != null)
        {
            _BlobToObject._DisplaceZ = -5f;
        }
    }

    private void PlaySoundSFX(AudioClip soundClip)
    {
        // Plays through the shared SFX pool with the channel flagged to follow the listener.
        SnIChannel channel = SnChannel.Play(soundClip, "SFX_Pool", true);
        channel.pFollowListener = true;
    }

    /// <summary>
    /// Links the avatar and the child camera to each other and initialises the camera, then turns
    /// its collision handling off.
    /// </summary>
    private void InitFollowCamera()
    {
        Transform cameraT = transform.FindChild("Camera");
        mAvatar.pAvatarCam = cameraT.gameObject;

        CaAvatarCam cam = cameraT.GetComponent(typeof(CaAvatarCam)) as CaAvatarCam;
        cam._Avatar = mAvatarTransform.gameObject;
        cam.Init();

        cam._IgnoreCollision = true;
    }
	
	/// <summary>
	/// Maps the global difficulty to its settings; if none matches, mCurrentDifficulty keeps its
	/// value, and ReduceSpeedAndHeight falls back to _Drag when it is null.
	/// </summary>
	private void GetDifficulty()
    {
        if (GameManager.mDifficulty == GameManager.Difficulty.EASY)
            mCurrentDifficulty = _Difficulties._Easy;
        else if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
            mCurrentDifficulty = _Difficulties._Medium;

        if (GameManager.mDifficulty == GameManager.Difficulty.HARD)
            mCurrentDifficulty = _Difficulties._Hard;
    }
	
	private void ResetGame()
	{
		StartAnimationSequence("FlyGlide", WrapMode.Loop);
		StartCountdown();
		
		// Timer value at which ring sizes next change; with integer division a 90-second game
		// starts at 60, and ResizeRings lowers it by 30 at each step.
		mOneByThirdOfPath = _GameTime - (_GameTime/3);
		
		mAvatarTransform.position = _AvatarStartPos.position;
		mAvatarTransform.rotation = mAvatarInitRotation;
		mTargetRot = mAvatarTransform.rotation;
		
		mSpeed = _MinimumSpeed;
		
		mAvatarPos = mAvatarTransform.position;
		
		// Recycle threshold three tiles back, at z -553.2; UpdateTrack moves a piece forward once
		// the avatar reaches it, then lowers it by one tile.
		mZDisp = mOffSet.z * 3f;
		
		mIndex = 1;
		
		Transform cameraT = transform.FindChild("Camera");
		CaAvatarCam cam = cameraT.GetComponent(typeof(CaAvatarCam)) as CaAvatarCam;
		cam.ResetCamera();

		MoveCamera();
    }
	
	/// <summary>
	/// Destroys the spawned ring copies before leaving for the menu; blockers are kept in a
	/// separate list and are not touched here.
	/// </summary>
	void CleanUp()
	{
		foreach(ObjectInfo rings in mRings)
		{
			Destroy(rings.mObject);
		}
		
		mRings.Clear();
	}
	
	private void SetUpTrack()
	{		
		// Only an instance whose name lacks "Clone" builds the shared order; any other instance
		// reuses the static array as it stands.
		if(!gameObject.name.Contains("Clone"))
		{			
			int length = _Track._Pieces.Length;
		
			mRandomIndexes = new int[length];
			
			int[] randomStepBuffer = new int[length];
			
			int r = 0;
			
			int i;
			// Slot 0 keeps its default 0; the other slots start at -1, meaning unassigned.
			for(i = 1; i < length; ++i)
			{
				mRandomIndexes[i] = -1;
			}
		
			for(i = 1; i < length; ++i)
			{
				// Random.Range with ints excludes its maximum, so r falls in 1 to length-2; a slot
				// keeps the first value drawn into it, and later draws for that slot are dropped.
				r = Random.Range(1, length - 1);
				if(mRandomIndexes[r] == -1)
				{
					mRandomIndexes[r] = i;
				}
			}
		
			// Unassigned slots, including the last one that the draw never reaches, take their own
			// index.
			for(i = 1; i < length; ++i)
			{
				if(mRandomIndexes[i] == -1)
				{
					mRandomIndexes[i] = i;
				}
			}		
		
			// Next, any value that appears more than once is dropped, every copy of it, and the
			// unique values are packed in order from slot 1; r is the next free slot.
			r = 1;
		
			bool executed;
		
			//Remove duplicates.
			for(i = 1; i < length; ++i)
			{
				executed = false;
			
				for(int j = 1; j < length; ++j)
				{
					if(mRandomIndexes[i] == mRandomIndexes[j] && i != j)
					{
						executed = true;
					
						break;
					}
				}
			
				if(!executed)
				{
					randomStepBuffer[r] = mRandomIndexes[i];
					r++;
				}
			}
		
			//check any undefined steps.
			for(i = 1; i < length; ++i)
			{
				// Any index from 1 to length-1 not yet in the buffer is appended in ascending
				// order, so slots 1 to length-1 end up as a permutation. Example with four pieces:
				// the draws give [0,3,1,3]; 3 is duplicated and dropped, 1 is kept, then 2 and 3
				// are appended, giving [0,1,2,3].
				bool m_break = false;
				
				for(int j = 1; j < r; ++j)
				{
					if(i == randomStepBuffer[j])
					{
						m_break = true;
						break;
					}
				}
				
				if(!m_break)
				{
					randomStepBuffer[r] = i;
					r++;
				}
			}
		
			mRandomIndexes = randomStepBuffer;
		}
		
		// Pieces are laid end to end from piece 0 along -z in shuffled order, and mMaxOffSet ends
		// at the farthest one.
		Vector3 pos = _Track._Pieces[0].transform.position;
		
		for(int i = 1; i < _Track._Pieces.Length; ++i)
		{
			pos += mOffSet;
			_Track._Pieces[mRandomIndexes[i]].transform.position = pos;
		
			mMaxOffSet = pos;
		}
	}
	
	/// <summary>
	/// Same layout as the end of SetUpTrack, reusing the existing order instead of reshuffling.
	/// </summary>
	private void ResetTrack()
	{
		int length = _Track._Pieces.Length;
		
		Vector3 pos = _Track._Pieces[0].transform.position;
		
		for(int i = 1; i < length; ++i)
		{
			pos += mOffSet;
			_Track._Pieces[mRandomIndexes[i]].transform.position = pos;
		
			mMaxOffSet = pos;
		}
	}
	
	/// <summary>
	/// Undoes OnBlockerCollision for each blocker on a piece being recycled: collisions with the
	/// avatar come back on, and the shader is applied again with 2 in place of 0.7.
	/// </summary>
	private void ResetBlockers(uint trackId)
	{
		foreach(ObjectInfo blocker in mBlockers)
		{
			if(blocker.mTrackId == trackId)
			{
				Physics.IgnoreCollision(mAvatarTransform.collider, blocker.mObject.collider, false);
				
				GameUtilities.ApplyShader(blocker.mObject, 2f, "Transparent/Diffuse");
			}
		}
	}
	
	/// <summary>
	/// Switches ring copies to one size: ringId 0 leaves only the large ring folder active, 1 only
	/// the medium folder and 2 only the small folder.
	/// </summary>
	private void ShowRings(int ringId, bool forceUpdate)
	{
		Component[] objList = null;

		// Finds the piece under the avatar and the one after it. While the avatar is still short
		// of z -553.2, slot mIndex is used; after that, the slot after mIndex is used. Unless
		// forceUpdate is set, rings on those two pieces are skipped.
		int i = mIndex;
		if(mAvatarPos.z > mOffSet.z * 3f)
		{
			i = mIndex;
		}
		else
		{
			i = mIndex + 1;
		}
		
		// Both lookups wrap to slot 1, never to slot 0.
		i = i < _Track._Pieces.Length? i : 1;
		
		string trackName = (_Track._Pieces[mRandomIndexes[i]]).name;
		
		i = (i + 1) < _Track._Pieces.Length? (++i) : 1;
		string nextTrackName = _Track._Pieces[mRandomIndexes[i]].name;

		string tempPiece = "";
		
		foreach(ObjectInfo r in mRings)
		{
			// Expects each ring copy to sit three levels below its track piece, under its marker
			// and the Markers folder.
			tempPiece = r.mObject.transform.parent.parent.parent.name;
			
			if(!forceUpdate && (tempPiece == trackName || tempPiece == nextTrackName))
			{
				continue;
			}
			
            foreach (ObRotate g in r.mComponents)
			{
				bool enableRing = false;
				
				Transform ringFolder = g.transform.parent;
				
				if(ringId == 0 && ringFolder.name == "FlightRingLarge")
				{
					enableRing = true;
				}
				else if(ringId == 1 && ringFolder.name == "FlightRingMedium")
				{
					enableRing = true;
				}
				else if(ringId == 2 && ringFolder.name == "FlightRingSmall")
				{
					enableRing = true;
				}
				
				ringFolder.gameObject.SetActiveRecursively(enableRing);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds ring copies from each piece's Markers child. Markers named with marker_R get a
	/// ring, and every other marker gets a random blocker copy except on EASY. Each copy is
	/// parented to its marker, so it moves with the piece when that piece is recycled.
	/// </summary>
	private void AddRings()
	{
		if(_FlyingRings == null)
		{
			return;
		}
		
		foreach(ObjectInfo r in mRings)
		{
			Destroy(r.mObject);
		}
		
		mRings.Clear();
		
		int length = _Track._Pieces.Length;
		
		Transform ringPosHolder = null;
		Component[] markerChilds = null;
		
		Component[] blockerList = _Blockers.gameObject.GetComponentsInChildren(typeof(BlockerCollision), true);

		GameObject ringInstance = null;
		
		Vector3 ringPos = Vector3.zero;
		
		for(int i = 1; i < length; ++i)
		{
			// i is the piece's own array index, the same id that ResetBlockers later receives
			// through mRandomIndexes.
			ringPosHolder = (_Track._Pieces[i].transform.FindChild("Markers"));
			
			if(ringPosHolder != null)
			{
				markerChilds = ringPosHolder.gameObject.GetComponentsInChildren(typeof(Transform), true);
				
				// Element 0 of GetComponentsInChildren is the Markers transform itself, so the
				// markers start at 1.
				for(int j = 1; j < markerChilds.Length; ++j)
				{
					if(markerChilds[j].gameObject.name.Contains("marker_R"))
					{
						ObjectInfo rings = new ObjectInfo();
							
						rings.mTrackId = (uint)i;
						
						ringPos = markerChilds[j].transform.position;
						
						ringInstance = (Instantiate(_FlyingRings)) as GameObject;
						// Copies start with their particles off; ShowParticle turns them on for a
						// collected ring.
						GameUtilities.SetParticleEmit(ringInstance, false);
						ringInstance.transform.position = ringPos;
						
						ringInstance.transform.rotation = markerChilds[j].transform.rotation;
						ringInstance.transform.parent = markerChilds[j].transform;						

						rings.mObject = ringInstance;
						rings.mComponents = ringInstance.GetComponentsInChildren(typeof(ObRotate));
						
						mRings.Add(rings);
					}
					else
					{
						if(GameManager.mDifficulty != GameManager.Difficulty.EASY)
						{
							ObjectInfo blockers = new ObjectInfo();
							
							blockers.mTrackId = (uint)i;
							
							ringPos = markerChilds[j].transform.position;
						
							int randomBlocker = Random.Range(0, blockerList.Length - 1);
						
							ringInstance = (Instantiate(blockerList[randomBlocker].gameObject)) as GameObject;
							ringInstance.transform.position = ringPos;
							ringInstance.transform.parent = markerChilds[j].transform;										

							// The stored object is the FlyingBlocker child, whose collider and
							// shader ResetBlockers restores.
							blockers.mObject = ringInstance.transform.FindChild("FlyingBlocker").gameObject;
						
							mBlockers.Add(blockers);
						}						
					}
				}
			}
		}

        // Hides the template and starts every copy at the large size.
        _FlyingRings.SetActiveRecursively(false);
		ShowRings(0, true);
	}
	
	/// <summary>
	/// Hides the base LoadAvatar; during PreInit it applies the player's data to the avatar child
	/// when a PlayerManager exists.
	/// </summary>
	private new void LoadAvatar()
	{	
		if(PlayerManager.pInstance != null)
        {            
			PlayerData data = PlayerManager.pInstance.pPlayers[((int)mControllerNum)];
			            
			Transform avTransform = base.gameObject.transform.FindChild("PfAvatarTrack");			
			
			data.InitAvatar(avTransform.gameObject);
		}
	}

	/// <summary>
	/// init avatar game object
	/// </summary>
	protected void InitAvatar()
    {
		string objName = "PfAvatarTrack";
		
		Transform avTransform = null;
		
		// Without a PlayerManager, the avatar's own AvAvatar is used and the name is built from
		// the controller number.
		if(PlayerManager.pInstance != null)
        {            
			PlayerData data = PlayerManager.pInstance.pPlayers[((int)mControllerNum)];
            
            avTransform = base.gameObject.transform.FindChild(objName);
			
			data.InitAvatar(avTransform.gameObject);
			
            mAvatar = data.mAvatar;

            SetPlayerName(data.GetPlayerName());
        }
        else
        {
			avTransform = base.gameObject.transform.FindChild(objName);
			mAvatar = avTransform.GetComponent("AvAvatar") as AvAvatar;
			
			SetPlayerName("Random " + mControllerNum);
		}
		
		avTransform.name = objName + mControllerNum;

        // The game moves the avatar itself, so the avatar's own input stays off in the glide
        // state.
        mAvatar.pState = AvAvatarState.FLY;
        mAvatar.pSubState = AvAvatarSubState.FLY_GLIDE;
        mAvatar.pInputEnabled = false;
		
		mAvatarTransform = mAvatar.pObject.transform;
		mAvatarInitRotation = mAvatarTransform.rotation;
		
		// Sets the ring reset time on the template before AddRings copies it.
		if(_FlyingRings != null)
		{
			Component[] ringColliders = _FlyingRings.GetComponentsInChildren(typeof(RingCollision), true);
			
			foreach(RingCollision ring in ringColliders)
			{
                ring.pResetTime = mCurrentDifficulty._RingDisplacement;
			}
		}
	}
	
	/// <summary>
	/// Outside single player, builds a ghost of this avatar that is used to show the other player.
	/// Collision, controller and exhaust are removed so it only displays, and it is made
	/// translucent.
	/// </summary>
	private void InstantiateClone()
	{
		if(GameManager.pGameMode == GameManager.GameMode.SinglePlayer)
		{
			return;
		}
		
		AvatarCollision collision = null;
		AvAvatarController controller = null;
		CharacterController cController = null;
		
		mCloneAvatarTransform = (Instantiate(mAvatarTransform)) as Transform;
		mCloneAvatarTransform.position = mAvatarTransform.position;
		
		mCloneAvatarTransform.name = mAvatarTransform.name + "Other";
		mCloneAvatarTransform.parent = transform;
		
		mCloneAvatar = (mCloneAvatarTransform.GetComponent(typeof(AvAvatar))) as AvAvatar;
		mCloneWingPack = mCloneAvatarTransform.FindChild("Legs/WingPack");
		
		collision = (mCloneAvatarTransform.GetComponent(typeof(AvatarCollision)) as AvatarCollision);
		controller = (mCloneAvatarTransform.GetComponent(typeof(AvAvatarController)) as AvAvatarController);
		cController = (mCloneAvatarTransform.GetComponent(typeof(CharacterController)) as CharacterController);
				
		Destroy(collision);
		Destroy(controller);
		Destroy(cController);
		Destroy(mCloneWingPack.FindChild("WingPackMesh/PfPrtFlyingExhaust").gameObject);
		
		if(PlayerManager.pInstance == null)
		{
			GameUtilities.ApplyShader(mCloneWingPack.gameObject, 0.7f, "Transparent/Diffuse");
			GameUtilities.ApplyShader(mCloneAvatarTransform.gameObject, 0.7f, "Transparent/Diffuse");
		}
		else
		{
			AvAvatarProperties properties = (mCloneAvatarTransform.GetComponent(typeof(AvAvatarProperties)) as AvAvatarProperties);
			
			properties._UseOpacity = true;
			properties._Opacity = 0.5f;
			
			// With two players, the ghost takes the other player's avatar parts: index 1 for
			// controller 0, and index 0 otherwise.
			PlayerData data = PlayerManager.pInstance.pPlayers[mControllerNum == 0 ? 1 : 0];
            data.pProfileData.pAvatarParts.Init(mCloneAvatarTransform.gameObject);
			
			GameUtilities.ApplyShader(mCloneWingPack.gameObject, 0.7f, "Transparent/Diffuse");
		}
	}

	/// <summary>
	/// Plays an animation on the avatar and cross-fades the wing pack over 0.3 s. Once mCloneRef is
	/// set, it repeats the animation on this avatar's ghost in the other instance.
	/// </summary>
	void StartAnimationSequence(string animationName, WrapMode curWrapMode)
	{
		if(mAvatar)
		{
			mAvatar.PlayAnim(animationName, 0f, 0.3f, curWrapMode, 1f);
		}	
		
		if(mWingPack)
		{
			mWingPack.animation.wrapMode = curWrapMode;
			
			mWingPack.animation.CrossFade(animationName, 0.3f);
		}
		
		if(mCloneRef != null)
		{
			mCloneRef.UpdateCloneAnimation(animationName, curWrapMode);
		}
	}
	
	void SearchAndReference()
	{
		// Resets score and calories, then caches the legs, wing pack, wing joints and
		// CharacterController that the movement code uses.
		mScoring = GetComponent(typeof(FlyingRingScoring)) as FlyingRingScoring;
		
		mScoring.ResetScore();
		mGameCalories.ResetCalories();
		
		mAvatarLegs = mAvatarTransform.FindChild("Legs");
		mWingPack = mAvatarLegs.FindChild("WingPack");
		
		mWingPackLeft = mWingPack.FindChild("MainRoot/Pivot_J/L_Wing01_J/L_Wing02_J/L_Wing03_J");
		mWingPackRight = mWingPack.FindChild("MainRoot/Pivot_J/R_Wing01_J/R_Wing02_J/R_Wing03_J");
		
		mCharacterController = mAvatar.GetComponent(typeof(CharacterController)) as CharacterController;
	}
	
	/// <summary>
	/// Updates every frame
	/// </summary>
	void Update ()
	{
		// Nothing moves before the countdown ends, after the timer ends, or while the hit
		// animation plays. Each frame applies drag, clamps speed, moves, recycles the track,
		// checks ring size, scores distance and mirrors to the ghost.
		if(mAvatar != null && mGameStarted && !isHitPlaying())
		{
			ReduceSpeedAndHeight();
			AdjustValues();
			UpdateAvatar();
			UpdateTrack();
			ResizeRings(false);
			MoveCamera();
			UpdateClone();
		}
	}
	
	void PlayGlideIdle()
	{
        StartAnimationSequence("FlyGlide", WrapMode.Loop);
	}
    #endregion
	
	#region "Avatar Movement"
	/// <summary>
	/// Scores distance rather than moving a camera. The controller's speed times frame time
	/// accumulates, and each time it reaches _ScoreDistanceMeter one distance score is awarded and
	/// any overshoot is discarded. It then checks whether the flap should return to glide.
	/// </summary>
	void MoveCamera()
	{
		float velocity = 0f;
		
		if(mCharacterController != null)
		{
			velocity = mCharacterController.velocity.magnitude;
		}
		
		
		if(velocity > 0f && mGameStarted)
		{
			mDistance += velocity * Time.deltaTime;
			
			if(mDistance >= _ScoreDistanceMeter)
			{
				mScoring.ScoringUpdate(mScoring._DistanceScore,true);
				mDistance = 0f;
			}
		}
		
		PlayIdleWhenFlapIsDone();
	}
	
	void PlayIdleWhenFlapIsDone()
	{
		if(Time.time > mFlapToIdleTime)
		{
			bool playing = mAvatarLegs.animation.IsPlaying("FlyGlide");
			
			if(!playing)
			{
                StartAnimationSequence("FlyGlide", WrapMode.Loop);
			}
		}
	}
	
	/// <summary>
	/// Each flap adds _FlapSpeed; AdjustValues later caps mSpeed at _MaximumSpeed.
	/// </summary>
	void Flap()
    {
        mSpeed += _FlapSpeed;
		
		bool playing = mAvatarLegs.animation.IsPlaying("FlyFlap");
		
		if(!playing)
		{
        	StartAnimationSequence("FlyFlap", WrapMode.Loop);
		}
    }
	
	/// <summary>
	/// Drag is subtracted once per frame, not scaled by frame time, and only while speed is above
	/// the minimum; the difficulty's drag is used when a difficulty is set.
	/// </summary>
	void ReduceSpeedAndHeight()
    {
        if(mSpeed > _MinimumSpeed)
        {
            if (mCurrentDifficulty != null)
                mSpeed -= mCurrentDifficulty._Drag;
            else
                mSpeed -= _Drag;
        }
    }
	
	void AdjustValues()
    {
        if(mSpeed < _MinimumSpeed)
        {
            mSpeed = _MinimumSpeed;
        }

        if(mSpeed > _MaximumSpeed)
        {
            mSpeed = _MaximumSpeed;
        }
    }
	
	/// <summary>
	/// Knocks the avatar back after a blocker hit. Speed drops to the minimum, yaw turns by an
	/// angle taken from its distance to 180, and the hit animation, rumble and sound play. Example:
	/// yaw 190 gives 10, which isRight negates to -10, so the avatar turns back to 180.
	/// </summary>
	void BounceBack(bool isRight)
    {
		mSpeed = _MinimumSpeed;
		
		Quaternion rotation = mAvatarTransform.rotation;
		
		float eulerAngle = rotation.eulerAngles.y;
		
		if(eulerAngle > 180f)
		{
			eulerAngle -= 180f;
		}
		else
		{
			eulerAngle -= 180f;
			eulerAngle = -eulerAngle;
		}
		
		eulerAngle = isRight?-eulerAngle:eulerAngle;
		
		mAvatarTransform.Rotate(Vector3.up, eulerAngle);
		
		float targetTurnDegree;
		Vector3 turnAxis;
		
		// The target keeps this angle but applies it around the world up axis, dropping any bank.
		mAvatarTransform.rotation.ToAngleAxis(out targetTurnDegree, out turnAxis);
		
		mTargetRot = Quaternion.AngleAxis(targetTurnDegree, Vector3.up);
		
		mAvatarPos += isRight? Vector3.right * 4.5f : -(Vector3.right * 4.5f);

		UpdateAvatar();
		MoveCamera();
		StartAnimationSequence("FlyTakeHit", WrapMode.Once);
		
		WiiManager.RumbleWiiMote((int)mControllerNum, 0.1f);
		WiiManager.PlayWiiMote(_GameSounds._Collision, (int)mControllerNum);
		
		mRingsCollected = 0;

        PlaySoundSFX(_GameSounds._Collision);
    }

    /// <summary>
    /// The hit animation plays once; while it runs, Update and the input handlers both pause.
    /// </summary>
    bool isHitPlaying()
    {
        return mAvatarLegs != null && mAvatarLegs.animation.IsPlaying("FlyTakeHit");
    }
	
	/// <summary>
	/// Forward with y forced to -1 adds a constant downward pull to the heading, and Time.deltaTime
	/// makes mSpeed a per-second rate.
	/// </summary>
	void UpdateAvatar()
    {
		Vector3 avatarForward = mAvatarTransform.forward;
		avatarForward.y = -1f;
		
		// The target is the first argument, so the small blend factor keeps the result close to
		// mTargetRot. At 60 fps t is about 0.17, which lands about 83% of the way to the target.
		mAvatarTransform.rotation = Quaternion.Lerp(mTargetRot, mAvatarTransform.rotation, Time.deltaTime * 10f);
		
		if(mCharacterController != null)
		{
			mCharacterController.Move(avatarForward * Time.deltaTime * mSpeed);
		}
		
		mAvatarPos = mAvatarTransform.position;
	}
	
	/// <summary>
	/// Makes the track endless. Once the avatar reaches mZDisp, the piece in slot mIndex moves one
	/// tile past the farthest piece and its blockers are restored. Ring sizes are rechecked without
	/// advancing the schedule, and the threshold moves one tile further on.
	/// </summary>
	void UpdateTrack()
	{		
		if(mAvatarPos.z <= mZDisp)
		{	
			mMaxOffSet += mOffSet;
			
			ResetBlockers((uint)mRandomIndexes[mIndex]);

            _Track._Pieces[mRandomIndexes[mIndex]].transform.position = mMaxOffSet;
			
			ResizeRings(true);
			
			mZDisp -= SINGLE_TILE_LENGTH;
			
			mIndex++;
			if(mIndex >= _Track._Pieces.Length)
			{
				mIndex = 1;
			}
		}
	}
	
	/// <summary>
	/// Shrinks rings as the timer runs down. With _GameTime 90 the threshold is 60: at timer 60
	/// rings become medium and the threshold drops to 30, and at 30 they become small and it drops
	/// to 0. After that the timer&gt;0 test blocks any further change.
	/// </summary>
	void ResizeRings(bool ignoreDecrement)
	{
		if(mUi.mTimer > 0 && mUi.mTimer <= mOneByThirdOfPath && mUi.mTimer != 0)
		{
			float secondThird = _GameTime/3;

			if(mOneByThirdOfPath <= secondThird)
			{
				ShowRings(2, false);
			}
			else if(mOneByThirdOfPath > secondThird && mOneByThirdOfPath <= secondThird * 2)
			{
				ShowRings(1, false);
			}
			
			if(!ignoreDecrement)
		    {
				mOneByThirdOfPath -= (_GameTime/3);
			}
		}
	}
	
	//Ring collision function
	
	void OnBlockerCollision(GameObject other)
	{
		// Turns off collision with this blocker so it only hits once, fades it, then bounces;
		// ResetBlockers undoes this when the blocker's piece is recycled.
		mRingsCollected = 0;
		
		Physics.IgnoreCollision(mAvatarTransform.collider, other.collider, true);
		GameUtilities.ApplyShader(other, 0.7f, "Transparent/Diffuse");
		
		BounceBack(true);
	}
	
	/// <summary>
	/// Scores by the ring's name, counts consecutive rings and starts the particle burst. The speed
	/// boost and sound happen on every call, even when the name matches no ring size.
	/// </summary>
	void OnRingCollected(GameObject other)
	{
		if(other != null)
		{
			GameObject ringToEmit = null;
			
            if (other.name == "FlightRingSmall")
            {
                mScoring.ScoringUpdate(mScoring._SmallRingScore, true);
                ringToEmit = other;
            }
            else if (other.name == "FlightRingMedium")
            {
                mScoring.ScoringUpdate(mScoring._MediumRingScore, true);
                ringToEmit = other;
            }
            else if (other.name == "FlightRingLarge")
            {
                mScoring.ScoringUpdate(mScoring._LargeRingScore, true);
                ringToEmit = other;
            }
			
			if(ringToEmit != null)
			{
				mRingsCollected++;
			
				// Every two rings without a hit show feedback and restart the count.
				if(mRingsCollected >= 2 && GameManager.pInstance != null)
				{
					GameManager.pInstance.ShowFeedback(this);
					mRingsCollected = 0;
				}

				StopCoroutine("ShowParticle");
				StartCoroutine(ShowParticle(ringToEmit));
			}
		}
		
		mSpeed += _BoostSpeed;

        PlaySoundSFX(_GameSounds._BullsEye);
    }
	
	/// <summary>
	/// Emits the ring's particles for two seconds.
	/// </summary>
	IEnumerator ShowParticle(GameObject particleObj)
	{
		GameUtilities.SetParticleEmit(particleObj, true, true);

		yield return new WaitForSeconds(2f);
		
		GameUtilities.SetParticleEmit(particleObj, false, true);
	}
	
	/// <summary>
	/// Turns one _TurnStep per call, but only while yaw stays within _MaxTurnDegree of 180, the
	/// heading down the track. With 30, left is allowed while yaw exceeds 150 and right while it is
	/// below 210. Each turn also moves the bank 0.01 toward that side.
	/// </summary>
	void MoveLeftOrRight(bool isLeft)
	{
		if(isLeft)
		{
			float targetTurnDegree;
			Vector3 turnAxis;

            bool turnLeft = false;

            Quaternion curRot = mAvatarTransform.rotation;
            Vector3 tile = curRot.eulerAngles;

            if (tile.y > (180f - _MaxTurnDegree))
                turnLeft = true;
			
			if(turnLeft)
			{
			    mAvatarTransform.rotation.ToAngleAxis(out targetTurnDegree, out turnAxis);
				
                mBankX += 0.01f;
						
				if(mBankX > 0.1f)
				{
					mBankX = 0.1f;
				}
                turnAxis.x = mBankX;
				
				mTargetRot = Quaternion.AngleAxis(targetTurnDegree - _TurnStep, turnAxis);
			}
		}
		else
		{
			float targetTurnDegree;
			Vector3 turnAxis;

            bool turnRight = false;

            Quaternion curRot = mAvatarTransform.rotation;
            Vector3 tile = curRot.eulerAngles;

            if (tile.y < (180f + _MaxTurnDegree))
                turnRight = true;

			if(turnRight)
			{
			    mAvatarTransform.rotation.ToAngleAxis(out targetTurnDegree, out turnAxis);

                mBankX -= 0.01f;
						
				if(mBankX < -0.1f)
				{
					mBankX = -0.1f;
				}
                turnAxis.x = mBankX;
				
				mTargetRot = Quaternion.AngleAxis(targetTurnDegree + _TurnStep, turnAxis);
			}
		}
	}
	#endregion
	
	#region GameEvents

	/// <summary>
	/// Stops movement, shows score, calories and game length, and returns to gliding.
	/// </summary>
	public override void OnTimerEnded()
	{
		mGameStarted = false;
		mGameEnded = true;
		
		ShowResults(mScoring.pScore, mGameCalories.pDrillCalories, this._GameTime);
		
		PlayGlideIdle();
	}
	
	/// <summary>
	/// Movement starts only here, and mCloneRef is looked up now, so ghost mirroring begins with
	/// the game.
	/// </summary>
	public override void OnCountdownEnded ()
	{
		StartTimer(_GameTime);
		
		mGameStarted = true;
		mGameEnded = false;
		
		SetCloneRef();
    }
	
	/// <summary>
	/// Clears scores and lays the track out again in the same shuffled order before a new
	/// countdown; rings return to the large size.
	/// </summary>
	public override void OnRestartGame ()
	{
		mGameStarted = false;
		mScoring.ResetScore();
		mGameCalories.ResetCalories();
		
		ResetTrack();
		ResetGame();
		
		StartCountdown();
		
		ShowRings(0, true);
	}
    
    /// <summary>
    /// Actions are ignored until the countdown ends and during a hit. Every accepted action goes to
    /// the calorie counter as its enum value, including CLIMB and DIVE, which move nothing here.
    /// </summary>
    private void ProcessReceivedGesture(FlyAction action)
    {
		if(isHitPlaying() || !mGameStarted )
		{
			return;
		}
		
		mGameCalories.UpdateCalorieCounter((int)action);
		
		if(action == FlyAction.LEFT)
		{
			MoveLeftOrRight(true);
		}
		else if(action == FlyAction.RIGHT)
		{
			MoveLeftOrRight(false);
		}
		else if(action == FlyAction.FLAP)
		{
			// The glide loop may return only one flap length after the latest flap.
			mFlapToIdleTime = Time.time + mFlapAnimLength;
			Flap();
		}
    }

    public override void OnInputEvent(InputEvent inEvent)
    {
        FlyingEvent flyingEvent = inEvent as FlyingEvent;
        if (null != flyingEvent)
        {
            ProcessReceivedGesture(flyingEvent.pAction);
        }
    }

    public override void OnProcessDeviceInput()
    {
        if (isHitPlaying())
        {
            return;
        }

        if (mGameStarted)
        {
            if (mControllerNum == 0)
            {
                if (Input.GetKey(KeyCode.Q))
                {
                    SendInputEvent(new FlyingEvent(FlyAction.LEFT));
                }
                else if (Input.GetKey(KeyCode.W))
                {
                    SendInputEvent(new FlyingEvent(FlyAction.RIGHT));
                }

                if (Input.GetKey(KeyCode.E))
                {
                    SendInputEvent(new FlyingEvent(FlyAction.FLAP));
                }
            }
            else
            {
                if (Input.GetKey(KeyCode.A))
                {
                    SendInputEvent(new FlyingEvent(FlyAction.LEFT));
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    SendInputEvent(new FlyingEvent(FlyAction.RIGHT));
                }

                if (Input.GetKey(KeyCode.D))
                {
                    SendInputEvent(new FlyingEvent(FlyAction.FLAP));
                }
            }
        }

        // After the timer ends, one button restarts the game and the other removes the rings and
        // loads the menu.
        if (mGameEnded)
        {
            if (Input.GetButtonUp("WiiMappedA_TestOnly"))
            {
                RestartGame();
            }
            else if (Input.GetButtonUp("WiiMappedB_TestOnly"))
            {
                CleanUp();
                RsResourceManager.LoadLevel("GameMenu");
            }
        }
    }
#endregion
	
	#region Clone functions
	
	/// <summary>
	/// Finds the other player's instance: slot 0 for any controller other than 0, and slot 1 for
	/// controller 0.
	/// </summary>
	void SetCloneRef()
	{
		if(GameManager.pGameMode == GameManager.GameMode.SinglePlayer)
		{
			return;
		}
		
		if(mCloneRef == null)
		{
			mCloneRef = mControllerNum != 0? (GameManager.pInstance.pGameInstances[0] as FlyingRing):(GameManager.pInstance.pGameInstances[1] as FlyingRing);
		}
	}
	
	/// <summary>
	/// Each frame, copies this avatar's pose onto its ghost in the other instance.
	/// </summary>
	void UpdateClone()
	{
		if(GameManager.pGameMode == GameManager.GameMode.SinglePlayer)
		{
			return;
		}
		
		mCloneRef.UpdateAvatar(mAvatarTransform);
	}
	
	/// <summary>
	/// Copies local position and rotation, so the ghost's placement is relative to the transform of
	/// the instance that owns it.
	/// </summary>
	public void UpdateAvatar(Transform otherTransform)
	{
		mCloneAvatarTransform.localPosition = otherTransform.localPosition;
		mCloneAvatarTransform.localRotation = otherTransform.localRotation;
	}
	
	/// <summary>
	/// Called by the other instance from StartAnimationSequence, so the ghost plays the same
	/// animation as the avatar it mirrors.
	/// </summary>
	void UpdateCloneAnimation(string animationName, WrapMode curWrapMode)
	{
		if(GameManager.pGameMode == GameManager.GameMode.SinglePlayer)
		{
			return;
		}
		
		if(mCloneAvatar)
		{
			mCloneAvatar.PlayAnim(animationName, 0f, 0.3f, curWrapMode, 1f);
		}
		
		if(mCloneWingPack)
		{
			mCloneWingPack.animation.wrapMode = curWrapMode;
			mCloneWingPack.animation.CrossFade(animationName, 0.3f);
		}
	}
	#endregion
}
