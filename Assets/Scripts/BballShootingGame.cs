/*
 * Runs one player's basketball shooting drill as a state machine that moves from countdown to
 * picking up a ball, jumping, shooting, scoring and celebrating until the game timer ends. Input
 * events (jump, then shoot while airborne) are accepted only in matching states, and Update drives
 * per-state work through UpdateGamePlay, which also moves the avatar with a CharacterController
 * and its own vertical velocity. A pool of ball objects is used in turn. Each throw is scored
 * once, by whichever of UpdateScore(true) or the ball's first court bounce arrives first, and the
 * thrower moves to the next location after a set number of shots.
 */
using UnityEngine; 
using System.Collections;

/// <summary>
/// Game Instance class for Basket Ball controls.
/// Inherited from GameInstance
/// 
/// Control Map:
/// 	1. Jump
///     2. Shoot (while jumping)
/// 
/// Features/Game State:
/// 	1. Score updated for every shot to the basket. The throwing position changes after a set number of shots.
///     2. Fail/Celeb animation triggered based on result of shot 
/// 
/// </summary>
public class BballShootingGame : GameInstance {
	public const int EVENT_ID_ACTION = 1;
	public const int EVENT_ID_RESTART = -1;
		
	public bool 		_RotateLocation	= false;
	/// <summary>
	/// Heights returned by GetDistanceFromGround at the moment of the throw; ThrowBall compares
	/// them in rising order, so they should stay ascending (good &lt; better &lt; perfect).
	/// </summary>
	public float 		_ThrowGoodHT	= 0.2f;
	public float 		_ThrowBetterHT	= 1.5f;
	public float 		_ThrowPerfectHT	= 1.8f;
	
	/// <summary>
	/// Aim-error sizes for each height band. The base value is used unless difficulty is MEDIUM
	/// (_DM) or HARD (_DH). A bad shot scales a random unit-sphere direction; good and better shots
	/// use these as a ± range on x and z only.
	/// </summary>
	public float 		_BadShotRandVal		= 1.2f;
	public float 		_BadShotRandVal_DM	= 1.5f;
	public float 		_BadShotRandVal_DH	= 2.5f;
	public float 		_GoodShotRandVal	= 0.3f;	
	public float 		_GoodShotRandVal_DM	= 0.6f;
	public float 		_GoodShotRandVal_DH	= 0.9f;
	public float 		_BetterShotRandVal	= 0.15f;	
	public float 		_BetterShotRandVal_DM	= 0.35f;
	public float 		_BetterShotRandVal_DH	= 0.6f;

	/// <summary>
	/// _BallSpeed goes to GameUtilities.PredictVelocity. _CamYOffset is how far above the avatar's
	/// feet the camera aims. _BallOffset pushes the held ball forward from the hands. _RackOffset
	/// sets the rack's distance to the avatar's right. _JumpValue is both the initial jump speed
	/// and the downward raycast length.
	/// </summary>
	public float 		_BallSpeed			= 0.7f;
	public float 		_CamYOffset			= 2.0f;
	public float 		_BallOffset			= .4f;
	public float		_RackOffset			= 1.4f;
	public float 		_JumpValue			= 10.0f;
	public float 		_NextThrowDelay		= 0.3f;
	public float 		_CelebAnimTime		= 0.1f;
	public float 		_ParticleScoreTime	= 0.3f;
	public float		_RumbleDuration		= 0.2f;
	/// <summary>
	/// Number of completed shots before CheckAvatarPlacement moves the player to the next throw
	/// location.
	/// </summary>
	public int   		_ShotsCount			= 5;
	public int	 		_GameTime			= 90;
	/// <summary>
	/// Size of the ball pool built in PreInit; index 0 is _BasketBall itself and the rest are
	/// clones.
	/// </summary>
	public int	 		_MaxBasketBall		= 5;
	/// <summary>
	/// Streak length after which the next throw shows the power particle and a basket plays the
	/// power score effect.
	/// </summary>
	public int			_SuccessiveShotCnt	= 3;
	
	public GameObject	_TargetBasket		= null;
	public GameObject	_BasketBall			= null;	
	public GameObject	_BasketBallRack		= null;
	public GameObject	_BasketBallHoop		= null;
	public GameObject	_Court				= null;
	public GameObject	_ScoreParticle		= null;	
	public GameObject	_PowerParticle		= null;
	public GameObject   _PowerScoreParticle	= null;
	public GameObject[] _ThrowLocation		= null;
	public GameObject[] _Camera				= null;
	
	public string 		_GetBallAnim		= "BBallGetBall";
	public string 		_IdleHoldBall		= "BBallIdleHoldBall";
	public string 		_IdleNodBall		= "BBallIdleNoBall";
	public string 		_ShootJump			= "BBallShootJump";
	public string 		_ShootFall			= "BBallShootFall";
	public string 		_ShootLand			= "BBallShootLand";
	public string 		_ShootTop			= "BBallShootTop";
	public string 		_ShootFallTop		= "BBallShootFallTop";
	public string 		_ShootLandTop		= "BBallShootLandTop";
	public string 		_BasketStillAnim	= "Still";
	public string 		_BasketScoreAnim	= "Score";
	public string 		_BasketRimAnim		= "Rim";
	/// <summary>
	/// Name of the last animation sent through PlayAnimation; several checks compare against it
	/// instead of querying the animation component.
	/// </summary>
	private string	  	mCurAnim			= "";
	
