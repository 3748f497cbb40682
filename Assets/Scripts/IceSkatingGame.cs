/*
 * Runs the ice-skating race drill on top of RaceSimulator. A HUD slider pointer swings between
 * -110 and 30 degrees, and the player must push left or right while it is on the matching side of
 * a dead zone around its middle; each push earns speed and score according to where the pointer
 * is. LateUpdate drives ProcessGameState every frame, which moves the slider, ends ducks, scores
 * distance and moves between the RACING, HIT and STUMBLE states. Device input is turned into
 * GameEvent objects passed to SendInputEvent, and OnInputEvent hands those gestures to
 * ProcessReceivedGesture. Init must finish first, since mIsInitialized gates LateUpdate.
 */
using UnityEngine;
using System.Collections;

public class IceSkatingGame : RaceSimulator 
{
	/// <summary>
	/// Gesture input for this drill; its event id of 1 is what OnInputEvent switches on to
	/// recognise it.
	/// </summary>
	public class GameEvent : GameInstance.InputEvent 
	{
		private GameEventId mGameEventId;
		
		internal GameEvent(GameEventId inEventId)
		{ 
			mGameEventId = inEventId; 
		}
		
		public override int pEventID 
		{ 
			get 
			{ 
				return 1; 
			} 
		}
		
		public GameEventId pGameEventId 
		{ 
			get 
			{ 
				return mGameEventId; 
			} 
		}
	}
	
	public enum AnimEventID
	{
		ENDED
	}
	
	public enum GameEventId
	{
	    LEFT,
	    RIGHT,
	    JUMP,
		DUCK,
		DEAD,
		NONE,
	    COUNT
	}
	
	/// <summary>
	/// Side the next push must have: LEFT or RIGHT while a push is expected, NONE after a correct
	/// push, DEAD while the pointer is inside the middle dead zone.
	/// </summary>
	private GameEventId mCurGameEvent = GameEventId.NONE;
	
	public GameEventId pCurGameEvent
	{
	    get { return mCurGameEvent; }
	}
	
	// Sounds to play during the minigame
	[System.Serializable]
	public class GameSounds
	{
	    public AudioClip[] _SndSkatePush;
		public AudioClip _SndSkateStop; 
		public AudioClip _SndSkateDuck;
		public AudioClip _SndSkateHit;	
	    public AudioClip _SndSkateTimeLow;    
	    public AudioClip _SndSkateGameOver;
	    public AudioClip _SndSkateCountdown;
	    public AudioClip _SndWiiRemoteClip;
	}
	public GameSounds _GameSounds;
	
	[System.Serializable]
	public class DifficultyOptions
	{
	    public float _OptimalZone;
	    public float _SliderSpeed;
	}
	/// <summary>
	/// Indexed by GameManager.mDifficulty; SetupDifficultyMode copies the matching entry over
	/// _OptimalZone and _SliderSpeed.
	/// </summary>
	public DifficultyOptions[] _DifficultyOptions;
		
	public float _DuckTime = 1.0f;
	public float _StumbleTime = 3.0f;
	public int _SpeedMaxIncrement = 3;
	public int _SpeedMinIncrement = 1;
	public int _SpeedDecrement = 5;
	public int _SpeedDecrementOnHit = 10;
	/// <summary>
	/// Fraction of half the sweep, measured to the end the pointer is heading for, within which a
	/// push counts as perfect.
	/// </summary>
	public float _OptimalZone = 0.2f;
	/// <summary>
	/// Width of the dead zone as a fraction of the whole sweep, split evenly around the middle: 0.1
	/// of 140 degrees gives 7 degrees on each side.
	/// </summary>
	public float _DeadZone = 0.1f;
	public float _SliderSpeed = 100.0f;
    public int _MinDistanceForScore = 100;
    public float _TimePercForTimeLowSFX = 0.1f;
	
	public bool _EnableCheat;
		
	/// <summary>
	/// Direction of the pointer: true moves the angle up toward mSliderAngleMax, false moves it
	/// down toward mSliderAngleMin.
	/// </summary>
	private bool mSwingLeft;
	/// <summary>
	/// Obstacle already scored for ducking under it, so that each obstacle scores only once.
	/// </summary>
	private GameObject mObstaclePassed;
	private AudioClip mCurrentSound;
	private SnIChannel mSFXChannel; 
	private Transform mMusicChannelObject;
	
	public GameObject _SpeedTrailParticleLeft; 
	public GameObject _SpeedTrailParticleRight; 
	public GameObject _ParticleGlideLeft;
	public GameObject _ParticleGlideRight;
	public GameObject _ImpactParticle;
	
	public int _MinSpeedForTrail;
	
	public GameObject _CameraSpeedLines;
	public GameObject _RunningSpeedLines;
	public int _MaxCameraParticleEmission;
	public int _MinSpeedForSpeedLines;
		
	// Private member variables
	private float mJumpHeight;
	private float mJumpVelocity = 10.0f;
	private float mJumpTime;
	private bool mCanJump = true;
	private bool mIsFalling;
	private bool mIsDucking;
	private float mStumbleTimer;
	private float mDuckTimer;
	
