/*
 * Runs one player's bike race. While racing, each frame turns the horizontal axis and the w and s
 * keys into GameEvents or direct bike acceleration changes. The GameEvents come back through
 * OnInputEvent to set the lean direction, the bike's pAcceleration and the pedal animations.
 * Animation-end events then switch each finished pedal clip to the coast clip that matches the
 * lean, and a finished hit clip moves the game into a timed stumble. Init must run first, because
 * Update does nothing until it sets mIsInitialized.
 */
using UnityEngine;

/// <summary>
/// Bicycle race game.
/// </summary>
public class BicycleRaceGameTest : RaceSimulator
{
	const string ANIM_IDLE = "BikeIdle";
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
	const string ANIM_HIT = "TakeHit";
	const string ANIM_LAND = "BikeLand";
	const string ANIM_STUMBLE = "SkateStumble";
	
	/// <summary>
	/// LEFT, RIGHT and CENTER come from the sign of the horizontal axis and CYCLE from the w key;
	/// ProcessSwing has no branch for JUMP.
	/// </summary>
	public enum GameEventId
	{
		LEFT = 0,
		RIGHT,
		CENTER, 
		JUMP,
		CYCLE,
		COUNT,
	}
	
	public GameObject _Bike;
	public float _StumbleTime = 3;
	public float _Drag = 2;
	public float _StrafeSpeed = 2;
	public float _MaxLeanAngle = 17;
	public GameObject _SpeedTrailParticle = null;
	
	public bool _EnableCheat = false;
	
	bool mIsGameEnded = false;
	/// <summary>
	/// Picks which pedal clip the next CYCLE starts. It flips each time a pedal clip is started, so
	/// the feet alternate.
	/// </summary>
	bool mIsPadalLeft = true;
	/// <summary>
	/// 0 is centred, 1 is left and 2 is right. ProcessSwing sets it, and OnAnimEvent reads it to
	/// pick the coast clip.
	/// </summary>
	int mLeanDir = 0;
	float mStumbleTimer = 0;
	float mInitY = 0;
	float mAccel = 0;
	PhysBike mBike = null;
	
	public enum AnimEventID
	{
		ENDED = 0,
	};
	
	void Awake()
	{
		// The input styles are bit flags, combined into one int mask.
		mInputStylesSupported = (int)(InputStyle.NUNCHUK | InputStyle.NUNCHUK_WITH_BALANCE_BOARD);
	}
	
	public override void Init()
	{
		base.Init();
		// This path overrides SetupPlayer's default child name.
		SetupPlayer("PfPhysBike/PfAvatar");
	
		SetupAnimEvents();
		InitBike();
		
		InitiateCountdown();
		mIsInitialized = true;
	}
	
	protected override void SetupPlayer(string iPlayerName)
	{
		string playerName = "PfAvatar";
		if(!string.IsNullOrEmpty(iPlayerName))
			playerName = iPlayerName;
			
		GameObject player = null;
	    if (PlayerManager.pInstance != null)
		{		
        	PlayerData playerData =PlayerManager.pInstance.pPlayers[(int)mControllerNum];

			// The avatar is an existing child of this object, found by name rather than
			// instantiated.
			player = gameObject.transform.FindChild(playerName).gameObject;
			playerData.InitAvatar(player);
		
			SetPlayerName(playerData.GetPlayerName());	
			
		}
		else
		{
			player = gameObject.transform.FindChild(playerName).gameObject;			
			SetPlayerName("Random " + mControllerNum);

		}	
		
		UtDebug.Assert(player != null, "Player is not instantiated");
		// The controller number is appended so that each player's avatar gets its own name.
		player.name = "PfAvatar" + mControllerNum;
		player.transform.position = _PlayerMarker.position;
		player.transform.rotation = _PlayerMarker.rotation;
		mPlayer = (AvAvatar)player.GetComponent("AvAvatar");
		
		UtDebug.Assert(mPlayer != null, "AvAvatar script not attached to player");
		
		// The camera is looked up by an absolute scene path under this object's name, so renaming
		// either breaks the lookup.
		string camPath = "/" + gameObject.name + "/Camera";
		GameObject camera = GameObject.Find(camPath);		
		UtDebug.Assert(camera != null);
		
		CaAvatarCam avCam = (CaAvatarCam)camera.GetComponent("CaAvatarCam");
		if (avCam)
		{		
			mPlayer.pAvatarCam = camera;
			avCam._Avatar = player;
			avCam.Init();
			avCam._IgnoreCollision = true;
		}			
	}
	
	void SetupAnimEvents()
	{
		// The pedal and land clips are the ones OnAnimEvent switches away from when their ENDED
		// event arrives.
		RegisterAnimEvent(mPlayer, "Legs", ANIM_PEDAL_LEFT, 0, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_PEDAL_RIGHT, 0, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_LAND, 0, 0.9f);
	}
	
