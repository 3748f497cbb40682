/*
 * Runs one player's basketball passing drill. A random target direction is picked, the matching
 * NPC turns to ask for the ball, and a joystick, keypad or gesture direction arrives as a
 * PassEvent that is checked against that target. The player's throw animation then launches the
 * ball at an exact trigger point or at an NPC's body. Update drives per-state logic through
 * mGameState, while animation events (OnAnimEvent), ball contacts (OnObjectHit) and the countdown
 * and timer callbacks move between states. On a correct pass the NPC catches the ball, jumps and
 * shoots at the basket; FixedUpdate simulates that jump and the NPCs' turning. PreInit builds the
 * avatars, animation events and particles, Init then resets score, difficulty and balls and starts
 * the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BballLungePassGame : GameInstance
{
	/// <summary>
	/// Input event for one pass attempt; its event ID 1 is the value OnInputEvent switches on and
	/// matches EVENT_ID_PASS.
	/// </summary>
	public class PassEvent : GameInstance.InputEvent
	{
		private PassDirection mPassDirection;

		internal PassEvent(PassDirection inDirection)
		{
			mPassDirection = inDirection;
		}

		public override int pEventID
		{
			get
			{
				return 1;
			}
		}

		public PassDirection pPassDirection
		{
			get
			{
				return mPassDirection;
			}
		}
	}

	/// <summary>
	/// Input event with ID -1 (EVENT_ID_RESTART); OnInputEvent answers it with RestartGame.
	/// </summary>
	public class RestartEvent : GameInstance.InputEvent
	{
		public override int pEventID
		{
			get
			{
				return -1;
			}
		}
	}

	/// <summary>
	/// Inspector-assigned audio clips; a null clip is simply skipped by PlaySFX and PlayMusic.
	/// </summary>
	[Serializable]
	public class GameSounds
	{
		public AudioClip _SndGameMusic;

		public AudioClip _SndPassHigh;

		public AudioClip _SndPassLow;

		public AudioClip _SndPassGood;

		public AudioClip _SndNpcShoot;

		public AudioClip _SndNpcHitHigh;

		public AudioClip _SndNpcHitLow;

		public AudioClip _SndNpcCatch;

		public AudioClip _SndNpcAskForBall;

		public AudioClip _SndNpcReady;

		public AudioClip _SndNpcReadyLeft;

		public AudioClip _SndNpcReadyRight;

		public AudioClip _SndGrabBall;

		public AudioClip _SndBallHitGround;

		/// <summary>
		/// One of these is picked at random each time the ball touches an object named "Rim".
		/// </summary>
		public AudioClip[] _SndBallHitRim;

		public AudioClip _SndPlayer1Score;

		public AudioClip _SndPlayer2Score;

		public AudioClip _SndBasketGameOver;

		public AudioClip _SndCountdown;

		public AudioClip _SndWiiRemoteClip;
	}

	/// <summary>
	/// Timing for one difficulty level, indexed by the integer value of GameManager.mDifficulty and
	/// copied over the top-level _PassEventTime and _PerfectPassTime in SetupDifficultyMode.
	/// </summary>
	[Serializable]
	public class DifficultyOptions
	{
		/// <summary>
		/// Seconds of PASSING after which an unanswered request is dropped and the play resets.
		/// </summary>
		public int _PassEventTime;

		/// <summary>
		/// A correct pass made while mGameEventTimer is still below this many seconds also earns
		/// the secondary score and shows the ball trail.
		/// </summary>
		public int _PerfectPassTime;
	}

	/// <summary>
	/// Order matters: values up to LEFT_DOWN mean the left NPC and larger ones the right NPC, and
	/// the code compares directions with &lt;= and &gt; on that basis. The UP values are high
	/// passes, the DOWN values low ones.
	/// </summary>
	public enum PassDirection
	{
		LEFT_UP = 0,
		LEFT_DOWN = 1,
		RIGHT_UP = 2,
		RIGHT_DOWN = 3,
		DIRECTION_COUNT = 4
	}

	/// <summary>
	/// COUNTDOWN waits for the start countdown, ANIM_WAIT covers the get-ball, turn, throw and
	/// catch animations, PASSING accepts input, WAIT_FOR_NEXT follows a throw, FINAL_SHOOT covers
	/// the NPC's jump shot, RESET_PLAY counts down to the next request, and ENDED follows the game
	/// timer.
	/// </summary>
	public enum GameState
	{
		COUNTDOWN = 0,
		PASSING = 1,
		WAIT_FOR_NEXT = 2,
		FINAL_SHOOT = 3,
		ANIM_WAIT = 4,
		RESET_PLAY = 5,
		ENDED = 6
	}

	/// <summary>
	/// Passed as integers to GameUtilities.RegisterAnimEvent and read back from inEvent.mData._ID
	/// in OnAnimEvent.
	/// </summary>
	public enum AnimEventID
	{
		THROW = 0,
		FINAL_SHOOT = 1,
		GET_BALL = 2,
		ENDED = 3
	}

	public const int EVENT_ID_RESTART = -1;

	public const int EVENT_ID_PASS = 1;

	/// <summary>
	/// SetupBalls makes MAX_BALLS - 1 copies of _Ball and uses _Ball itself as the last one.
	/// </summary>
	public const int MAX_BALLS = 4;

	/// <summary>
	/// Number of correct passes in a row needed before a basket in FINAL_SHOOT calls ShowFeedback.
	/// </summary>
	public const int FEEDBACK_TRIGGER = 3;

	public const string ANIM_IDLE_HOLD_BALL = "BBallIdleHoldBall";

	public const string ANIM_IDLE_HIGH = "BBallIdleHigh";

	public const string ANIM_IDLE_LOW = "BBallIdleLow";

	public const string ANIM_IDLE_NO_BALL = "BBallIdleNoBall";

	public const string ANIM_IDLE_FACE_NET = "BBallIdleFaceNet";

	public const string ANIM_PASS_HIGH_LEFT = "BBallPassHighLeft";

	public const string ANIM_PASS_LOW_LEFT = "BBallPassLowLeft";

	public const string ANIM_PASS_HIGH_RIGHT = "BBallPassHighRight";

	public const string ANIM_PASS_LOW_RIGHT = "BBallPassLowRight";

	public const string ANIM_TAKE_HIT_HIGH_BACK = "BBallTakeHitHighBack";

	public const string ANIM_TAKE_HIT_LOW_BACK = "BBallTakeHitLowBack";

	public const string ANIM_TAKE_HIT_HIGH_FRONT = "BBallTakeHitHighFront";

	public const string ANIM_TAKE_HIT_LOW_FRONT = "BBallTakeHitLowFront";

	public const string ANIM_CATCH_HIGH = "BBallCatchHigh";

	public const string ANIM_CATCH_LOW = "BBallCatchLow";

	public const string ANIM_CELEBRATE_1 = "BBallCelebrate01";

	public const string ANIM_CELEBRATE_2 = "BBallCelebrate02";

	public const string ANIM_FAIL_1 = "BBallFail01";

	public const string ANIM_FAIL_2 = "BBallFail02";

	public const string ANIM_TURN_HIGH = "BBallTurnHigh";

	public const string ANIM_TURN_HIGH_LAND = "BBallTurnLandHigh";

	public const string ANIM_TURN_LOW = "BBallTurnLow";

	public const string ANIM_TURN_LOW_LAND = "BBallTurnLandLow";

	public const string ANIM_SHOOT_BALL = "BBallShoot";

	public const string ANIM_GET_BALL = "BBallGetBall";

	/// <summary>
	/// Parking position for the particles, the trail and spare balls while they are out of play.
	/// </summary>
	private Vector3 INVALID_POS;

	public GameObject _NpcTargetLeft;

	public GameObject _NpcTargetRight;

	public Transform _PlayerMarker;

	public GameObject _Ball;

	public Transform _PassTrigger;

	public Transform _Basket;

	public Transform _BasketBallHoop;

	public GameObject _BasketBallRack;

	/// <summary>
	/// Scales the throw speed given to GameUtilities.PredictVelocity; the NPC's shot at the basket
	/// uses half of it.
	/// </summary>
	public float _SpeedFactor;

	public int _ScorePerPass;

	public int _ScoreOnFullMeter;

	public int _MeterRange;

	public int _MeterDropCount;

	public int _TotalGameTime;

	public int _PassEventTime;

	public int _PerfectPassTime;

	public GameSounds _GameSounds;

	public DifficultyOptions[] _DifficultyOptions;

	public Vector3 _BallOffset;

	public GameObject _BallShadowObject;

	/// <summary>
	/// Last clip started and the channel playing it; PlaySFX compares against these so the same
	/// clip is not restarted while it is still playing.
	/// </summary>
	private AudioClip mCurrentSound;

	private SnIChannel mSFXChannel;

	/// <summary>
	/// mTimeOutTimer stays at 0 until a wrong pass hits an NPC, then counts up in WAIT_FOR_NEXT
	/// until it passes mTimeOutTime and the play resets.
	/// </summary>
	private float mTimeOutTime;

	private float mTimeOutTimer;

	/// <summary>
	/// True only when the last gesture matched mCurPassDir; gates the catch in OnObjectHit and the
	/// NPC hit reaction.
	/// </summary>
	private bool mIsCorrectPass;

	private PassDirection mCurPassDir;

	private GameState mGameState;

	private bool mIsInitialized;

	private bool mIsGameEnded;

	/// <summary>
	/// Counts up in PASSING, COUNTDOWN and ANIM_WAIT, and counts down in RESET_PLAY, where reaching
	/// zero calls ResetPlay.
	/// </summary>
	private float mGameEventTimer;

	/// <summary>
	/// Primary scoring flag: set for a correct pass and for a wrong pass thrown to the correct
	/// side; secondary flag: set for a correct pass inside the perfect window.
	/// </summary>
	private bool mUpdatePrimaryScore;

	private bool mUpdateSecondaryScore;

	/// <summary>
	/// Turned on by the GET_BALL event once the ball is in hand and off after one gesture, so each
	/// ball can be passed only once.
	/// </summary>
	private bool mIsInputEnabled;

	/// <summary>
	/// Consecutive correct passes; any wrong pass sets it back to 0.
	/// </summary>
	private int mFeedbackCounter;

	private AvAvatar mPlayer;

	private GameObject mPlayerLH;

	private GameObject mPlayerRH;

	private AvAvatar mNpcLeft;

	private AvAvatar mNpcRight;

	private Vector3 mNpcLeftTurnTarget;

	private Vector3 mNpcRightTurnTarget;

	private AvAvatar mCurrentNpc;

	/// <summary>
	/// Jump simulation for the shooting NPC: height follows v*t - g*t*t/2 with v chosen so the peak
	/// is mJumpHeightMax; the jump runs while mJumpHeight &gt; 0.
	/// </summary>
	private float mJumpHeight;

	private float mJumpHeightMax = 0.5f;

	private float mJumpVelocity;

	private Vector3 mInitPos;

	private float mJumpTime;

	private bool mCanJump = true;

	private bool mIsFalling;

	/// <summary>
	/// Per-NPC turn progress: while the timer is below the turn animation length, UpdateNpcs slerps
	/// the NPC toward its turn target using timer/time as the factor.
	/// </summary>
	private float mNpcLeftTurnTimer;

	private float mNpcRightTurnTimer;

	private float mNpcLeftTurnTime;

	private float mNpcRightTurnTime;

	/// <summary>
	/// Target of the next throw: the pass trigger or an NPC body point for the player's pass, the
	/// basket for the NPC's shot.
	/// </summary>
	private Vector3 mThrowPos;

	/// <summary>
	/// Hand bone the held ball follows in UpdateBallSync; switches between the player's and the
	/// current NPC's right hand.
	/// </summary>
	private GameObject mRightHand;

	/// <summary>
	/// Ball rotation pool used by SelectNextBall so a thrown ball can stay in the scene while
	/// another one is handed to the player.
	/// </summary>
	private Queue<GameObject> mBalls;

	private BlobToObject mBallShadowObject;

	public GameObject _BallImpactParticle;

	public GameObject _BallCatchParticle;

	public GameObject _BallScoreParticle;

	public GameObject _BallTrailParticle;

	private TrailRenderer mBallTrailParticle;

	private float mBallTrailStartWidth;

	private float mBallTrailEndWidth;

	/// <summary>
	/// Index i holds the name of PassDirection i, e.g. entry 2 is "RIGHT_UP"; DIRECTION_COUNT
	/// itself is not included.
	/// </summary>
	public override string[] pEventNames
	{
		get
		{
			string[] array = new string[(int)PassDirection.DIRECTION_COUNT];
			for (int i = 0; i < (int)PassDirection.DIRECTION_COUNT; i++)
			{
				array[i] = ((PassDirection)i).ToString();
			}
			return array;
		}
	}

	private void Awake()
	{
		// Bit mask of the input styles this game accepts.
		mInputStylesSupported = (int)InputStyle.REMOTE | (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
	}

	/// <summary>
	/// Asserts the scene references, then builds the avatars, animation events and particles. The
	/// ball stays hidden until the GET_BALL event shows it.
	/// </summary>
	public override void PreInit()
	{
		base.PreInit();
		UtDebug.Assert(mScoringInstance != null, " Game score instance not found!!");
		UtDebug.Assert(_NpcTargetLeft != null, "NpcTargetLeft not found");
		UtDebug.Assert(_NpcTargetRight != null, "NpcTargetRight not found");
		UtDebug.Assert(_PassTrigger != null, "PassTrigger not found");
		UtDebug.Assert(_PlayerMarker != null, "Player not found");
		UtDebug.Assert(_Basket != null, "Basket not found");
		UtDebug.Assert(_BasketBallRack != null, "BasketBall rack not found");
		SetupPlayer();
		SetupNpcs();
		SetupAnimEvents();
		InitParticles();
		_Ball.active = false;
	}

	public override void Init()
	{
		base.Init();
		// Repeated only for a non-zero controller in a multiplayer match; SetupPlayer then looks
		// for the child named PfAvatar0 and renames it with this controller number.
		if (!mGameManager._IsSinglePlayer && mControllerNum > 0)
		{
			SetupPlayer();
			SetupNpcs();
			SetupAnimEvents();
			InitParticles();
		}
		// Balls, shadow and difficulty must be ready before the countdown starts. mIsInitialized
		// is set last because Update and FixedUpdate do nothing until it is true.
		SetupBalls();
		SetupShadowObjects();
		if (PlayerManager.pInstance != null)
		{
			PlayerData playerData = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
			SetPlayerName(playerData.GetPlayerName());
		}
		else
		{
			// Without a PlayerManager the name is built from the controller number, e.g. "Random
			// 1".
			SetPlayerName("Random " + mControllerNum);
		}
		mScoringInstance.ResetScore();
		SetupDifficultyMode();
		InitiateCountdown();
		mIsInitialized = true;
		_BasketBallRack.active = true;
	}

	/// <summary>
	/// Player events: THROW fires at 30% of each pass clip, GET_BALL at 50% of BBallGetBall, and
	/// ENDED at 90% of the clips whose ends OnAnimEvent chains from. Both NPCs get ENDED events for
	/// their turn, land, catch and hit clips.
	/// </summary>
	private void SetupAnimEvents()
	{
		RegisterAnimEvent(mPlayer, "Legs", "BBallPassHighLeft", AnimEventID.THROW, 0.3f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallPassLowLeft", AnimEventID.THROW, 0.3f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallPassHighRight", AnimEventID.THROW, 0.3f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallPassLowRight", AnimEventID.THROW, 0.3f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallCelebrate01", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallCelebrate02", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallFail01", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallFail02", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallGetBall", AnimEventID.GET_BALL, 0.5f);
		RegisterAnimEvent(mPlayer, "Legs", "BBallGetBall", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTurnHigh", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTurnLow", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTurnLandHigh", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTurnLandLow", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallCatchHigh", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallCatchLow", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTakeHitHighBack", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTakeHitLowBack", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTakeHitHighFront", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcLeft, "Legs", "BBallTakeHitLowFront", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTurnHigh", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTurnLow", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTurnLandHigh", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTurnLandLow", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallCatchHigh", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallCatchLow", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTakeHitHighBack", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTakeHitLowBack", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTakeHitHighFront", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mNpcRight, "Legs", "BBallTakeHitLowFront", AnimEventID.ENDED, 0.9f);
	}

	private void SetupPlayer()
	{
		Transform transform = null;
		// Controller 0 uses the child PfAvatarBBallPass and other controllers use PfAvatar0.
		// Either child is renamed below to "PfAvatar" plus the controller number.
		string name = ((mControllerNum <= 0) ? "PfAvatarBBallPass" : "PfAvatar0");
		if (PlayerManager.pInstance != null)
		{
			PlayerData playerData = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
			transform = base.gameObject.transform.FindChild(name);
			UtDebug.Assert(transform != null, "Avatar " + name + " not found !");
			playerData.InitAvatar(transform.gameObject);
			mPlayer = playerData.mAvatar;
		}
		else
		{
			transform = base.gameObject.transform.FindChild(name);
			mPlayer = (AvAvatar)transform.GetComponent("AvAvatar");
		}
		mPlayerLH = GetLeftHandBone(transform);
		mPlayerRH = GetRightHandBone(transform);
		UtDebug.Assert(mPlayerLH != null, "Left hand bone not found in player");
		UtDebug.Assert(mPlayerRH != null, "Right hand bone not found in player");
		// Places the avatar on the marker, turns off the avatar's own input and puts it in a
		// special animation state before starting the no-ball idle.
		transform.transform.position = _PlayerMarker.position;
		transform.transform.rotation = _PlayerMarker.rotation;
		transform.name = "PfAvatar" + mControllerNum;
		mPlayer.pInputEnabled = false;
		mPlayer.pState = AvAvatarState.SPECIAL_2;
		mPlayer.pSubState = AvAvatarSubState.PLAYING_SPECIAL_ANIMATION;
		mRightHand = mPlayerRH;
		PlayAnimation(mPlayer, "BBallIdleNoBall", WrapMode.Loop);
	}

	private void SetupNpcs()
	{
		mNpcLeft = (AvAvatar)_NpcTargetLeft.GetComponent("AvAvatar");
		mNpcRight = (AvAvatar)_NpcTargetRight.GetComponent("AvAvatar");
		UtDebug.Assert(mNpcLeft != null, "NpcTargetLeft has missing AvAvatar script component");
		UtDebug.Assert(mNpcRight != null, "NpcTargetRight has missing AvAvatar script component");
		// Both NPCs start looking toward world -Z, the direction later turn-away targets (position
		// - Vector3.forward) also use.
		_NpcTargetLeft.transform.LookAt(_NpcTargetLeft.transform.position - Vector3.forward * 1f);
		_NpcTargetRight.transform.LookAt(_NpcTargetRight.transform.position - Vector3.forward * 1f);
		PlayAnimation(mNpcLeft, "BBallIdleFaceNet", WrapMode.Loop);
		PlayAnimation(mNpcRight, "BBallIdleFaceNet", WrapMode.Loop);
		mCurrentNpc = null;
	}

	/// <summary>
	/// Builds the queue of balls. Every ball is hidden, parented to this game, given a back
	/// reference to it through Bball.pGameInstance, and parked at INVALID_POS.
	/// </summary>
	private void SetupBalls()
	{
		UtDebug.Assert(_Ball != null, "Ball instance missing");
		mBalls = new Queue<GameObject>();
		for (int i = 0; i < MAX_BALLS; i++)
		{
			GameObject ball;
			// The last slot reuses the scene's _Ball and makes it kinematic so it follows the hand
			// rather than physics.
			if (i == MAX_BALLS - 1)
			{
				ball = _Ball;
				ball.rigidbody.isKinematic = true;
			}
			else
			{
				ball = (GameObject)UnityEngine.Object.Instantiate(_Ball);
			}
			ball.active = false;
			ball.transform.parent = base.gameObject.transform;
			Bball bball = ball.GetComponent(typeof(Bball)) as Bball;
			bball.pGameInstance = base.gameObject;
			ball.transform.position = INVALID_POS;
			mBalls.Enqueue(ball);
		}
	}

	/// <summary>
	/// Parks the impact, catch and trail effects and stops the score emitter. The trail widths 1 to
	/// 0 are stored for ToggleBallTrailParticle.
	/// </summary>
	private void InitParticles()
	{
		UtDebug.Assert(_BallImpactParticle != null, "Ball impact particle not found");
		UtDebug.Assert(_BallCatchParticle != null, "Ball catch particle not found");
		UtDebug.Assert(_BallScoreParticle != null, "Ball score particle not found");
		UtDebug.Assert(_BallTrailParticle != null, "Ball  particle not found");
		_BallImpactParticle.transform.position = INVALID_POS;
		_BallCatchParticle.transform.position = INVALID_POS;
		GameUtilities.SetParticleEmit(_BallScoreParticle, false);
		_BallTrailParticle.transform.position = INVALID_POS;
		mBallTrailParticle = _BallTrailParticle.GetComponent(typeof(TrailRenderer)) as TrailRenderer;
		mBallTrailStartWidth = 1f;
		mBallTrailEndWidth = 0f;
	}

	private void SetupDifficultyMode()
	{
		int num = (int)GameManager.mDifficulty;
		// An unsupported difficulty only logs an error and keeps the inspector values for the two
		// times.
		if (num >= _DifficultyOptions.Length)
		{
			UtDebug.LogError(GameManager.mDifficulty + " difficulty mode not implemented");
			return;
		}
		_PassEventTime = _DifficultyOptions[num]._PassEventTime;
		_PerfectPassTime = _DifficultyOptions[num]._PerfectPassTime;
	}

	private void SetupShadowObjects()
	{
		UtDebug.Assert(_BallShadowObject != null, "Ball Shadow object not assigned in editor");
		mBallShadowObject = _BallShadowObject.GetComponent(typeof(BlobToObject)) as BlobToObject;
	}

	/// <summary>
	/// Pass events are ignored outside PASSING, so repeats from a held direction are dropped once a
	/// throw has started. Restart events are handled in any state.
	/// </summary>
	public override void OnInputEvent(InputEvent inEvent)
	{
		switch (inEvent.pEventID)
		{
		case 1:
		{
			if (mGameState != GameState.PASSING)
			{
				break;
			}
			PassEvent passEvent = inEvent as PassEvent;
			if (passEvent != null)
			{
				ProcessReceivedGesture(passEvent.pPassDirection);
			}
			break;
		}
		case -1:
			RestartGame();
			break;
		}
	}

	public override void OnProcessDeviceInput()
	{
		if (mIsGameEnded || mGameState != GameState.PASSING)
		{
			return;
		}
		// Controller 0 reads the "Horizontal" and "Vertical" axes; controller n reads the same
		// names with the suffix n + 1, e.g. "Horizontal2" for controller 1.
		string axisName = "Horizontal" + ((mControllerNum <= 0) ? string.Empty : (mControllerNum + 1).ToString());
		string axisName2 = "Vertical" + ((mControllerNum <= 0) ? string.Empty : (mControllerNum + 1).ToString());
		float axis = Input.GetAxis(axisName);
		float axis2 = Input.GetAxis(axisName2);
		// Each diagonal quadrant of the stick, or its numeric keypad key (7, 1, 9, 3), maps to one
		// direction. The first match wins, so at most one pass event is sent per frame.
		if ((axis < 0f && axis2 > 0f) || Input.GetKeyUp(KeyCode.Keypad7))
		{
			SendInputEvent(new PassEvent(PassDirection.LEFT_UP));
		}
		else if ((axis < 0f && axis2 < 0f) || Input.GetKeyUp(KeyCode.Keypad1))
		{
			SendInputEvent(new PassEvent(PassDirection.LEFT_DOWN));
		}
		else if ((axis > 0f && axis2 > 0f) || Input.GetKeyUp(KeyCode.Keypad9))
		{
			SendInputEvent(new PassEvent(PassDirection.RIGHT_UP));
		}
		else if ((axis > 0f && axis2 < 0f) || Input.GetKeyUp(KeyCode.Keypad3))
		{
			SendInputEvent(new PassEvent(PassDirection.RIGHT_DOWN));
		}
	}

	/// <summary>
	/// Game logic runs per frame and NPC motion on the physics step, and both pause while the game
	/// is not initialized or the Wii pause is active.
	/// </summary>
	private void Update()
	{
		if (mIsInitialized && !WiiManager.pIsGamePaused)
		{
			ProcessGameState();
		}
	}

	private void FixedUpdate()
	{
		if (mIsInitialized && !WiiManager.pIsGamePaused)
		{
			UpdateNpcs();
		}
	}

	private void ProcessGameState()
	{
		// In these states the ball is held, so it is snapped to mRightHand each frame. Only
		// PASSING times out: after _PassEventTime seconds the request is dropped, and the timer is
		// set to 1 so RESET_PLAY waits one second.
		if (mGameState == GameState.PASSING || mGameState == GameState.COUNTDOWN || mGameState == GameState.ANIM_WAIT)
		{
			UpdateBallSync();
			if (mGameState == GameState.PASSING && mGameEventTimer > (float)_PassEventTime)
			{
				mGameEventTimer = 1f;
				ResetPassEvent();
			}
			else
			{
				mGameEventTimer += Time.deltaTime;
			}
		}
		else if (mGameState == GameState.WAIT_FOR_NEXT)
		{
			// After a correct pass the wait ends when the ball reaches the pass trigger; after a
			// wrong one only the timeout started by an NPC hit moves on.
			if (!mIsCorrectPass)
			{
				UpdateTimeOutTimer();
			}
		}
		else if (mGameState == GameState.RESET_PLAY)
		{
			// A ball that is still held, for example by the NPC, keeps following the hand while
			// the reset waits. When the countdown from 1 (or 0.5) reaches 0, ResetPlay starts the
			// next request.
			if (_Ball.rigidbody.isKinematic)
			{
				UpdateBallSync();
			}
			if (mGameEventTimer > 0f)
			{
				mGameEventTimer -= Time.deltaTime;
				if (mGameEventTimer <= 0f)
				{
					ResetPlay();
				}
			}
		}
	}

	private void UpdateNpcs()
	{
		// Height is recomputed from elapsed time as rise minus gravity drop. With g = 9.81 and a
		// peak of 0.5, v is about 3.13, so the peak comes after about 0.32 s.
		if (mJumpHeight > 0f)
		{
			float gravityDrop = Mathf.Abs(Physics.gravity.y * mJumpTime * mJumpTime / 2f);
			float rise = mJumpVelocity * mJumpTime;
			float prevJumpHeight = mJumpHeight;
			mJumpHeight = rise - gravityDrop;
			// The first step where height falls marks the peak; the NPC throws at mThrowPos (the
			// basket) there, once per jump.
			if (prevJumpHeight > mJumpHeight && !mIsFalling)
			{
				ThrowBall(mThrowPos, _SpeedFactor / 2f);
				PlaySFX(_GameSounds._SndNpcShoot);
				mIsFalling = true;
			}
			mJumpTime += Time.fixedDeltaTime;
			// While rising, the NPC turns toward the basket more fully as it nears the peak, and
			// the ball stays in its hand.
			if (!mIsFalling)
			{
				mCurrentNpc.transform.rotation = TurnToTarget(mCurrentNpc.transform, _Basket.transform.position, mJumpHeight / mJumpHeightMax);
				UpdateBallSync();
			}
			// Landing: the height is clamped to 0 and the flags are reset so InitiateJump can run
			// again.
			if (mJumpHeight < 0f)
			{
				mJumpHeight = 0f;
				mCanJump = true;
				mIsFalling = false;
				mJumpTime = 0f;
				PlayAnimation(mCurrentNpc, "BBallIdleFaceNet", WrapMode.Loop);
			}
			mCurrentNpc.SetPosition(mInitPos + Vector3.up * mJumpHeight);
		}
		// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the turn is paced by
		// physics steps.
		if (mNpcLeftTurnTimer < mNpcLeftTurnTime)
		{
			mNpcLeft.transform.rotation = TurnToTarget(mNpcLeft.transform, mNpcLeftTurnTarget, mNpcLeftTurnTimer / mNpcLeftTurnTime);
			mNpcLeftTurnTimer += Time.deltaTime;
		}
		if (mNpcRightTurnTimer < mNpcRightTurnTime)
		{
			mNpcRight.transform.rotation = TurnToTarget(mNpcRight.transform, mNpcRightTurnTarget, mNpcRightTurnTimer / mNpcRightTurnTime);
			mNpcRightTurnTimer += Time.deltaTime;
		}
	}

	/// <summary>
	/// Returns whether a timeout is running; when it expires, mGameEventTimer is set to 0.5 so
	/// RESET_PLAY waits half a second.
	/// </summary>
	private bool UpdateTimeOutTimer()
	{
		if (mTimeOutTimer > 0f)
		{
			mTimeOutTimer += Time.deltaTime;
			if (mTimeOutTimer > mTimeOutTime)
			{
				mTimeOutTimer = 0f;
				mGameEventTimer = 0.5f;
				ResetPassEvent();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Scores and launches one pass. Every gesture counts toward calories, even a wrong one.
	/// </summary>
	private void ProcessReceivedGesture(PassDirection gestureDir)
	{
		if (!mIsInputEnabled)
		{
			return;
		}
		mGameCalories.UpdateCalorieCounter((int)gestureDir);
		if (gestureDir == mCurPassDir)
		{
			// Perfect when the pass comes within _PerfectPassTime seconds of the request. The
			// timer also counts the get-ball and turn animations, e.g. with a limit of 2 a pass at
			// 1.4 s is perfect.
			mUpdateSecondaryScore = mGameEventTimer < (float)_PerfectPassTime;
			if (mUpdateSecondaryScore)
			{
				ToggleBallTrailParticle(true);
			}
			mUpdatePrimaryScore = true;
			mIsCorrectPass = true;
			mFeedbackCounter++;
		}
		else
		{
			// A wrong direction to the correct side still earns the primary flag. For example,
			// target LEFT_UP and gesture LEFT_DOWN gives true, while gesture RIGHT_UP gives false.
			mUpdatePrimaryScore = (gestureDir > PassDirection.LEFT_DOWN && mCurPassDir > PassDirection.LEFT_DOWN) || (gestureDir <= PassDirection.LEFT_DOWN && mCurPassDir <= PassDirection.LEFT_DOWN);
			mIsCorrectPass = false;
			mFeedbackCounter = 0;
		}
		string passAnimFromDir = GetPassAnimFromDir(gestureDir);
		PlayAnimation(mPlayer, passAnimFromDir, WrapMode.Clamp);
		// The ball is released later by the THROW animation event, which reads mThrowPos; until
		// then the state is ANIM_WAIT and input is off.
		mThrowPos = GetTargetPos(gestureDir, gestureDir == mCurPassDir);
		mGameState = GameState.ANIM_WAIT;
		mIsInputEnabled = false;
	}

	/// <summary>
	/// Places the ball at the hand plus _BallOffset measured in the hand's own axes; e.g. an offset
	/// of (0.1, 0, 0.2) puts it 0.2 along the hand's forward and 0.1 along its right.
	/// </summary>
	private void UpdateBallSync()
	{
		Transform transform = mRightHand.transform;
		Vector3 position = mRightHand.transform.position;
		_Ball.rigidbody.transform.position = position + transform.forward * _BallOffset.z + transform.right * _BallOffset.x + transform.up * _BallOffset.y;
	}

	/// <summary>
	/// Hands the ball to physics, with the launch velocity computed by
	/// GameUtilities.PredictVelocity from the target, the current ball position and the speed.
	/// </summary>
	private void ThrowBall(Vector3 targetPos, float speed)
	{
		_Ball.rigidbody.useGravity = true;
		_Ball.rigidbody.isKinematic = false;
		_Ball.rigidbody.velocity = GameUtilities.PredictVelocity(targetPos, _Ball.rigidbody.transform.position, speed);
	}

	private void RandomlySelectPassDir()
	{
		// The float result is truncated to an integer direction index.
		mCurPassDir = (PassDirection)(int)UnityEngine.Random.Range(0f, 4f);
		Transform npcTarget;
		if (mCurPassDir <= PassDirection.LEFT_DOWN)
		{
			npcTarget = _NpcTargetLeft.transform;
		}
		else
		{
			npcTarget = _NpcTargetRight.transform;
		}
		Transform bone;
		float forwardOffset = 0.4f;
		float upOffset = 0.2f;
		// The pass trigger is placed just in front of the target NPC toward the player. High
		// passes use the head bone pushed 0.6 forward and 0.2 up; low passes use the root bone
		// pushed 0.4 forward and 0.1 up.
		Vector3 normalized = (mPlayer.transform.position - npcTarget.position).normalized;
		if (mCurPassDir == PassDirection.LEFT_UP || mCurPassDir == PassDirection.RIGHT_UP)
		{
			bone = GetHeadBone(npcTarget).transform;
			forwardOffset = 0.6f;
		}
		else
		{
			bone = GetRootBone(npcTarget).transform;
			upOffset = 0.1f;
		}
		_PassTrigger.transform.position = bone.position + normalized * forwardOffset + Vector3.up * upOffset;
		ResetNpcs();
		// Starts the pass window measured by mGameEventTimer.
		mGameEventTimer = 0f;
	}

	/// <summary>
	/// avAvatar is the NPC that should receive the pass and avAvatar2 the other one. The case taken
	/// depends on which NPC was current before, and mCurrentNpc is replaced at the end.
	/// </summary>
	private void ResetNpcs()
	{
		AvAvatar avAvatar = mNpcLeft;
		AvAvatar avAvatar2 = mNpcRight;
		if (mCurPassDir > PassDirection.LEFT_DOWN)
		{
			avAvatar = mNpcRight;
			avAvatar2 = mNpcLeft;
		}
		// No current NPC, as after ResetPassEvent: only the receiver turns toward the player. The
		// turn lasts as long as its Legs turn clip.
		if (mCurrentNpc == null)
		{
			string text = ((mCurPassDir == PassDirection.LEFT_UP || mCurPassDir == PassDirection.RIGHT_UP) ? "BBallTurnHigh" : "BBallTurnLow");
			PlayAnimation(avAvatar, text, WrapMode.ClampForever);
			if (avAvatar == mNpcLeft)
			{
				mNpcLeftTurnTarget = mPlayer.transform.position;
				mNpcLeftTurnTimer = 0f;
				mNpcLeftTurnTime = GetAnimLength(mNpcLeft, text, "Legs");
			}
			else
			{
				mNpcRightTurnTarget = mPlayer.transform.position;
				mNpcRightTurnTimer = 0f;
				mNpcRightTurnTime = GetAnimLength(mNpcRight, text, "Legs");
			}
		}
		else if (mCurrentNpc != avAvatar)
		{
			// The receiver changed: the new receiver turns to the player while the other turns
			// away toward -Z with the low turn clip, each timed by its own clip length.
			mNpcLeftTurnTarget = ((avAvatar != mNpcLeft) ? (mNpcLeft.transform.position - Vector3.forward * 1f) : mPlayer.transform.position);
			mNpcRightTurnTarget = ((avAvatar != mNpcRight) ? (mNpcRight.transform.position - Vector3.forward * 1f) : mPlayer.transform.position);
			string text2 = ((mCurPassDir == PassDirection.LEFT_UP || mCurPassDir == PassDirection.RIGHT_UP) ? "BBallTurnHigh" : "BBallTurnLow");
			string text3 = "BBallTurnLow";
			PlayAnimation(avAvatar, text2, WrapMode.ClampForever);
			PlayAnimation(avAvatar2, text3, WrapMode.ClampForever);
			mNpcLeftTurnTime = ((avAvatar != mNpcLeft) ? GetAnimLength(mNpcLeft, text3, "Legs") : GetAnimLength(mNpcLeft, text2, "Legs"));
			mNpcRightTurnTime = ((avAvatar != mNpcRight) ? GetAnimLength(mNpcRight, text3, "Legs") : GetAnimLength(mNpcRight, text2, "Legs"));
			mNpcLeftTurnTimer = 0f;
			mNpcRightTurnTimer = 0f;
		}
		else
		{
			// Same receiver again: no turn is needed, so it goes straight to the matching idle and
			// asks for the ball, except during the countdown or after the game ends.
			PlayAnimation(avAvatar, (mCurPassDir != PassDirection.LEFT_UP && mCurPassDir != PassDirection.RIGHT_UP) ? "BBallIdleLow" : "BBallIdleHigh", WrapMode.Loop);
			PlayAnimation(avAvatar2, "BBallIdleFaceNet", WrapMode.Loop);
			avAvatar.transform.LookAt(mPlayer.transform);
			avAvatar2.transform.LookAt(avAvatar2.transform.position - Vector3.forward * 1f);
			if (mGameState != GameState.COUNTDOWN && !mIsGameEnded)
			{
				PlaySFX(_GameSounds._SndNpcAskForBall);
			}
		}
		mCurrentNpc = avAvatar;
	}

	/// <summary>
	/// Runs when a correct pass reaches the pass trigger. The NPC catches, the ball becomes
	/// kinematic in the NPC's right hand, and mThrowPos switches to the basket for the coming jump
	/// shot.
	/// </summary>
	private void FinalShootOut()
	{
		mThrowPos = _Basket.transform.position;
		PlayAnimation(mPlayer, "BBallIdleNoBall", WrapMode.Loop);
		if (mUpdateSecondaryScore)
		{
			ToggleBallTrailParticle(false);
		}
		_BallCatchParticle.transform.position = _Ball.transform.position;
		PlayParticleEffect(_BallCatchParticle, 0.5f);
		string text;
		if (mCurPassDir == PassDirection.LEFT_DOWN || mCurPassDir == PassDirection.RIGHT_DOWN)
		{
			text = "BBallCatchLow";
		}
		else
		{
			text = "BBallCatchHigh";
		}
		// The catch clip's ENDED event sets FINAL_SHOOT and starts the jump.
		PlayAnimation(mCurrentNpc, text, WrapMode.ClampForever);
		PlaySFX(_GameSounds._SndNpcCatch);
		mGameState = GameState.ANIM_WAIT;
		mRightHand = GetRightHandBone(mCurrentNpc.transform);
		_Ball.rigidbody.useGravity = false;
		_Ball.rigidbody.isKinematic = true;
		// A perfect pass adds one secondary update; a correct pass adds two primary updates.
		if (mUpdateSecondaryScore)
		{
			mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._SecondaryAction, true);
		}
		if (mIsCorrectPass)
		{
			mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._PrimaryAction, true);
			mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._PrimaryAction, true);
		}
		else if (mUpdatePrimaryScore)
		{
			mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._PrimaryAction, true);
		}
	}

	private void InitiateCelebratePass()
	{
		// Picks one of the two celebrate clips with equal odds; InitiateFailPass does the same
		// with the fail clips.
		string animName = ((!(UnityEngine.Random.Range(0f, 1f) > 0.5f)) ? "BBallCelebrate02" : "BBallCelebrate01");
		PlayAnimation(mPlayer, animName, WrapMode.ClampForever);
	}

	private void InitiateFailPass()
	{
		string animName = ((!(UnityEngine.Random.Range(0f, 1f) > 0.5f)) ? "BBallFail02" : "BBallFail01");
		PlayAnimation(mPlayer, animName, WrapMode.ClampForever);
	}

	/// <summary>
	/// Ends the current request: the receiving NPC turns away toward -Z and the state moves to
	/// RESET_PLAY. Callers set mGameEventTimer first to decide how long the reset waits. Nothing
	/// happens when there is no current NPC.
	/// </summary>
	private void ResetPassEvent()
	{
		if (!(mCurrentNpc == null))
		{
			if (mCurrentNpc == mNpcLeft)
			{
				mNpcLeftTurnTarget = mNpcLeft.transform.position - Vector3.forward * 1f;
				mNpcLeftTurnTime = GetAnimLength(mNpcLeft, "BBallTurnLow", "Legs");
				mNpcLeftTurnTimer = 0f;
			}
			else
			{
				mNpcRightTurnTarget = mNpcRight.transform.position - Vector3.forward * 1f;
				mNpcRightTurnTime = GetAnimLength(mNpcRight, "BBallTurnLow", "Legs");
				mNpcRightTurnTimer = 0f;
			}
			PlayAnimation(mCurrentNpc, "BBallTurnLow", WrapMode.ClampForever);
			mGameState = GameState.RESET_PLAY;
			mCurrentNpc = null;
			mIsCorrectPass = false;
			// A ball already under physics has been thrown, so it is left where it is and the next
			// ball from the queue becomes _Ball.
			if (!_Ball.rigidbody.isKinematic)
			{
				SelectNextBall();
			}
		}
	}

	/// <summary>
	/// Starts the next request, or settles every avatar into idle when the game has ended.
	/// </summary>
	private void ResetPlay()
	{
		UtDebug.Assert(_NpcTargetLeft != null, "NpcTargetLeft not found");
		UtDebug.Assert(_NpcTargetRight != null, "NpcTargetRight not found");
		UtDebug.Assert(_PassTrigger != null, "PassTrigger not found");
		if (mIsGameEnded)
		{
			mGameState = GameState.ENDED;
			PlayAnimation(mPlayer, "BBallIdleNoBall", WrapMode.Loop);
			PlayAnimation(mNpcLeft, "BBallIdleFaceNet", WrapMode.Loop);
			PlayAnimation(mNpcRight, "BBallIdleFaceNet", WrapMode.Loop);
			return;
		}
		// After a throw, the player plays the get-ball clip and the new ball is hidden and held
		// kinematic until the GET_BALL event shows it. This is skipped while still in COUNTDOWN;
		// OnCountdownEnded does it itself.
		if (mGameState != GameState.COUNTDOWN && !_Ball.rigidbody.isKinematic)
		{
			PlayAnimation(mPlayer, "BBallGetBall", WrapMode.ClampForever);
			_Ball.rigidbody.velocity = Vector3.zero;
			_Ball.active = false;
			_Ball.rigidbody.useGravity = false;
			_Ball.rigidbody.isKinematic = true;
		}
		RandomlySelectPassDir();
		mGameState = GameState.ANIM_WAIT;
		// ANIM_WAIT keeps the ball on the player's hand until the turn-land event sets PASSING.
		mRightHand = mPlayerRH;
	}

	/// <summary>
	/// Wraps GameUtilities.RegisterAnimEvent with this game object as the receiver and the event ID
	/// as an integer.
	/// </summary>
	private void RegisterAnimEvent(AvAvatar initiator, string bonePart, string animName, AnimEventID eventId, float normTime)
	{
		GameUtilities.RegisterAnimEvent(initiator, base.gameObject, bonePart, animName, (int)eventId, normTime);
	}

	/// <summary>
	/// Starts the NPC's jump shot once per landing; mCanJump blocks a second start until UpdateNpcs
	/// clears the landing.
	/// </summary>
	private void InitiateJump()
	{
		if (mCanJump)
		{
			mJumpTime = Time.fixedDeltaTime;
			float gravity = 0f - Physics.gravity.y;
			// Launch speed v = sqrt(2 * g * h) makes the rise peak at mJumpHeightMax.
			mJumpVelocity = Mathf.Sqrt(gravity * mJumpHeightMax * 2f);
			// The first height is positive, so the next FixedUpdate begins simulating the jump;
			// the NPC's current position is stored as the ground level.
			mJumpHeight = mJumpVelocity * mJumpTime + gravity * mJumpTime * mJumpTime / 2f;
			mJumpTime += Time.fixedDeltaTime;
			mCanJump = false;
			mIsFalling = false;
			PlayAnimation(mCurrentNpc, "BBallShoot", WrapMode.ClampForever);
			mInitPos = mCurrentNpc.GetPosition();
			mRightHand = GetRightHandBone(mCurrentNpc.transform);
		}
	}

	/// <summary>
	/// Puts the game back to its pre-play state before StartCountdown: ball hidden, effects parked,
	/// trail off, timeout and score flags cleared.
	/// </summary>
	private void InitiateCountdown()
	{
		_Ball.active = false;
		PlayAnimation(mPlayer, "BBallIdleNoBall", WrapMode.Loop);
		StartCountdown();
		mGameState = GameState.COUNTDOWN;
		mCurrentSound = null;
		mIsGameEnded = false;
		_BallImpactParticle.transform.position = INVALID_POS;
		_BallCatchParticle.transform.position = INVALID_POS;
		ToggleBallTrailParticle(false);
		mTimeOutTimer = 0f;
		mUpdatePrimaryScore = false;
		mUpdateSecondaryScore = false;
		mFeedbackCounter = 0;
	}

	/// <summary>
	/// Puts the current ball at the back of the queue and takes the one at the front as the new
	/// _Ball.
	/// </summary>
	private void SelectNextBall()
	{
		mBalls.Enqueue(_Ball);
		_Ball = mBalls.Dequeue();
	}

	/// <summary>
	/// An exact pass aims at the pass trigger. Otherwise it aims at the collider center of the NPC
	/// on the gesture's side, raised 0.4 for up passes or lowered 0.8 for down passes. For example,
	/// a center height of 1.0 gives 1.4 or 0.2. Without a pass trigger it returns Vector3.zero.
	/// </summary>
	private Vector3 GetTargetPos(PassDirection pass, bool exact)
	{
		UtDebug.Assert(_NpcTargetLeft != null, "NpcTargetLeft not found");
		UtDebug.Assert(_NpcTargetRight != null, "NpcTargetRight not found");
		if ((bool)_PassTrigger)
		{
			if (exact)
			{
				return _PassTrigger.transform.position;
			}
			Vector3 result;
			if (pass <= PassDirection.LEFT_DOWN)
			{
				Bounds bounds = _NpcTargetLeft.collider.bounds;
				result = bounds.center;
			}
			else
			{
				result = _NpcTargetRight.collider.bounds.center;
			}
			if (pass == PassDirection.LEFT_UP || pass == PassDirection.RIGHT_UP)
			{
				result.y += 0.4f;
			}
			else
			{
				result.y -= 0.8f;
			}
			return result;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Both directions are flattened to the horizontal plane. forward + rhs equals the flattened
	/// direction to the target, so the result is a slerp from the current rotation toward facing
	/// the target by smoothFactor (0 keeps the rotation, 1 faces the target).
	/// </summary>
	private Quaternion TurnToTarget(Transform actor, Vector3 target, float smoothFactor)
	{
		Vector3 forward = actor.forward;
		Vector3 normalized = (target - actor.position).normalized;
		forward.y = 0f;
		normalized.y = 0f;
		Vector3 rhs = normalized - forward;
		Quaternion quaternion = Quaternion.LookRotation(forward + rhs.normalized * rhs.magnitude);
		return Quaternion.Slerp(actor.rotation, quaternion, smoothFactor);
	}

	/// <summary>
	/// Maps a direction to its player pass clip; any value outside the four directions falls back
	/// to the high-left pass.
	/// </summary>
	private string GetPassAnimFromDir(PassDirection dir)
	{
		switch (dir)
		{
		case PassDirection.LEFT_UP:
			return "BBallPassHighLeft";
		case PassDirection.LEFT_DOWN:
			return "BBallPassLowLeft";
		case PassDirection.RIGHT_UP:
			return "BBallPassHighRight";
		case PassDirection.RIGHT_DOWN:
			return "BBallPassLowRight";
		default:
			return "BBallPassHighLeft";
		}
	}

	private void PlayAnimation(AvAvatar targetAvatar, string anim, WrapMode mode)
	{
		targetAvatar.PlayAnim(anim, mode);
	}

	/// <summary>
	/// The bone helpers look up fixed joint paths under the Legs child of the avatar hierarchy.
	/// </summary>
	private GameObject GetLeftHandBone(Transform obj)
	{
		return obj.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J").gameObject;
	}

	private GameObject GetRightHandBone(Transform obj)
	{
		return obj.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J").gameObject;
	}

	private GameObject GetHeadBone(Transform obj)
	{
		return obj.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head").gameObject;
	}

	private GameObject GetRootBone(Transform obj)
	{
		return obj.Find("Legs/Root_J").gameObject;
	}

	private float GetAnimNormTime(AvAvatar actor, string animName, string bonePart)
	{
		GameObject bone = actor.transform.FindChild(bonePart).gameObject;
		return bone.animation[animName].normalizedTime;
	}

	/// <summary>
	/// Length in seconds of the named clip on the actor's Legs child; used as the duration of NPC
	/// turns.
	/// </summary>
	private float GetAnimLength(AvAvatar actor, string animName, string bonePart)
	{
		GameObject bone = actor.transform.FindChild(bonePart).gameObject;
		return bone.animation[animName].length;
	}

	/// <summary>
	/// Plays a clip looped on the music pool; a null clip is ignored.
	/// </summary>
	private void PlayMusic(AudioClip clip)
	{
		if (!(clip == null))
		{
			SnIChannel snIChannel = SnChannel.Play(clip, "Music_Pool", true);
			snIChannel.pLoop = true;
		}
	}

	private void PlaySFX(AudioClip clip)
	{
		PlaySFX(clip, true);
	}

	/// <summary>
	/// A clip is started only if it is not null and if no channel exists yet, it differs from the
	/// last clip, or the same clip has finished. Calling it again with a clip that is still playing
	/// does nothing.
	/// </summary>
	private void PlaySFX(AudioClip clip, bool force)
	{
		if (!(clip == null) && (mSFXChannel == null || mCurrentSound != clip || (mCurrentSound == clip && !mSFXChannel.pIsPlaying)))
		{
			mSFXChannel = SnChannel.Play(clip, "SFX_Pool", force);
			mCurrentSound = clip;
		}
	}

	private bool CheckBallGroundCollision()
	{
		RaycastHit hitInfo;
		Bounds bounds = _Ball.rigidbody.collider.bounds;
		float sqrMagnitude = (bounds.max - _Ball.rigidbody.collider.bounds.min).sqrMagnitude / 2f;
		if (Physics.Raycast(_Ball.rigidbody.transform.position - Vector3.up * sqrMagnitude, -Vector3.up, out hitInfo, 0.2f) && hitInfo.collider != null && hitInfo.collider.gameObject != null && hitInfo.collider.gameObject.name.Contains("Court"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns the emitter on and schedules a coroutine that turns it off after time seconds.
	/// </summary>
	private void PlayParticleEffect(GameObject emitterObj, float time)
	{
		GameUtilities.SetParticleEmit(emitterObj, true, true);
		StartCoroutine(StopParticleEffect(emitterObj, time));
	}

	private IEnumerator StopParticleEffect(GameObject emitter, float time)
	{
		yield return new WaitForSeconds(time);
		GameUtilities.SetParticleEmit(emitter, false, true);
	}

	/// <summary>
	/// Enabling attaches the trail to the current ball at its origin with widths 1 to 0. Disabling
	/// detaches it, parks it and sets both widths to 0 so nothing is drawn.
	/// </summary>
	private void ToggleBallTrailParticle(bool enable)
	{
		if (enable)
		{
			if (_Ball != null)
			{
				_BallTrailParticle.transform.parent = _Ball.transform;
				_BallTrailParticle.transform.localPosition = Vector3.zero;
				mBallTrailParticle.startWidth = mBallTrailStartWidth;
				mBallTrailParticle.endWidth = mBallTrailEndWidth;
			}
		}
		else
		{
			_BallTrailParticle.transform.parent = null;
			_BallTrailParticle.transform.position = INVALID_POS;
			mBallTrailParticle.startWidth = 0f;
			mBallTrailParticle.endWidth = 0f;
		}
	}

	/// <summary>
	/// Dispatches the animation events registered in SetupAnimEvents; this is where most state
	/// transitions driven by animation happen.
	/// </summary>
	private void OnAnimEvent(AvAvatarAnimEvent inEvent)
	{
		AnimEventID animEventID = (AnimEventID)inEvent.mData._ID;
		string animation = inEvent._Animation;
		if (animEventID == AnimEventID.THROW)
		{
			// THROW releases the ball toward mThrowPos at full speed. The high or low sound
			// follows the requested direction, not the thrown one.
			ThrowBall(mThrowPos, _SpeedFactor);
			if (mIsCorrectPass)
			{
				PlaySFX(_GameSounds._SndPassGood);
			}
			else
			{
				PlaySFX((mCurPassDir != PassDirection.LEFT_UP && mCurPassDir != PassDirection.RIGHT_UP) ? _GameSounds._SndPassLow : _GameSounds._SndPassHigh);
			}
			if (!mIsGameEnded)
			{
				mGameState = GameState.WAIT_FOR_NEXT;
			}
		}
		else if (animEventID == AnimEventID.ENDED)
		{
			// The end of the get-ball clip leaves the player holding the ball and opens PASSING;
			// during the countdown this is skipped.
			if (animation == "BBallGetBall" && mGameState != GameState.COUNTDOWN)
			{
				PlayAnimation(mPlayer, "BBallIdleHoldBall", WrapMode.Loop);
				mGameState = GameState.PASSING;
			}
			else if (animation == "BBallFail01" || animation == "BBallFail02" || animation == "BBallCelebrate01" || animation == "BBallCelebrate02")
			{
				// Celebrate and fail clips return the player to the no-ball idle.
				PlayAnimation(mPlayer, "BBallIdleNoBall", WrapMode.Loop);
			}
			else if (animation == "BBallCatchHigh" || animation == "BBallCatchLow")
			{
				// The end of a catch starts the NPC's jump shot, unless the game has ended or is
				// in its countdown.
				if (!mIsGameEnded && mGameState != GameState.COUNTDOWN)
				{
					mGameState = GameState.FINAL_SHOOT;
					InitiateJump();
				}
			}
			else if (animation == "BBallTurnHigh" || animation == "BBallTurnLow")
			{
				// A turn is followed by its matching landing clip on the NPC that sent the event.
				AvAvatar avatar = (AvAvatar)inEvent._Parent.GetComponent("AvAvatar");
				PlayAnimation(avatar, (!(animation == "BBallTurnHigh")) ? "BBallTurnLandLow" : "BBallTurnLandHigh", WrapMode.ClampForever);
			}
			else if (animation == "BBallTurnLandHigh" || animation == "BBallTurnLandLow")
			{
				// After landing, the receiving NPC holds the high or low idle, calls for the ball
				// by side and opens PASSING. The other NPC, or any NPC during the countdown or
				// after the game ends, faces the net.
				AvAvatar avAvatar = (AvAvatar)inEvent._Parent.GetComponent("AvAvatar");
				if (avAvatar != mCurrentNpc)
				{
					PlayAnimation(avAvatar, "BBallIdleFaceNet", WrapMode.Loop);
				}
				else if (mGameState != GameState.COUNTDOWN && !mIsGameEnded)
				{
					PlayAnimation(avAvatar, (mCurPassDir != PassDirection.LEFT_UP && mCurPassDir != PassDirection.RIGHT_UP) ? "BBallIdleLow" : "BBallIdleHigh", WrapMode.Loop);
					if (mCurPassDir == PassDirection.LEFT_UP || mCurPassDir == PassDirection.LEFT_DOWN)
					{
						PlaySFX(_GameSounds._SndNpcReadyLeft);
					}
					else
					{
						PlaySFX(_GameSounds._SndNpcReadyRight);
					}
					mGameState = GameState.PASSING;
				}
				else
				{
					PlayAnimation(avAvatar, "BBallIdleFaceNet", WrapMode.Loop);
				}
			}
			else if (animation == "BBallTakeHitHighBack" || animation == "BBallTakeHitHighFront" || animation == "BBallTakeHitLowBack" || animation == "BBallTakeHitLowFront")
			{
				// Hit reactions end in the face-net idle.
				AvAvatar avatar2 = (AvAvatar)inEvent._Parent.GetComponent("AvAvatar");
				PlayAnimation(avatar2, "BBallIdleFaceNet", WrapMode.Loop);
			}
		}
		else if (animEventID == AnimEventID.GET_BALL && mGameState != GameState.COUNTDOWN)
		{
			// GET_BALL shows the new ball, points the shadow at it and enables input for one pass.
			PlaySFX(_GameSounds._SndGrabBall);
			_Ball.active = true;
			mBallShadowObject._ShadowObject = _Ball;
			mIsInputEnabled = true;
		}
	}

	/// <summary>
	/// Reacts to a wrong pass striking an NPC: hit clip, player fail clip, impact effect, a push on
	/// the ball, controller rumble and sound, and a primary score update gated by
	/// mUpdatePrimaryScore.
	/// </summary>
	private void OnNpcGotHurt(AvAvatar npc, bool hitHigh)
	{
		Vector3 forward = mPlayer.transform.forward;
		Vector3 npcForward = npc.transform.forward;
		// A negative dot product means the NPC faces against the player's facing, so the front hit
		// clips are used.
		bool facesPlayer = Vector3.Dot(forward, npcForward) < 0f;
		string animName = "BBallTakeHitHighBack";
		if (facesPlayer)
		{
			animName = ((!hitHigh) ? "BBallTakeHitLowFront" : "BBallTakeHitHighFront");
		}
		else
		{
			animName = ((!hitHigh) ? "BBallTakeHitLowBack" : "BBallTakeHitHighBack");
		}
		PlayAnimation(npc, animName, WrapMode.ClampForever);
		InitiateFailPass();
		// The push direction is the player-to-NPC direction minus the player's forward, normalized
		// and applied as an impulse of 0.8.
		Vector3 normalized = (npc.transform.position - mPlayer.transform.position).normalized;
		normalized.Normalize();
		Vector3 vector = normalized - mPlayer.transform.forward;
		vector.Normalize();
		_BallImpactParticle.transform.position = _Ball.transform.position;
		PlayParticleEffect(_BallImpactParticle, 0.3f);
		_Ball.rigidbody.AddForce(vector * 0.8f, ForceMode.Impulse);
		WiiManager.RumbleWiiMote((int)mControllerNum, 0.1f);
		WiiManager.PlayWiiMote(_GameSounds._SndWiiRemoteClip, (int)mControllerNum);
		mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._PrimaryAction, mUpdatePrimaryScore);
	}

	public override void OnCountdownEnded()
	{
		// ResetPlay runs while the state is still COUNTDOWN, so it picks a direction but skips its
		// own get-ball step. That step is done here before the game timer starts.
		ResetPlay();
		PlayAnimation(mPlayer, "BBallGetBall", WrapMode.ClampForever);
		_Ball.active = false;
		_Ball.rigidbody.isKinematic = true;
		StartTimer(_TotalGameTime);
		mIsGameEnded = false;
	}

	/// <summary>
	/// Hides the ball, sends the current NPC back to the face-net idle, clears score and calories,
	/// and starts a new countdown.
	/// </summary>
	public override void OnRestartGame()
	{
		_Ball.active = false;
		if (mCurrentNpc != null)
		{
			PlayAnimation(mCurrentNpc, "BBallIdleFaceNet", WrapMode.Loop);
		}
		mScoringInstance.ResetScore();
		mGameCalories.ResetCalories();
		InitiateCountdown();
	}

	/// <summary>
	/// Stops all sound, shows results from score, calories and total time, and ends the game. After
	/// this, input and state updates stop.
	/// </summary>
	public override void OnTimerEnded()
	{
		SnChannel.StopAll();
		ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _TotalGameTime);
		mGameState = GameState.ENDED;
		PlaySFX(_GameSounds._SndBasketGameOver);
		mIsGameEnded = true;
	}

	/// <summary>
	/// Handles a ball contact, chosen by the name of the other object.
	/// </summary>
	private void OnObjectHit(GameObject other)
	{
		if (other.name == "Rim")
		{
			int num = UnityEngine.Random.Range(0, _GameSounds._SndBallHitRim.Length);
			PlaySFX(_GameSounds._SndBallHitRim[num]);
		}
		else if (other.name == "Netting")
		{
			// A ball in the netting plays the hoop animation, the score sound for this controller,
			// the score effect and a player celebration.
			if (_BasketBallHoop != null)
			{
				_BasketBallHoop.animation.Play("Score");
				PlaySFX((mControllerNum != 0) ? _GameSounds._SndPlayer2Score : _GameSounds._SndPlayer1Score);
				PlayParticleEffect(_BallScoreParticle, 0.8f);
				InitiateCelebratePass();
				// Only the NPC's shot ends the play here. After enough correct passes in a row,
				// feedback is shown and the count restarts, then the reset waits one second.
				if (mGameState == GameState.FINAL_SHOOT)
				{
					if (mFeedbackCounter >= FEEDBACK_TRIGGER)
					{
						mGameManager.ShowFeedback(this);
						mFeedbackCounter = 0;
					}
					mGameEventTimer = 1f;
					ResetPassEvent();
				}
			}
		}
		else if (other.name == "BasketBallCourt")
		{
			// Ground hits are not forced, unlike the other sound effects.
			PlaySFX(_GameSounds._SndBallHitGround, false);
		}
		else if (other.name.Contains("Npc"))
		{
			// Only a wrong pass during WAIT_FOR_NEXT hurts an NPC. The side comes from the
			// object's name and the hit flag from the requested direction mCurPassDir. Adding
			// deltaTime makes mTimeOutTimer positive, which starts the timeout in
			// UpdateTimeOutTimer.
			if (mGameState == GameState.WAIT_FOR_NEXT && !mIsCorrectPass && !mIsGameEnded)
			{
				bool hitHigh = mCurPassDir == PassDirection.LEFT_DOWN || mCurPassDir == PassDirection.RIGHT_DOWN;
				OnNpcGotHurt((!other.name.Contains("Left")) ? mNpcRight : mNpcLeft, hitHigh);
				mTimeOutTimer += Time.deltaTime;
			}
		}
		else if (mGameState == GameState.WAIT_FOR_NEXT && other.name.Contains("PassTrigger") && mIsCorrectPass)
		{
			// A correct pass reaching the trigger placed in RandomlySelectPassDir becomes the
			// NPC's catch.
			FinalShootOut();
		}
	}
}