	private GameObject mPlayerLegs;
	private ParticleEmitter mCameraSpeedLinesEmitter;
	private ParticleEmitter mRunningSpeedLinesEmitter;
	
	private ParticleEmitter mSpeedTrailLeftEmitter;
	private ParticleEmitter mSpeedTrailRightEmitter;
	
	private UiAnim2D	mSliderPointer;	
	private UiItem 		mSlider;
	private UiAnim2D 	mSliderNunchuk;
	private UiAnim2D 	mSliderWiimote;
	
	private float		mSliderAngle;
	/// <summary>
	/// The pointer sweeps the 140 degrees between these limits, with its middle at -40.
	/// </summary>
	private int			mSliderAngleMax = 30;
	private int			mSliderAngleMin = -110;
	
	/// <summary>
	/// Divides the slider speed. It is 1 at the initial racing speed or below and falls to 0.2 at
	/// maximum speed, so the pointer can swing up to five times faster.
	/// </summary>
	private float		mGameEventTimeMultiplier = 1.0f;
	
	private static string	ANIM_IDLE = "SkateIdle";
	private static string	ANIM_RACE_NORMAL = "SkateNormal";
	private static string	ANIM_RACE_SLOW = "SkateSlow";
	private static string	ANIM_RACE_FAST = "SkateFast";
	private static string	ANIM_JUMP = "SkateJump";	
	private static string	ANIM_FALL = "SkateFall";
	private static string	ANIM_DUCK = "SkateDuck";
	private static string	ANIM_HIT_HIGH = "SkateHitHigh";
	private static string	ANIM_HIT_LOW = "SkateHitLow";
	private static string	ANIM_STUMBLE = "SkateStumble";
	
	// ===============================================================
	// base class overrides
	// ===============================================================
	
	public override string[] pEventNames 
	{ 
		get 
		{ 
			// Names cover every id before COUNT, so each array index equals its enum value.
			int inCount = (int)(GameEventId.COUNT);
			string[] names = new string[inCount];
			
			for (int i = 0; i < inCount; i++)
				names[i] = ((GameEventId)i).ToString();
			
			return names; 
		} 
	}
	
	// animation event handler
	void OnAnimEvent(AvAvatarAnimEvent inEvent)
	{
		AnimEventID inID = (AnimEventID)inEvent.mData._ID;
		string inAnim = inEvent._Animation;
		
		// SetupAnimEvents registers the hit animations, so OnAnimEvent learns when one ends; the
		// player then stumbles while invincible, until ProcessGameState has counted past
		// _StumbleTime.
		if (inID == AnimEventID.ENDED)
		{
			if (inAnim == ANIM_HIT_HIGH || inAnim == ANIM_HIT_LOW)
			{
				if (mGameState != GameState.ENDED && mGameState != GameState.COUNTDOWN)
				{
					mGameState = GameState.STUMBLE;
					mPlayerController.pInvincible = true;
					mPlayerController.StopFlashing();
					
					if (mSpeed > 0) 
					{
						// Speed is positive here, so the timer restarts at zero and the stumble
						// animation loops until ProcessGameState ends it.
						mStumbleTimer = mSpeed > 0.0f ? 0.0f : (_StumbleTime + Time.deltaTime);
						PlayAnimation(ANIM_STUMBLE, WrapMode.Loop);
					}
					else 
					{
						// With no speed, the timer keeps advancing from where it was.
						mStumbleTimer += Time.deltaTime;
					}
				}
			}
		}
	}
	
	public override void OnInputEvent(GameInstance.InputEvent inEvent)
	{
		// Id 1 marks a GameEvent gesture; -1 restarts the game.
		switch (inEvent.pEventID) 
		{
			case 1:
				GameEvent inGameEvent = inEvent as GameEvent;
	        	if (inGameEvent != null)
	        		ProcessReceivedGesture(inGameEvent.pGameEventId);
	        	break;
	        	
			case -1:
				RestartGame();
				break;
		}
	}

	public override void OnProcessDeviceInput()
	{
		if (mGameState == GameState.RACING)
		{
			// Controller 0 or below reads the axis "Horizontal"; controller n reads "Horizontal"
			// plus n+1, so controller 1 reads "Horizontal2".
			string horizontalAxis = "Horizontal" + (mControllerNum <= 0 ? "" : (mControllerNum + 1).ToString());
			
			// Only the frame on which the button goes down sends a push, and the sign of the axis
			// picks the side; a zero axis sends nothing.
			if (Input.GetButtonDown(horizontalAxis) == true)
			{
				float value = Input.GetAxis(horizontalAxis);
				if (value < 0)
        			SendInputEvent(new GameEvent(GameEventId.LEFT));
        		else if (value > 0)
        			SendInputEvent(new GameEvent(GameEventId.RIGHT));
			}
					
		
		    if (Application.isEditor)
		    {
		        // Holding x sends DUCK every frame; ProcessReceivedGesture ignores it while a duck
		        // is already running.
		        if (Input.GetKey("x"))
		        {
					SendInputEvent(new GameEvent(GameEventId.DUCK));
				}
			}
		}
		else if (mGameState == GameState.ENDED)
		{
			if (Input.GetButtonUp("WiiMappedA_TestOnly"))
			{
				SendInputEvent(new RestartEvent());
			}
			else if (Input.GetButtonUp("WiiMappedB_TestOnly"))
			{
				RsResourceManager.LoadLevel("GameMenu");
			}
		}

	}
	