	void InitBike()
	{
		// This needs mPlayer, so it must run after SetupPlayer.
		UtDebug.Assert(_Bike != null, "Bike object not found");
		
		mBike = _Bike.GetComponent(typeof(PhysBike)) as PhysBike;
		mBike.Init();
		
		// Zeroing the local position puts the avatar on its parent's origin.
		mPlayer.transform.localPosition = Vector3.zero;
	}
	
	public override void OnInputEvent(InputEvent inEvent)
	{	
		
		// A GameEvent always reports id 1; -1 restarts the game, and any other id is ignored.
		switch(inEvent.pEventID)
		{
		case 1:
			GameEvent gameEvt = inEvent as GameEvent;
			
			if(gameEvt != null)
				ProcessReceivedGesture(gameEvt.pGameEventId);
			break;
		case -1:
			RestartGame();
			break;
		}
	}
	
	public override void OnProcessDeviceInput()
	{
		if(mIsGameEnded)
		{
			if(Input.GetButtonUp("WiiMappedA_TestOnly"))
			    SendInputEvent(new RestartEvent());
		}
		else if(mGameState == GameState.RACING) 
		{			   
		    // Controller 0 reads "Horizontal", controller 1 reads "Horizontal2", and so on.
		    string control = "Horizontal" + (mControllerNum == 0? "": (mControllerNum+1).ToString());		
			float axis = Input.GetAxis(control);			
			// Only an axis of exactly 0 sends CENTER, so every racing frame sends exactly one
			// steering event.
			if(axis < 0.0f)
 			{
 				SendInputEvent(new GameEvent(GameEventId.LEFT)); 
			}
			else if(axis > 0.0f) 
			{
				SendInputEvent(new GameEvent(GameEventId.RIGHT)); 
			}
			else 
			{
				SendInputEvent(new GameEvent(GameEventId.CENTER));
			}
			
			
			if(Input.GetKey("w"))
			{
				SendInputEvent(new GameEvent(GameEventId.CYCLE));
			}
			else if(Input.GetKey("s"))
			{
				// Holding s raises pAcceleration by the frame time up to 1; for example, 0.95 with
				// a 0.1 s frame gives 1. Holding neither key sets it to 0.
				if(mBike.pAcceleration<1)
				{
					mBike.pAcceleration = Mathf.Min(mBike.pAcceleration + Time.deltaTime , 1);
				}
			}
			else
			{
				mBike.pAcceleration = 0;
			}
		}
	}
	
	void Update()
	{
		if (!mIsInitialized)
			return;
		
		ProcessGameState();
	}
	
	void ProcessGameState()
	{
		if(mGameState == GameState.RACING || mGameState == GameState.HIT)
			UpdatePlayer();
		else if(mGameState == GameState.STUMBLE)
		{
			// Stumbling lasts until the accumulated frame time exceeds _StumbleTime; after that
			// the speed resets to _InitRacingSpeed.
			if(mStumbleTimer > _StumbleTime)
			{
				mSpeed = _InitRacingSpeed;
				mGameState = GameState.RACING;
				
				PlayAnimation(ANIM_IDLE, WrapMode.Loop);
			}
			else
			{
				mStumbleTimer += Time.deltaTime;
			}
		}
	}
	
	void ProcessReceivedGesture(GameEventId gameEvent)
	{
		ProcessSwing(gameEvent);
	}
	
	void UpdatePlayer()
	{
		UpdateAnimations();
	}
	
	void ProcessSwing(GameEventId gameEvent)
	{
		if(gameEvent == GameEventId.LEFT)
		{
			mLeanDir = 1;
		}
		else if(gameEvent == GameEventId.RIGHT)
		{
			mLeanDir = 2;
		}
		else if(gameEvent == GameEventId.CENTER)
		{
			mLeanDir = 0;
			// Coast-lean clips go back to straight coasting once the input is centred, while a
			// pedal clip in progress keeps playing.
			if(mCurrentAnim == ANIM_COAST_LEAN_L || mCurrentAnim == ANIM_COAST_LEAN_R)
				PlayGroupAnimation(ANIM_COAST, WrapMode.ClampForever);
		}
		else if(gameEvent == GameEventId.CYCLE)
		{
			// Each CYCLE lowers pAcceleration by the frame time, down to -1.
			if(mBike.pAcceleration > -1)
			{
				mBike.pAcceleration = Mathf.Max(mBike.pAcceleration - Time.deltaTime , -1);
			}
			
			// A new pedal stroke starts only when no pedal clip is playing, so holding w keeps
			// strokes in sequence instead of restarting them.
			if(mCurrentAnim != ANIM_PEDAL_LEFT && mCurrentAnim != ANIM_PEDAL_RIGHT)
			{
					PlayGroupAnimation(mIsPadalLeft? ANIM_PEDAL_LEFT: ANIM_PEDAL_RIGHT, WrapMode.ClampForever);
					mIsPadalLeft = !mIsPadalLeft;
			}
		}
	}
	
