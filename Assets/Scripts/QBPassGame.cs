/*
 * Runs a quarterback passing drill: the avatar side-steps between two end markers and throws one
 * of a pool of balls at moving targets, while AI defenders run in and can tackle it. Input arrives
 * as QBPassEvent objects, from nunchuk handling or from editor keys in OnProcessDeviceInput, and
 * OnInputEvent turns them into state changes. ChangeState runs the entry actions of each
 * GameState, and Update advances the current state every frame. A ball is held kinematic in a hand
 * by AttachBallToAvatar, released with physics by ThrowBall after the throw animation reaches
 * _ThrowTime, and scored in OnObjectHit, after which Celeb returns to Idle and the next ball is
 * attached. PreInit must run before Init, which reads the avatar it sets up.
 */
using UnityEngine;

/// <summary>
/// One instance drives one player's controller, identified by mControllerNum, and is built on the
/// shared football base class.
/// </summary>
public class QBPassGame : FootballCommon
{
	/// <summary>
	/// END is a count marker only, so pEventNames can size its array from it; None in an event
	/// means a throw rather than a step.
	/// </summary>
	public enum Movement
	{
		None,
		Left,
		Right,
		END
	}

	public enum GameState
	{
		Countdown,
		Idle,
		Throw,
		Move,
		Wait,
		Celeb,
		Tackled,
		End
	}

	/// <summary>
	/// Carries either a throw, as a speed in pThreshold with Movement.None, or a side step, as Left
	/// or Right with a threshold of 0.
	/// </summary>
	public class QBPassEvent : InputEvent
	{
		float mThreshold;
		Movement mMove;
		internal QBPassEvent( float inThreshold, Movement inMove )
		{
			mThreshold = inThreshold;
			mMove = inMove;
		}
		
		/// <summary>
		/// Every QBPass event reports the same id whatever it carries.
		/// </summary>
		public override int pEventID	{ get { return EVENT_ID_ACTION; } }
		public float pThreshold			{ get { return mThreshold; } }
		public Movement pMove			{ get { return mMove; } }
	};

	/// <summary>
	/// Speeds are sorted into bands in ChangeState and ThrowBall: short is above 0.1 up to 0.31,
	/// medium above 0.4 up to 0.72, long above 0.73. So 0.25 is short, 0.72 is medium (the bound is
	/// inclusive), and 0.85 is long.
	/// </summary>
	public const float THROW_LONG_SPEED = 0.85f;
	public const float THROW_MED_SPEED = 0.72f;
	public const float THROW_SHORT_SPEED = 0.25f;

	public const int EVENT_ID_ACTION = 1;

	public override string[] pEventNames
	{
		get
		{
			// With None, Left and Right this makes three names, and each index equals its enum
			// value.
			int numMovements = (int)Movement.END;
			string[] names = new string[numMovements];

			for( int i = 0; i < numMovements; ++i )
			{
				names[i] = ((Movement)i).ToString();
			}
			return names;
		}
	}


	/// <summary>
	/// Pool of balls cycled by mBallIdx. Each needs a Bball component, a child 0 that LateUpdate
	/// spins and a child 1 trajectory particle.
	/// </summary>
	public GameObject[] _Balls;
	public GameObject _Camera;
	public GameObject _LeftEnd;
	public GameObject _RightEnd;
	public GameObject _LeftSpawn;
	public GameObject _RightSpawn;
	public GameObject _ExplosionParticle;
	public BlobToObject _FootBallShadow;

	public int _GameTime = 60;
	/// <summary>
	/// A celebration ends at whichever comes first: the end of its animation or this many seconds.
	/// </summary>
	public float _CelbTime = 0.25f;
	/// <summary>
	/// A side step stops within the square root of (_MoveDist squared plus 1) of the end marker;
	/// with 1.0 that is about 1.41 units.
	/// </summary>
	public float _MoveDist = 1.0f;
	public float _MoveSpeed = 3.0f;
	public float _TackleDist = 1.0f;
	/// <summary>
	/// Wait before the first defender wave. Each later wave lowers it by _AttackerResawpnDelayFact,
	/// down to a floor of 4; with the defaults it goes 15, 14.5, 14 and so on.
	/// </summary>
	public float _AttackerInitSpawnDelay = 15.0f;
	public float _AttackerResawpnDelayFact = 0.5f;
	public float _PenaltyTime = 1.0f;
	/// <summary>
	/// Minimum gap in seconds between two defenders of the same wave.
	/// </summary>
	public float _SuccesiveAiDelay = 1.0f;
	/// <summary>
	/// The throw animation time passed to CheckAnimationTime before the ball leaves the hand.
	/// </summary>
	public float _ThrowTime = 0.5f;
	public float _TackleBallDetachTime = 0.5f;

    public float _TargetScale = 2.0f;

	// Ori
	public Vector3 _LeftNoBallOri = new Vector3( -90.0f, -114.0f, 0.0f );
	public Vector3 _RightNoBallOri = new Vector3( 10.0f, 15.0f, 0.0f );
	/// <summary>
	/// Euler angles applied to the avatar each time it enters Idle.
	/// </summary>
	public Vector3 _IdleOri = new Vector3( 0.0f, 5.0f, 0.0f );

    /// <summary>
    /// The L/R variants are chosen by handedness for idle and throw clips, and by step direction
    /// for side steps.
    /// </summary>
    public string _QBIdle = "QBIdle";
	public string _QBIdleL = "QBIdleL";
	public string _QBIdleR = "QBIdleR";