	private void Awake()
	{
		// Bitmask of the input styles this drill accepts.
		mInputStylesSupported = (int)InputStyle.NUNCHUK | (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
								
		RaceSimulator._EnableMultiPlayersAlias = true;
	}
	
	public override void PreInit()
	{
		base.PreInit();
		
 	 	// move obstacles off-screen for now
		foreach (GameObject ob in _Obstacles)
		{
			// Obstacles are parked at INVALID_POS until the race places them; OnObstacleCollided
			// parks a hit obstacle the same way.
			ob.transform.position = INVALID_POS;
		}

		GameObject mainAvatar = transform.FindChild("PfAvatar").gameObject;
		AvAvatar avatarComponent = mainAvatar.gameObject.GetComponent(typeof(AvAvatar)) as AvAvatar;
		avatarComponent.PlayAnim(ANIM_IDLE, WrapMode.Loop);


		// disable impact particle at start
		UtDebug.Assert(_ImpactParticle != null, "Impact particle not found");
		_ImpactParticle.transform.position = INVALID_POS;
	}
	
	public override void Init()
	{
		base.Init();
		
		// Order matters here. SetupPlayer fills mPlayer for the anim events, InitGUI finds the
		// slider items that InitiateCountdown resets and hides, and mIsInitialized is set last so
		// that LateUpdate does nothing until all of this is done.
		SetupPlayer("PfAvatar");		
		SetupAnimEvents();
		
		InitParticles();
		InitGUI();
		InitAudio();
		
		SetupDifficultyMode();
		
		InitiateCountdown();

		mIsInitialized = true;
	}
	
	protected override void SetupPlayer(string iPlayerName)
	{
		base.SetupPlayer(iPlayerName);
		
		mPlayerLegs = mPlayer.transform.FindChild("Legs").gameObject;
	    mPlayerController.pController.detectCollisions = false;
	}


	private void SetupAnimEvents()
	{
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HIT_HIGH, 0, .9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HIT_LOW, 0, .9f);
	}
	
	// Init GUI
	private void InitGUI()
	{
		mSlider = mUi.FindItem("SkateSliderBkg");
	    UtDebug.Assert(mSlider != null , "Slider not found");
		mSlider.SetVisibility(true);
		
		// Controls
		bool visible = mInputStyle == InputStyle.NUNCHUK;
		
		mSliderNunchuk = (UiAnim2D)mUi.FindItem("SkateSliderNunchuk");
        UtDebug.Assert(mSliderNunchuk != null , "SliderNunchuk not found");
		// The nunchuk and remote prompts show only with the nunchuk input style.
		mSliderNunchuk.SetVisibility(visible);
		
		mSliderWiimote = (UiAnim2D)mUi.FindItem("SkateSliderWiimote");
        UtDebug.Assert(mSliderWiimote != null , "SliderWiimote not found");
		mSliderWiimote.SetVisibility(visible);
		
		
		mSliderPointer = (UiAnim2D)mSlider.FindChildItem("SkatePointer");
	    UtDebug.Assert(mSliderPointer != null , "Slider pointer not found");
		mSliderPointer.SetVisibility(true);
	    
	    // Init pivot point
	    ResetHudSlider();
	}
		
	private void InitParticles()
	{
	    UtDebug.Assert(_ParticleGlideLeft != null, "Left glide particle");
	    UtDebug.Assert(_ParticleGlideRight != null, "Right glide particle");
	    UtDebug.Assert(_CameraSpeedLines != null, "Camera speed lines emitter not assigned");
		UtDebug.Assert(_RunningSpeedLines != null, "Running speed lines emitter not assigned");
		UtDebug.Assert(_ImpactParticle != null, "Impact particle not found");
		
		mCameraSpeedLinesEmitter = _CameraSpeedLines.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		mRunningSpeedLinesEmitter = _RunningSpeedLines.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		
		// Speed lines start with no emission; UpdateParticles raises it as speed grows.
		mCameraSpeedLinesEmitter.minEmission = 0;
		mCameraSpeedLinesEmitter.maxEmission = 0;
		
		mRunningSpeedLinesEmitter.minEmission = 0;
		mRunningSpeedLinesEmitter.maxEmission = 0;
		
		mSpeedTrailLeftEmitter = _SpeedTrailParticleLeft.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		mSpeedTrailRightEmitter = _SpeedTrailParticleRight.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		
		_ImpactParticle.transform.position = INVALID_POS;
	}
	
	// Config different variables depending on difficulty mode
	private void SetupDifficultyMode()
	{
		// A difficulty with no entry in _DifficultyOptions logs an error and keeps the inspector
		// values.
		int index = (int)GameManager.mDifficulty;
		
		if (index >= _DifficultyOptions.Length)
		{
			UtDebug.LogError(GameManager.mDifficulty + " difficulty mode not implemented");
		}
		else
		{
			_OptimalZone = _DifficultyOptions[index]._OptimalZone;
			_SliderSpeed = _DifficultyOptions[index]._SliderSpeed;
		}
	}
	