	public string[]			_CelebAnim		= null;
	public string[]			_FailAnim		= null;
	public AudioClip 		_SndGameOver 	= null;
	public AudioClip		_SndGrabBall	= null;
	public AudioClip		_SndShootPoor   = null;
	public AudioClip[]		_SndShootGood   = null;
	public AudioClip		_SndShootFair   = null;
	public AudioClip		_SndPlayerScore1 = null;
	public AudioClip		_SndPlayerScore2 = null;
	public AudioClip[]		_SndRimBounce	= null;
	public AudioClip		_SndFloorBounce = null;
	public AudioClip		_SndBoardBounce = null;
	public AudioClip		_SndWiiMiss		= null;
	public AudioClip		_SndWiiScore	= null;
	
	[System.Serializable]
	public sealed class FeedBackBrookSounds
	{
		public AudioClip	_SndHelp		= null;		
	}
	public FeedBackBrookSounds	_BrookDlgSnd = null;
	
	/// <summary>
	/// Channel of the most recent sound effect, so OnGroundHit can skip the floor bounce sound
	/// while another effect is still playing.
	/// </summary>
	private SnIChannel			mChannel			= null;
	
	private Vector3				mTargetOffset		= Vector3.zero;
	/// <summary>
	/// Avatar's own vertical motion. A y of exactly zero is the "on the ground" signal read by
	/// SetThrowParam, the THROW scoring call and the JUMP and NEXTTHROW states.
	/// </summary>
	private Vector3				mVelocity			= Vector3.zero;
	
	/// <summary>
	/// Used two ways: it holds Time.time when a jump starts, and in CELEB it counts elapsed seconds
	/// from zero.
	/// </summary>
	private float				mAccumTime			= 0.0f;
	private int					mShotCount			= 0;
	private	int					mSuccessiveShot		= 0;
	/// <summary>
	/// mLocIdx is the next throw location to use and wraps to 0. mBallIdx is the next pool slot to
	/// take in GETBALL and also wraps.
	/// </summary>
	private int 				mLocIdx				= 0;
	private int					mBallIdx			= 0;
	
	/// <summary>
	/// Set once a throw has been scored. It blocks a second score for the same throw and is cleared
	/// by ResetNextThrow.
	/// </summary>
	private bool				mScoreUpdated		= false;
	private AvAvatar			mAvatar				= null;
	private CharacterController mController			= null;
	
	private GameObject			mAvatarRH			= null; 
	private GameObject			mAvatarLH			= null;
	private GameObject			mActiveCam			= null;
	private GameObject			mLocation			= null;
	private GameObject			mActiveBall			= null;
	private GameObject			mLastPowerParticle	= null;
	private GameObject[]		mBasketBalls		= null;
	
	private Animation			mBBHoopAnim			= null;			
	private GameState			mCurrentGameState	= GameState.INIT;
	
	private string				mInputJumpButton	= null;
	private string				mInputThrowButton	= null;
		
	/// <summary>
	/// Highest raycast distance seen during a jump; only tracked in the editor.
	/// </summary>
	private float				mHighestDistFromGround	= 0.0f;
		
	
	//---------------------------------Unity Game Callback-------------------------------

	public override string[] 	pEventNames
	{
		// Builds the names from the Action enum up to the END sentinel, so this currently yields
		// "JUMP" and "SHOOT"; any action added before END is picked up automatically.
		get
		{
			int			nAction 	= (int)Action.END;
			string[]	actionArr 	= new string[nAction];
			
			for (int i=0; i<nAction; ++i)
				actionArr[i]	= ((Action)i).ToString();

			return actionArr;
		}
	}
		