	public string _QBThrowShortL = "QBThrowShortL";
	public string _QBThrowShortR = "QBThrowShortR";
	public string _QBThrowMedL = "QBThrowMedL";
	public string _QBThrowMedR = "QBThrowMedR";
	public string _QBThrowLongL = "QBThrowLongL";
	public string _QBThrowLongR = "QBThrowLongR";

	public string _QBCeleb = "QBCeleb";
	public string _QBFail = "QBFail";
	public string _QBSideStepHoldBallL = "QBSideStepHoldBallL";
	public string _QBSideStepHoldBallR = "QBSideStepHoldBallR";
	public string _QBSideStepNoBallL = "QBSideStepNoBallL";
	public string _QBSideStepNoBallR = "QBSideStepNoBallR";
	public string _QBTackled = "QBTackled";

    public AudioClip _SndBallThrow;
	public AudioClip _SndBallThrowShort;
	public AudioClip _SndBallThrowMed;
	public AudioClip _SndBallThrowLong;
	public AudioClip _SndBallHitGround;
	public AudioClip _SndBallHitTarget;
	public AudioClip _SndWiiThrow;

    /// <summary>
    /// Indexed by points earned minus one, so a 1-point hit uses element 0.
    /// </summary>
    public GameObject[] _ScoreParticles;
	public float _TimeScoreParticle = 0.2f;
	
	/// <summary>
	/// Advanced only when entering Wait, wrapping at the end of _Balls.
	/// </summary>
	int mBallIdx = 0;
	/// <summary>
	/// Defenders still to be spawned in the current wave; 0 means the wave timer is counting.
	/// </summary>
	int mNumOfAi = 0;
	
	bool mIsLeftHanded = false;
	/// <summary>
	/// False only from release until the ball lands, hits, falls below y -5, or the throw is
	/// resolved by a celebration.
	/// </summary>
	bool mBallAvailable = true;
	bool mLeftMove = false;
	
	GameState mGameState = GameState.Countdown;
	
	float mBallSpeed = 0.0f;
	/// <summary>
	/// Shared timer for Tackled and Celeb, reset on entering Idle, Tackled and Celeb.
	/// </summary>
	float mAccumTime = 0.0f;
	/// <summary>
	/// Has two meanings. While mNumOfAi is 0 it adds up elapsed seconds. Once a wave starts it
	/// holds the Time.time after which the next defender may spawn.
	/// </summary>
	float mAiSpawnAccumTime = 0.0f;
	float mAiSpawnDelay = 5.0f;
	float mSpin = 0.0f;

	/// <summary>
	/// Restored by ResetGame.
	/// </summary>
	Vector3 mStartPos = Vector3.zero;
	Vector3 mTargetPos = Vector3.zero;
	Vector3 mEndPos = Vector3.zero;
	
	/// <summary>
	/// Plane through mEndPos whose normal points in the step direction; Update stops the step once
	/// the avatar reaches its positive side.
	/// </summary>
	Plane mPlane;

    GameObject mAvatarRH;
	GameObject mAvatarLH;
	GameObject mActiveBall;

	/// <summary>
	/// Score snapshot taken after each scoring call, so a target hit can work out how many points
	/// it added.
	/// </summary>
	int mCurrentScore = 0;
	
	public GameState pGameState { get { return mGameState; } }
	
	// Use this for initialization
	void Awake()
	{
		// Only nunchuk input is declared for this drill.
		mInputStylesSupported = (int)InputStyle.NUNCHUK;
		mHasTarget = true;
		DisableScoreParticles();
	}
	
	public override void PreInit()
	{
		InitCommon( "PfAvatarQBPass" );
		
		// Handedness comes from the profile of the player on this controller and picks the hand,
		// idle and throw clips.
		if( PlayerManager.pInstance != null )
		{
			PlayerData player = PlayerManager.pInstance.pPlayers[mControllerNum];
			mIsLeftHanded = player.pProfileData.pLeftHanded;
		}
		
		if( mIsLeftHanded )
		{
			PlayAnimation( _QBIdleL, WrapMode.Loop );
		}
		else
		{
			PlayAnimation( _QBIdleR, WrapMode.Loop );
		}
		
		// Only the first controller's instance builds the targets.
		if( mControllerNum == 0 )
		{
			SetupTarget();
		}
		
		// Prefers the ball marker joint and falls back to the wrist joint.
		Transform handTrans = mAvatar.transform.Find( "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J/R_Ball_Marker" );
		if( handTrans == null )
		{
			handTrans = mAvatar.transform.Find( "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J" );
		}
		if( handTrans != null )
		{
			mAvatarRH = handTrans.gameObject;
		}
		
		handTrans = mAvatar.transform.Find( "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J/L_Ball_Marker" );
		if( handTrans == null )
		{
			handTrans = mAvatar.transform.Find( "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J" );
		}
		if( handTrans != null )
		{
			mAvatarLH = handTrans.gameObject;
		}
		UtDebug.Assert( mAvatarRH != null && mAvatarLH != null, " Hand obj not found for player " + mControllerNum );
		
		GameUtilities.SetParticleEmit( _ExplosionParticle, false );
		
		// Must follow the hand lookups, because AttachBallToAvatar parents the ball to mAvatarRH
		// or mAvatarLH.
		SetupGame(1);
		AttachBallToAvatar();
	}
	