	// Init ambient music and SFX source objects
	private void InitAudio()
	{
		mMusicChannelObject = GameObject.Find("PfSoundChannels/MusicChannel").transform; 
		UtDebug.Assert(mMusicChannelObject != null, "Music channel game object not found");		
	}
	
	
	// Called at each cycle, after Update() is called
	protected override void LateUpdate()
	{
		
		// Nothing advances while the game is paused or before Init has finished.
		if (WiiManager.pIsGamePaused)
			return;
		
		if (!mIsInitialized)
			return;
		
		base.LateUpdate();
		
		ProcessGameState();
	}
	
	private void ProcessGameState()
	{
		if (mGameState == GameState.RACING)
		{			
			// UpdateGameEvents runs only while racing, so the slider and distance scoring freeze
			// during HIT and STUMBLE.
			UpdateGameEvents();
			
			if (mIsDucking)
			{
				RaycastHit hit = new RaycastHit();
				
				Bounds bounds = mPlayerController.collider.bounds;
				float radius = (bounds.max - mPlayerController.collider.bounds.min).magnitude / 2;
				// Casts a ray up to 5 units long, starting half the collider's bounds diagonal
				// above the player. Anything it hits is an obstacle being ducked under and adds
				// the tertiary score once. A clear ray forgets the last obstacle, so the next one
				// scores too.
				if (Physics.Raycast(mPlayerController.transform.position + (Vector3.up * radius), Vector3.up, out hit, 5))
				{
					if (hit.collider != null && hit.collider.gameObject != null && mObstaclePassed != hit.collider.gameObject)
					{
						mScoringInstance.ScoringUpdate(((IceSkatingGameScore)mScoringInstance)._TertiaryAction, true);
	               		mObstaclePassed = hit.collider.gameObject;
	               	}
				}
				else
				{
					mObstaclePassed = null;
				}	            
	
				// The duck lasts _DuckTime seconds and ends here.
				mDuckTimer = Mathf.Max(0, mDuckTimer - Time.deltaTime);
				if (mDuckTimer == 0)			
					ToggleDuck(false);
			}
		}
		
		// The track keeps scrolling during HIT and STUMBLE, but the jump arc only updates in
		// RACING and HIT.
		if (mGameState == GameState.RACING || mGameState == GameState.HIT)
		{
			UpdateTrackLoop();
			UpdatePlayer();
		}
		else if (mGameState == GameState.STUMBLE)
		{
			UpdateTrackLoop();
			if (mStumbleTimer > _StumbleTime)
			{
				// After a stumble, the controller speed and animation are restored from mSpeed and
				// the slider goes back to its slowest rate.
				SetControllerSpeed(mSpeed);
				mGameEventTimeMultiplier = 1.0f;
				mGameState = GameState.RACING;
				PlayAnimation(GetAnimationFromSpeed(mSpeed), WrapMode.Loop);
				mPlayerController.pInvincible = false;
			}
			else
			{
				mStumbleTimer += Time.deltaTime;
			}
		}
		
		// This is true for every frame of the whole second whose integer timer matches, for
		// example second 6 of a 60-second drill with 0.1. PlaySFX does not restart the same clip
		// while it is still playing.
		if ((int)mUi.mTimer == (int)(_TimePercForTimeLowSFX * _TotalGameTime))
		{
			PlaySFX(_GameSounds._SndSkateTimeLow);
		}
	}
	
	private void ProcessReceivedGesture(GameEventId gameEvent)
	{
		if (gameEvent == GameEventId.LEFT || gameEvent ==GameEventId.RIGHT)
		{
		    // A push counts only while a side is expected; a push on the wrong side counts as a
		    // failed swing.
		    if (mCurGameEvent != GameEventId.NONE && mCurGameEvent != GameEventId.DEAD)
			{
				ProcessSwing(mCurGameEvent == gameEvent);
			}
		}
		else if (mIsDucking == false && gameEvent == GameEventId.DUCK && mSpeed > 0)
		{
			// Ducking needs speed and no duck already running.
			ToggleDuck(true);
		}
	}
	
	private void UpdatePlayer()
	{
		// Jump
		if (mJumpHeight > 0)
		{
			// Height follows h = v*t - |g|*t*t/2; for example, v 10, g -9.81 and t 0.5 give 5 -
			// 1.23 = 3.77.
			float dist_down = Mathf.Abs(Physics.gravity.y * mJumpTime  * mJumpTime / 2);
			float dist_up = mJumpVelocity * mJumpTime;
			
			float prevJumpHeight = mJumpHeight;
	        mJumpHeight = dist_up - dist_down;
			// Once the height falls below the previous frame's value, the apex has passed and the
			// fall animation starts.
			if (prevJumpHeight > mJumpHeight && !mIsFalling)
			{
				PlayAnimation(ANIM_FALL, WrapMode.ClampForever);
				mIsFalling = true;
			}
	
			// Jump time runs at twice real time, which halves the jump's duration.
			mJumpTime += Time.deltaTime * 2.0f;
			
			// Landing resets the jump so another can start, and restores the animation for the
			// current state.
			if (mJumpHeight < 0.0F)
			{
	            mJumpHeight = 0.0F;
				mCanJump = true;
				mIsFalling = false;
				mJumpTime = 0.0f;
				
				if (mGameState == GameState.RACING)
				{
					PlayAnimation(ANIM_RACE_NORMAL, WrapMode.Loop);
					SetControllerSpeed(mSpeed);
				}
				else if (mGameState == GameState.HIT)
				{
					PlayAnimation(ANIM_HIT_HIGH, WrapMode.ClampForever);
				}
			}
			
			// When the controller has no speed, the transform is shifted directly by this frame's
			// change in height; otherwise the controller's Move gets the current height.
			if (mPlayerController.Speed == 0)
			{
				Vector3 pos = mPlayerController.transform.position;
				pos.y -= prevJumpHeight - mJumpHeight;
				mPlayerController.transform.position = pos;
			}
			else
			{
				mPlayerController.pController.Move(Vector3.up * mJumpHeight);		
			}
		}
	}
	