	void Awake()
	{
		// Bit mask of the input styles this game accepts.
		mInputStylesSupported = (int)InputStyle.REMOTE | (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
	}

	public override void Start()
	{
		base.Start();
		
		mAccumTime  = 0.0f;
		mTargetOffset = Vector3.zero;
		mVelocity	  = Vector3.zero;
		
		// INIT has no case in ChangeState, so this only records the state; Update does nothing
		// until Init moves on to COUNTDOWN.
		ChangeState(GameState.INIT);
	}

	public override void PreInit()
	{
		GameObject	playerGO		= null;		
		
		// Expects the avatar prefab as a direct child of this object; the hand lookups below use
		// fixed joint paths inside the avatar rig.
		playerGO	= gameObject.transform.FindChild("PfAvatarBBallShoot").gameObject;
		UtDebug.Assert(playerGO != null, " Avatar data not found");
		
		if (PlayerManager.pInstance != null)
		{
			// The controller number indexes the player list, so player data must exist for this
			// controller.
			PlayerData	curUser		= PlayerManager.pInstance.pPlayers[(int)mControllerNum];
			curUser.InitAvatar(playerGO);
		}
		
		mController			= playerGO.GetComponent(typeof(CharacterController)) as CharacterController;
		mAvatar				= playerGO.GetComponent("AvAvatar") as AvAvatar;
		mAvatarRH			= mAvatar.gameObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J").gameObject;
		mAvatarLH			= mAvatar.gameObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J").gameObject;
		UtDebug.Assert(mAvatarRH != null && mAvatarLH != null, " Hand obj not found for player " + mControllerNum);
		
		//Play Idle anim
		PlayAnimation(_IdleNodBall, WrapMode.Loop);
		
		mActiveCam			= _Camera[0];

		//Disable particle
		_ScoreParticle.SetActiveRecursively(true);
		// The particle objects are switched on but their emission is turned off, so the later
		// SetParticleEmit calls only start and stop emission.
		_PowerScoreParticle.SetActiveRecursively(true);
		GameUtilities.SetParticleEmit(_ScoreParticle, false);
		GameUtilities.SetParticleEmit(_PowerParticle, false);
		GameUtilities.SetParticleEmit(_PowerScoreParticle, false);
		
		//Hide the basketballs
		Bball	basketBall	= _BasketBall.GetComponent(typeof(Bball)) as Bball;
		// Each ball is told which game instance owns it, so ball collisions can be reported back
		// to this instance.
		basketBall.pGameInstance 	= this.gameObject;
		basketBall._CollInfo		= true;
		_BasketBall.SetActive(false);
		
		mBasketBalls		= new GameObject[_MaxBasketBall];
		mBasketBalls[0]	= _BasketBall;
		
		// Ball shadow
		GameObject ballShadow		= null;
		GameObject shadowParent		= null;
		// A ball shadow is optional. If one exists, each cloned ball gets its own copy below, and
		// a BlobToObject component makes that copy follow its ball.
		if (gameObject.transform.Find("Shadows/BallShadow") != null)
		{
			shadowParent	= gameObject.transform.Find("Shadows").gameObject;
			ballShadow		= gameObject.transform.Find("Shadows/BallShadow").gameObject;
		}
		
		//Initialized balls with inactive state
		for (int i =1 ; i < _MaxBasketBall; i++)
		{
			// Clones copy the template's Bball settings, but the owner and flag are assigned again
			// on each clone and the clone is hidden until GETBALL activates it.
			mBasketBalls[i]				 = Instantiate(_BasketBall, _BasketBall.transform.position, Quaternion.identity) as GameObject;
			mBasketBalls[i].name		 = _BasketBall.name + i;
			mBasketBalls[i].transform.parent	 = gameObject.transform;
			
			basketBall 					 = mBasketBalls[i].GetComponent(typeof(Bball)) as Bball;
			basketBall.pGameInstance	 = this.gameObject;
			basketBall._CollInfo	     = true;
			mBasketBalls[i].SetActive(false);

			// Assign shadow object
			if (ballShadow != null)
			{
				GameObject ballShadowClone = Instantiate(ballShadow, ballShadow.transform.position, ballShadow.transform.rotation) as GameObject;
				ballShadowClone.transform.parent = shadowParent.transform;
				BlobToObject	ballShadowComp	= ballShadowClone.GetComponent(typeof(BlobToObject)) as BlobToObject;
				ballShadowComp._ShadowObject	 = mBasketBalls[i];
			}
		}
		
		mActiveBall		 = mBasketBalls[0];
		
		// PlaceAvatar uses location and camera 0 and then advances mLocIdx to 1. All cameras are
		// switched off next; Init switches the active one back on.
		PlaceAvatar();
		
		// PlaceAvatar indexes _Camera with the location index, so there must be at least as many
		// cameras as throw locations.
		UtDebug.Assert(_Camera.Length == 5, " Game camera is not setup!! ");
		foreach(GameObject go in _Camera)
		{
			go.SetActiveRecursively(false);
		}
	}
	
	public override void Init()
	{
		//Common check
		UtDebug.Assert(mScoringInstance != null,  " Game score instance not found!!");
		UtDebug.Assert(_BasketBallRack != null,   " Baske ball rack not setup!!");
		UtDebug.Assert(_BasketBallHoop != null,   " basekt hoop not found!!");
		UtDebug.Assert(_ScoreParticle != null,    " Score particle not set!!");
		UtDebug.Assert(_PowerParticle != null, 	  " Power paticle not set!!");
		UtDebug.Assert(_PowerScoreParticle != null, " power score particle not set!!");

		mScoringInstance.ResetScore();
		
		// Keyboard and mouse button names are assigned only in the editor, and only there does
		// OnProcessDeviceInput read them.
		if (Application.isEditor != false)
		{
			if (mControllerNum == 0)
			{
				mInputJumpButton	= "Jump";
				mInputThrowButton	= "Throw0";
			}
			else
			{ 
				mInputJumpButton	= "Fire1";
				mInputThrowButton	= "Fire2";
			}
		}
	
		GameUtilities.SetParticleEmit(_ScoreParticle, false);
		GameUtilities.SetParticleEmit(_PowerParticle, false);
		GameUtilities.SetParticleEmit(_PowerScoreParticle, false);
		
		// Controller 1 runs the whole PreInit setup here, building its own avatar, ball pool and
		// camera state.
		if (mControllerNum == 1)
			PreInit();
		
		// Appends the controller number to the avatar's name, so two players' avatars have
		// different names.
		mAvatar.name		+= mControllerNum;
		string playerName	 = "Player: " + (mControllerNum + 1);
		
		if (PlayerManager.pInstance != null)
		{
			PlayerData	curUser		= PlayerManager.pInstance.pPlayers[(int)mControllerNum];
			playerName	 		= curUser.GetPlayerName();
		}
		
		SetPlayerName(playerName);
		mActiveCam.SetActiveRecursively(true);
		
		UtDebug.Assert(_TargetBasket != null, "BaksetMarker Not setup");
		BasketMarker	basketMarker	= _TargetBasket.GetComponent(typeof(BasketMarker)) as BasketMarker;
		basketMarker.pReceiverObj		= this;
		
		mBBHoopAnim			= _BasketBallHoop.GetComponentInChildren(typeof(Animation)) as Animation;
		
		// In split screen each camera gets half the screen: controller 0 gets the left half
		// (vertical split) or the top half (horizontal split). Controller 1's cameras clear only
		// depth so they do not wipe out the other player's view.
		if (GameManager.pGameMode == GameManager.GameMode.MultiplayerSplitScreen)
		{
			for(int i = 0; i < _Camera.Length; i++)
			{
				UnityEngine.Camera cam = _Camera[i].transform.camera;
				if (mControllerNum == 0)
				{
					cam.rect = (_MultiplayerMode == MultiplayerMode.SplitScreenVertical) ? new Rect(0.0f, 0f, 0.5f, 1f) : new Rect(0.0f, 0.5f, 1f, 0.5f);
				}
				else
				{
					cam.rect = (_MultiplayerMode == MultiplayerMode.SplitScreenVertical) ? new Rect(0.5f, 0f,1f, 1f) : new Rect(0.0f, 0f, 1f, 0.5f);
					cam.clearFlags = CameraClearFlags.Depth;
				}
			}
		}

		// Turns every camera off and then turns the active one back on, so only one camera per
		// player renders.
		foreach(GameObject go in _Camera)
		{
			go.SetActiveRecursively(false);
		}
		mActiveCam.SetActiveRecursively(true);
		

		//Start the game
		ChangeState(GameState.COUNTDOWN);
	}
		
	/// <summary>
	/// The first ball pickup and the game timer both start here, after the countdown.
	/// </summary>
	public override void OnCountdownEnded()
	{
		ChangeState(GameState.GETBALL);
		mAvatar.pState		= AvAvatarState.IDLE;  
		mAvatar.pSubState	= AvAvatarSubState.STANDING;
		StartTimer(_GameTime);
	}

	/// <summary>
	/// Events are accepted only in matching states: JUMP only from IDLE and SHOOT only while in
	/// JUMP. Calories are counted only for accepted actions, so extra button presses are ignored.
	/// </summary>
	public override void OnInputEvent(InputEvent inEvent)
	{
		switch(inEvent.pEventID)
		{
			case EVENT_ID_ACTION :
			{
				BballShootingEvent	shotEvent	= inEvent as BballShootingEvent;
				if (shotEvent != null)
				{
					if (shotEvent.pAction == Action.JUMP)
					{
						if (mCurrentGameState == GameState.IDLE)
						{
							// Update calories
							mGameCalories.UpdateCalorieCounter((int) shotEvent.pAction);
							ChangeState(GameState.JUMP);
						}
					}
					else if (shotEvent.pAction == Action.SHOOT)
					{
						if (mCurrentGameState == GameState.JUMP)
						{
							// Update calories
							mGameCalories.UpdateCalorieCounter((int) shotEvent.pAction);
							ChangeState(GameState.THROW);
						}
					}
				}
				break;
			}
			
			case EVENT_ID_RESTART :
			{
				RestartGame();
				break;
			}
				
		}
	}
	
	public override void OnProcessDeviceInput()
	{
		if (mCurrentGameState == GameState.ENDED)
			return;
		
		// Editor-only keyboard path. It sends the same events a device would, so they go through
		// the same state checks in OnInputEvent.
		if (Application.isEditor)
		{
			if (mCurrentGameState == GameState.IDLE && 
				Input.GetButtonUp(mInputJumpButton))
				SendInputEvent(new BballShootingEvent(Action.JUMP));
			else if (mCurrentGameState == GameState.JUMP && 
				Input.GetButtonUp(mInputThrowButton))
				SendInputEvent(new BballShootingEvent(Action.SHOOT));
			
			// N jumps straight to the next throw location; the wrap is checked before PlaceAvatar
			// reads the index.
			if (Input.GetKeyUp(KeyCode.N))
			{
				if (mLocIdx >= _ThrowLocation.Length)
					mLocIdx	= 0;
				PlaceAvatar();
			}
		}
	}
	
	/// <summary>
	/// Entering COUNTDOWN first moves the active ball out of view and starts the countdown;
	/// ResetGame then clears score, location and streak.
	/// </summary>
	public override void OnRestartGame()
	{
		ChangeState(GameState.COUNTDOWN);
		ResetGame();
	}
	
	public override void OnTimerEnded()
	{
		// ENDED stops Update from running gameplay, and the ball is hidden so no further collision
		// can score.
		ChangeState(GameState.ENDED);
		ShowResults(mScoringInstance.pScore,mGameCalories.pDrillCalories, _GameTime);
		mActiveBall.SetActive(false);
		PlayAnimation(_IdleNodBall, WrapMode.Loop);
		
		//reset power particle
		if (mLastPowerParticle != null)
			GameUtilities.SetParticleEmit(mLastPowerParticle, false);
		
		GameUtilities.SetParticleEmit(_PowerScoreParticle, false);
		GameUtilities.SetParticleEmit(_ScoreParticle, false);
	}
	
	//--------------------------- Game specific function -------------------------------
	
	private void PlaceAvatar()
	{
		// Uses the current mLocIdx for both the throw location and the camera, then advances it.
		// Example: with 3 locations, successive calls use 0, 1, 2, 0.
		Vector3 avaLoc	= _ThrowLocation[mLocIdx].transform.position;
		
		//Activate player cam and set camera position
		mActiveCam.SetActiveRecursively(false);
		mActiveCam				= _Camera[mLocIdx];
		mActiveCam.SetActiveRecursively(true);
				
		UtDebug.Assert(_Court != null, "Bakset ball court not setup!!");

		Vector3 courtPos = _Court.transform.position;
		// The avatar is set just above the court surface, and its look target uses the avatar's
		// own height, so it turns only around the vertical axis to face the basket.
		avaLoc.y		 = courtPos.y + 0.1f;
		Vector3 lookTarget = _TargetBasket.transform.position;
		Vector3 targetLoc  = new Vector3(lookTarget.x, avaLoc.y, _TargetBasket.transform.position.z);
		
		mAvatar.transform.position	= avaLoc;
		mAvatar.transform.LookAt(targetLoc);
		
		if (mLocation != null && _RotateLocation == true)
		{
			mLocation.transform.forward	= -mActiveCam.transform.forward;
			mLocation.BroadcastMessage("ResetSpline", null, SendMessageOptions.DontRequireReceiver);
		}
		
		UpdateBallPos();
		
		++mLocIdx;
		if (mLocIdx >= _ThrowLocation.Length)
			mLocIdx	= 0;
		
		// The rack sits _RackOffset to the avatar's right. It first looks at the basket and is
		// then turned 180 degrees, so it ends up facing away from the basket.
		_BasketBallRack.transform.position			 = mAvatar.transform.position + (mAvatar.transform.right * _RackOffset);
		_BasketBallRack.transform.LookAt(targetLoc);
		_BasketBallRack.transform.Rotate(0, 180, 0);
	}

	private void UpdateBallPos()
	{
		UtDebug.Assert(mAvatarRH != null && mAvatarLH != null, " Avatar hand object are not set!");
		
		// The held ball is placed midway between the two wrists, pushed forward along the avatar's
		// facing by _BallOffset.
		Vector3 lhBallPos		= mAvatarLH.transform.position + (mAvatar.transform.forward * _BallOffset);
		Vector3 rhBallPos		= mAvatarRH.transform.position + (mAvatar.transform.forward * _BallOffset);
		
		mActiveBall.transform.position	= (lhBallPos + rhBallPos) * 0.5f;
	}
	
	private void ThrowBall()
	{
		UtDebug.Assert(mActiveBall != null , "Bakset Ball instance missing");
		
		Vector3 targetpos	= _TargetBasket.transform.position;
		Vector3 startPos	= mActiveBall.rigidbody.transform.position;
		float	offset		= 0.0f;
		
		float	duration	= 0.0f;
		float	jumpValue	= _JumpValue;
		
		// Measures from one unit above the avatar's position. GetDistanceFromGround returns 0 when
		// the ray misses the court, which falls into the bad band.
		Vector3 avatarPos	= mAvatar.transform.position + (Vector3.up * 1.0f);
		float  dist			= GetDistanceFromGround(avatarPos, jumpValue);
		
		duration = Time.time - mAccumTime;
		
		// Picks the aim error from the jump height. Example on MEDIUM: a distance of 1.6 is not
		// below 0.2 or 1.5 but is below 1.8, so x and z each move by up to ±0.35. A distance of
		// 1.8 or more adds no error.
		if (dist < _ThrowGoodHT)
		{
			offset	= _BadShotRandVal;
			if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
				offset = _BadShotRandVal_DM;
			else
			if (GameManager.mDifficulty == GameManager.Difficulty.HARD)
				offset = _BadShotRandVal_DH;
			
			// Only the bad band can push the target up or down, because it uses a full 3D random
			// direction.
			mTargetOffset = Random.onUnitSphere * offset;
			PlaySFXSound(_SndShootPoor);
		}
		else
		if (dist < _ThrowBetterHT)
		{
			offset	= _GoodShotRandVal;
			if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
				offset =  _GoodShotRandVal_DM;
			else
			if (GameManager.mDifficulty == GameManager.Difficulty.HARD)
				offset =  _GoodShotRandVal_DH;
			
			mTargetOffset.x = Random.Range(-offset, offset);
			mTargetOffset.z = Random.Range(-offset, offset);
			PlaySFXSound(_SndShootPoor);
		}
		else
		if (dist < _ThrowPerfectHT)
		{
			offset	= _BetterShotRandVal;
			if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
				offset =  _BetterShotRandVal_DM;
			else
			if (GameManager.mDifficulty == GameManager.Difficulty.HARD)
				offset =  _BetterShotRandVal_DH;
			
			mTargetOffset.x  = Random.Range(-offset, offset);
			mTargetOffset.z  = Random.Range(-offset, offset);
			PlaySFXSound(_SndShootFair);
		}
		else
		{
			// The integer Random.Range excludes 3, so one of the first three clips is chosen;
			// _SndShootGood needs at least three entries.
			int		soundIndex	=	Random.Range(0, 3);
			PlaySFXSound(_SndShootGood[soundIndex]);
		}

		targetpos 				+= mTargetOffset;
		// Cleared after use, so the next throw starts from no offset (the perfect band never
		// writes it).
		mTargetOffset			 = Vector3.zero;
		// The ball is kinematic while held; switching physics on before setting the velocity lets
		// it fly under gravity.
		mActiveBall.rigidbody.useGravity = true;
		mActiveBall.rigidbody.isKinematic= false;
		mActiveBall.rigidbody.maxAngularVelocity = 7.0f;
		mActiveBall.rigidbody.velocity = GameUtilities.PredictVelocity(targetpos, startPos, _BallSpeed);
		
		ChangeState(GameState.NEXTTHROW);
	}
	
	private void CheckAvatarPlacement()
	{
		// Pre-increment: with _ShotsCount 5, shots 1 to 4 only count up, and the fifth resets the
		// count and moves the player.
		if (++mShotCount >= _ShotsCount)
		{
			mShotCount	= 0;
			PlaceAvatar();
		}
	}
	
	private void SetJumpParam()
	{
		mAccumTime			 = Time.time;
		// Upward start speed for the CharacterController movement in UpdatePlayerPos; gravity then
		// slows it each frame.
		mVelocity			 = Vector3.up * _JumpValue;
		PlayAnimation(_ShootJump, WrapMode.ClampForever);
		
		if (Application.isEditor)
			mHighestDistFromGround = 0.0f;
	}

	private void SetThrowParam()
	{
		// Zero vertical velocity means the avatar has already landed, so no throw happens and the
		// game goes back to IDLE. Because ChangeState sets the state to IDLE, the THROW case in
		// UpdateGamePlay never runs ThrowBall.
		if (mVelocity.y != 0.0f)
			PlayAnimation(_ShootTop, WrapMode.ClampForever);
		else
			ChangeState(GameState.IDLE);
	}
	
	private void OnGroundHit(bool inOnlySound)
	{
		// No score or bounce sound once a throw has been resolved into a celebration or the game
		// is over.
		if (mCurrentGameState == GameState.CELEB || mCurrentGameState == GameState.ENDED)
			return;
		if (mChannel.pIsPlaying == false)
			PlaySFXSound(_SndFloorBounce);

		// Later bounces of the same ball only make sound. The first court contact scores a miss
		// unless the throw was already scored.
		if (inOnlySound)
		return;
		
		if (mScoreUpdated == false)
			UpdateScore(false);
	}
	
	private void OnObjectHit(GameObject[] inCollInfo)
	{
		// Expects the ball at index 0 and the object it hit at index 1; the hit object is
		// identified by its name.
		string	objName		= inCollInfo[1].name;
		
		if (objName == "PfBasketBallHoop")
		{
			PlaySFXSound(_SndBoardBounce);
		}
		else
		if (objName == "BasketBallHoop")
		{
			int     soundIndex  = Random.Range(0, _SndRimBounce.Length);
			PlayBBHoopAnimation(ref _BasketRimAnim, 0.2f);
			PlaySFXSound(_SndRimBounce[soundIndex]);
		}
		else 
		if (objName == _Court.name)
		{
			Bball	basketBall	= inCollInfo[0].GetComponent(typeof(Bball)) as Bball;
			// Passes the flag before setting it, so the first court contact is the one that can
			// score a miss and every later contact is only a sound.
			OnGroundHit(basketBall.pProcessed);
			
			// Wait till all collision processed
			basketBall.pProcessed = true;
		}
	}
	
	private float GetDistanceFromGround(Vector3 inPos, float inDistance)
	{
		float		dist		= 0.0f;
		RaycastHit	hitInfo ;
		
		Ray ray = new Ray();
		ray.origin		= inPos;
		ray.direction	= new Vector3(0.0f, -1.0f, 0.0f);
		
		// Casts straight down at most inDistance. The distance is kept only when the hit
		// collider's object has the court's name, so a hit on anything else reads as 0.
		if (Physics.Raycast(ray, out hitInfo, inDistance))
		{
			if (hitInfo.rigidbody != null || hitInfo.collider != null)
				if (hitInfo.collider.gameObject.name == _Court.name)
					dist	= hitInfo.distance;
		}
		return dist;
	}
	
	/// <summary>
	/// Public so other objects can report a basket. Only the first call per throw counts, whether
	/// it reports a make or a miss.
	/// </summary>
	public void UpdateScore(bool inSuccess)
	{
		if (mScoreUpdated == true || mCurrentGameState == GameState.ENDED)
			return ;

		// Reset power particle after score
		if (mLastPowerParticle != null)
			GameUtilities.SetParticleEmit(mLastPowerParticle, false, true);
			
		// PlayCelebAnim sets the CELEB state directly; the secondary action is then recorded with
		// the shot result.
		PlayCelebAnim(inSuccess);
		mScoreUpdated = true;
		
		mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._SecondaryAction, inSuccess);
	}
	
