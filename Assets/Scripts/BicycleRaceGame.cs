/*
 * Runs one rider's bicycle in a race: it turns axis and key input into lane-change and pedal
 * events, then applies them each frame to speed, lean, ramp jumps, animation and score.
 * OnProcessDeviceInput sends GameEvents through SendInputEvent; they come back through
 * OnInputEvent into ProcessSwing, which moves the target lane, adds speed and starts pedal
 * strokes. LateUpdate then runs ProcessGameState, which strafes toward the lane, fits the bike to
 * the ground with downward rays from both wheels, integrates ramp jumps, applies drag and slope,
 * and scores distance and passed obstacles. The bike model is snapped to the avatar's pose after
 * every update, and bike and avatar clips are started together by PlayGroupAnimation. Animation
 * end events drive pedal chaining, coasting, landing and the hit, stumble and race cycle, and
 * PreInit must have found the avatar and bike joints before any of this runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//Front Rear Wheel for Bike

public class BicycleRaceGame : RaceSimulator
{	
	// Animations
	const string ANIM_IDLE = "BikeIdle";
	/// <summary>
	/// Clip names are looked up on both the bike's Animation component and the avatar;
	/// PlayAnimation(GameObject, ...) does nothing for a name the bike has no clip for.
	/// </summary>
	const string ANIM_PEDAL_LEFT = "BikePedalLeft";
	const string ANIM_PEDAL_LEFT_LEAN_L = "BikePedalLeftLeanL";
	const string ANIM_PEDAL_LEFT_LEAN_R = "BikePedalLeftLeanR";
	const string ANIM_PEDAL_RIGHT = "BikePedalRight";
	const string ANIM_PEDAL_RIGHT_LEAN_L = "BikePedalRightLeanL";
	const string ANIM_PEDAL_RIGHT_LEAN_R = "BikePedalRightLeanR";
	const string ANIM_COAST = "BikeCoast";
	const string ANIM_COAST_LEAN_L = "BikeCoastLeanL";
	const string ANIM_COAST_LEAN_R = "BikeCoastLeanR";
	const string ANIM_STOP = "BikeStop";
	const string ANIM_JUMP = "BikeJump";
	const string ANIM_FALL = "BikeFall";
	const string ANIM_HIT = "BikeTakeHit";
	const string ANIM_LAND = "BikeLand";
	const string ANIM_PUSH_OFF = "BikePushOff";
	const string ANIM_STUMBLE = "SkateStumble";
	
	/// <summary>
	/// OnAnimEvent treats an event whose data ID equals ENDED (0) as the end of one of the clips
	/// registered in SetupAnimEvents.
	/// </summary>
	public enum AnimEventID
	{
		ENDED,
	}
	
	/// <summary>
	/// The ordinal of each value indexes pEventNames and is passed to the calorie counter; COUNT is
	/// both the number of real events and the "nothing sent yet" value of mCurrentGameEvent.
	/// </summary>
	public enum GameEventId
	{
		LEFT,
		RIGHT,
		CENTER,
		CYCLE,
		COUNT
	}
	
	/// <summary>
	/// Per-event costs returned by GetEnduranceNeeded.
	/// </summary>
	[System.Serializable]
	public class EnduranceStats
	{
		public float _LeftAction;
		public float _RightAction;
		public float _CycleAction;
	}
	
	[System.Serializable]
	public class GameSounds
	{
		public AudioClip _SndWiiRemoteClip;
		public AudioClip _SndBikeHit;
		public AudioClip _SndBikeJump;
		public AudioClip _SndBikeLeft;
		public AudioClip _SndBikeRight;
	}
	
	/// <summary>
	/// One difficulty level; SetupDifficultyMode copies these over _Drag and _InputDelayTime during
	/// Init, so the inspector values of those two fields are replaced.
	/// </summary>
	[System.Serializable]
	public class DifficultyOptions
	{
		public float _InputDelayTime;
		public float _Drag;
	}

	[System.Serializable]
	public class DifficultyConfig
	{
		public DifficultyOptions _Easy;
		public DifficultyOptions _Medium;
		public DifficultyOptions _Hard;

		/// <summary>
		/// Any difficulty value other than the three listed falls back to the easy settings.
		/// </summary>
		public DifficultyOptions GetDifficulty()
		{
			switch (GameManager.mDifficulty)
			{
				case GameManager.Difficulty.EASY:
					return _Easy;
				case GameManager.Difficulty.MEDIUM:
					return _Medium;
				case GameManager.Difficulty.HARD:
					return _Hard;
			}

			return _Easy;
		}
	}
	
	/// <summary>
	/// Input event carrying a GameEventId; OnInputEvent routes event ID 1 to ProcessReceivedGesture
	/// and -1 to a restart.
	/// </summary>
	public class GameEvent : GameInstance.InputEvent
	{
		GameEventId mGameEventId;

		internal GameEvent(GameEventId inEventId)
		{
			mGameEventId = inEventId;
		}

		public override int pEventID
		{
			get { return 1; } // EVENT_GAME
		}
		
		public GameEventId pGameEventId
		{
			get { return mGameEventId; }
		}
	}
	
	// Skate Inspected	
	public DifficultyConfig _DifficultyConfig;

	// Bike
	public GameObject _Bike;	
	public GameObject _SpeedTrailParticle;
	public bool _EnableCheat = false;
	public EnduranceStats _EnduranceInfo;
	public GameSounds _GameSounds;
	public GameObject _BikeParticle;		
	
	/// <summary>
	/// A ground ray that hits an object whose name contains this text counts as hitting an obstacle
	/// in UpdateBikeAlignment.
	/// </summary>
	private const string HURDLE_NAME_STRING = "Jump";
	
	/// <summary>
	/// Counts pedal strokes chained by OnAnimEvent since the last CYCLE input; each CYCLE resets
	/// it, and chaining stops once it exceeds _CoastAnimDelayCount.
	/// </summary>
	private int mCoastAnimDelayCounter = 0;
	/// <summary>
	/// Set to _InputDelayTime after each handled gesture and counted down in UpdatePlayer;
	/// ProcessSwing only waits on it when running in the editor.
	/// </summary>
	private float mInputDelayTimer = 0;
	/// <summary>
	/// Target sideways offset, moved in steps of _RightShiftMax; the guards in ProcessSwing keep it
	/// at -max, 0 or +max when it starts at one of those.
	/// </summary>
	private	float mRightShift;
	/// <summary>
	/// Offset actually applied this frame, eased toward mRightShift; the gap between the two drives
	/// the lean angle.
	/// </summary>
	private float mCurrentRightShift = 0.0f;
	private bool mIsGameEnded = false;
	/// <summary>
	/// True while the front wheel's ground ray hits an object named as a ramp.
	/// </summary>
	private bool mIsOnRamp = false;
	/// <summary>
	/// Last ground object under the front wheel before it reached a ramp; its angle sets the launch
	/// in InitiateRampJump.
	/// </summary>
	private GameObject mRampObject = null;
	private List<GameObject> mCurrentObstacles = new List<GameObject>();	
	private AudioClip mCurrentSound;
	private SnIChannel mSFXChannel;
	private bool mIsPreInitialized = false;
	/// <summary>
	/// Vertical velocity during a jump; replaced at each launch and reduced by gravity in
	/// UpdateJump.
	/// </summary>
	private float mJumpVelocity = 10.0f;
	private float mJumpHeight = 0;
	private bool mIsFalling = false;
	private bool mIsPedalLeft = false;
	private bool mCanJump = true;
	private bool mIsPedalAnimEnded = true;
	private bool mIsLeaning = false;
	private float mLeanAngle = 0;
	private float mStumbleTimer = 0;
	/// <summary>
	/// Ground height from the last alignment; jump height is added to it.
	/// </summary>
	private float mInitY = 0;
	/// <summary>
	/// Pitch saved by UpdateBikeAlignment and held on the controller for the whole jump.
	/// </summary>
	private float mJumpPitch = 0;
	/// <summary>
	/// Rear-to-front ground direction from the last normal alignment, reused while a jump is armed.
	/// </summary>
	private Vector3 mLastAlignDir = Vector3.zero;
	/// <summary>
	/// Last direction event ProcessSwing accepted; OnProcessDeviceInput compares against it so a
	/// held direction is not resent.
	/// </summary>
	private GameEventId mCurrentGameEvent = GameEventId.COUNT;
	private CaAvatarCam mPlayerCam;	
	
	public float _RightShiftMax = 4.0f;
	public float _StumbleTime = 3.0f;
	
	public float _Drag = 2.0f;
	public float _StrafeSpeed = 20.0f;
	public float _MaxLeanAngle = 17.0f;
	public float _MaxEndurance = 50.0f;
	public float _EnduranceRefill = 1.0f;
	public float _EnduranceRefillStartTime = 0.3f;
	public float _EndurancePenaltyTime = 0.3f;
	public float _InputDelayTime = 1.5f;
	public float _Opacity = 0.25f;	
	public int _MinDistanceForScore = 100;
	public int _CoastAnimDelayCount = 3;
		
	// Game Logic
	GameObject mPlayerTopBone;
	GameObject mBikeFrontWheel;
	GameObject mBikeRearWheel;
	Transform mBikePedalLeft;
	Transform mBikePedalRight;	
	/// <summary>
	/// Set when the front wheel rolls off a ramp onto other ground; cleared when the rear wheel
	/// does the same and the jump starts.
	/// </summary>
	bool mIsJumpTrigger = false;
					
	// Particles
	public GameObject _CameraSpeedLines;	
	public int _MinSpeedForSpeedLines;
	public int _MaxCameraParticleEmission;
	
	ParticleEmitter mCameraSpeedLinesEmitter;	
	
	// Own Visual Feedback Info		
	LineRenderer mLineRenderer;
	GameObject[] mLineBufferInfo;	
	/// <summary>
	/// Chooses sampled smooth spline points over raw spline nodes in UpdateTrackLines.
	/// </summary>
	bool mIsSmoothLineRender = false;
	
	/// <summary>
	/// Builds the names from the enum each time, e.g. LEFT, RIGHT, CENTER, CYCLE; COUNT itself is
	/// left out.
	/// </summary>
	public override string[] pEventNames
	{
		get
		{
			int iEventCount = (int)GameEventId.COUNT;
			string[] eventNames = new string[iEventCount];
			
			for(int i=0; i<iEventCount; i++)
			{
				eventNames[i] = ((GameEventId)i).ToString();
			}
			
			return eventNames;
		}
	}
		
	void Awake()
	{		
		// Input styles are bit flags, so the supported set is their bitwise OR.
		mInputStylesSupported = (int)InputStyle.NUNCHUK | (int)InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
		_EnableMultiPlayersAlias = true;
	}
	
	/// <summary>
	/// Parks every obstacle at INVALID_POS, finds the "PfAvatar" child's avatar and controller and
	/// the bike joints, and sets mIsPreInitialized so LateUpdate keeps the bike on the avatar
	/// before Init.
	/// </summary>
	public override void PreInit()
	{		
		base.PreInit();

		foreach (GameObject obj in _Obstacles)
		{
			obj.transform.position = INVALID_POS;
		}
		
		Transform playerTransform = transform.FindChild("PfAvatar");
	    mPlayer = playerTransform.gameObject.GetComponent(typeof(AvAvatar)) as AvAvatar;
		mPlayer.PlayAnim(ANIM_IDLE, WrapMode.Loop);
		PlayAnimation(_Bike, ANIM_IDLE, WrapMode.Loop, 1);
		mPlayerController = playerTransform.gameObject.GetComponent(typeof(AvAvatarController)) as AvAvatarController;		
		InitBike();		
				
		mIsPreInitialized = true;
	}
	
	public override void Init()
	{				
		// clean up
		mCurrentObstacles = new List<GameObject>();
		// The list is replaced before base.Init runs, so any OnObstacleAdded calls made from it
		// land in the new list.
		base.Init();
		
		SetupPlayer("PfAvatar");
		SetupAnimEvents();
		
		if (!mGameManager._IsSinglePlayer && mControllerNum > 0)
		{
			InitBike();
		}

		InitParticles();
		SetupDifficultyMode();
				
		InitiateCountdown();
		
		mIsInitialized = true;
		// From here on LateUpdate's pre-init branch, which is still reached while paused, no
		// longer aligns the bike.
		mIsPreInitialized = false;
		
		// fix for multiplayer
		mPlayerCam = mPlayer.pAvatarCam.GetComponent("CaAvatarCam") as CaAvatarCam;
		// The camera is disabled so it does not update itself; UpdatePlayer calls its LateUpdate
		// directly each frame.
		mPlayerCam._Avatar = mPlayer.pObject;
		mPlayerCam.Init();
		mPlayerCam._IgnoreCollision = true;
		mPlayerCam.enabled = false;
		
		GameUtilities.SetUpdateOffScreen(mPlayer.gameObject, true);
	}
	
	/// <summary>
	/// Registers the six clips that OnAnimEvent reacts to on the avatar's "Legs" part, and finds
	/// the top bone UpdateStrafe plays the coast clip on, so this must run before racing starts.
	/// </summary>
	void SetupAnimEvents()
	{
		RegisterAnimEvent(mPlayer, "Legs", ANIM_PEDAL_LEFT, 0, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_PEDAL_RIGHT, 0, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_LAND, 0, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HIT, 0, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_STOP, 0, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_PUSH_OFF, 0, 0.9f);

		mPlayerTopBone = mPlayer.transform.Find("Legs/Root_J/Top").gameObject;
	}
		
	/// <summary>
	/// Caches the wheel joints that LateUpdate spins and that the ground rays start from, and the
	/// pedal joints where the pedal puff is placed.
	/// </summary>
	void InitBike()
	{
		// get the front and rear wheel 
		UtDebug.Assert(_Bike != null, "Bike object not found");
		mBikeFrontWheel = _Bike.transform.Find("MainRoot/Bike_J/Handle_J/F_Wheel_J").gameObject;
		mBikeRearWheel = _Bike.transform.Find("MainRoot/Bike_J/B_Wheel_J").gameObject;
		mBikePedalLeft = _Bike.transform.Find("MainRoot/Bike_J/Pedals_J/L_Pedal_J");
		mBikePedalRight = _Bike.transform.Find("MainRoot/Bike_J/Pedals_J/R_Pedal_J");
		UtDebug.Assert(mBikeFrontWheel != null, "Bike front wheel not found");
		UtDebug.Assert(mBikeRearWheel != null, "Bike rear wheel not found");
		UtDebug.Assert(mBikePedalLeft != null, "Bike left pedal not found");
		UtDebug.Assert(mBikePedalRight != null, "Bike right pedal not found");
	}
	
	/// <summary>
	/// Speed lines start with zero emission; UpdateParticles raises it with speed, and the bike
	/// puff is parked until a pedal stroke moves it.
	/// </summary>
	void InitParticles()
	{		
		UtDebug.Assert(_CameraSpeedLines != null, "Camera speed lines emitter not assigned");
		UtDebug.Assert(_BikeParticle != null, "Bike particles not assigned in the editor");

		mCameraSpeedLinesEmitter = _CameraSpeedLines.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		mCameraSpeedLinesEmitter.minEmission = 0;
		mCameraSpeedLinesEmitter.maxEmission = 0;

		_BikeParticle.transform.position = INVALID_POS;
	}
	
	void SetupDifficultyMode()
	{
		DifficultyOptions difficulty = _DifficultyConfig.GetDifficulty();
		_Drag = difficulty._Drag;
		_InputDelayTime = difficulty._InputDelayTime;
	}
	
	/// <summary>
	/// Buffers the start piece and the first two queued pieces for UpdateTrackLines, so the running
	/// queue must hold at least two pieces.
	/// </summary>
	void SetupLineRenderer()
	{	
		mIsSmoothLineRender = true;
		
		mLineRenderer = base.gameObject.GetComponent(typeof(LineRenderer)) as LineRenderer;
		mLineBufferInfo = new GameObject[3];
		
		RaceSimulator.TrackPiece[] trackPieces = mRunningTrackQueue.ToArray();
		mLineBufferInfo[0] = _StartTrack._PieceObject;
		mLineBufferInfo[1] = trackPieces[0]._PieceObject;
		mLineBufferInfo[2] = trackPieces[1]._PieceObject;

		UpdateTrackLines();
	}
	
	/// <summary>
	/// Event ID 1 is a game event; -1 is a restart request, such as the RestartEvent sent after the
	/// race ends.
	/// </summary>
	public override void OnInputEvent(GameInstance.InputEvent inEvent)
	{
		switch(inEvent.pEventID)
		{
		case 1:
			GameEvent gameEvent = inEvent as GameEvent;
			if (gameEvent != null)
			{
				ProcessReceivedGesture(gameEvent.pGameEventId);
			}
			break;
		case -1:
			RestartGame();
			break;
		}
	}
	
	/// <summary>
	/// Reads the stick and pedal keys for this controller and turns them into GameEvents; once the
	/// game has ended only the restart button is read.
	/// </summary>
	public override void OnProcessDeviceInput()
	{					
		if (mIsGameEnded)
		{
			if (Input.GetButtonUp("WiiMappedA_TestOnly"))
		    {
		       SendInputEvent(new RestartEvent());
		    }
		}
		else if (mGameState == GameState.RACING)
		{
			// Controller 0 reads "Horizontal", controller 1 reads "Horizontal2", and so on.
			string axisName = "Horizontal" + (mControllerNum == 0 ? "" : (mControllerNum + 1).ToString());
			float axis = Input.GetAxis(axisName);
			
			// mCurrentGameEvent changes only when ProcessSwing accepts a direction, so a refused
			// direction, for example at zero speed, is sent again every frame.
			if( axis < 0 && mCurrentGameEvent != GameEventId.LEFT )
			{
				SendInputEvent(new GameEvent(GameEventId.LEFT));
			}
			else if( axis > 0 && mCurrentGameEvent != GameEventId.RIGHT )
			{
				SendInputEvent(new GameEvent(GameEventId.RIGHT));
			}
			else if( axis == 0 && mCurrentGameEvent != GameEventId.CENTER )
			{
				SendInputEvent(new GameEvent(GameEventId.CENTER));
			}
			
			// Input
			if( Input.GetKey("x") && ! mIsPedalLeft )
			{
				SendInputEvent(new GameEvent(GameEventId.CYCLE));
			}
			else if( Input.GetKey("c") && mIsPedalLeft )
			{
				SendInputEvent(new GameEvent(GameEventId.CYCLE));
			}
		}
	}
	
	/// <summary>
	/// Before Init, or while paused, the bike is only kept aligned and placed on the avatar;
	/// otherwise the controller, game state and aliases are updated first.
	/// </summary>
	protected override void LateUpdate()
	{
		if (!mIsInitialized || WiiManager.pIsGamePaused)
		{
			if (mIsPreInitialized)
			{
				UpdateBikeAlignment();

				// always maintain alignment between bike and player
				_Bike.transform.position = mPlayer.transform.position;
				_Bike.transform.rotation = mPlayer.transform.rotation;
			}
			
			return;
		}

		mPlayerController.UpdateInvincibility();
		mPlayerController.UpdateSpline();
		ProcessGameState();
		
		
		// Multiplayer aliases copy the avatar's local pose every frame.
		if( _EnableMultiPlayersAlias && !mGameManager._IsSinglePlayer)
		{		
			foreach (AvAvatar playerAlias in mAliasList)
			{
				playerAlias.transform.localPosition = mPlayer.transform.localPosition;
				playerAlias.transform.localRotation = mPlayer.transform.localRotation;
			}
		}

		if (mSpeed > 0.0f)
		{
			// Each wheel turns mSpeed degrees about its local x axis per frame.
			mBikeFrontWheel.transform.Rotate(mSpeed, 0, 0);
			mBikeRearWheel.transform.Rotate(mSpeed, 0, 0);
		}
		
		// Placed last so the bike matches the avatar's final pose for this frame.
		_Bike.transform.position = mPlayer.transform.position;
		_Bike.transform.rotation = mPlayer.transform.rotation;
	}	
	
	/// <summary>
	/// In STUMBLE the track keeps moving and after _StumbleTime seconds (3 by default) the race
	/// resumes: invincibility ends and the lane offset jumps straight to its target. In HIT neither
	/// branch runs, but the player is still updated, and score only counts while racing.
	/// </summary>
	void ProcessGameState()
	{
		if (mGameState == GameState.RACING)
		{
			UpdateTrackLoop();
			UpdateParticles();
		}
		else if (mGameState == GameState.STUMBLE)
		{
			UpdateTrackLoop();
			if (mStumbleTimer > _StumbleTime)
			{
				mGameState = GameState.RACING;				
				PlayGroupAnimation(ANIM_IDLE, WrapMode.Loop);
				mPlayerController.pInvincible = false;
				mCurrentRightShift = mRightShift;
			}
			else
			{
				mStumbleTimer += Time.deltaTime;
			}
		}
	
		UpdatePlayer();
		
		if (mGameState == GameState.RACING)
		{
			UpdateScore();
		}
	}
		
	void ProcessReceivedGesture(GameEventId gameEvent)
	{		
		ProcessSwing(gameEvent);	
	}
	
	/// <summary>
	/// With the cheat on, speed is held at _InitRacingSpeed, clamped to the maximum. Airborne
	/// frames only integrate the jump; ground alignment and drag run only while grounded.
	/// </summary>
	void UpdatePlayer()
	{	
		if (_EnableCheat)
		{
			mSpeed = _InitRacingSpeed;
			mSpeed = Mathf.Clamp(mSpeed, 0, _MaxRacingSpeed);
			SetControllerSpeed(mSpeed);
		}

		UpdateStrafe();
		
		if (!mCanJump)
		{
			UpdateJump();
		}
		else
		{
			UpdateBikeAlignment();
		
			if (!_EnableCheat && mSpeed > 0)
			{
				UpdateAcceleration();
			}
		}

		mPlayerCam.LateUpdate();
		
		// Input timer
		if (mInputDelayTimer != 0.0f)
		{
			mInputDelayTimer = Mathf.Max(0, mInputDelayTimer - Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Eases the offset toward the target lane and leans the avatar while it moves. With
	/// _StrafeSpeed 20 and a 0.016 s frame, each frame covers 32% of the gap.
	/// </summary>
	void UpdateStrafe()
	{
		Vector3 desiredPos = mPlayerController.transform.position;
		mCurrentRightShift = Mathf.Lerp(mCurrentRightShift, mRightShift, Time.deltaTime * _StrafeSpeed);
		desiredPos += mPlayerController.transform.right * mCurrentRightShift;
		mPlayerController.transform.position = desiredPos;
		
		// Calculate the lean angle of the avatar
		bool prevIsLeaning = mIsLeaning;
		// Leaning lasts while the offset is more than 0.2 from its target; when it stops, the
		// coast clip is played on the top bone and the angle reset.
		mIsLeaning = Mathf.Abs(mCurrentRightShift - mRightShift) > 0.2f ? true : false;
	
		// Play animation
		if(prevIsLeaning && !mIsLeaning)
		{
			PlayAnimation(mPlayerTopBone, ANIM_COAST, WrapMode.ClampForever, 1.0f);
			mLeanAngle = 0;
		}
		else if (mIsLeaning)
		{
			float distMoved = Mathf.Abs(mRightShift - mCurrentRightShift);
			// The lean peaks halfway through a lane change. With _RightShiftMax 4, MaxDist is 2: a
			// gap of 4 gives 0, a gap of 2 gives the full 17 degrees, and gaps of 3 or 1 give 8.5.
			float MaxDist = _RightShiftMax/2;
			if(distMoved > MaxDist)
			{
				mLeanAngle = _MaxLeanAngle * ( 1 - (distMoved - MaxDist) / MaxDist );
			}
			else
			{
				mLeanAngle = _MaxLeanAngle * ( 1 - (MaxDist - distMoved) / MaxDist );
			}
			
			// Moving right (offset below target) makes the angle negative.
			if(mCurrentRightShift < mRightShift)
			{
				mLeanAngle = -mLeanAngle;
			}
		}
		
		// The lean is written to the avatar's z angle only, leaving pitch and yaw alone.
		Vector3 angle = mPlayer.transform.eulerAngles;
		angle.z = mLeanAngle;
		mPlayer.transform.eulerAngles = angle;
	}
	
	/// <summary>
	/// Euler integration of the jump: with velocity 5 and a 0.02 s frame the rider rises 0.1 and
	/// velocity drops by 0.196 under default gravity; the fall clip starts once when velocity turns
	/// negative.
	/// </summary>
	void UpdateJump()
	{		
		// Jump Calculations
		float yDis = mJumpVelocity * Time.deltaTime;
		mJumpHeight += yDis; 
		mJumpVelocity += Physics.gravity.y * Time.deltaTime;
		
		if( mJumpVelocity < 0 && !mIsFalling)
		{
			// Animation
			PlayGroupAnimation(ANIM_FALL, WrapMode.ClampForever);
			mIsFalling = true;
		}
		
		Vector3 playerPos = mPlayerController.transform.position;
		playerPos.y = mInitY + mJumpHeight;
		// Ground is tested along rays from each wheel to the new height before that height is
		// applied.
		bool isOnGround = IsOnGround(playerPos);
		
		playerPos = mPlayerController.transform.position;
		playerPos.y = mInitY + mJumpHeight;
		mPlayerController.transform.position = playerPos;
		playerPos = mPlayerController.transform.eulerAngles;
		playerPos.x = mJumpPitch;
		mPlayerController.transform.eulerAngles = playerPos;
		
		// Above ground
		if (isOnGround)
		{	
			// Landing re-enables jumping and plays the land clip while racing, or the hit clip if
			// an obstacle was hit mid-air.
			mCanJump = true;
			mIsFalling = false;
		 	if (mGameState == GameState.RACING)
			{
				// reset back to normal vertical pos
				PlayGroupAnimation(ANIM_LAND, WrapMode.ClampForever);
			}			
			else if (mGameState == GameState.HIT)
			{
				// reset back to normal vertical pos
				PlayGroupAnimation(ANIM_HIT, WrapMode.ClampForever);
			}
		}
	}
	
	/// <summary>
	/// eulerAngles.x lies in 0 to 360, so pitches up to 90 add speed and pitches above 270 remove
	/// it. For example, 18 adds 0.1 and 342 removes 0.1; this term is added once per frame, not
	/// scaled by deltaTime. Drag then removes _Drag times deltaTime (2 × 0.02 = 0.04), and speed
	/// never goes below 0.
	/// </summary>
	void UpdateAcceleration()
	{
		float eulerAngle = mPlayer.transform.eulerAngles.x;
		float speedModifier = 0;
		
		// Climb uphill		
		if (eulerAngle < 90.0f)
		{
			float multiplier = 0.5f;
			speedModifier = multiplier * (eulerAngle / 90.0f);
		}
		else if (eulerAngle > 270.0f)
		{
			// Move down to ground
			float multiplier = 0.5f;
			speedModifier = -(multiplier * ((360.0f - eulerAngle) / 90.0f));
		}
		
		mSpeed =  Mathf.Max(0, mSpeed - (_Drag * Time.deltaTime) + speedModifier);		
		SetControllerSpeed(mSpeed);
	}	
	
	/// <summary>
	/// Handles one game event. Nothing happens in the air, and in the editor nothing happens until
	/// the input delay has run out. LEFT and RIGHT move the target one lane only while moving, and
	/// CENTER only records itself.
	/// </summary>
	void ProcessSwing(GameEventId gameEvent)
	{
		if (!mCanJump)
		{
			return;
		}
		
		if (Application.isEditor && mInputDelayTimer != 0)
		{			
			return;
		}
		
		if( gameEvent == GameEventId.LEFT && mRightShift > -_RightShiftMax && mSpeed > 0 )
		{
			mRightShift -= _RightShiftMax;
			mCurrentGameEvent = gameEvent;
			
			mPlayer.PlayAnim(ANIM_COAST_LEAN_L, 0.0f, 0.2f, WrapMode.ClampForever, 1.0f);
				
			PlaySFX(_GameSounds._SndBikeLeft);
		}
		else if( gameEvent == GameEventId.RIGHT && mRightShift < _RightShiftMax && mSpeed > 0 )
		{
			mRightShift += _RightShiftMax;
			mCurrentGameEvent = gameEvent;
			
			mPlayer.PlayAnim(ANIM_COAST_LEAN_R, 0.0f, 0.2f, WrapMode.ClampForever, 1.0f);
			
			PlaySFX(_GameSounds._SndBikeRight);
		}
		else if( gameEvent == GameEventId.CENTER )
		{
			if ( mSpeed > 0)
			{
				if ( mCurrentAnim == ANIM_COAST_LEAN_L || mCurrentAnim == ANIM_COAST_LEAN_R)
				{		
					PlayGroupAnimation(ANIM_COAST, WrapMode.ClampForever);
				}
			}
			
			mCurrentGameEvent = gameEvent;
		}
		else if( gameEvent == GameEventId.CYCLE )
		{
			// refine cheat to InitRacingSpeed
			if (_EnableCheat)
			{ 
				mSpeed = _InitRacingSpeed;
			}

			// Each CYCLE adds _SpeedPerfectIncrement up to _MaxRacingSpeed; from idle it plays the
			// push-off and sets the left side, so the next stroke needs the c key.
			mSpeed = Mathf.Min(_MaxRacingSpeed, mSpeed + _SpeedPerfectIncrement);
			SetControllerSpeed(mSpeed);
			
			// Animation
			if (mCurrentAnim == ANIM_IDLE)
			{
				PlayGroupAnimation(ANIM_PUSH_OFF, WrapMode.ClampForever);
				mIsPedalAnimEnded = true;
				mIsPedalLeft = true;
			}
			else 
			{
				mIsPedalLeft = !mIsPedalLeft;
				// The puff is placed at the pedal on the side just flipped to and emits for 0.4
				// seconds.
				_BikeParticle.transform.position = !mIsPedalLeft ? mBikePedalRight.position : mBikePedalLeft.position;
				
				PlayParticleEffect(_BikeParticle, 0.4f);
				
				mCoastAnimDelayCounter = 0;
				// A new stroke starts only when not landing and either the last stroke has
				// finished or no pedal clip is showing; otherwise the chain in OnAnimEvent carries
				// on, stretched by the counter reset above.
				if (mCurrentAnim != ANIM_LAND && 
				    (mIsPedalAnimEnded || (mCurrentAnim != ANIM_PEDAL_LEFT && 
				    mCurrentAnim != ANIM_PEDAL_RIGHT)))
				{
					mIsPedalAnimEnded = false;
					// Clip speed follows the speed ratio but never drops below 0.4: speed 5 of 20
					// gives 0.25, so 0.4 is used.
					float speed = Mathf.Max(0.4f, mSpeed / _MaxRacingSpeed);
					string anim = ANIM_PEDAL_LEFT;
					
					// Supports consecutive swinging if opposite swing input is detected				
					if (mCurrentAnim == ANIM_PEDAL_LEFT)
					{
						anim = ANIM_PEDAL_RIGHT;
					}
					else if (mCurrentAnim == ANIM_PEDAL_RIGHT)
					{
						anim = ANIM_PEDAL_LEFT;
					}
					else
					{
						anim = !mIsPedalLeft ? ANIM_PEDAL_RIGHT : ANIM_PEDAL_LEFT;
					}
						
					PlayGroupAnimation(anim, WrapMode.ClampForever, speed);
					if (mIsLeaning)
					{					
						mPlayer.PlayAnim(GetLeanAnim(anim == ANIM_PEDAL_LEFT), 0.0f, 0.2f, WrapMode.ClampForever, speed);
					}
				}
			}
			
		}
		
		// Reached by every event that passes the two early returns, including refused LEFT or
		// RIGHT, so those also restart the delay and count toward calories.
		mInputDelayTimer = _InputDelayTime;
		mGameCalories.UpdateCalorieCounter((int)gameEvent);
	}

	/// <summary>
	/// Shows the speed trail only above 80% of top speed, e.g. 17 of 20 is 0.85.
	/// </summary>
	void UpdateTrailParticle()
	{
		// show the trail particle only when speed is above 80 percent
		if (mSpeed/_MaxRacingSpeed > 0.8f)
		{
			_SpeedTrailParticle.transform.position = mPlayer.transform.position;
		}
		else
		{
			_SpeedTrailParticle.transform.position = INVALID_POS;
		}
	}
	
	/// <summary>
	/// Plays the stop clip once when grounded at zero speed.
	/// </summary>
	void UpdateAnimations()
	{
		if (mSpeed == 0 && mCanJump && mCurrentAnim != ANIM_STOP)
		{
			PlayGroupAnimation(ANIM_STOP, WrapMode.ClampForever);
		}
	}
	
	/// <summary>
	/// Fits the bike to the ground by casting rays 10 units down from each wheel at the collider's
	/// centre height. The midpoint of the two hits sets the height and the line between them sets
	/// the pitch. Hitting a "Jump" object counts as a collision and skips the rest. Ramps are
	/// tracked with a second ray half a unit ahead of each wheel to arm and then launch ramp jumps.
	/// </summary>
	void UpdateBikeAlignment()
	{
		RaycastHit hit;
		Vector3 positivePoint = Vector3.zero;
		Vector3 negativePoint = Vector3.zero;
		float raycastDist = 10.0f;
		
		Vector3 wheelPos = mBikeFrontWheel.transform.position;
		wheelPos.y = mPlayerController.collider.bounds.center.y;
		
		bool isPosY = false;
		bool isNegY = false;

		if (mIsJumpTrigger)
		{
			// While a jump is armed the front ray is skipped; the front counts as grounded, and
			// the saved direction stands in for its hit point.
			isPosY = true;
		}
		else if (Physics.Raycast(wheelPos, -Vector3.up, out hit, raycastDist) &&
		    	hit.collider != null && hit.collider.gameObject != null)			
		{
			if (hit.collider.gameObject.name.Contains(HURDLE_NAME_STRING))
			{
				OnObstacleCollided(hit.collider.gameObject);
				return;
			}
			
			bool isHitRampObj = IsRampObject(hit.collider.gameObject);
			isPosY = true;
			positivePoint = hit.point;
			
			if (mIsOnRamp)
			{
				// On a ramp, a point half a unit ahead of the front wheel in the horizontal
				// forward direction is probed; ground there that is not a ramp means the ramp
				// ends, so the jump is armed.
				Vector3 wheelPointOnRamp = mPlayerController.transform.forward;
				wheelPointOnRamp.y = 0;
				Vector3 pointOnRamp = wheelPos + (wheelPointOnRamp.normalized/2);
				
				if (Physics.Raycast(pointOnRamp, -Vector3.up, out hit, raycastDist) &&
			    	hit.collider != null && hit.collider.gameObject != null && !IsRampObject(hit.collider.gameObject))
				{
					isHitRampObj = false;					
					mIsJumpTrigger = true;
				}
			}
			else
			{
				mRampObject = hit.collider.gameObject;
			}
			
			mIsOnRamp = isHitRampObj;
		}
		
		wheelPos = mBikeRearWheel.transform.position;
		wheelPos.y = mPlayerController.collider.bounds.center.y;
		
		if (Physics.Raycast(wheelPos, -Vector3.up, out hit, raycastDist) &&
		    hit.collider != null && hit.collider.gameObject != null)			
		{
			if (hit.collider.gameObject.name.Contains(HURDLE_NAME_STRING))
			{
				OnObstacleCollided(hit.collider.gameObject);
				return;
			}
			
			isNegY = true;
			negativePoint = hit.point;
			
			// Once the rear wheel also sees non-ramp ground ahead, the jump launches from the
			// remembered ramp and the trigger clears.
			if (mIsJumpTrigger)
			{
				Vector3 wheelPointOnRamp = mPlayerController.transform.forward;
				wheelPointOnRamp.y = 0;
				Vector3 pointOnRamp = wheelPos + (wheelPointOnRamp.normalized/2);
				
				if (Physics.Raycast(pointOnRamp, -Vector3.up, out hit, raycastDist) &&
			    	hit.collider != null && hit.collider.gameObject != null && !IsRampObject(hit.collider.gameObject))
				{
					isNegY = false;
					InitiateRampJump(mRampObject);
					mIsJumpTrigger = false;
				}
			}
		}
		
		if (isPosY)
		{
			// Needs both hits and a grounded bike. Example: rear hit (0,0,0), front hit (0,1,2)
			// gives length 2.236, half 1.118, midpoint (0,0.5,1), so height 0.5 and a normalized
			// forward y of 0.447.
			if (isNegY && mCanJump)
			{
				// compute the look dir of the cart for pitch and yaw
				Vector3 lookDir = positivePoint - negativePoint;
				if (mIsJumpTrigger)
				{
					lookDir = mLastAlignDir;
				}
				else
				{					
					mLastAlignDir = lookDir;	
				}
				
				// compute the height based on the distance to the ground
				float yHeight = lookDir.magnitude/2;
				
				// adjust the cart transform
				lookDir.Normalize();
				Vector3 groundPoint = negativePoint + (lookDir * yHeight);
				
				yHeight = groundPoint.y;
						
				Vector3 pos = mPlayerController.transform.position;
				pos.y = yHeight;
				mPlayerController.transform.position = pos;
				mPlayer.transform.forward = new Vector3(mPlayer.transform.forward.x, lookDir.y, mPlayer.transform.forward.z);
				
				// Lean only on the Z axis and not disrupt the pitch and yaw
				Vector3 tempAngle = mPlayerController.transform.eulerAngles;
				tempAngle.z = mLeanAngle;
				mPlayerController.transform.eulerAngles = tempAngle;
				
				// Save the pitch for jumping
				mJumpPitch = mPlayerController.transform.eulerAngles.x;
				
				// Pitch and height are kept so a jump starting next frame begins from this pose.
				mInitY = pos.y;
			}
		}
	}
		
	/// <summary>
	/// Emission grows linearly with speed above the threshold: max 50 at speed 10 of 20 gives 25.
	/// Below the threshold it is zeroed once.
	/// </summary>
	void UpdateParticles()
	{
		if (mSpeed > _MinSpeedForSpeedLines)
		{
			int emission = (int)(_MaxCameraParticleEmission * (mSpeed / _MaxRacingSpeed));
			mCameraSpeedLinesEmitter.minEmission = emission;
			mCameraSpeedLinesEmitter.maxEmission = emission;
		}
		else if (mCameraSpeedLinesEmitter.minEmission != 0)
		{
			mCameraSpeedLinesEmitter.minEmission = 0;
			mCameraSpeedLinesEmitter.maxEmission = 0;
		}
	}
	
	/// <summary>
	/// Joins the three buffered track pieces into one line, adding each piece's vertices after the
	/// previous ones. Raw mode uses the spline nodes. Smooth mode samples two points per unit of
	/// linear length plus one: length 10 gives 20 divisions, 21 points and a step of 0.05. Length
	/// under 0.5 gives 0 divisions and a single sample at time 0.
	/// </summary>
	public void UpdateTrackLines()
	{
		// Set the render position to node position
		int offset = 0;
		for (int index = 0; index < 3; ++index)
		{			
			GameObject obj = mLineBufferInfo[index];
			SplineControl spline = obj.GetComponent(typeof(SplineControl)) as SplineControl;
			spline.ResetSpline();
			int nextOffset = offset;
			
			if (!mIsSmoothLineRender)
			{
				offset += spline.mSpline.mNodes.Length;
				mLineRenderer.SetVertexCount(offset);
			
				for (int nodeIndex = 0; nodeIndex < spline.mSpline.mNodes.Length; ++nodeIndex)
				{
					mLineRenderer.SetPosition(nextOffset + nodeIndex, spline.mSpline.mNodes[nodeIndex].mPoint);
				}
			}
			else
			{
				// Smooth Spline
				Spline splineScript = spline.mSpline;
				int numDivisions = (int)(splineScript.mLinearLength * 2.0f);
				offset += numDivisions + 1;
				mLineRenderer.SetVertexCount(offset);

				float step = 1.0f/numDivisions;
				float pathPos = 0;
				
				Vector3 pos = new Vector3();
				Quaternion rot = new Quaternion();
				
				for(int divIndex = 0; divIndex <= numDivisions; ++divIndex)
				{					
					splineScript.GetPosQuatByTime(pathPos, ref pos, ref rot);
					mLineRenderer.SetPosition(nextOffset + divIndex, pos);
					pathPos += step;
				}
			}
		}
	}
		
	/// <summary>
	/// Every _MinDistanceForScore units (100) awards one distance action; the counter resets to 0,
	/// dropping any excess.
	/// </summary>
	void UpdateScore()
	{
		// Add for distance travelled		
		mDistance += mSpeed * Time.deltaTime;
		if (mDistance >= _MinDistanceForScore)
		{
			mScoringInstance.ScoringUpdate(((BicycleRaceGameScore)mScoringInstance)._DistanceMeterAction, true);
			mDistance = 0.0f;
		}
		
		// Update for jumped through obstacle
		for (int i = mCurrentObstacles.Count - 1; i >= 0; --i)
		{
			GameObject obstacle = mCurrentObstacles[i];
			Vector3 dir = obstacle.transform.position - mPlayer.transform.position;
			float dist = dir.z;
			Vector3 playerFwd = mPlayer.transform.forward;			
			playerFwd.x = 0;
			dir.x = 0;
			float dirDotFwd = Vector3.Dot(dir.normalized, playerFwd.normalized);
			
			// decrease the clearance against avatar forward direction
			// so that we can more accurately determine if an obstacle has been passed
			if (dirDotFwd < 0 && dist > 0.5f)
			{
				mCurrentObstacles.Remove(obstacle);
				mScoringInstance.ScoringUpdate(((BicycleRaceGameScore)mScoringInstance)._SecondaryAction, true);
			}
		}
		
	}
		
	/// <summary>
	/// Sets every race flag back to its start value; speed goes to 0 through SetControllerSpeed,
	/// which plays the stop clip if the controller was moving.
	/// </summary>
	public override void StartPlay()
	{
		base.StartPlay();
		mSpeed = 0;
		SetControllerSpeed(mSpeed);
		mGameState = GameState.RACING;
		mCurrentGameEvent = GameEventId.COUNT;
		mIsGameEnded = false;
		mIsPedalLeft = false;
		mIsPedalAnimEnded = true;
		mIsOnRamp = false;
		mIsJumpTrigger = false;
		mInputDelayTimer = 0.0f;
	}

	/// <summary>
	/// Resets score and calories and places the rider: in multiplayer controller 0 starts in the
	/// left lane and the others in the right; a single player starts centred. Target and current
	/// offsets are set equal so the race starts without a lean.
	/// </summary>
	public override void InitiateCountdown()
	{
		base.InitiateCountdown();

		// disallow input from Avatar
		mPlayer.pInputEnabled = false;

		PlayGroupAnimation(ANIM_IDLE, WrapMode.Loop);
		mScoringInstance.ResetScore();
		mGameCalories.ResetCalories();

		// randomize starting spot if multiplayer
		if (!mGameManager._IsSinglePlayer)
		{
			mCurrentRightShift = mControllerNum == 0 ? -_RightShiftMax : _RightShiftMax;
		}
		else
		{
			mCurrentRightShift = 0;
		}

		mRightShift = mCurrentRightShift;
	}

	/// <summary>
	/// Splits speed by the ramp's local x angle: speed 10 on a 30 degree ramp gives jump velocity 5
	/// and forward speed 8.66. Only a grounded, moving bike launches, and the first step of height
	/// is applied at once.
	/// </summary>
	void InitiateRampJump(GameObject ramp)
	{
		if (mCanJump && mSpeed > 0)
		{
			mJumpVelocity = mSpeed * Mathf.Sin(Mathf.PI/180 * ramp.transform.localEulerAngles.x);
			mSpeed *= Mathf.Cos(Mathf.PI/180 * ramp.transform.localEulerAngles.x);
			mJumpHeight = mJumpVelocity * Time.deltaTime;
			mCanJump = false;
			mIsFalling = false;
			
			// Animation
			PlayGroupAnimation(ANIM_JUMP, WrapMode.ClampForever);
			
			Vector3 playerPos = mPlayerController.transform.position;
			playerPos.y = mInitY + mJumpHeight;
			mPlayerController.transform.position = playerPos;
			playerPos = mPlayerController.transform.eulerAngles;
			playerPos.x = mJumpPitch;
			mPlayerController.transform.eulerAngles = playerPos;
			// mCanJump is already false here, so this call leaves the controller's speed as it
			// was.
			SetControllerSpeed(mSpeed);
			PlaySFX(_GameSounds._SndBikeJump);
		}
	}

	/// <summary>
	/// Clears jump and lean state before base.EndGame, then shows results and leaves the rider idle
	/// with no tracked obstacles.
	/// </summary>
	public override void EndGame()
	{
		mCanJump = true;
		mIsFalling = false;
		mIsLeaning = false;
		mLeanAngle = 0.0f;
		base.EndGame();
		
		// Results
		ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _TotalGameTime);
		
		mPlayerController.pInvincible = false;
		// Play idle Animation
		PlayGroupAnimation(ANIM_IDLE, WrapMode.Loop);
		
		mGameState = GameState.ENDED;
		mIsGameEnded = true;
		mCurrentObstacles.Clear();
	}
	
	/// <summary>
	/// Passes speed to the controller only while grounded and only when it changes. Reaching 0
	/// plays the stop clip and resets the pedal side, so the x key gives the next stroke.
	/// </summary>
	protected override void SetControllerSpeed(float speed)
	{
		if (mCanJump && speed != mPlayerController.Speed)
		{
			if( speed == 0 )
			{
				// Play Stop Animation if he is not airborne
				PlayGroupAnimation(ANIM_STOP, WrapMode.ClampForever);
				mIsPedalLeft = false;
			}
			mPlayerController.Speed = speed;
		}
	}
	
	public override void OnTrackPieceAttached()
	{	
	}
		
	/// <summary>
	/// Reacts to the end of registered clips. Pedal strokes chain to the opposite foot while the
	/// counter is at most _CoastAnimDelayCount: with 3, four extra strokes follow the last input
	/// before the rider coasts. A finished hit starts the stumble; a finished stop, push-off or
	/// landing moves on to idle or coast.
	/// </summary>
	void OnAnimEvent(AvAvatarAnimEvent inEvent)
	{
		int eventID = inEvent.mData._ID;
		string animName = inEvent._Animation;
		
		if (eventID == (int)AnimEventID.ENDED)
		{
			// Bike Animation Handling
			if (animName == ANIM_PEDAL_LEFT || animName == ANIM_PEDAL_RIGHT )
			{
				// Coast for a while for some cool down time
				if (mCoastAnimDelayCounter > _CoastAnimDelayCount)
				{
					// leg position back to initial position
					mCoastAnimDelayCounter = 0;
					mIsPedalAnimEnded = true;

					// return back to coast mode if leaning
					if (mIsLeaning)
					{
						mPlayer.PlayAnim(mCurrentRightShift > mRightShift ? ANIM_COAST_LEAN_L : ANIM_COAST_LEAN_R, 0.0f, 0.2f, WrapMode.ClampForever, 1.0f);
					}
				}
				else if (mCanJump && mCurrentAnim != ANIM_LAND)
				{					
					float speed = Mathf.Max(0.4f, mSpeed / _MaxRacingSpeed);
					PlayGroupAnimation(animName == ANIM_PEDAL_LEFT ? ANIM_PEDAL_RIGHT : ANIM_PEDAL_LEFT, WrapMode.ClampForever, speed);
					if (mIsLeaning)
					{
						// The chained clip is the opposite foot, so a finished right stroke asks
						// for the left lean clip.
						mPlayer.PlayAnim(GetLeanAnim(animName == ANIM_PEDAL_RIGHT), 0.0f, 0.2f, WrapMode.ClampForever, speed);
					}
							
					mIsPedalAnimEnded = false;
					mCoastAnimDelayCounter++;
				}
				else
				{
					mIsPedalAnimEnded = true;
				}
			}
			else if (animName == ANIM_LAND)
			{
				PlayGroupAnimation(ANIM_COAST, WrapMode.ClampForever);
			}
			else if (animName == ANIM_HIT)
			{				
				if (mGameState != GameState.ENDED)
				{
					mStumbleTimer = 0;
					mGameState = GameState.STUMBLE;
					mPlayerController.pInvincible = true;
					mPlayerController.StopFlashing();
					PlayGroupAnimation(ANIM_IDLE, WrapMode.Loop);
				}
			}
			else if (animName == ANIM_STOP)
			{
				PlayGroupAnimation(ANIM_IDLE, WrapMode.Loop);
			}
			else if (animName == ANIM_PUSH_OFF)
			{
				PlayGroupAnimation(ANIM_COAST, WrapMode.ClampForever);
			}
		}
	}
	
	/// <summary>
	/// Ignored while invincible, as during a stumble. Speed is zeroed directly rather than through
	/// SetControllerSpeed, so no stop clip plays. The obstacle is parked so it cannot be hit again,
	/// and if it was tracked it scores as a failure.
	/// </summary>
	void OnObstacleCollided(GameObject obstacle)
	{		
		if (mPlayerController == null || mPlayerController.pInvincible)
		{
			return;
		}
		
		mGameState = GameState.HIT;
		mPlayerController.Speed = 0.0f;
		mSpeed = 0.0f;
		obstacle.transform.position = INVALID_POS;
		
		// Stop Jump if midway and instantly revert to Hit
		PlayGroupAnimation(ANIM_HIT, WrapMode.ClampForever);
		
		WiiManager.RumbleWiiMote((int)mControllerNum, 0.1f);
		WiiManager.PlayWiiMote(_GameSounds._SndWiiRemoteClip, (int)mControllerNum);
		PlaySFX(_GameSounds._SndBikeHit);
		
		if (mCurrentObstacles != null &&
		    mCurrentObstacles.Contains(obstacle))
		{
		    mCurrentObstacles.Remove(obstacle);
		    mScoringInstance.ScoringUpdate(((BicycleRaceGameScore)mScoringInstance)._SecondaryAction, false);
		}

	}	
	
	/// <summary>
	/// Clears obstacles before base.OnRestartGame, then resets as EndGame does but shows no
	/// results.
	/// </summary>
	public override void OnRestartGame()
	{
		mCurrentObstacles.Clear();
		base.OnRestartGame();
		
		// Reset properties
		mCanJump = true;
		mIsFalling = false;
		mIsLeaning = false;
		mLeanAngle = 0.0f;
		
		base.EndGame();
		mPlayerController.pInvincible = false;
		
		// Play idle Animation
		PlayGroupAnimation(ANIM_IDLE, WrapMode.Loop);
		mGameState = GameState.ENDED;
		mIsGameEnded = true;
	}
	
	/// <summary>
	/// Tracks each placed obstacle so UpdateScore can tell when it has been passed.
	/// </summary>
	protected override void OnObstacleAdded(int iTrackIndex, int iObstacleIndex)
	{	
		GameObject obstacle = _Track._Pieces[iTrackIndex]._Obstacles[iObstacleIndex]._Obstacle;
		mCurrentObstacles.Add(obstacle);
	}
		
	bool IsGroundObject(GameObject obj)
	{
		return obj.name.Contains("Track");
	}
	
	bool IsRampObject(GameObject obj)
	{
		return obj.name.Contains("Ramp");
	}

	/// <summary>
	/// Casts from the top of the avatar's collider down ten times its height: a height of 2 casts
	/// 20 units.
	/// </summary>
	bool GetGroundInfo(out RaycastHit hit)
	{
		float heightFromGround = mPlayer.collider.bounds.max.y - mPlayer.collider.bounds.min.y;
		float raycastLongerDist = heightFromGround * 10;
		if (Physics.Raycast(mPlayer.collider.bounds.max, -Vector3.up, out hit, raycastLongerDist) &&
		    hit.collider != null && hit.collider.gameObject != null)
		{		
			return true;
		}		
		
		return false;
	}
	
	/// <summary>
	/// Casts from each wheel, rear first, to the proposed position; only objects named "Track" or
	/// "Ramp" count as ground.
	/// </summary>
	bool IsOnGround(Vector3 endPoint)
	{
		RaycastHit hit;
		
		Vector3 vec = endPoint - mBikeRearWheel.transform.position;
		if (Physics.Raycast(mBikeRearWheel.transform.position, vec.normalized, out hit, vec.magnitude) &&
		    hit.collider != null && hit.collider.gameObject != null && 
			(hit.collider.gameObject.name.Contains("Track") || hit.collider.gameObject.name.Contains("Ramp")))
		{		
			return true;
		}
		
		vec = endPoint - mBikeFrontWheel.transform.position;
		if (Physics.Raycast(mBikeFrontWheel.transform.position, vec.normalized, out hit, vec.magnitude) &&
		    hit.collider != null && hit.collider.gameObject != null && 
			(hit.collider.gameObject.name.Contains("Track") || hit.collider.gameObject.name.Contains("Ramp")))
		{		
			return true;
		}
		
		return false;
	}
	
	void PlayGroupAnimation(string anim, WrapMode mode)
	{
		PlayGroupAnimation(anim, mode, 1);
	}
	
	/// <summary>
	/// Starts the same clip on the bike and on the avatar so both stay in step.
	/// </summary>
	void PlayGroupAnimation(string anim, WrapMode mode, float speed)
	{
		PlayAnimation(_Bike, anim, mode, speed);
		PlayAnimation(anim, mode, speed);
	}
	
	/// <summary>
	/// Skips clips the object lacks and does not restart one already playing; the wrap mode is set
	/// on the whole component.
	/// </summary>
	void PlayAnimation(GameObject obj, string anim, WrapMode mode, float speed)
	{
		if (obj.animation[anim] != null && !obj.animation.IsPlaying(anim))
		{
			obj.animation.wrapMode = mode;
			obj.animation[anim].speed = speed;
			obj.animation.Play(anim);
		}
	}
	
	/// <summary>
	/// mCurrentAnim stops the same clip being restarted, and multiplayer aliases get the same clip.
	/// </summary>
	void PlayAnimation(string anim, WrapMode mode, float speed)
	{
		if (mCurrentAnim != anim)
		{			
			mCurrentAnim = anim;			
			mPlayer.PlayAnim(anim, 0.0f, 0.2f, mode, speed);

			if (!mGameManager._IsSinglePlayer && _EnableMultiPlayersAlias)
			{
				PlayAliasAnimation(anim, mode, speed);
			}
		}
	}
	
	public virtual void PlayAliasAnimation(string anim, WrapMode mode, float speed)
	{
		if (mAliasList == null) 
		{
			return;
		}
			
		foreach (AvAvatar playerAlias in mAliasList)
		{
			playerAlias.PlayAnim(anim, 0.0f, 0.2f, mode, speed);
		}
	}
	
	/// <summary>
	/// Starts a new pooled channel when there is none, when the clip changes, or when the same clip
	/// has finished; a clip still playing is not restarted. The channel's parent follows the player
	/// on every call.
	/// </summary>
	void PlaySFX(AudioClip clip)
	{
		if(clip != null)
		{
			if(mSFXChannel==null || mCurrentSound != clip || 
				(mCurrentSound == clip && !mSFXChannel.pIsPlaying))
			{
				mSFXChannel = SnChannel.Play(clip, "SFX_Pool", true);
				mCurrentSound = clip;
			}
			
			mSFXChannel.pGameObject.transform.parent.position = mPlayer.transform.position;
		}
	}
	
	/// <summary>
	/// Turns emission on and a coroutine turns it off after the given seconds.
	/// </summary>
	void PlayParticleEffect(GameObject emitterObj, float time)
	{
		GameUtilities.SetParticleEmit(emitterObj, true);
		StartCoroutine(StopParticleEffect(emitterObj, time));
	}
	
	IEnumerator StopParticleEffect(GameObject emitter, float time)
	{
		yield return new WaitForSeconds(time);
		GameUtilities.SetParticleEmit(emitter, false);
	}
	
	/// <summary>
	/// CENTER and COUNT cost nothing.
	/// </summary>
	float GetEnduranceNeeded(GameEventId gameEvent)
	{
		switch(gameEvent)
		{
		case GameEventId.LEFT:
			return _EnduranceInfo._LeftAction;
		case GameEventId.RIGHT:
			return _EnduranceInfo._RightAction;
		case GameEventId.CYCLE:
			return _EnduranceInfo._CycleAction;
		}
		return 0;
	}
	
	/// <summary>
	/// Moving right (offset below target) picks the right-lean variants, otherwise the left-lean
	/// ones.
	/// </summary>
	string GetLeanAnim(bool left)
	{
		if (mCurrentRightShift < mRightShift)
		{
			return left ? ANIM_PEDAL_LEFT_LEAN_R : ANIM_PEDAL_RIGHT_LEAN_R;
		}
		else
		{
			return left ? ANIM_PEDAL_LEFT_LEAN_L : ANIM_PEDAL_RIGHT_LEAN_L;
		}
	}
	
	public bool IsPedalingLeft()
	{
		return mIsPedalLeft;
	}
	
	void OnGUI()
	{		
	}
	
	public GameState GetCurrentGameState()
	{
		return mGameState;
	}
	
	public bool IsGameEnded()
	{
		return mIsGameEnded;
	}
}