	private void UpdateGameEvents()
	{
        // Distance builds up until it reaches _MinDistanceForScore, then scores once and restarts
        // at zero, dropping any excess.
        mDistance += mSpeed * Time.deltaTime;

        if (mDistance >= _MinDistanceForScore)
        {
			mScoringInstance.ScoringUpdate(((IceSkatingGameScore)mScoringInstance)._DistanceMeterAction, true);
            mDistance = 0;
        }

		UpdateHudSlider();
		UpdateParticles();
		
        // With limits 30 and -110, the size is 140 and the middle is -40; with _DeadZone 0.1 the
        // cushion is 7, so the dead zone runs from -47 to -33.
        int angularSize = mSliderAngleMax - mSliderAngleMin;
		int trueMiddle = mSliderAngleMax - (angularSize / 2);
		int deadZoneCushion = (int)(angularSize * _DeadZone / 2);
      
        if (mSliderAngle <= (trueMiddle + deadZoneCushion) && mSliderAngle >= (trueMiddle - deadZoneCushion))
        {
            // Reaching the dead zone while a push is still expected counts as a missed swing.
            if (mCurGameEvent != GameEventId.NONE && mCurGameEvent != GameEventId.DEAD)
            {
                ProcessSwing(false);
            }
            mCurGameEvent = GameEventId.DEAD;
        }
        else
        {
			// Will currently receive LEFT or RIGHT (not DEAD)
	        if (mCurGameEvent != GameEventId.NONE)
	        {
	            // Leaving the dead zone picks the expected side from the pointer's direction:
	            // moving down below it expects RIGHT, and moving up above it expects LEFT. After a
	            // correct push the event is NONE and stays so until the dead zone, which allows
	            // one push per half swing.
	            if (!mSwingLeft && mSliderAngle < (trueMiddle - deadZoneCushion))
	            {
	                mCurGameEvent = GameEventId.RIGHT;
	            }
	            else if (mSwingLeft && mSliderAngle > (trueMiddle + deadZoneCushion))
	            {
	                mCurGameEvent = GameEventId.LEFT;
	            }
	        }
        }
        
        // The music source follows the player's position.
        mMusicChannelObject.position = mPlayer.transform.position;
	}
	
	/// <summary>
	/// A correct push adds the primary score plus speed that depends on where the pointer is. A
	/// failed push subtracts _SpeedDecrement and counts as a failed primary action. Either way,
	/// speed is clamped, applied to the controller and used to set the slider rate.
	/// </summary>
	private void ProcessSwing(bool correct)
	{
	    if (correct)
	    {
			float zoneSize;
			// zoneSize is the distance, in degrees, left to the end the pointer is heading for.
			if (mCurGameEvent == GameEventId.RIGHT)
			{
	        	zoneSize = mSliderAngle - mSliderAngleMin;
			}
			else
			{
	        	zoneSize = mSliderAngleMax - mSliderAngle;
			}
			
	        // This uses integer division: (30 - -110) / 2 = 70. A RIGHT push at -100 gives 10 / 70
	        // = 0.14, which is inside an optimal zone of 0.2, so the push is perfect.
	        float middle = (mSliderAngleMax - mSliderAngleMin) / 2;
	        
			float zonePerc = zoneSize / middle;

	        mScoringInstance.ScoringUpdate(((IceSkatingGameScore)mScoringInstance)._PrimaryAction, true);
	        
	        if (zonePerc < _OptimalZone)
	        {
	            mSpeed += _SpeedPerfectIncrement;
	            mScoringInstance.ScoringUpdate(((IceSkatingGameScore)mScoringInstance)._SecondaryAction, true);
				mSliderPointer.Play(0, 0, 3);
				if (mCurGameEvent == GameEventId.LEFT)
				{
					mSliderNunchuk.Play(0,0,3.0f);
				}
				else
				{
					mSliderWiimote.Play(0,0,3.0f);
				}

	        }
	        else
	        {
	            // Outside the optimal zone, speed grows linearly with zonePerc; with increments 1
	            // and 3 and a zonePerc of 0.5, speed rises by 2. Correct pushes keep zonePerc
	            // between 0 and 0.9, because they happen outside the dead zone.
	            mSpeed += _SpeedMinIncrement + (zonePerc  * (_SpeedMaxIncrement - _SpeedMinIncrement));
				mSliderPointer.Play(0, 0, 3);
	        }
			
			if (_GameSounds._SndSkatePush.Length > 0)
			{	
				PlaySFX(_GameSounds._SndSkatePush[Random.RandomRange(0, _GameSounds._SndSkatePush.Length)]);
			}
			
			// The event id is passed as the calorie counter's action.
			mGameCalories.UpdateCalorieCounter((int)mCurGameEvent);
			// Clearing the event blocks a second push until the pointer passes the dead zone
			// again.
			mCurGameEvent = GameEventId.NONE;
	    }
	    else
	    {
	        mSpeed -= _SpeedDecrement;
	        mScoringInstance.ScoringUpdate(((IceSkatingGameScore)mScoringInstance)._PrimaryAction, false);
	    }
	    
		// The cheat pins speed to the initial racing speed after every push.
		if (_EnableCheat == true)
	    {
			mSpeed = _InitRacingSpeed;
	    }
	    mSpeed = Mathf.Clamp(mSpeed, 0, _MaxRacingSpeed);
	    
	    SetControllerSpeed(mSpeed);
	
		float adaptative_speed = Mathf.Max(mSpeed, _InitRacingSpeed);

		// For example, an initial speed of 10, a maximum of 30 and a speed of 20 give 1 - 0.8*0.5
		// = 0.6, so the slider moves about 1.7 times faster. Speeds below the initial one count as
		// the initial one.
		mGameEventTimeMultiplier = 1.0f - (0.8f * (adaptative_speed - _InitRacingSpeed) / (_MaxRacingSpeed - _InitRacingSpeed));
	}
	