	private void UpdatePlayerPos()
	{
		// The avatar moves only from the jump through the throw and landing (JUMP, THROW,
		// NEXTTHROW); in these other states it stays where it is.
		if (mCurrentGameState == GameState.CELEB || mCurrentGameState == GameState.GETBALL || 
			mCurrentGameState == GameState.COUNTDOWN || mCurrentGameState == GameState.IDLE)
			return;
		
		CollisionFlags flags = mController.Move(mVelocity * Time.deltaTime);
		// On ground contact the vertical speed becomes exactly zero and gravity is not added that
		// frame; several states use that zero as the landing signal.
		if ((flags & CollisionFlags.Below) != 0)
		{
			mVelocity.y	= 0.0f;
			return ;
		}
		
		if (mVelocity.y < 0)
		{
			// Depends on the order of the GameState enum: states before THROW (the jump) use the
			// plain fall animation, and THROW and later use the shooting-top version.
			if ((int)mCurrentGameState < (int)GameState.THROW)
				PlayAnimation(_ShootFall, WrapMode.ClampForever);	
			else
				PlayAnimation(_ShootFallTop, WrapMode.ClampForever);	
		}
					
		mVelocity += Physics.gravity * Time.deltaTime;
	}
	
	/// <summary>
	/// Returns true only when an idle animation is already current. Otherwise it starts or moves
	/// along the landing animations, so callers keep calling it over several frames.
	/// </summary>
	private bool TransitionToIdle()
	{
		if (mCurAnim == _IdleNodBall || mCurAnim == _IdleHoldBall)
		   return true;
		
		if (mCurrentGameState == GameState.NEXTTHROW)
		{
			if (mCurAnim != _ShootLandTop)
			{
				// Both are issued back to back, so _ShootLandTop ends up as mCurAnim;
				// OnAnimationEvent later switches to the empty-handed idle when that animation
				// signals.
				PlayAnimation(_IdleHoldBall, WrapMode.ClampForever);
				PlayAnimation(_ShootLandTop, WrapMode.ClampForever);
			}
		}
		else 
		if (mAvatar.pAnimation.IsPlaying(_ShootLand) == false)
			PlayAnimation(_ShootLand, WrapMode.ClampForever);
		else
		if (mCurAnim == _ShootLand && IsCurrentAnimationEnded())
				PlayAnimation(_IdleHoldBall, WrapMode.Loop);
		return false;
	}
	