	void UpdateTrailParticle()
	{
		if(mSpeed/_MaxRacingSpeed > 0.8f)
			_SpeedTrailParticle.transform.position = mPlayer.transform.position;
		else
			_SpeedTrailParticle.transform.position = INVALID_POS;
	}
	
	void UpdateAnimations()
	{

		// The stop clip plays only when mSpeed is exactly zero.
		if(mSpeed == 0 && mCurrentAnim != ANIM_STOP)
			PlayAnimation(ANIM_STOP, WrapMode.ClampForever);
	}
	
	public override void StartPlay()
	{
		// Clears the per-race flags so that a restart begins unleaned, with the left pedal.
		mPlayer.pState = AvAvatarState.NONE;
		mPlayer.pState = AvAvatarState.PAUSED;
		mGameState = GameState.RACING;
		mIsGameEnded = false;
		mIsPadalLeft = true;
		mLeanDir = 0;
	}
	
	public override void InitiateCountdown() 
	{			
		base.InitiateCountdown();

		// The avatar's own input is off during the countdown, and it idles in the waiting state.
		mPlayer.pInputEnabled = false;
		PlayGroupAnimation(ANIM_IDLE, WrapMode.Loop);
		mPlayer.pState = AvAvatarState.WAITING;
		mPlayer.pSubState = AvAvatarSubState.NONE;
	}
	
	public override void EndGame()
	{
	}
	
	public override void OnTrackPieceAttached()
	{
		mPlayer.pState = AvAvatarState.PAUSED;
	}
	
	/// <summary>
	/// Handle event data from avatar                                     
	/// </summary>
	/// <param name='inEvent'>
	/// In event.
	/// </param>
	void OnAnimEvent(AvAvatarAnimEvent inEvent)
	{
		// On ENDED, a pedal clip hands over to the coast clip for the current lean, and a land
		// clip to straight coasting. A hit clip starts the stumble loop unless the game has ended.
		AnimEventID eventId = (AnimEventID)inEvent.mData._ID;
		string currAnim = inEvent._Animation;
		
		if(eventId == AnimEventID.ENDED)
		{
			if(currAnim == ANIM_PEDAL_LEFT || currAnim == ANIM_PEDAL_RIGHT)
			{
				if(mLeanDir == 0)
				{
					PlayGroupAnimation(ANIM_COAST, WrapMode.ClampForever);
				}
				else if(mLeanDir == 1)
				{
					PlayGroupAnimation(ANIM_COAST_LEAN_L, WrapMode.ClampForever);
				}
				else if(mLeanDir == 2)
				{
					PlayGroupAnimation(ANIM_COAST_LEAN_R, WrapMode.ClampForever);
				}
				
			}
			else if(currAnim == ANIM_LAND)
				PlayGroupAnimation(ANIM_COAST, WrapMode.ClampForever);
			else if(currAnim == ANIM_HIT && mGameState != GameState.ENDED)
			{
				mStumbleTimer = 0;
				mGameState = GameState.STUMBLE;
				
				PlayGroupAnimation(ANIM_STUMBLE, WrapMode.Loop);
			}
		}
	}
	
	void OnObstacleCollided(GameObject obstacle)
	{
		
	}
	
	void PlayGroupAnimation(string anim, WrapMode mode)
	{
		// The same clip plays on the bike and on the avatar so that both stay in step.
		PlayAnimation(_Bike, anim, mode);
		PlayAnimation(anim, mode);
	}
	
	void PlayAnimation(GameObject obj, string anim, WrapMode mode)
	{
		// A clip that is missing or already playing is skipped, so calls made every frame don't
		// restart it. The wrap mode is set on the whole Animation component.
		if(obj.animation[anim] != null && !obj.animation.IsPlaying(anim))
		{
			obj.animation.wrapMode = mode;
			obj.animation.Play(anim);
		}
	}
	
	/// <summary>
	/// Carries a GameEventId through SendInputEvent; its pEventID of 1 is the case OnInputEvent
	/// casts back.
	/// </summary>
	public class GameEvent : GameInstance.InputEvent
	{
		GameEventId mGameEventId = GameEventId.LEFT;
		
		internal GameEvent(GameEventId inEventId)
		{
			mGameEventId = inEventId;
		}
		
		public override int pEventID
		{
			get{return 1;}
		}
		
		public GameEventId pGameEventId
		{
			get{return mGameEventId;}
		}
	}
}