	private void UpdateHudSlider()
	{
		if (mSwingLeft == false)
		{
			mSliderAngle -= _SliderSpeed * Time.deltaTime / mGameEventTimeMultiplier;
		}
		else
		{
			mSliderAngle += _SliderSpeed * Time.deltaTime / mGameEventTimeMultiplier;
		}

	    // Passing either limit clamps the angle and reverses the swing.
	    if (!(mSliderAngle <= mSliderAngleMax) || mSliderAngle < mSliderAngleMin)
        {
            mSliderAngle = Mathf.Clamp(mSliderAngle, mSliderAngleMin, mSliderAngleMax);
            mSwingLeft = !mSwingLeft;
	    }

		float halfWidth = mSlider.GetRenderRectOnScreen().width / 2;
		// Pivot offsets scale with the slider's half-width by 20/124 and -50/124; at a half-width
		// of 124 they equal the fixed 20 and -50 used by ResetHudSlider.
		float pivotOffsetX = halfWidth*20 / 124;
		float pivotOffsetY = halfWidth*-50 / 124;
	    mSliderPointer.SetRotation(mSliderAngle, halfWidth - pivotOffsetX, pivotOffsetY);
	}
	
	private void UpdateParticles()
	{
		if (mSpeed > _MinSpeedForTrail)
		{		
			// The fractional part of the leg animation's normalized time gives the point in the
			// current stride. The left trail emits from 0.2 to 0.7 and the right trail for the
			// rest of the cycle.
			float genTime = mPlayerLegs.animation[mCurrentAnim].normalizedTime;
			float legTime = genTime - (int)genTime;
			
			mSpeedTrailLeftEmitter.emit =  (legTime > 0.2f && legTime < 0.7f);
			mSpeedTrailRightEmitter.emit = !mSpeedTrailLeftEmitter.emit;
		}
		else
		{
			mSpeedTrailLeftEmitter.emit = false;
			mSpeedTrailRightEmitter.emit = false;
		}
		
		if (mSpeed > _MinSpeedForSpeedLines)
		{	
			// Emission is linear in speed: with a maximum of 100, a speed of 15 out of 30 gives
			// 50.
			int emission = (int)(_MaxCameraParticleEmission * mSpeed / _MaxRacingSpeed);

			mCameraSpeedLinesEmitter.minEmission = emission;
			mCameraSpeedLinesEmitter.maxEmission = emission;
	
			mRunningSpeedLinesEmitter.minEmission = emission;
			mRunningSpeedLinesEmitter.maxEmission = emission;
		}
		else if (mCameraSpeedLinesEmitter.minEmission != 0)
		{
			// The lines are zeroed once when speed drops, not every frame.
			mCameraSpeedLinesEmitter.minEmission = 0;
			mCameraSpeedLinesEmitter.maxEmission = 0;
			
			mRunningSpeedLinesEmitter.minEmission = 0;
			mRunningSpeedLinesEmitter.maxEmission = 0;
		}
	}
	