	private void UpdateGamePlay()
	{
		UpdatePlayerPos();
		
		switch(mCurrentGameState)
		{
		case GameState.NEXTTHROW:
			// Waits for the avatar to land before starting the landing animations after a throw.
			if (mVelocity.y == 0.0f)
				TransitionToIdle();
			break;
		case GameState.COUNTDOWN:
		break;
			
		case GameState.GETBALL:
			// The ball is shown and attached once the pickup animation is halfway through. The
			// activeSelf check makes the grab sound play only once.
			if (mAvatar.pAnimation[mCurAnim].normalizedTime > 0.5f)
			{
				UpdateBallPos();
				if(mActiveBall.activeSelf == false)
				{
					PlaySFXSound(_SndGrabBall);
					mActiveBall.SetActive(true);
				}
			}
			if (IsCurrentAnimationEnded())
				ChangeState(GameState.IDLE);
			break;
		
		case GameState.IDLE:
			 UpdateBallPos();
			break;
			
		case GameState.JUMP:
			// Landing without shooting records the jump as a failed primary action and goes back
			// to IDLE.
			if (mVelocity.y == 0.0f && TransitionToIdle() == true)
			{
				mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._PrimaryAction, false);
				ChangeState(GameState.IDLE);
			}
			UpdateBallPos();
			
			if (Application.isEditor)
			{
				float		jumpValue	= _JumpValue;
				Vector3		avatarPos	= mAvatar.transform.position + (Vector3.up * 1.0f);
				float		distance	= GetDistanceFromGround(avatarPos, jumpValue);
				if (mHighestDistFromGround < distance)
					mHighestDistFromGround = distance;
			}
			break;
			
		case GameState.THROW:
			// Runs for at most one frame, because ThrowBall always ends by moving to NEXTTHROW.
			ThrowBall();
			break;
			
		case GameState.CELEB:
			mAccumTime	+= Time.deltaTime;
			
			// Leaves the celebration when its animation ends or after _CelebAnimTime seconds,
			// whichever comes first. It then clears the scoring flag, may move the player, and
			// picks up the next ball.
			if (IsCurrentAnimationEnded() || mAccumTime >= _CelebAnimTime)
			{
				ResetNextThrow();
				
				CheckAvatarPlacement();
				
				ChangeState(GameState.GETBALL);
			}
			break;
		}
		
