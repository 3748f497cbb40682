/*
 * Runs a single-player dodge-ball round in which an NPC repeatedly kicks balls and other
 * throwables at the player's avatar, who dodges left, right or center. Init converts the
 * difficulty config into lists of 6-bit throw patterns and builds pools of balls and throwables,
 * then starts a countdown. In the DODGING state Update waits _ThrowTime, scores the previous
 * pattern, picks a level list from the UI timer and queues the next pattern's objects. The NPC
 * kick animation then drives the rest through anim events: PICKUP makes the objects follow the
 * NPC's hands, KICK launches them at the player, and ENDED re-arms the throw timer. Dodge input
 * moves the avatar's collider and animation, and collision callbacks apply hits, scoring and
 * object recycling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DodgeBallGame : GameInstance 
{
	/// <summary>
	/// Input event carrying one dodge direction; OnInputEvent routes it by pEventID to
	/// ProcessReceivedGesture.
	/// </summary>
	public class DodgeEvent : GameInstance.InputEvent {
		private DodgeDirection mDodgeDirection;
		
		internal DodgeEvent(DodgeDirection inDirection) {
			mDodgeDirection = inDirection;
		}
			
		public override int pEventID {
            get {
				return EVENT_ID_DODGE;
			}
		}

		public DodgeDirection pDodgeDirection {
            get {
				return mDodgeDirection;
			}
		}
	}

	/// <summary>
	/// The numeric values 0 to 2 matter: pEventNames indexes by them and ProcessReceivedGesture
	/// passes them as ints to the calorie counter. DIRECTION_COUNT is the count and, in Init, a "no
	/// direction yet" marker.
	/// </summary>
	public enum DodgeDirection {
		CENTER,
		LEFT,
		RIGHT,
		DIRECTION_COUNT
	}

	/// <summary>
	/// ANIM_WAIT holds the throw timer still while the player's hit or headbutt animation plays;
	/// ENDED stops ProcessGameState from doing anything.
	/// </summary>
	public enum GameState {
		COUNTDOWN,
		DODGING,
		ANIM_WAIT,
		ENDED
	}

    public class RestartEvent : GameInstance.InputEvent
    {
        public override int pEventID
        {
            get
            {
                return EVENT_ID_RESTART;
            }
        }

    }

	/// <summary>
	/// Event IDs matched in OnInputEvent; any other ID is ignored.
	/// </summary>
	public const int EVENT_ID_RESTART = -1;
    public const int EVENT_ID_DODGE = 1;
	
	/// <summary>
	/// Size of the ball pool that GetThrowableObject cycles through round-robin.
	/// </summary>
	public const int MAX_BALLS = 4;
	/// <summary>
	/// Three catch bits (bits 5 to 3, thrown as balls) and three hit bits (bits 2 to 0, thrown as
	/// other objects), packed by GetConfigByte.
	/// </summary>
	public const int MAX_CONFIG_BITS = 6;
    public const int FEEDBACK_TRIGGER = 3; //Amount of correct dodge needed before showing the feedback

	public const string ANIM_DODGE_CENTER 	= "DodgeCenter";
	public const string ANIM_DODGE_LEFT 	= "DodgeLeft";
	public const string ANIM_DODGE_RIGHT 	= "DodgeRight";
	public const string ANIM_HEADBUTT_CENTER 	= "DodgeHeadButtCenter";
	public const string ANIM_HEADBUTT_LEFT 		= "DodgeHeadButtLeft";
	public const string ANIM_HEADBUTT_RIGHT 	= "DodgeHeadButtRight";
	public const string ANIM_HIT_CENTER 		= "DodgeHitObjectCenter";
	public const string ANIM_HIT_LEFT 			= "DodgeHitObjectLeft";
	public const string ANIM_HIT_RIGHT 			= "DodgeHitObjectRight";
	public const string ANIM_NPC_IDLE 		= "Idle";
    public const string ANIM_NPC_WALK 		= "Walk";
    public const string ANIM_NPC_RUN 		= "Run";
    public const string ANIM_NPC_KICK 		= "DodgeThrow";

    private Vector3 INVALID_POS;

	public override string[] pEventNames
	{
		get
		{
			// Built from the enum, so index i is the name of DodgeDirection i: CENTER, LEFT,
			// RIGHT.
			string[] names = new string[(int)DodgeDirection.DIRECTION_COUNT];
			for(int i = 0; i < names.Length; ++i) {
				names[i] = ((DodgeDirection)i).ToString();
			}
			return names;
		}
	}

	private void Awake()
	{
		// Bit flags, so both remote styles are supported at once.
		mInputStylesSupported = (int)InputStyle.REMOTE | (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
	}

	public override void PreInit()
	{
		base.PreInit();
		UtDebug.Assert(_PlayerMarker != null, "Player not found");
		string avatarID = "PfAvatarDodgeBall";
        GameObject playerGameObj = base.gameObject.transform.FindChild(avatarID).gameObject;
        // Parks the avatar far out of view until Init places it on _PlayerMarker.
        playerGameObj.transform.position = new Vector3(-9999.0f, -9999.0f, -9999.0f);
        // Only resolves mPlayer here; positioning, renaming and the controller lookup wait for
        // Init.
        SetupPlayer(true);
        mNpc = (NpcKicker)_Npc.GetComponent(typeof(NpcKicker));
        mNpc.PlayAnimation(ANIM_NPC_IDLE, WrapMode.Loop);
	}
	
	public override void Init()
	{
		base.Init();
		SetupPlayer(false);
		SetupNpcs();
		SetupAnimEvents();
		SetupSceneObjects();
		SetupShadowObjects();
		SetupConfigurations();
		InitParticles();
		// ResetPlay needs mPlayer and mNpc, so it must follow SetupPlayer and SetupNpcs.
		ResetPlay();

        if (PlayerManager.pInstance != null)
        {
            PlayerData data = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            SetPlayerName(data.GetPlayerName());
        }
        else
        {
            SetPlayerName("Random " + mControllerNum);
        }

		InitiateCountdown();
        mIsInitialized = true;
		// Set to a value no gesture can have, so the first gesture, even CENTER, passes the change
		// check in ProcessReceivedGesture.
		mCurDodgeDir = DodgeDirection.DIRECTION_COUNT;
	}

	private void InitParticles()
	{
		UtDebug.Assert(_ImpactParticle != null, "Impact particle not found");
		_ImpactParticle.transform.position = INVALID_POS;
	}

	/// <summary>
	/// Each registration makes GameUtilities send an anim event back at the given normalized time;
	/// OnAnimEvent handles them. Player hit and headbutt clips report ENDED at 0.9 on the "Legs"
	/// part.
	/// </summary>
	private void SetupAnimEvents()
	{
		// Player 
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HEADBUTT_CENTER, AnimEventID.ENDED, 0.90f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HEADBUTT_LEFT, 	AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HEADBUTT_RIGHT, AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HIT_CENTER, 	AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HIT_LEFT, 		AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mPlayer, "Legs", ANIM_HIT_RIGHT, 	AnimEventID.ENDED, 0.9f);
		// NPC
		RegisterAnimEvent(mNpc, "", ANIM_NPC_KICK, AnimEventID.PICKUP, 0.2f);
		// The NPC kick clip reports PICKUP at 0.2, KICK at 0.6 and ENDED at 0.9; this order drives
		// hand-following, launching and the next throw.
		RegisterAnimEvent(mNpc, "", ANIM_NPC_KICK, AnimEventID.KICK, 0.6f);
		RegisterAnimEvent(mNpc, "", ANIM_NPC_KICK, AnimEventID.ENDED, 0.9f);
	}
	
	/// <summary>
	/// Looks the avatar up by the fixed child name "PfAvatarDodgeBall", so once Init renames it a
	/// later call would not find it. With PlayerManager present, the avatar is initialized from
	/// that player's data.
	/// </summary>
	private void SetupPlayer(bool ignoreNameChange)
	{
        Transform avatarTransform = null;
        string avatarId = "PfAvatarDodgeBall";
		if(PlayerManager.pInstance != null)
		{
			PlayerData data = PlayerManager.pInstance.pPlayers[(int)mControllerNum];			
            avatarTransform = base.gameObject.transform.FindChild(avatarId);
            UtDebug.Assert(avatarTransform != null, "Avatar " + avatarId + " not found !");
            data.InitAvatar(avatarTransform.gameObject);			
            mPlayer = data.mAvatar;
		}
		else
		{
            avatarTransform = base.gameObject.transform.FindChild(avatarId);
            mPlayer = (AvAvatar)avatarTransform.GetComponent("AvAvatar");
		}

        if (!ignoreNameChange)
        {
            avatarTransform.transform.position = _PlayerMarker.position;
            avatarTransform.transform.rotation = _PlayerMarker.rotation;
            // The new name still contains "Avatar", which OnThrowableHit checks to tell player
            // hits from terrain hits.
            avatarTransform.name = "PfAvatar" + mControllerNum;

            // Input stays off so the avatar is driven only by this game's animations and collider
            // changes.
            mPlayer.pInputEnabled = false;
            mPlayer.pState = AvAvatarState.PAUSED;
            mPlayer.pSubState = AvAvatarSubState.NONE;

            mPlayerController = (AvAvatarController)avatarTransform.GetComponent("AvAvatarController");
            UtDebug.Assert(mPlayerController != null, "AvAvatarController script not attached to player");
        }
	}

	private void SetupNpcs()
	{
		mNpc = (NpcKicker)_Npc.GetComponent(typeof(NpcKicker));
		UtDebug.Assert(mNpc != null, "Npc has missing AvAvatar script component");
		BlobToObject npcBlob = _NpcShadowObject.GetComponent(typeof(BlobToObject)) as BlobToObject;

		mNpc.Init(this);
		npcBlob._ShadowObject = mNpc.gameObject;

		// Wrist joints found by fixed hierarchy paths; if a joint is renamed, Find returns null
		// and .gameObject throws. UpdateThrowableSync holds objects at their midpoint.
		mNpcLHand = _Npc.transform.Find("MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_ForArm_J/L_Wrst_J").gameObject;
		mNpcRHand = _Npc.transform.Find("MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_ForArm_J/R_Wrst_J").gameObject;
	}

	private void SetupSceneObjects()
	{
		UtDebug.Assert(_Ball != null, "Ball not found");		
		mBalls = new Queue<GameObject>();
		// The first pool entry is _Ball itself; the other MAX_BALLS - 1 are clones, all parented
		// to this game and with physics off.
		for(int i = 0; i < MAX_BALLS; ++i)
		{
			GameObject clone = null;
			if(i == 0) {
				clone = _Ball;
			}
			else {
				clone = (GameObject)Instantiate(_Ball);
			}

			clone.transform.parent = base.gameObject.transform;
			ThrowableObject script = clone.GetComponent(typeof(ThrowableObject)) as ThrowableObject;
			script.pGameInstance = base.gameObject;
			EnablePhysics(clone, false);
			mBalls.Enqueue(clone);

			//Ignore all other throwable objects
			for(int j = 0; j < _ThrowableObjects.Length; ++j) {
				// Balls never collide with the non-ball throwables; this loop must run before
				// _ThrowableObjects is cleared below.
				Physics.IgnoreCollision(clone.collider, _ThrowableObjects[j].collider, true);
			}

			//Ignore other child balls
			foreach(GameObject ball in mBalls) {			
				// The clone was just enqueued last, so this visits only earlier balls and ignores
				// each pair once.
				if(ball == clone)break;
				Physics.IgnoreCollision(clone.collider, ball.collider, true);
			}
		}

		mThrowableList = new List<ThrowableObject>();
		mThrowableJunkList = new List<ThrowableObject>();
		
		for(int i = 0; i < _ThrowableObjects.Length; ++i) {
			ThrowableObject script = _ThrowableObjects[i].GetComponent(typeof(ThrowableObject)) as ThrowableObject;
			script.pGameInstance = base.gameObject;
			EnablePhysics(_ThrowableObjects[i], false);
			
			//Ignore child throwable objects
			for(int j = i + 1; j < _ThrowableObjects.Length; ++j) {
				// Starting j at i + 1 ignores each throwable pair exactly once.
				Physics.IgnoreCollision(_ThrowableObjects[i].collider, _ThrowableObjects[j].collider, true);
			}
			mThrowableList.Add(script);
		}
		// Cleared after use; from here on the throwables live only in mThrowableList and
		// mThrowableJunkList.
		_ThrowableObjects = null;
		mThrownObjects = new List<ThrowableObject>();
	}

	private void SetupConfigurations()
	{
		LevelConfig config = _DifficultyConfig.GetDifficulty();
		
		// If any level of the chosen difficulty has no patterns, the _Easy config is used instead.
		if(config._Level1.Length == 0 ||
		   config._Level2.Length == 0 ||
		   config._Level3.Length == 0)
		{
			Debug.LogError("REVERTING BACK TO DEFAULT MODE");
			Debug.LogError("DIFFICULTY MODE " + GameManager.mDifficulty + " NOT SETTED UP");
			config = _DifficultyConfig._Easy;
		}
		
		// Each inspector row becomes one packed byte; for example CatchCenter and HitLeft set give
		// 0b010100 (20).
		mLevel1 = new List<byte>();
		for(int i = 0; i < config._Level1.Length; ++i)
		{
			Byte bytecode = config._Level1[i];
			mLevel1.Add(GetConfigByte(BoolToByte(bytecode._CatchLeft),
								   BoolToByte(bytecode._CatchCenter),
								   BoolToByte(bytecode._CatchRight),
								   BoolToByte(bytecode._HitLeft),
								   BoolToByte(bytecode._HitCenter),
								   BoolToByte(bytecode._HitRight)));
		}
		
		
		mLevel2 = new List<byte>();
		for(int i = 0; i < config._Level2.Length; ++i)
		{
			Byte bytecode = config._Level2[i];
			mLevel2.Add(GetConfigByte(BoolToByte(bytecode._CatchLeft),
								   BoolToByte(bytecode._CatchCenter),
								   BoolToByte(bytecode._CatchRight),
								   BoolToByte(bytecode._HitLeft),
								   BoolToByte(bytecode._HitCenter),
								   BoolToByte(bytecode._HitRight)));
		}
		
		mLevel3 = new List<byte>();
		for(int i = 0; i < config._Level3.Length; ++i)
		{
			Byte bytecode = config._Level3[i];
			mLevel3.Add(GetConfigByte(BoolToByte(bytecode._CatchLeft),
								   BoolToByte(bytecode._CatchCenter),
								   BoolToByte(bytecode._CatchRight),
								   BoolToByte(bytecode._HitLeft),
								   BoolToByte(bytecode._HitCenter),
								   BoolToByte(bytecode._HitRight)));
		}
		
		// Indexes 0 to 2 match mLevel1 to mLevel3; ProcessGameState copies the matching one into
		// _ThrowTime on each throw.
		mLevelThrowTimes[0] = config._ThrowTimeLevel1;
		mLevelThrowTimes[1] = config._ThrowTimeLevel2;
		mLevelThrowTimes[2] = config._ThrowTimeLevel3;
		_ThrowTime = config._ThrowTimeLevel1;

		// Released after conversion; only the level lists and mLevelThrowTimes are used
		// afterwards.
		_DifficultyConfig = null;
	}
	
	private void SetupShadowObjects()
	{
		UtDebug.Assert(_ThrowableShadowObjects != null, "Shadow objects not assigned in editor");
		mThrownShadowObjects = new List<BlobToObject>();
		for(int i = 0; i < _ThrowableShadowObjects.Length; ++i) {
			mThrownShadowObjects.Add(_ThrowableShadowObjects[i].GetComponent(typeof(BlobToObject)) as BlobToObject);	
		}
		_ThrowableShadowObjects = null;
	}

	public override void OnInputEvent(InputEvent inEvent)
	{
		switch(inEvent.pEventID)
		{
		case EVENT_ID_DODGE:
			// Dodges outside DODGING, including during ANIM_WAIT while a hit animation plays, are
			// dropped.
			if(mGameState == GameState.DODGING) 
			{
				DodgeEvent dodgeEvent = inEvent as DodgeEvent;
				if(dodgeEvent != null) 
				{
					ProcessReceivedGesture(dodgeEvent.pDodgeDirection);
				}
			}
			break;
        case EVENT_ID_RESTART:
            RestartGame();
            break;
		}
	}

	public override void OnProcessDeviceInput()
	{
		WiiDevType devType = default(WiiDevType);
		WiiInput.Probe(0u, out devType);
		// After the game ends input is skipped, except during the countdown of a restart.
		if((mIsGameEnded && mGameState != GameState.COUNTDOWN)) {
			return;
		}
		if(mGameState == GameState.DODGING && devType == WiiDevType.NONE) 
		{
			// Axis name per controller: controller 0 reads "Horizontal", controller 1 reads
			// "Horizontal2".
			string horizontalAxisID = "Horizontal" + ((mControllerNum <= 0) ? "" : (mControllerNum + 1).ToString());
			float direction = Input.GetAxis(horizontalAxisID);
			// An event is sent every frame; ProcessReceivedGesture ignores those that repeat the
			// current direction.
			if(direction < 0.0f) {
				SendInputEvent(new DodgeEvent(DodgeDirection.LEFT));
			}
			else if(direction > 0.0f) {
				SendInputEvent(new DodgeEvent(DodgeDirection.RIGHT));
			}
			else {
				SendInputEvent(new DodgeEvent(DodgeDirection.CENTER));
			}
		}
	}

	private void Update()
	{
		if(!mIsInitialized) {
			return;
		}
		ProcessGameState();
	}
	
	/// <summary>
	/// Only DODGING does work; COUNTDOWN, ANIM_WAIT and ENDED leave the timer and throws untouched.
	/// </summary>
	private void ProcessGameState()
	{
		switch(mGameState)
		{
		case GameState.COUNTDOWN:
			break;
		case GameState.DODGING:
			if(mIsNpcReady) {
				if(mThrowTimer > _ThrowTime) {
					// Scores the pattern just finished before the next one is chosen; index -1
					// means no throw yet. Only patterns with hit bits count, and a success is a
					// round without mGotHit.
					if(mCurrentConfigIndex != -1 && ContainNegativeItems(mCurrentConfig[mCurrentConfigIndex]))
                    {
                        mScoringInstance.ScoringUpdate(((DodgeBallScoring)mScoringInstance)._PrimaryAction, !mGotHit);
                        // Post-increment: the counter reads 0, 1, 2 and then 3 on the fourth clean
                        // round in a row, which shows feedback and resets it.
                        if(!mGotHit && mFeedbackCounter++ >= FEEDBACK_TRIGGER)
                        {
                            mGameManager.ShowFeedback(this);
                            mFeedbackCounter = 0;
                        }
					}

					// For example, _TotalGameTime 90 gives 29 and 59: mUi.mTimer 20 selects level
					// 3, 40 selects level 2, and 70 selects level 1.
					int _Level1Time = (int)(0.33f * _TotalGameTime);
					int _Level2Time = (int)(0.66f * _TotalGameTime);

					if(mUi.mTimer < _Level1Time) {
						mCurrentConfig = mLevel3;
						_ThrowTime = mLevelThrowTimes[2];
					}
					else if(mUi.mTimer < _Level2Time) {
						mCurrentConfig = mLevel2;
						_ThrowTime = mLevelThrowTimes[1];
					}
					else {
						mCurrentConfig = mLevel1;
						_ThrowTime = mLevelThrowTimes[0];
					}

					mThrowTimer = 0.0f;
					// The index carries over when the level list changes; if the new list is
					// shorter it wraps to 0.
					if(++mCurrentConfigIndex >= mCurrentConfig.Count) {
						mCurrentConfigIndex = 0;
					}
					
					ShootObjects(mCurrentConfig[mCurrentConfigIndex]);
					// Cleared only after scoring, so a hit during this pattern counts against it
					// at the next throw.
					mGotHit = false;
				}
				else {
					// Advances only while the NPC is ready, so the wait starts when the kick
					// animation ends.
					mThrowTimer += Time.deltaTime;
				}
			}
			UpdateThrowableSync();
			break;
		}
	}
	
	private void ProcessReceivedGesture(DodgeDirection gestureDir)
	{
		// Repeated directions are filtered so animation, calories and sound change only on a new
		// direction.
		if(gestureDir != mCurDodgeDir) {
			mGameCalories.UpdateCalorieCounter((int)gestureDir);
			mCurDodgeDir = gestureDir;
			
			// Side dodges hold their last frame until the direction changes; the center pose
			// loops.
			WrapMode wrapMode = WrapMode.ClampForever;
			if(mCurDodgeDir == DodgeDirection.CENTER) {
				wrapMode = WrapMode.Loop;
			}
			ArrangePlayerCollider(mCurDodgeDir);
			PlayAnimation(GetDodgeAnimFromDir(mCurDodgeDir), wrapMode);
			PlaySFX(mCurDodgeDir == DodgeDirection.CENTER ? _GameSounds._SndDuckCenter :
													(mCurDodgeDir == DodgeDirection.LEFT ? _GameSounds._SndDuckLeft :  _GameSounds._SndDuckRight));

		}
	}

	private void UpdateThrowableSync()
	{
		if(mIsKickInitiated) {
			// Between PICKUP and KICK the queued objects ride at the midpoint of the NPC's wrists,
			// facing along _ThrowableMarker.
			Vector3 pos = (mNpcLHand.transform.position + mNpcRHand.transform.position) * 0.5f;
			for(int i = 0; i < mThrownObjects.Count; ++i) {
				mThrownObjects[i].transform.position = pos;
				mThrownObjects[i].transform.forward = _ThrowableMarker.forward;
			}
		}
	}

	private void ArrangePlayerCollider(DodgeDirection dir)
	{
		// Shifts the character controller's local center by 0.6 so hits follow the dodge: LEFT
		// gives +0.6, RIGHT -0.6, CENTER 0.
		Vector3 centerPos = mPlayerController.pController.center;
		float limit = 0.6f;
		if(dir == DodgeDirection.CENTER) {
			centerPos.x = 0.0f;
		}
		else if(dir == DodgeDirection.LEFT) {
			centerPos.x = limit;
		}
		else if(dir == DodgeDirection.RIGHT) {
			centerPos.x = -limit;
		}
		mPlayerController.pController.center = centerPos;
	}

	private void ThrowObject(GameObject obj, Vector3 targetPos, float speed)
	{	
		UtDebug.Assert(obj.rigidbody != null, "Object has no rigidbody");
		EnablePhysics(obj, true);
		
		obj.rigidbody.angularVelocity = Vector3.zero;
		// Spin is cleared and the velocity replaced with what GameUtilities.PredictVelocity
		// returns for the target, the current position and speed.
		obj.rigidbody.velocity = GameUtilities.PredictVelocity(targetPos, obj.rigidbody.transform.position, speed);
	}
	
	private void ResetPlay()
	{
		PlayAnimation(ANIM_DODGE_CENTER, WrapMode.Loop);
		mNpc.PlayAnimation(ANIM_NPC_IDLE, WrapMode.Loop);
	}

	private void RegisterAnimEvent(AvAvatar initiator, string bonePart, string animName, AnimEventID eventId, float normTime)
	{
		GameUtilities.RegisterAnimEvent(initiator, base.gameObject, bonePart, animName, (int)eventId, normTime);
	}

	private void InitiateCountdown()
	{
        StartCountdown();
		mGameState = GameState.COUNTDOWN;
		
		mScoringInstance.ResetScore(); 
		mGameCalories.ResetCalories();
        mFeedbackCounter = 0;
		_ImpactParticle.transform.position = INVALID_POS;
	}
	
	/// <summary>
	/// Walks the bits from 5 down to 0, so balls are taken before other objects, then starts the
	/// kick for everything queued.
	/// </summary>
	private void ShootObjects(byte config)
	{
		for(int i = MAX_CONFIG_BITS - 1; i >= 0; --i)
		{
			bool isBall = (i >= 3);
			bool isThrowing = ((config >> i) & 1) != 0;
			
			if(isThrowing)
			{
				GameObject obj = GetThrowableObject(isBall);
				ThrowableObject throwObj = obj.GetComponent(typeof(ThrowableObject)) as ThrowableObject;

				// Clears a pending reset so OnThrowableHit accepts collisions again for a reused
				// object.
				if(throwObj.pResetTimer != 0.0f) {
					throwObj.pResetTimer = 0.0f;
				}

				EnablePhysics(obj, false);
				// Maps bits to targets: 5 and 2 give 1, 4 and 1 give 2, 3 and 0 give 3, the values
				// GetTargetPos reads.
				int dirIndex = i < 3 ? 3 - i : 6 - i;
				mThrownObjects.Add(throwObj);
				throwObj.pDir = (byte)dirIndex;
			}
		}
		
		InitiateKick();
	}

	private void InitiateKick()
	{
		mIsNpcReady = false;
		// ClampForever keeps the last kick pose until the ENDED event switches the NPC to idle.
		mNpc.PlayAnimation(ANIM_NPC_KICK, WrapMode.ClampForever);

		for(int i = 0; i < mThrownObjects.Count; ++i) {
			mThrownObjects[i].transform.position = _ThrowableMarker.position;
			mThrownObjects[i].transform.forward = _ThrowableMarker.forward;
		}
		PlaySFX(_GameSounds._SndNpcKick);
	}

	private void ResetThrowables()
	{
		// Returns all taken throwables to the available list, then parks every throwable and ball
		// at the origin with physics off.
		foreach(ThrowableObject obj in mThrowableJunkList) {
			mThrowableList.Add(obj);
		}
		
		mThrowableJunkList.Clear();
		
		for(int i = 0; i < mThrowableList.Count; ++i) {
			ThrowableObject script = mThrowableList[i];
			script.pResetTimer = 0.0f;
			EnablePhysics(script.gameObject, false);
			script.gameObject.rigidbody.transform.position = Vector3.zero;
		}
		
		foreach(GameObject ball in mBalls) {
			ThrowableObject script = ball.GetComponent(typeof(ThrowableObject)) as ThrowableObject;
			script.pResetTimer = 0.0f;
			EnablePhysics(ball, false);
			ball.rigidbody.transform.position = Vector3.zero;
		}
	}

	private void ResetNpcs()
	{
		mNpc.PlayAnimation(ANIM_NPC_IDLE, WrapMode.Loop);
	}

	private string GetDodgeAnimFromDir(DodgeDirection dir)
	{
		switch(dir)
		{
		case DodgeDirection.CENTER:
			return ANIM_DODGE_CENTER;
		case DodgeDirection.LEFT:
			return ANIM_DODGE_LEFT;
		case DodgeDirection.RIGHT:
			return ANIM_DODGE_RIGHT;
		}
		return ANIM_DODGE_CENTER;
	}
	
	private string GetHitAnimFromDir(DodgeDirection dir)
	{
		switch(dir)
		{
		case DodgeDirection.CENTER:
			return ANIM_HIT_CENTER;
		case DodgeDirection.LEFT:
			return ANIM_HIT_LEFT;
		case DodgeDirection.RIGHT:
			return ANIM_HIT_RIGHT;
		}
		return ANIM_HIT_CENTER;
	}
	
	private string GetHeadButtAnimFromDir(DodgeDirection dir)
	{
		switch(dir)
		{
		case DodgeDirection.CENTER:
			return ANIM_HEADBUTT_CENTER;
		case DodgeDirection.LEFT:
			return ANIM_HEADBUTT_LEFT;
		case DodgeDirection.RIGHT:
			return ANIM_HEADBUTT_RIGHT;
		}
		return ANIM_HEADBUTT_CENTER;
	}

	private void PlayAnimation(AvAvatar targetAvatar, string anim, WrapMode mode)
	{
		targetAvatar.PlayAnim(anim, mode);
	}
	
	private void PlayAnimation(string anim, WrapMode mode)
	{
		// The same name never restarts, so a clip plays only when it differs from the one last
		// requested.
		if(mCurrentAnim != anim) {
			mCurrentAnim = anim;			
			PlayAnimation(mPlayer, anim, mode);
		}
	}
	
	private GameObject GetLeftHandBone(Transform obj)
	{
		return obj.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J/L_Ind01_J").gameObject;
	}
	
	private GameObject GetRightHandBone(Transform obj)
	{
		return obj.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J/R_Ind01_J").gameObject;
	}

	private float GetAnimNormTime(AvAvatar actor, string animName, string bonePart)
	{
		GameObject bone = actor.transform.FindChild(bonePart).gameObject;
		return bone.animation[animName].normalizedTime;
	}

	private void PlayMusic(AudioClip clip)
	{
		if(clip != null) {
			SnIChannel channel = SnChannel.Play(clip, "Music_Pool", true);
			channel.pLoop = true;
		}
	}

	private void PlaySFX(AudioClip clip)
	{
		if(clip != null) {
			// A new channel starts when there is none, the clip differs, or the same clip has
			// stopped; a clip still playing is not restarted.
			if (mSFXChannel == null || mCurrentSound != clip || (mCurrentSound == clip && !mSFXChannel.pIsPlaying))
			{
				mSFXChannel = SnChannel.Play(clip, "SFX_Pool", true);
				mCurrentSound = clip;
			}
		}
	}
	
	private void PlayVoiceOver(AudioClip clip)
	{
		// Voice-overs play only in single-player games.
		if(GameManager.pInstance != null && 
		   GameManager.pInstance._IsSinglePlayer && 
		   clip != null) {
			SnChannel.Play(clip, "VO_Pool", true);
		}
	}

	private void PlayParticleEffect(GameObject emitterObj, float time)
	{
		GameUtilities.SetParticleEmit(emitterObj, true);
		// The coroutine turns emission off again after time seconds.
		StartCoroutine(StopParticleEffect(emitterObj, time));
	}

	private IEnumerator StopParticleEffect(GameObject emitter, float time)
	{
		yield return new WaitForSeconds(time);
		GameUtilities.SetParticleEmit(emitter, false);
	}
	
	private void EnablePhysics(GameObject physObj, bool enable)
	{
		UtDebug.Assert(physObj.rigidbody != null, "Object has no rigidbody");
		// Gravity follows the flag; sleeping the body keeps idle objects still until launch wakes
		// them.
		physObj.rigidbody.useGravity = enable;
		
		if(!enable) {
			physObj.rigidbody.Sleep();
		}
		else {
			physObj.rigidbody.WakeUp();
		}
	}

	private GameObject GetThrowableObject(bool isBall)
	{
		if(!isBall) 
		{
			// Non-ball objects are picked at random and moved to the junk list until
			// OnThrowableReset or ResetThrowables returns them.
			Random.seed = Time.frameCount;
			int randIndex = Random.Range(0, mThrowableList.Count);
			GameObject throwableObj = mThrowableList[randIndex].gameObject;
			mThrowableJunkList.Add(mThrowableList[randIndex]);
			mThrowableList.RemoveAt(randIndex);
			
			return throwableObj;
		}
		else 
		{
			// Dequeue then enqueue cycles the pool, so each ball is reused every MAX_BALLS picks.
			GameObject ballObj = mBalls.Dequeue();
			mBalls.Enqueue(ballObj);
			
			return ballObj;
		}
	}
	
	private Vector3 GetTargetPos(int dir)
	{
		// Targets sit 0.4 above the collider's center height: dir 1 is 0.6 against the avatar's
		// right vector, dir 2 is centered, and any other value is 0.6 along it.
		Vector3 offsetBase = mPlayer.transform.position;
		offsetBase.y = mPlayer.collider.bounds.center.y;
		Vector3 targetDir = mPlayer.transform.right * 0.6f; //characters width is (2 * 0.6f)
		
		if(dir == 1) 
		{
			return offsetBase - targetDir + (Vector3.up * 0.4f);
		}
		else if(dir == 2) 
		{
			return offsetBase + (Vector3.up * 0.4f);
		}
		else 
		{
			return offsetBase + targetDir + (Vector3.up * 0.4f);
		}
	}

	private byte GetConfigByte(byte cl, byte cc, byte cr, byte hl, byte hc, byte hr)
	{
		// For example cl=1, hr=1 and the rest 0 give 0b100001 (33).
		byte result = (byte)((cl << 5) | (cc << 4) | (cr << 3) | (hl << 2) | (hc << 1) | hr);
		return result;
	}
	
	private bool ContainNegativeItems(byte config)
	{
		// True when any of the three hit bits is set; for example 0b100100 (36) masks to 4, so
		// true.
		return ((((config & 1) | (config & 2) | (config & 4)) == 0) ? false : true);
	}
	
	public byte BoolToByte(bool val)
	{
		return (byte)(val == false ? 0 : 1);
	}

	public void OnTargetReached(NpcKicker npc, Transform target)
	{
	}

	public void OnNpcReady(NpcKicker npc)
	{
	}

	private void OnAnimEvent(AvAvatarAnimEvent inEvent)
	{
		AnimEventID id = (AnimEventID)inEvent.mData._ID;
		string aName = inEvent._Animation;
		
		if(id == AnimEventID.ENDED)
		{
			// Kick end: back to idle and DODGING with a zeroed timer, so the next throw comes
			// _ThrowTime later. Ignored during countdown or after the game ended.
			if((aName == ANIM_NPC_KICK && mGameState != GameState.COUNTDOWN) && !mIsGameEnded)
			{
				mNpc.PlayAnimation(ANIM_NPC_IDLE, WrapMode.Loop);
				mGameState = GameState.DODGING;
				mThrowTimer = 0.0f;
				mIsNpcReady = true;
			}
			else if(!mIsGameEnded && mGameState != GameState.COUNTDOWN)
			{
				// Any other ENDED comes from the player's hit or headbutt clip; a headbutt scores
				// the secondary action before the avatar returns to center.
				if(aName == ANIM_HEADBUTT_CENTER ||
					aName == ANIM_HEADBUTT_LEFT ||
					aName == ANIM_HEADBUTT_RIGHT) {
					mScoringInstance.ScoringUpdate(((DodgeBallScoring)mScoringInstance)._SecondaryAction, true);
				}
				
				mCurDodgeDir = DodgeDirection.CENTER;
				ArrangePlayerCollider(DodgeDirection.CENTER);
				PlayAnimation(ANIM_DODGE_CENTER, WrapMode.Loop);
				mGameState = GameState.DODGING;
			}
		}
		else if (id == AnimEventID.KICK)
		{
			// KICK launches every queued object at its target and pairs shadow blobs in order;
			// objects beyond the blob count get no shadow.
			int src = 0;
			foreach(ThrowableObject throwObj in mThrownObjects)
			{

				ThrowObject(throwObj.gameObject, GetTargetPos(throwObj.pDir), _SpeedFactor);
				throwObj.pDetectCollision = true;
				
				if(src < mThrownShadowObjects.Count) {
					BlobToObject blobScript = mThrownShadowObjects[src++];
					blobScript._ShadowObject = throwObj.gameObject;
				}
			}
			// Emptying the list ends the hand-following and readies it for the next ShootObjects.
			mThrownObjects.Clear();
			mIsKickInitiated = false;
		}
		else if(id == AnimEventID.PICKUP)
		{
			// Turns on the hand-following in UpdateThrowableSync until KICK.
			mIsKickInitiated = true;
		}
	}
	
	public override void OnCountdownEnded()
	{
		StartTimer(_TotalGameTime);
		mGameState = GameState.DODGING;
		mIsGameEnded = false;

		mCurrentConfigIndex = -1;
		// Starting the timer above _ThrowTime makes the first DODGING frame throw at once; index
		// -1 skips scoring it and advances to pattern 0.
		mThrowTimer = _ThrowTime + Time.deltaTime;
		mIsNpcReady = true;
	}

    public override void OnRestartGame()
    {
        ResetPlay();
        // Resets the score and calories and enters COUNTDOWN, so no throws happen until
        // OnCountdownEnded.
        InitiateCountdown();
		ResetThrowables();
        ResetNpcs();

		// Stops queued objects from following the hands and waits for OnCountdownEnded to re-arm
		// throwing.
		mIsNpcReady = false;
		mIsKickInitiated = false;
		mThrownObjects.Clear();
		mCurDodgeDir = DodgeDirection.CENTER;
		ArrangePlayerCollider(DodgeDirection.CENTER);
    }
	
	public override void OnTimerEnded()
	{
		// The state goes to ENDED so no further throws are made and kick-end events are ignored.
		ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _TotalGameTime);
		mGameState = GameState.ENDED;
		mIsGameEnded = true;
		PlaySFX(_GameSounds._SndGameOver);
		PlayAnimation(ANIM_DODGE_CENTER, WrapMode.Loop);
	}

	public void OnThrowableHit(UnityEngine.Object[] objs)
	{
		GameObject hitObj = ((GameObject)objs[1]);
		ThrowableObject throwObj = ((ThrowableObject)objs[0]);
		
		// A nonzero reset timer marks an object already handled, so repeat contacts in the same
		// flight are ignored.
		if(throwObj.pResetTimer != 0.0f) {
			return;
		}
		
		if(hitObj.name.Contains("Avatar"))
		{
			if(throwObj.gameObject.name.Contains("BeachBall")) 
			{
				if(!mIsGameEnded) 
				{
					PlayAnimation(GetHeadButtAnimFromDir(mCurDodgeDir), WrapMode.ClampForever);
					
					throwObj.gameObject.rigidbody.velocity = Vector3.zero;
					// Beach balls bounce off with an impulse forward and upward; the long 1.0
					// reset timer keeps them from counting again soon.
					Vector3 direction = (mPlayer.transform.forward + (Vector3.up * 2.0f));
					throwObj.gameObject.rigidbody.AddForce(direction, ForceMode.Impulse);

                    PlaySFX(_GameSounds._SndBeachBallHit);
				}
				throwObj.pResetTimer = 1.0f;
			}
			else 
			{
				if(!mIsGameEnded) 
				{
					PlayAnimation(GetHitAnimFromDir(mCurDodgeDir), WrapMode.ClampForever);
					
					// Other objects rebound against their travel direction with a strong upward
					// push, and the hit is recorded for the next scoring pass.
					Vector3 direction = -throwObj.gameObject.rigidbody.velocity;
					direction.Normalize();
					
					throwObj.gameObject.rigidbody.velocity = Vector3.zero;
					mPlayerController.pController.isTrigger = true;
					Vector3 finalDir = (direction + (Vector3.up * 15.0f));
					throwObj.gameObject.rigidbody.AddForce(finalDir, ForceMode.VelocityChange);
					mPlayerController.pController.isTrigger = false;
					mGotHit = true;

                    //Resetting the mFeedbackCounter if player gets hit
                    mFeedbackCounter = 0;

					PlaySFX(throwObj.gameObject.name.Contains("Pail") ? _GameSounds._SndPailHit :
																	  _GameSounds._SndOctopusHit);

					float dialogVal = Random.Range(0.0f, 1.0f);
					if(dialogVal > 0.5f) {
						PlayVoiceOver(_GameSounds._DlgBrookDodgeIntro);
					}
					
					_ImpactParticle.transform.position = throwObj.transform.position;
					PlayParticleEffect(_ImpactParticle, 0.3f);
					WiiManager.RumbleWiiMote((int)mControllerNum, 0.3f);
				}
				throwObj.pResetTimer = 0.2f;
			}
			// Set even after the game ended; the player's hit or headbutt ENDED event returns the
			// state to DODGING.
			mGameState = GameState.ANIM_WAIT;
		}
		else if(hitObj.name.Contains("Terrain")) {
			OnThrowableReset(throwObj);
		}
	}
	
	public void OnThrowableReset(ThrowableObject obj)
	{
		// Parks the object at the origin with physics and collision detection off until it is
		// thrown again.
		EnablePhysics(obj.gameObject, false);
		obj.pDetectCollision = false;
		obj.gameObject.rigidbody.transform.position = Vector3.zero;
		//Making sure that the Beachballs are not added back in
		//If moving the mThrowableJunkList.Add(obj) inside this will restrict the count of the existing list,
		//because the BeachBall script keeps on sending onThrowableReset messages after a delay
		if (!obj.gameObject.name.Contains("BeachBall"))
		{
			mThrowableList.Add(obj);
			mThrowableJunkList.Remove(obj);
		}
	}

	public DifficultyConfig _DifficultyConfig;
	public int _TotalGameTime;
	public float _SpeedFactor;
	public GameObject _Npc;
	public GameObject[] _ThrowableObjects;
	public GameObject _Ball;
	public Transform _PlayerMarker;
	public Transform _ThrowableMarker;
	public float _Opacity;
	public GameSounds _GameSounds;
	public GameObject[] _ThrowableShadowObjects;
	public GameObject _NpcShadowObject;
	public int _NpcKickersCount;
	public float _NpcLineSpacing;
	public Transform _LineUpMarker;
	public Transform _StartUpMarker;
	public Transform _EndUpMarker;
	/// <summary>
	/// Overwritten by SetupConfigurations and again on each throw from mLevelThrowTimes.
	/// </summary>
	public float _ThrowTime = 3.0f;
	private float mThrowTimer;
	private float[] mLevelThrowTimes = new float[3];
	private DodgeDirection mCurDodgeDir;
	private GameState mGameState;
	private bool mIsInitialized;
	private bool mIsGameEnded;
	private bool mGotHit;

	private AudioClip mCurrentSound;
	private SnIChannel mSFXChannel;
	/// <summary>
	/// mBalls is the ball pool; mThrowableList holds non-ball objects that are free and
	/// mThrowableJunkList those in use; mThrownObjects holds objects queued for the current kick.
	/// </summary>
	private Queue<GameObject> mBalls;
	private List<ThrowableObject> mThrownObjects;
	private List<ThrowableObject> mThrowableList;
	private List<ThrowableObject> mThrowableJunkList;
	private List<BlobToObject> mThrownShadowObjects;

    private int mFeedbackCounter;
	
	private List<byte> mLevel1;
	private List<byte> mLevel2;
	private List<byte> mLevel3;
	private List<byte> mCurrentConfig;
	/// <summary>
	/// Position in mCurrentConfig of the pattern last thrown; -1 before the first throw.
	/// </summary>
	private int mCurrentConfigIndex;
	private AvAvatar mPlayer;
	private AvAvatarController mPlayerController;
	private string mCurrentAnim;
	
	private NpcKicker mNpc;
	private bool mIsNpcReady;
	private bool mIsKickInitiated;
	private GameObject mNpcLHand;
	private GameObject mNpcRHand;

	/// <summary>
	/// Values are sent as ints through RegisterAnimEvent and cast back in OnAnimEvent, so their
	/// order must stay fixed.
	/// </summary>
	public enum AnimEventID
	{
		PICKUP,
		KICK,
		ENDED
	}

	/// <summary>
	/// One inspector row of a throw pattern; within this class the name Byte means this type, while
	/// the byte keyword still means System.Byte.
	/// </summary>
	[System.Serializable]
	public class Byte
	{
		public bool _CatchLeft;
		public bool _CatchCenter;
		public bool _CatchRight;
		public bool _HitLeft;
		public bool _HitCenter;
		public bool _HitRight;
	}

	/// <summary>
	/// Three pattern lists and their throw intervals for one difficulty; every list needs at least
	/// one row or SetupConfigurations falls back to _Easy.
	/// </summary>
	[System.Serializable]
	public class LevelConfig
	{
		public Byte[] _Level1;
		public Byte[] _Level2;
		public Byte[] _Level3;
		public float _ThrowTimeLevel1;
		public float _ThrowTimeLevel2;
		public float _ThrowTimeLevel3;
	}

	[System.Serializable]
	public class DifficultyConfig
	{
		public LevelConfig _Easy;
		public LevelConfig _Medium;
		public LevelConfig _Hard;

		/// <summary>
		/// Any difficulty value not listed falls back to _Easy.
		/// </summary>
		public LevelConfig GetDifficulty()
		{
			switch (GameManager.mDifficulty)
			{
			case GameManager.Difficulty.EASY: return _Easy;
			case GameManager.Difficulty.MEDIUM: return _Medium;
			case GameManager.Difficulty.HARD: return _Hard;
			default: return _Easy;
			}
		}
	}

	/// <summary>
	/// Clips are optional: PlaySFX and PlayVoiceOver skip null entries.
	/// </summary>
	[System.Serializable]
	public class GameSounds
	{
		public AudioClip _SndNpcKick;
		public AudioClip _SndDuckLeft;
		public AudioClip _SndDuckRight;
		public AudioClip _SndDuckCenter;
		public AudioClip _SndBeachBallHit;
		public AudioClip _SndOctopusHit;
		public AudioClip _SndPailHit;
		public AudioClip _SndCountdown;
		public AudioClip _SndGameOver;
		public AudioClip _DlgBrookDodgeIntro;
	}
	
	/// <summary>
	/// Parked at INVALID_POS when idle, and moved to the impact point for 0.3 seconds of emission
	/// on each hit.
	/// </summary>
	public GameObject _ImpactParticle;
}