	public override void Init()
	{
		UtDebug.Assert( _Camera != null, " Camera not found!!" );
		UtDebug.Assert( _FootBallShadow != null, " Football shadow not found!!" );
		
		// PreInit must already have run for the lines below, which read mAvatar.
		if( mControllerNum == 1 )
		{
			// Only for local init
			PreInit();
		}
		
		SetPlayerName();
		// Both positions start at the spawn spot; mStartPos is reused by ResetGame.
		mStartPos = mAvatar.transform.position;
		mTargetPos = mAvatar.transform.position;
		
		mAiSpawnAccumTime = 0.0f;
		mAiSpawnDelay = _AttackerInitSpawnDelay;
		
		ChangeState( GameState.Countdown );
		
		DisableScoreParticles();
	}
	
	/// <summary>
	/// Replaces the three placeholder receivers PfRecv0..2. mTarget goes to slot 0 and a clone to
	/// slot 2, each copying its placeholder's movement settings; all three placeholders are then
	/// destroyed, so slot 1 gets no target, and its shadow is removed too.
	/// </summary>
	void SetupTarget()
	{
		if( mTarget && mHasTarget )
		{
			// Find(...).gameObject throws if a child is missing, before the asserts below can
			// report it.
			GameObject obj = gameObject.transform.Find( "PfRecv0" ).gameObject;
			GameObject obj1 = gameObject.transform.Find( "PfRecv1" ).gameObject;
			GameObject obj2 = gameObject.transform.Find( "PfRecv2" ).gameObject;
			
			UtDebug.Assert( obj != null, " reciver 0 not found" );
			UtDebug.Assert( obj2 != null, " reciver 2 not found" );
			
			mTarget.transform.position = obj.transform.position;
			mTarget.transform.rotation = obj.transform.rotation;
			mTarget.transform.localScale = new Vector3 (_TargetScale, _TargetScale, _TargetScale);
			// Added before Instantiate so the clone at slot 2 carries its own TargetController.
			TargetController tc = mTarget.gameObject.AddComponent( typeof(TargetController) ) as TargetController;
			
			mTarget.BroadcastMessage( "Start", SendMessageOptions.DontRequireReceiver );
			SetToAvatarLayer( mTarget.gameObject, mAvatar.gameObject.layer );
					
			GameObject target2 = Instantiate( mTarget.gameObject, obj2.transform.position, obj2.transform.rotation ) as GameObject;
			target2.transform.parent = gameObject.transform;
			target2.BroadcastMessage( "Start", SendMessageOptions.DontRequireReceiver );
			SetToAvatarLayer( target2, mAvatar.gameObject.layer );
			
			TargetController tc2 = target2.GetComponent( typeof(TargetController) ) as TargetController;
			
			// Colliders are added after cloning, so each target gets exactly one with the same
			// box.
			BoxCollider bc = mTarget.gameObject.AddComponent( typeof(BoxCollider) ) as BoxCollider;
			Vector3 center = new Vector3( 0.0f, 2.5f, 1.5f );
			Vector3 size = new Vector3( 3.5f, 3.5f, 0.5f );
			bc.center = center;
			bc.size = size;
			
			BoxCollider bc2 = target2.gameObject.AddComponent( typeof(BoxCollider) ) as BoxCollider;
			bc2.center = center;
			bc2.size = size;
			
			TargetController itc = obj.GetComponent( typeof(TargetController) ) as TargetController;
			TargetController itc2 = obj2.GetComponent( typeof(TargetController) ) as TargetController;
			
			tc._LeftEnd = itc._LeftEnd;
		    tc._RightEnd = itc._RightEnd;
		    tc._StartMove = itc._StartMove;
		    tc._YardLine = itc._YardLine;
		    tc._ChangeDist = itc._ChangeDist;
			tc._MoveSpeed = itc._MoveSpeed;
			
			tc2._LeftEnd = itc2._LeftEnd;
		    tc2._RightEnd = itc2._RightEnd;
		    tc2._StartMove = itc2._StartMove;
		    tc2._YardLine = itc2._YardLine;
		    tc2._ChangeDist = itc2._ChangeDist;
			tc2._MoveSpeed = itc2._MoveSpeed;
			
			// Unity destroys objects at the end of the frame, and the settings above were already
			// copied.
			Destroy( obj );
			Destroy( obj1 );
			Destroy( obj2 );
			
			if( gameObject.transform.Find ( "Shadow/Target0" ) != null )
			{
				GameObject shadow = gameObject.transform.Find ( "Shadow/Target0" ).gameObject;
				UtDebug.Assert( shadow != null, " shadow object are not setup!!!" );
				BlobToObject b2o = shadow.GetComponent( typeof(BlobToObject) ) as BlobToObject;
				b2o._ShadowObject = mTarget.gameObject;
				
				GameObject shadow1 = gameObject.transform.Find ( "Shadow/Target1" ).gameObject;
				Destroy( shadow1 );
				
				GameObject shadow2 = gameObject.transform.Find ( "Shadow/Target2" ).gameObject;
				UtDebug.Assert( shadow2 != null, " shadow object are not setup!!!" );
				BlobToObject b2o2 = shadow2.GetComponent( typeof(BlobToObject) ) as BlobToObject;
				b2o2._ShadowObject = target2;
			}
		}
	}
	