		// The active camera turns to follow the avatar every frame, aiming _CamYOffset above its
		// feet.
		mActiveCam.transform.LookAt(mAvatar.transform.position + (Vector3.up * _CamYOffset));			
	}
	
	void Update()
	{
		if (WiiManager.pIsGamePaused || mCurrentGameState == GameState.INIT || mCurrentGameState == GameState.ENDED)
			return;
		

		UpdateGamePlay();
	}

	private void PlayAnimation(string inAnimName, WrapMode inWrapMode)
	{
		// Asking for the animation that is already current does nothing, so looping animations are
		// not restarted every frame.
		if (mCurAnim == inAnimName)
			return;
		
		mCurAnim			 = inAnimName;
		mAvatar.PlayAnim(inAnimName, inWrapMode);
	}
	
	private void PlayBBHoopAnimation(ref string inAnimName, float inFadeLength)
	{
		if (mBBHoopAnim != null)
		{
			// Stops the clip first so the Play or CrossFade starts it from the beginning; a fade
			// length of zero switches immediately.
			mBBHoopAnim.Stop(inAnimName);
			if (inFadeLength == 0.0f)
				mBBHoopAnim.Play(inAnimName);
			else
				mBBHoopAnim.CrossFade(inAnimName, inFadeLength);
			
			mBBHoopAnim[inAnimName].wrapMode	= WrapMode.ClampForever;
		}
	}
	
	private void ResetGame()
	{
		// Location 0 is used by the PlaceAvatar call below, which leaves mLocIdx at 1.
		mLocIdx				 = 0;
		mSuccessiveShot	 	 = 0;
		
		mScoringInstance.ResetScore();
		mGameCalories.ResetCalories();
		mShotCount		 = 0;
		PlaceAvatar();

		// Reset power particle
		if (mLastPowerParticle != null)
			GameUtilities.SetParticleEmit(mLastPowerParticle, false);
		
		// Hide the balls
		foreach(GameObject basketBall in mBasketBalls)
		{
			basketBall.SetActive(false);
		}
		
		GameUtilities.SetParticleEmit(_PowerScoreParticle, false);
		GameUtilities.SetParticleEmit(_ScoreParticle, false);
		ResetNextThrow();
		PlayAnimation(_IdleNodBall, WrapMode.Loop);
	}
	
	private void ResetNextThrow()
	{
		mAccumTime		= 0.0f;
		mScoreUpdated	= false;

	}

	private void PlayCelebAnim(bool inSuccess)
	{
		// Restarts mAccumTime as the CELEB timer and enters CELEB without going through
		// ChangeState.
		mAccumTime 				= 0.0f;
		mCurrentGameState		= GameState.CELEB;
		
		if (inSuccess == true)
		{
			int soundIndex	= Random.Range(0, _CelebAnim.Length)	;
		
			if (mControllerNum == 0)
				PlaySFXSound(_SndPlayerScore1);
			else
				PlaySFXSound(_SndPlayerScore2);
			
			WiiManager.PlayWiiMote(_SndWiiScore, (int)mControllerNum);
		
			PlayAnimation(_CelebAnim[soundIndex], WrapMode.ClampForever);
			PlayBBHoopAnimation(ref _BasketScoreAnim, 0.0f);
			
			// The streak is checked before it is incremented. Starting from 0, the fourth basket
			// in a row is the first to show the power score effect and feedback.
			if (mSuccessiveShot >= _SuccessiveShotCnt)
			{
				PlayParticleEffect(_PowerScoreParticle, 0.9f);
				mGameManager.ShowFeedback(this);
			}
			else 
				PlayParticleEffect(_ScoreParticle, 0.9f);
				
			++mSuccessiveShot;
		}
		else
		{
			WiiManager.RumbleWiiMote((int)mControllerNum, _RumbleDuration);
			
			mSuccessiveShot			= 0;
			int soundIndex			= Random.Range(0, _FailAnim.Length)	;
			
			PlayAnimation(_FailAnim[soundIndex], WrapMode.ClampForever);
			
			if (GameManager.pIsSinglePlayer == true)
			{
				if (Random.Range(0,10) >= 8)
					SnChannel.Play(_BrookDlgSnd._SndHelp, "VO_Pool", false);
			}
		}
		
	}
	
	private void PlaySFXSound(AudioClip inClip)
	{
		// Keeps the returned channel so OnGroundHit can check whether the last effect is still
		// playing.
		this.mChannel		= SnChannel.Play(inClip, "SFX_Pool", 0, true);
	}

		
	private void PlayParticleEffect(GameObject emitterObj, float time)
	{
		GameUtilities.SetParticleEmit(emitterObj, true, true);
		// Emission starts now, and a coroutine turns it off after the given delay.
		StartCoroutine(StopParticleEffect(emitterObj, time));
	}

	IEnumerator StopParticleEffect(GameObject emitter, float time)
	{
		yield return new WaitForSeconds(time);
		GameUtilities.SetParticleEmit(emitter, false, true);
	}
	
	private void ChangeState(GameState inState)
	{
		mCurrentGameState	= inState;
		
		switch(inState)
		{
		case GameState.COUNTDOWN:
			// Moves the current ball far below the court so it is out of view during the
			// countdown.
			mActiveBall.transform.position		= Vector3.up * -10000.0f;
			PlayBBHoopAnimation(ref _BasketStillAnim, 0.0f);
			StartCountdown();
			break;
		
		case GameState.GETBALL:
			// Takes the next ball from the pool in turn. Example with 5 balls: slots 0 to 4 are
			// used, then 0 again, so a ball may be reused while an older one is still bouncing.
			if (mBallIdx >= _MaxBasketBall)
				mBallIdx	= 0;
			
			mActiveBall	= mBasketBalls[mBallIdx++];
			
			mActiveBall.rigidbody.useGravity = false;
			mActiveBall.rigidbody.isKinematic= true;
			mActiveBall.SetActive(false);
			Bball	bb		= mActiveBall.GetComponent(typeof(Bball)) as Bball;
			// Clears the flag so this ball's first court contact can score again.
			bb.pProcessed	= false;   
			PlayAnimation(_GetBallAnim, WrapMode.ClampForever);
			break;
		
		case GameState.IDLE:
			PlayAnimation(_IdleHoldBall, WrapMode.Loop);
			
			if (mLastPowerParticle != null)
				GameUtilities.SetParticleEmit(mLastPowerParticle, false, false);
			break;
			
		case GameState.JUMP:
			SetJumpParam();
			break;
		
		case GameState.THROW:
			// The jump counts as successful only if the shot is taken while the avatar still has
			// vertical velocity, meaning it is still in the air.
			mScoringInstance.ScoringUpdate(((BasketBallScoring)mScoringInstance)._PrimaryAction, mVelocity.y != 0.0f);
			SetThrowParam();
			
			// After three baskets in a row, the held ball's first child is used as a trail effect;
			// it is remembered so scoring, IDLE or the end of the game can stop it.
			if (mSuccessiveShot >= _SuccessiveShotCnt)
			{
				mLastPowerParticle	= mActiveBall.transform.GetChild(0).gameObject;
				GameUtilities.SetParticleEmit(mLastPowerParticle, true);
			}
			break;
			
		case GameState.ENDED:
			SnChannel.StopPool("Music_Pool");
			PlaySFXSound(_SndGameOver);
			break;
		}
	}
	

	
	private bool IsCurrentAnimationEnded()
	{
		UtDebug.Assert(mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + "is in different part try setting the AnimEvent!");
		// A normalizedTime above 1 means the current clip has played past its full length.
		return mAvatar.pAnimation[mCurAnim].normalizedTime > 1.0f;
	}
	
	void OnAnimationEvent(AvAvatarAnimEvent inEvent)
	{
		// Only reacts to the event of the landing-after-throw animation while that animation is
		// still current.
		if (mCurAnim == _ShootLandTop && inEvent._Animation == _ShootLandTop)
		{
			PlayAnimation(_IdleNodBall, WrapMode.Loop);
		}
	}
	
	//---------------------Events, objects structure declaration
	public class BballShootingEvent : InputEvent
	{
		/// <summary>
		/// The requested action; OnInputEvent checks it against the current state.
		/// </summary>
		private Action	mAction;
		
		internal BballShootingEvent(Action inAction)
		{
			mAction	= inAction;
		 }
		
		/// <summary>
		/// Events with id 1 carry a jump or shoot action; RestartEvent uses -1, which OnInputEvent
		/// maps to RestartGame.
		/// </summary>
		public override int		pEventID	{ get { return EVENT_ID_ACTION; } }
		public Action			pAction		{ get { return mAction;  } }
			
	}
	
	public class RestartEvent : InputEvent
	{
		public override int	pEventID	{	get { return EVENT_ID_RESTART; } }
	}
		
	public enum Action
	{
		JUMP,
		SHOOT,
		
		/// <summary>
		/// Sentinel used as the action count by pEventNames; it is not an action itself.
		/// </summary>
		END
	}
	
	/// <summary>
	/// The order matters: UpdatePlayerPos compares states numerically against THROW.
	/// </summary>
	public enum GameState
	{
		INIT,
		COUNTDOWN,
		GETBALL,
		IDLE,
		JUMP,
		THROW,
		NEXTTHROW,
		CELEB,
		ENDED
	}
}