	private void SelectNextGameEvent()
	{
			
		mSwingLeft = !mSwingLeft;
		
		mCurGameEvent = mSwingLeft ? GameEventId.LEFT : GameEventId.RIGHT;
	}
	public override void StartPlay()
	{
		
		UtDebug.Assert(_SpeedTrailParticleLeft != null, "Speed Trail Particle Left is not assigned");
		UtDebug.Assert(_SpeedTrailParticleRight != null, "Speed Trail Particle Right is not assigned");
		
		base.StartPlay();
		
		// Racing starts by expecting a LEFT push while the pointer sweeps down from its maximum.
		mGameState = GameState.RACING;
		mCurGameEvent = GameEventId.LEFT;

		// Enable speed trail particles
		_SpeedTrailParticleLeft.active = true;
		_SpeedTrailParticleRight.active = true;
		
		// Disable speed glide particles
		_ParticleGlideLeft.active = false;
		_ParticleGlideRight.active = false;
		
		ToggleGUI(true);
		
	}
	
	public override void InitiateCountdown()
	{
		base.InitiateCountdown();
		mPlayer.pInputEnabled = false;
		PlayAnimation(ANIM_IDLE, WrapMode.Loop);
		// The pointer restarts at mSliderAngleMax moving down, and score and calories are cleared.
		mSwingLeft = false;
		ResetHudSlider();
		mScoringInstance.ResetScore();
		mGameCalories.ResetCalories();
		
		_SpeedTrailParticleLeft.active = false;
		_SpeedTrailParticleRight.active = false;
		mCurrentSound = null;
		_ImpactParticle.transform.position = INVALID_POS;
		
		ToggleGUI(false);
	}
	
	private void InitiateJump()
	{
		// A jump needs the player to be on the ground, not ducking, and moving.
		if (mCanJump && !mIsDucking && mSpeed > 0)
		{
			float deltaTime = Time.deltaTime;
	    	// This is the height after the first frame: at v 10, g -9.81 and a 0.02 s frame it is
	    	// 0.2 - 0.002 ≈ 0.198. That is above zero, so UpdatePlayer takes over the arc.
	    	mJumpHeight = (mJumpVelocity * deltaTime) + (Physics.gravity.y * deltaTime * deltaTime / 2);
	    	
	   	 	mCanJump = false;
			mIsFalling = false;
			mJumpTime += deltaTime;
			
			PlayAnimation(ANIM_JUMP, WrapMode.ClampForever);
		}
	}
	
	private void ToggleDuck(bool enabled)
	{
		if (enabled)
		{
			mIsDucking = true;
			mDuckTimer = _DuckTime;
			PlayAnimation(ANIM_DUCK, WrapMode.Loop);
			_ParticleGlideLeft.active = true;
			_ParticleGlideRight.active = true;
			_SpeedTrailParticleLeft.active = false;
			_SpeedTrailParticleRight.active = false;
			PlaySFX(_GameSounds._SndSkateDuck);
			
			mGameCalories.UpdateCalorieCounter((int)GameEventId.DUCK);
		}
		else
		{
			PlayAnimation(GetAnimationFromSpeed(mSpeed), WrapMode.Loop);
			_ParticleGlideLeft.active = false;
			_ParticleGlideRight.active = false;
			_SpeedTrailParticleLeft.active = true;
			_SpeedTrailParticleRight.active = true;		
		}
		
		mIsDucking = enabled;

	}
	
	public override void EndGame()
	{
		base.EndGame();
		ToggleGUI(false);
		// Results show the final score, the drill's calories and the total game time.
		ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _TotalGameTime);
		mPlayerController.pInvincible = false;
		PlayAnimation(ANIM_IDLE, WrapMode.Loop);
		
		mCameraSpeedLinesEmitter.minEmission = 0;
		mCameraSpeedLinesEmitter.maxEmission = 0;
		
		mRunningSpeedLinesEmitter.minEmission = 0;
		mRunningSpeedLinesEmitter.maxEmission = 0;
		
		mSpeedTrailLeftEmitter.emit = false;
		mSpeedTrailRightEmitter.emit = false;
		