	/// <summary>
	/// TargetController.mUpdate is static, so this starts every target moving at once; OnTimerEnded
	/// and ResetGame clear it.
	/// </summary>
	public override void OnCountdownEnded()
	{
		base.OnCountdownEnded();
		mAvatar.pState = AvAvatarState.STANDING;
		mAvatar.pSubState = AvAvatarSubState.DEFAULT;
		ChangeState( GameState.Idle );
		
		TargetController.mUpdate = true;
		StartTimer( _GameTime);
	}
	
	/// <summary>
	/// Keyboard play is only for the editor. Throws fire on button release, once per press. Steps
	/// are sent every frame a key is held.
	/// </summary>
	public override void OnProcessDeviceInput()
	{
		if( mGameState == GameState.End )
		{
			return;
		}
		
		if( !Application.isEditor )
		{
			return;
		}
		
		// The else-if chain sends at most one event per frame, and throws take priority over
		// steps.
		if( Input.GetButtonUp("QBShortThrow"))
		{
			SendInputEvent( new QBPassEvent( THROW_SHORT_SPEED, Movement.None ) );
		}
		else if( Input.GetButtonUp("QBMediumThrow"))
		{
			SendInputEvent( new QBPassEvent( THROW_MED_SPEED, Movement.None ) );
		}
		else if( Input.GetButtonUp("QBLongThrow"))
		{
			SendInputEvent( new QBPassEvent( THROW_LONG_SPEED, Movement.None ) );
		}
		else if (Input.GetKey( KeyCode.Z ) || Input.GetKey( KeyCode.LeftArrow ) )
		{
			SendInputEvent( new QBPassEvent( 0.0f, Movement.Left ) );
		}
		else if (Input.GetKey( KeyCode.X ) || Input.GetKey( KeyCode.RightArrow ) )
		{
			SendInputEvent( new QBPassEvent( 0.0f, Movement.Right ) );
		}
	}
	
	// A throw (no movement) of the given speed while the ball is in hand; a side step towards the left or right end,
	// with or without the ball, which goes on until the end is near
	public override void OnInputEvent( InputEvent inEvent )
	{
		QBPassEvent evt = inEvent as QBPassEvent;
		// Events count only in Idle, Move and Wait; Wait still allows stepping but not throwing.
		if( evt == null || ( mGameState != GameState.Idle && mGameState != GameState.Move && mGameState != GameState.Wait ) )
		{
			return;
		}
		
		if( evt.pMove == Movement.None )
		{
			if( mBallAvailable && mGameState != GameState.Wait )
			{
				mBallSpeed = evt.pThreshold;
				ChangeState( GameState.Throw );
			}
			return;
		}
		
		// Example: stepping right sets the normal to the avatar's right, through the right end
		// marker; while the avatar is left of it, GetSide is false and Update keeps moving.
		mLeftMove = ( evt.pMove == Movement.Left );
		mEndPos = mLeftMove ? _LeftEnd.transform.position : _RightEnd.transform.position;
		mPlane = new Plane( mLeftMove ? -mAvatar.transform.right : mAvatar.transform.right, mEndPos );
		ChangeState( GameState.Move );
	}
	
	public override void OnRestartGame()
	{
		ResetGame();
		ChangeState( GameState.Countdown );
	}
	
	/// <summary>
	/// Ends play: shows results from the score and calories, stops targets, and asks children to
	/// reset their NPCs.
	/// </summary>
	public override void OnTimerEnded()
	{
		ChangeState( GameState.End );
		PlaySFXSound( _SndGameOver );
		PlayAnimation( _QBIdle, WrapMode.Loop );
		ShowResults( mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime );
		
		TargetController.mUpdate = false;
		base.BroadcastMessage( "SelfReset", SendMessageOptions.DontRequireReceiver);
		base.gameObject.BroadcastMessage( "InitNPC", SendMessageOptions.DontRequireReceiver);
		DisableScoreParticles();
	}
	