		PlaySFX(_GameSounds._SndSkateGameOver);
	}
	
	protected override void SetControllerSpeed(float speed)
	{
		// Speed changes apply only on the ground, and only when they differ from the controller's
		// speed. While ducking, the animation is kept unless speed reaches zero, which ends the
		// duck.
		if (mCanJump && speed != mPlayerController.Speed) 
		{
			if (!mIsDucking)
			{
				PlayAnimation(GetAnimationFromSpeed(speed), WrapMode.Loop);
			}
			else if (speed == 0) 
			{
				// Duck time expired
				ToggleDuck(false);
				mDuckTimer = 0.0f;
			}
			
			mPlayerController.Speed = speed;
			
			if (speed == 0) 
			{
				PlaySFX(_GameSounds._SndSkateStop);
			}
		}
	}

	void ForceFall()
	{
		// Sets jump time just past the apex v/|g| (about 1.02 s for v 10 and g -9.81), so the next
		// UpdatePlayer sees the height falling and plays the fall.
		mJumpTime = Mathf.Abs(mJumpVelocity / Physics.gravity.y) + Time.deltaTime;
	}
	
	void ResetHudSlider()
	{
		float halfWidth = mSlider.GetRenderRectOnScreen().width / 2;
		float pivotOffsetX = 20;
		float pivotOffsetY = -50;
		mSliderPointer.SetRotation(mSliderAngleMax, halfWidth - pivotOffsetX, pivotOffsetY);	
		mSliderAngle = mSliderAngleMax;
	}
	

	public override void AddAlias(AvAvatar peer) 
	{
		base.AddAlias(peer);
		
		// Remove collisions from alias
		if (peer != null)
		{
			GameObject inObject = peer.gameObject;
	        Component[] inComps = inObject.GetComponentsInChildren(typeof(Collider));
	        if (inComps.Length > 0)
	        {
	            for (int i = 0; i < inComps.Length; i++)
	            {
					GameObject.Destroy(inComps[i]);
	            }
	        }
		}
	}
		
	public void ToggleGUI(bool enable)
	{
		mSlider.SetVisibility(enable);
		mSliderPointer.SetVisibility(enable);
		// The prompt icons are toggled only for the nunchuk style, matching InitGUI.
		if (mInputStyle == InputStyle.NUNCHUK)
		{
			mSliderNunchuk.SetVisibility(enable);
			mSliderWiimote.SetVisibility(enable);
		}
	}
	
	public override void OnTrackPieceAttached()
	{
	    mPlayerController.pCurrentAnimation = ANIM_RACE_NORMAL;
		if (mIsDucking)
		{
			PlayAnimation(ANIM_DUCK, WrapMode.Loop);
		}
	}

	private void OnObstacleCollided(GameObject obstacle)
	{
		// Hits are ignored while invincible, which covers the whole stumble that follows a hit
		// animation.
		if (mPlayerController.pInvincible)
			return;
		
		mGameState = GameState.HIT;
		
		// Apply 'hit' penalty
		mSpeed = Mathf.Max(0, mSpeed - _SpeedDecrementOnHit);
		// Speed drops by _SpeedDecrementOnHit, but never below zero.
		SetControllerSpeed(mSpeed);
		
		// The obstacle is parked at INVALID_POS so that it cannot be hit again.
		obstacle.transform.position = INVALID_POS;
		

		
		// A duck ends by playing the low hit, a rising jump is forced into its fall, and otherwise
		// the high hit plays.
		if (mIsDucking)
		{
		    mDuckTimer = 0;
			PlayAnimation(ANIM_HIT_LOW, WrapMode.ClampForever);
		}
		else if (!mCanJump && !mIsFalling)
		{
			ForceFall();
		}
		else
		{
			PlayAnimation(ANIM_HIT_HIGH, WrapMode.ClampForever);
		}
		
		// Record score
		mScoringInstance.ScoringUpdate(((IceSkatingGameScore)mScoringInstance)._TertiaryAction, false);
		
		WiiManager.PlayWiiMote(_GameSounds._SndWiiRemoteClip, (int)mControllerNum);
		WiiManager.RumbleWiiMote((int)mControllerNum, 0.15f);
		PlaySFX(_GameSounds._SndSkateHit);
		
		// The impact effect is placed one frame of travel ahead of the head and half a unit up,
		// then emits for 0.3 s.
		_ImpactParticle.transform.position = mHeadBone.transform.position + mPlayer.transform.forward * mSpeed * Time.deltaTime + mPlayer.transform.up * 0.5f;
		PlayParticleEffect(_ImpactParticle, 0.3f);
		
	}
	
	private string GetAnimationFromSpeed(float speed)
	{			
		if (speed == 0)
		{
			return ANIM_IDLE;
		}
		else 
		{		
			// With a maximum of 30 and an initial speed of 10: 25 is above 0.8 of the maximum, so
			// it is fast; 4 is under half the initial speed, so it is slow; 10 is normal.
			if (speed / _MaxRacingSpeed > 0.8f)	
				return ANIM_RACE_FAST;
			else if (speed / _InitRacingSpeed < 0.5f)
				return ANIM_RACE_SLOW;
			else
				return ANIM_RACE_NORMAL;
		}		
	}
	
	// ===============================================================
	// public methods
	// ===============================================================
	
	public void PlayMusic(AudioClip clip)
	{
		if (clip != null)
		{
			SnIChannel gameChannel = SnChannel.Play(clip, "Music_Pool", true);
			gameChannel.pLoop = true;
		}
		
	}	
	
	public void PlaySFX(AudioClip clip)
	{
	  	if (clip != null)
		{ 
			// A new channel starts only when there is none, the clip differs, or the same clip has
			// stopped, so repeated calls do not restart a playing clip.
			if (mSFXChannel == null  || mCurrentSound != clip || (mCurrentSound == clip  && !mSFXChannel.pIsPlaying ))
			{		
				mSFXChannel = SnChannel.Play(clip, "SFX_Pool", true);
				mCurrentSound = clip;
			}
			mSFXChannel.pGameObject.transform.parent.position = mPlayer.transform.position;
		}
	}
	
	private void PlayParticleEffect(GameObject emitterObj, float time)
	{
		GameUtilities.SetParticleEmit(emitterObj, true);
		// Emission is switched on now and switched off by the coroutine after the given number of
		// seconds.
		StartCoroutine(StopParticleEffect(emitterObj, time));
	}
	
	IEnumerator StopParticleEffect(GameObject emitter, float time)
	{
		yield return new WaitForSeconds(time);
		GameUtilities.SetParticleEmit(emitter, false);
	}
	
	public GameState GetCurrentGameState()
	{
		return mGameState;
	}
}