	/// <summary>
	/// Sets the state before running its entry actions, so anything called here sees the new state.
	/// Celeb and End have no entry actions.
	/// </summary>
	void ChangeState( GameState inState )
	{
		mGameState = inState;
		switch( inState )
		{
			case GameState.Countdown:
			{
				if( mIsLeftHanded )
				{
					PlayAnimation( _QBIdleL, WrapMode.Loop );
				}
				else
				{
					PlayAnimation( _QBIdleR, WrapMode.Loop );
				}
				
				// The camera tracks the avatar's z only; x and y stay put.
				Vector3 camPos = _Camera.transform.position;
				camPos.z = mAvatar.transform.position.z;
				_Camera.transform.position = camPos;
				
				base.gameObject.BroadcastMessage( "InitNPC", SendMessageOptions.DontRequireReceiver);
				AttachBallToAvatar();
				StartCountdown();
			}
			break;
			case GameState.Move:
			{
				if( mLeftMove == true )
				{
					if( mBallAvailable )
					{
						PlayAnimation( _QBSideStepHoldBallL, WrapMode.Loop );
					}
					else
					{
						PlayAnimation( _QBSideStepNoBallL, WrapMode.Loop );
					}
				}
				else
				{
					if( mBallAvailable )
					{
						PlayAnimation( _QBSideStepHoldBallR, WrapMode.Loop );
					}
					else
					{
						PlayAnimation( _QBSideStepNoBallR, WrapMode.Loop );
					}
				}
			}
			break;
			// A speed in none of the three bands, such as 0.35, picks no clip and no throw sound,
			// though the remote sound still plays.
			case GameState.Throw:
			{
				// Short
				if( mBallSpeed > 0.1f && mBallSpeed <= 0.31f )
				{
					PlayThrowAnim( ref _QBThrowShortL, ref _QBThrowShortR );
					PlaySFXSound( _SndBallThrowShort );
				}
				// Medium
				else if( mBallSpeed > 0.4f && mBallSpeed <= THROW_MED_SPEED )
				{
					PlayThrowAnim( ref _QBThrowMedL, ref _QBThrowMedR );
					PlaySFXSound( _SndBallThrowMed );
				}
				// Long
				else if( mBallSpeed > 0.73f )
				{
					PlayThrowAnim( ref _QBThrowLongL, ref _QBThrowLongR );
					PlaySFXSound( _SndBallThrowLong );
				}
				
				WiiManager.PlayWiiMote( _SndWiiThrow, (int)mControllerNum );
			}
			break;
			case GameState.Idle:
			{
				// Zeroing mAccumTime here starts the Tackled and Celeb timers fresh each time.
				mAccumTime = 0.0f;
				mAvatar.transform.eulerAngles = _IdleOri;
				
				if( mBallAvailable )
				{
					if(mActiveBall != null)
					{
						// Stops the held ball's particles before it is reattached.
						GameUtilities.SetParticleEmit( mActiveBall, false, true );	
					}
					AttachBallToAvatar();
				}
				
				if( mIsLeftHanded )
				{
					PlayAnimation( _QBIdleL, WrapMode.Loop );
				}
				else
				{
					PlayAnimation( _QBIdleR, WrapMode.Loop );
				}
			}
			break;
			// Sets the primary action's negative value to the tackle amount, then scores a failed
			// primary action. The ground-hit path writes its own value into the same field before
			// scoring, so each penalty sets it first.
			case GameState.Tackled:
			{
				// penalty
				((QBPassGameScore)mScoringInstance)._PrimaryAction._NegativeMeterValue = ((QBPassGameScore)mScoringInstance)._TackledNegativeVal;
				mScoringInstance.ScoringUpdate( ((QBPassGameScore)mScoringInstance)._PrimaryAction, false );
				// Keeps the snapshot current, so a following target hit counts only its own
				// points.
				mCurrentScore = mScoringInstance.pScore;
				
				PlayAnimation( _QBTackled, WrapMode.ClampForever );
				mAccumTime = 0.0f;
			}
			break;
			// With three balls the index goes 0, 1, 2, 0; the chosen ball is attached on the next
			// Idle entry while mBallAvailable is true.
			case GameState.Wait:
			{
				// Select next ball
				if( ++mBallIdx >= _Balls.Length )
				{
					mBallIdx = 0;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// ClampForever holds the last frame, so CheckAnimationTime and OnAnimationEvent can act on the
	/// throw.
	/// </summary>
	void PlayThrowAnim( ref string inAnimL, ref string inAnimR )
	{
		if( mIsLeftHanded )
		{
			PlayAnimation( inAnimL, WrapMode.ClampForever );
		}
		else
		{
			PlayAnimation( inAnimR, WrapMode.ClampForever );
		}
	}
	
	/// <summary>
	/// Defaults to height 3 and distance 50, the short-throw values. A speed outside all bands
	/// keeps them but updates no calories.
	/// </summary>
	void ThrowBall()
	{
		float height = 3.0f;
		float dist = 50.0f;
		
		// Short
		if( mBallSpeed > 0.1f && mBallSpeed <= 0.31f )
		{
			mGameCalories.UpdateCalorieCounter( (int)QBPassGameCalories.ThrowType.SHORT );
		}
		// Medium
		else if( mBallSpeed > 0.4f && mBallSpeed <= THROW_MED_SPEED )
		{
			height = 5.7f;
			dist = 20.0f;
			mGameCalories.UpdateCalorieCounter( (int)QBPassGameCalories.ThrowType.MEDIUM );
		}
		// Long
		else if( mBallSpeed > 0.73f )
		{
			height = 7.4f;
			dist = 20.0f;
			mGameCalories.UpdateCalorieCounter( (int)QBPassGameCalories.ThrowType.LONG );
		}
		
		mSpin = 0.0f;
		// Reparenting to the game object detaches the ball from the hand; turning on gravity also
		// marks it as free for LateUpdate and the Tackled check.
		mActiveBall.transform.parent = gameObject.transform;
		mActiveBall.rigidbody.useGravity = true;
		mActiveBall.rigidbody.isKinematic = false;
	
		Vector3 bPos = mActiveBall.transform.position;
		
		// Velocity
		Vector3 velocity = GameUtilities.PredictVelocity((mAvatar.transform.position + mAvatar.transform.forward * dist), bPos, mBallSpeed );

		velocity.y = height;
		mActiveBall.rigidbody.velocity = velocity;
		// Blocks further throws until a hit, a ground landing or a fall resets it.
		mBallAvailable = false;
		
		GameUtilities.SetParticleEmit( mActiveBall.transform.GetChild( 1 ).gameObject, true );
		ChangeState( GameState.Wait );
	}
	
	/// <summary>
	/// Expects inObjects[0] to be the ball with a Bball component and inObjects[1] the object it
	/// touched; contacts with the avatar itself are ignored.
	/// </summary>
	void OnObjectHit( GameObject[] inObjects )
	{
		// If game is over dont process
		if( mGameState == GameState.End )
		{
			return;
		}
			
		// pProcessed makes each throw score at most once; AttachBallToAvatar clears it again.
		Bball ballCtrl = inObjects[0].GetComponent( typeof(Bball) ) as Bball;
		
		// Ball or game ended
		if( ballCtrl.pProcessed || mGameState == GameState.End || mGameState == GameState.Celeb ||
			mAvatar.gameObject == inObjects[1] )
		{
			return;
		}
		
		GameObject ballTrajectory = inObjects[0].transform.GetChild( 1 ).gameObject;
		
		// Ground
		if( inObjects[1].name == "FootballField" && !ballCtrl.pProcessed  )
		{
			// A landing on the field object, found by name, scores a failed primary action with
			// the _IncorrectAction value and plays the fail clip.
			PlaySFXSound( _SndBallHitGround, "SFX_Pool" );
			ballCtrl.pProcessed = true;
			PlayCelebrateAnimation( false );
			
			// if player fail to get the target,
			// add it as a negative score
			((QBPassGameScore)mScoringInstance)._PrimaryAction._NegativeMeterValue = ((QBPassGameScore)mScoringInstance)._IncorrectAction;
			mScoringInstance.ScoringUpdate( ((QBPassGameScore)mScoringInstance)._PrimaryAction, false );
			mCurrentScore = mScoringInstance.pScore;
			
			GameUtilities.SetParticleEmit( ballTrajectory, false, true );
			return;
		}
		
		// Any other object without a TargetController, or a target already hit, leaves the ball in
		// play.
		TargetController tctrl = inObjects[1].GetComponent( typeof(TargetController) ) as TargetController;
		
		// Not ours to mess with
		if( tctrl == null || tctrl.pIsHit )
		{
			return;
		}
		
		// The ball is marked first, then moved far below the field to hide it at once.
		ballCtrl.pProcessed = true;
		inObjects[0].transform.position = Vector3.up*-1000.0f;
		inObjects[1].SendMessage( "PlayDestroyAnim" );
		GameUtilities.SetParticleEmit( ballTrajectory, false );
		
		GameObject scoreObj = null;
		// Five, ten and fifteen yard targets score the primary, secondary and tertiary actions.
		if( tctrl._YardLine == TargetController.YardDist.FIVE )
		{
			mScoringInstance.ScoringUpdate( ((QBPassGameScore)mScoringInstance)._PrimaryAction, true );
			scoreObj = tctrl.gameObject;
		}
		else if( tctrl._YardLine == TargetController.YardDist.TEN )
		{
			mScoringInstance.ScoringUpdate( ((QBPassGameScore)mScoringInstance)._SecondaryAction, true );
			scoreObj = tctrl.gameObject;
		}
		else if( tctrl._YardLine == TargetController.YardDist.FIFTEEN )
		{
			mScoringInstance.ScoringUpdate( ((QBPassGameScore)mScoringInstance)._TertiaryAction, true );
			scoreObj = tctrl.gameObject;
		}
		
		// Example: the score goes from 12 to 15, so earned is 3 and _ScoreParticles[2] plays at
		// the target.
		int earned = mScoringInstance.pScore - mCurrentScore;
		mCurrentScore = mScoringInstance.pScore;
		if( scoreObj )
		{
			int idx = (earned-1);
			if( idx < _ScoreParticles.Length )
			{
				GameObject particle = _ScoreParticles[(earned-1)];
				
				if(particle)
					// start a coroutine to activate and deactivate particles.
					StartCoroutine(GameUtilities.SetParticleEmit( particle, scoreObj.transform.position, _TimeScoreParticle));
			}
		}
		
		PlaySFXSound( _SndBallHitTarget, "Pool2" );
		PlayCelebrateAnimation( true );
	}
	
	/// <summary>
	/// Restores the avatar, score, calories and spawn timing, and hides every ball below the field;
	/// OnRestartGame then enters Countdown, which attaches the current ball.
	/// </summary>
	void ResetGame()
	{
		mAiSpawnAccumTime = 0.0f;
		mBallAvailable = true;
		mNumOfAi = 0;
		mAiSpawnDelay = _AttackerInitSpawnDelay;
		
		mAvatar.transform.position = mStartPos;
		mScoringInstance.ResetScore();
		
		mGameCalories.ResetCalories();
		
		for( int i = 0; i < _Balls.Length; ++i )
		{
			_Balls[i].transform.position = Vector3.up*-1000.0f;
		}
		
		TargetController.mUpdate = false;
		base.BroadcastMessage( "SelfReset", SendMessageOptions.DontRequireReceiver);
		PlayAnimation( _QBIdle, WrapMode.Loop );
		mCurrentScore = 0;
	}
	
	/// <summary>
	/// Makes the ball available again even during a tackle; the state then stays Tackled, so the
	/// penalty timer, not Celeb, returns to Idle.
	/// </summary>
	void PlayCelebrateAnimation( bool inSuccess )
	{
		mBallAvailable = true;
		if( mGameState == GameState.Tackled )
		{
			// Already got dinged
			return;
		}
		
		if( inSuccess )
		{
			PlayAnimation( _QBCeleb, WrapMode.ClampForever );
		}
		else
		{
			PlayAnimation( _QBFail, WrapMode.ClampForever );
		}
		mAccumTime = 0.0f;
		ChangeState( GameState.Celeb );
	}
	
	void OnGUI()
	{
	}
	
	/// <summary>
	/// Nothing runs during Countdown or End, not even defender spawning.
	/// </summary>
	void Update()
	{
		if( mGameState == GameState.End || mGameState == GameState.Countdown )
		{
			return;
		}
			
		switch( mGameState )
		{
			case GameState.Idle:
			{
				// Fell down
				Vector3 pos = mActiveBall.transform.position;
				// In Idle a ball still in flight that drops below y -5 is treated as lost;
				// re-entering Idle attaches a ball again.
				if( pos.y <= -5.0f )
				{
					mBallAvailable = true;
					ChangeState( GameState.Idle );
				}
			}
			break;
			case GameState.Throw:
			{
				// Waits until the throw clip reaches _ThrowTime; ThrowBall then switches to Wait,
				// so it runs once.
				if( CheckAnimationTime( _ThrowTime ) )
				{
					ThrowBall();
				}
			}
			break;
			case GameState.Move:
			{
				// With _MoveDist 1 this is 2, a stop radius of about 1.41 units.
				float sqrDist = _MoveDist*_MoveDist + 1.0f;
				Vector3 disVec = mAvatar.transform.position - mEndPos;
				if( mPlane.GetSide( mAvatar.transform.position ) == false 
					&& disVec.sqrMagnitude > sqrDist )
				{
					// The step direction is the avatar's right, flipped for a left step.
					Vector3? mPos = mAvatar.transform.right;
					if (mPos != null)
	            	{
						if( mLeftMove == true )
						{
							mPos = -mAvatar.transform.right;
						}

		               // Example: at speed 3 and a 0.02-second frame the avatar moves 0.06 units.
		               mAvatar.transform.position += (Vector3)mPos * _MoveSpeed * Time.deltaTime;
					   
					   Vector3 camPos = _Camera.transform.position;
					   Vector3 playerPos = mAvatar.transform.position;
					   camPos.z = playerPos.z;
					   _Camera.transform.position = camPos;
		            }
					
				}
				else
				{
					ChangeState( GameState.Idle );
				}
				
				// Fell off playing field
				Vector3 bPos = mActiveBall.transform.position;
				// Checked after moving, so a lost ball can send a stepping avatar back to Idle.
				if( bPos.y <= -5.0f )
				{
					mBallAvailable = true;
					ChangeState( GameState.Idle );
				}
			}
			break;
			// Knocks a held ball loose once: after _TackleBallDetachTime into the tackle clip it
			// gets physics and a flat throw toward a point in front of the camera. Turning on
			// gravity stops this from running again.
			case GameState.Tackled:
			{
			    // have a bit of delay so the hand movement
			    // is synced with the ball movement up in the air
			    if(mBallAvailable && 
					mActiveBall.rigidbody.useGravity == false &&
					CheckAnimationTime( _TackleBallDetachTime ) )
			    {
					mActiveBall.rigidbody.useGravity = true;
					mActiveBall.rigidbody.isKinematic = false;
					mActiveBall.transform.parent = gameObject.transform;
			        Vector3 velocity = GameUtilities.PredictVelocity(
										(mAvatar.transform.position + mAvatar.transform.forward * -5.05f),
										(_Camera.transform.position + _Camera.transform.forward * 15.0f), 2.0f );

					velocity.y = 0.2f;
					mActiveBall.rigidbody.velocity = velocity;
			    }


				// After _PenaltyTime seconds the tackle ends and Idle reattaches the ball.
				mAccumTime += Time.deltaTime;
				
				if( mAccumTime > _PenaltyTime )
				{
					ChangeState( GameState.Idle );
				}
			}
			break;
			case GameState.Celeb:
			{
				// Either the clip ending or _CelbTime passing returns to Idle.
				mAccumTime += Time.deltaTime;
				
				if( IsCurrentAnimationEnded() || mAccumTime > _CelbTime )
				{
					ChangeState( GameState.Idle );
				}
			}
			break;
		}
		
		// ai control
		if( mNumOfAi <= 0 )
		{
			// Counts seconds only between waves. When the count passes mAiSpawnDelay, the field
			// becomes a time stamp for the first spawn.
			mAiSpawnAccumTime += Time.deltaTime;
			if( mAiSpawnAccumTime > mAiSpawnDelay )
			{
				mAiSpawnAccumTime = Time.time + _SuccesiveAiDelay;
				mAiSpawnDelay -= _AttackerResawpnDelayFact;
				// Integer Random.Range excludes its upper bound, so a wave has 1 to _MaxAI
				// defenders.
				mNumOfAi = Random.Range( 1, _MaxAI+1 );
				
				if( mAiSpawnDelay < 4.0f )
				{
					mAiSpawnDelay = 4.0f;
				}
			}
		}
		
		if( mNumOfAi > 0 )
		{
			// Called every frame of a wave; SpawnAttacker itself waits for the stamped time.
			SpawnAttacker();	
		}
	}
	
	/// <summary>
	/// Runs only for a free ball. It spins child 0 50 degrees per frame about its x axis and turns
	/// the ball to face its velocity.
	/// </summary>
	void LateUpdate()
	{
		if( mActiveBall == null || mActiveBall.rigidbody.useGravity == false )
		{
			return;
		}
		
		// Spin
    	Vector3 vel = mActiveBall.rigidbody.velocity;
		
		Vector3 locEulers = mActiveBall.transform.GetChild( 0 ).localEulerAngles;
		locEulers.x = mSpin;
		mSpin += 50.0f;
		mActiveBall.transform.GetChild( 0 ).localEulerAngles = locEulers;
		
		// Trajectory
		mActiveBall.transform.forward = vel.normalized;
	}
	
	/// <summary>
	/// Uses the defender named PfAttacker(mNumOfAi-1), so a wave of 3 uses 2, then 1, then 0. A
	/// defender not at rest is retried on later frames, since the count is left unchanged.
	/// </summary>
	void SpawnAttacker()
	{
		if( mAiSpawnAccumTime > Time.time )
		{
			return;
		}
		
		// An even chance of coming from the left or the right spawn point.
		bool leftSpawn = Random.Range( 0, 2 ) == 1;

		GameObject obj = gameObject.transform.Find ( "PfAttacker" + (mNumOfAi-1) ).gameObject;
		
		DefensiveController att = obj.GetComponent( typeof(DefensiveController) ) as DefensiveController;
		UtDebug.Assert( att != null, " DefensiveController script not attached to : " + obj.name );
		
		if( att == null )
		{
			return;
		}
		
		if( att.pState != DefensiveController.State.Rest )
		{
			return;
		}
		
		mAiSpawnAccumTime = Time.time + _SuccesiveAiDelay;
		
		// Keep this below mAiSpawnAccumTime else FLUSH!!!!!
		--mNumOfAi;
		
		// Once the wave is spent, the field goes back to counting seconds from zero in Update.
		if( mNumOfAi <= 0 )
		{
			mAiSpawnAccumTime = 0.0f;
		}
	
		if( leftSpawn )
		{
			obj.transform.position = _LeftSpawn.transform.position;
		}
		else
		{
			obj.transform.position = _RightSpawn.transform.position;
		}
			
		// The defender chases the avatar and reports back to this game.
		att.mTarget = mAvatar.transform;
		att.mEventReceiver = this;
		att.pSide = leftSpawn;
		att.pState = DefensiveController.State.SideStep;
	}
	
	/// <summary>
	/// End blocks tackles after time runs out; otherwise the base class handles the tackle before
	/// the Tackled penalty starts.
	/// </summary>
	public override void OnTackle( GameObject inObject )
	{
		if( mGameState == GameState.End )
		{
			return;
		}

		base.OnTackle( inObject );		
		ChangeState( GameState.Tackled );
	}
	
	/// <summary>
	/// A throw clip event ends Wait. Since mBallAvailable is still false, Idle attaches nothing,
	/// and the ball stays in flight until a hit or landing.
	/// </summary>
	void OnAnimationEvent( AvAvatarAnimEvent inEvent )
	{
		if( inEvent._Animation.Contains("QBThrow") )
		{
			if( mGameState == GameState.Wait )
			{
				// Change state to idle after passing
				ChangeState( GameState.Idle );
			}
		}
	}
	
	/// <summary>
	/// A held ball is kinematic with gravity off; LateUpdate and the Tackled state use that as the
	/// in-hand sign. Clearing pProcessed lets it score again.
	/// </summary>
	void AttachBallToAvatar()
	{
		mActiveBall = _Balls[mBallIdx];
		
		if( mIsLeftHanded )
		{
			mActiveBall.transform.parent = mAvatarLH.transform;
		}
		else
		{
			mActiveBall.transform.parent = mAvatarRH.transform;
		}
		
		
		
		mActiveBall.transform.localPosition = Vector3.zero;
		mActiveBall.transform.localRotation = Quaternion.identity;
		
		mActiveBall.rigidbody.useGravity = false;
		mActiveBall.rigidbody.isKinematic = true;
		
		Bball ballCtrl = mActiveBall.GetComponent( typeof(Bball) ) as Bball;
		ballCtrl.pProcessed = false;
		
		mActiveBall.active = true;
		_FootBallShadow._ShadowObject = mActiveBall;
	}
	
	/// <summary>
	/// Points every ball at this game, hides it and stops its trajectory particles; _Balls[0] is
	/// active until a ball is attached.
	/// </summary>
	protected override void SetupGame( int inSceneAttacker )	
	{
		base.SetupGame( inSceneAttacker );
		for( int i = 0; i < _Balls.Length; ++i )
		{
			Bball ballCtrl = _Balls[i].GetComponent( typeof(Bball) ) as Bball;
			ballCtrl.pGameInstance = gameObject;
			ballCtrl._CollInfo = true;
			
			_Balls[i].active = false;
			
			GameUtilities.SetParticleEmit( _Balls[i].transform.GetChild( 1 ).gameObject, false );
		}
		
		mActiveBall = _Balls[0];
	}
	
	/// <summary>
	/// Includes the root, since GetComponentsInChildren returns the object's own Transform.
	/// </summary>
	void SetToAvatarLayer( GameObject inObject, int inLayer )
	{
		Object[] comps = inObject.GetComponentsInChildren( typeof(Transform) );
		foreach( Transform comp in comps )
		{
			comp.gameObject.layer = inLayer;
		}
	}
	
	/// <summary>
	/// Lets shared code check whether the avatar is down.
	/// </summary>
	public override bool IsTackled()
	{
		return mGameState == GameState.Tackled;
	}
	
	/// <summary>
	/// Called on wake, on each Init and at game end, so no score burst stays visible.
	/// </summary>
	void DisableScoreParticles()
	{
		if( _ScoreParticles.Length == 0 )
			return;
		
		foreach( GameObject particle in _ScoreParticles)
		{
			GameUtilities.SetParticleEmit( particle, false );
		}
	}
	
	public GameObject[] pBalls { get { return _Balls; } }
}
