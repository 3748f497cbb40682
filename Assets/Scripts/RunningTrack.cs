/*
 * Runs a running race on top of RaceSimulator: alternating left and right swings raise the
 * runner's speed, and a quadratic drag lowers it every frame. The runner jumps obstacles either on
 * a jump input or automatically when close to one. Device input becomes GameEvent objects passed
 * to SendInputEvent and comes back through OnInputEvent to ProcessReceivedGesture, while
 * LateUpdate drives ProcessGameState each frame for movement, drag, jumps, hits and particles.
 * When two instances register in the static mInstances list, they are linked to each other, their
 * tracks are set up, and each obstacle gets a paired alias copy placed sideways so each lane also
 * shows obstacles. The static collision flag and timer are shared by both instances and gate the
 * per-frame syncing of alias obstacle transforms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class RunningTrack : RaceSimulator
{
    /// <summary>
    /// Input event that carries one gesture id; its pEventID is the fixed value 1, which is the
    /// case OnInputEvent treats as a gesture.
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
            get{return 1;}
        }

        public GameEventId pGameEventId
        {
            get{return mGameEventId;}
        }
    }

    /// <summary>
    /// Per-difficulty drag coefficients; Init divides the chosen value by 100, so Medium 0.0070
    /// becomes 0.00007 per frame in DecreaseAvatarSpeed.
    /// </summary>
    [System.Serializable]
    public class Coefficients
    {
        public float _Easy = 0.0040f;
        public float _Medium = 0.0070f;
        public float _Hard = 0.0100f;
        public float _NonPrimary = 0.0100f;

        public float GetCoefficient(GameManager.Difficulty iDifficulty)
        {
            switch (iDifficulty)
            {
                case GameManager.Difficulty.EASY :
                    return _Easy;
                case GameManager.Difficulty.MEDIUM:
                    return _Medium;
                case GameManager.Difficulty.HARD:
                    return _Hard;
		    }
            // Any difficulty not matched above gives 0, which makes the primary drag zero.
            return 0.0f;
        }
    }

    /// <summary>
    /// pEventNames casts 0 up to COUNT-1 to build the name list, so COUNT counts the ids rather
    /// than being an event, and the int value of an id is what the calorie counter receives.
    /// </summary>
    public enum GameEventId 
    {
	    LEFT = 0,
	    RIGHT,
	    JUMP,
	    NONE,
	    COUNT
    }

    public enum AnimEventID  
    {
        ENDED
    }

    /// <summary>
    /// Recorded position and rotation for one alias obstacle slot, applied to the paired alias in
    /// UpdateAliasObstacle.
    /// </summary>
    public class AliasObstaleInfo
    {
        private Vector3 mPosition;         
        private Quaternion mRotation;

        public Vector3 pPosition
        {
            get{return mPosition;}
            set{mPosition = value;}
        }

        public Quaternion pRotation
        {
            get{return mRotation;}
            set{mRotation = value;}
        }

    }

    /// <summary>
    /// Alias transforms for one track piece, indexed by obstacle slot; OnTrackMade allocates five
    /// slots per piece.
    /// </summary>
    public class AliasTrackInfo
    {
        private AliasObstaleInfo[] mAliasObstacleInfo;

        public AliasObstaleInfo[] pAliasObstacleInfo
        {
            get{return mAliasObstacleInfo;}
            set{mAliasObstacleInfo = value;}
        }
    }

    /// <summary>
    /// Kept separately from the inherited mGameState; ProcessReceivedGesture ignores gestures
    /// unless this is GAME, which only StartPlay sets.
    /// </summary>
    private enum GenGameState {

        PRE_GAME = 0,
	    GAME,
	    POST_GAME
    };

    public const bool USEDUSTPARTICLE = true;
    
    /// <summary>
    /// Speed bands for GetAnimationFromSpeed on a 0 to 100 scale; ProcessSwing clamps to 100 and
    /// SetControllerSpeed rescales by _MaxRacingSpeed / 100.
    /// </summary>
    private const float MIN_FAST_SPEED   = 50.0f;
    private const float MIN_NORMAL_SPEED = 37.0f;
    private const float MIN_SLOW_SPEED   = 20.0f;
    private const float MIN_SLOWEST_SPEED = 10.0f; 
    /// <summary>
    /// Dust emission reached at speed 100; MIN_SLOWEST_SPEED is the speed where the dust formula
    /// gives zero.
    /// </summary>
    private const float MAX_DUST_EMIT   = 351.0f;

	//TRACK SPECIFIC
    public Coefficients _Coefficients;
    
    private GenGameState mGenGameState = GenGameState.PRE_GAME;

    /// <summary>
    /// Positive only while airborne; HandlePlayerJump does nothing at zero or below.
    /// </summary>
    private float mJumpHeight;
    private ParticleEmitter mDustParticle;
    /// <summary>
    /// Arc time; HandlePlayerJump advances it at twice real time.
    /// </summary>
    private float mJumpTime = 0.0f;
    private bool mIsFalling = false;
    private GameEventId mCurGameEventId = GameEventId.NONE;
    /// <summary>
    /// Per-frame drag factors: the primary one applies within 0.3 s of the last gesture, the
    /// secondary one after that.
    /// </summary>
    private float mPrimaryDragCoefficient;
    private float mSecDragCoefficient;
    /// <summary>
    /// Consecutive swings that did not alternate sides.
    /// </summary>
    private int mNonAlternateCount = 0;
    /// <summary>
    /// True while RecordObstPos waits, which stops UpdateAliasObstacle from overwriting alias
    /// transforms.
    /// </summary>
    private bool mInObstTransformUpdate = false;
    /// <summary>
    /// Seconds since the last accepted gesture.
    /// </summary>
    private float mInputTimer = 0.0f;
    /// <summary>
    /// Nearest obstacle on the current piece that is neither passed nor collided, with its barrier
    /// raycast started.
    /// </summary>
    private GameObject mObstLeastDist = null;
    private Vector3 mDistObstacle = Vector3.zero;
    private GameObject mPlayerLegs;
    public GameObject _DustParticle;
    public float _MinSpeedForDust;
    public float _ScoreDistanceMeter = 1.0f;
    public float _JumpVelocity = 7.0f;
    public float _PenaltyTime = 3.0f;
    public float _AutomaticJumpVelocity = 4.0f;
    public GameObject _CameraSpeedLines;
    public GameObject _RunningSpeedLines; 
    public int _MaxCameraParticleEmission;
    public int _MinSpeedForSpeedLines;
    public AudioClip _ObstacleCollision;
    public AudioClip _ClearObstacle;
    public AudioClip _GameOver;
    /// <summary>
    /// False while airborne; this also blocks SetControllerSpeed and the run animation changes in
    /// UpdateSpeed.
    /// </summary>
    private bool mCanJump = true;
    private ParticleEmitter mCameraSpeedLinesEmitter;
    private ParticleEmitter mRunningSpeedLinesEmitter;
    private ArrayList mBarrierAliasList = new ArrayList();
    private bool mIsAliasObstacleMade = false;
    /// <summary>
    /// These statics are shared by every RunningTrack instance, so both racers see the same values.
    /// </summary>
    private static bool mBothSetupTrackReady  = false;
    private static bool mIsMultipleInstanceReady   = false;
    private static bool mCollided                  = false;
    protected static ArrayList mInstances                  =  null;
    private RunningTrack mOtherInstance            = null;
    private RunTrackBarrier[] mObstacleScripts;
    
    /// <summary>
    /// Shared countdown after any collision; mCollisionTimerFrame makes it tick once per frame, not
    /// once per instance.
    /// </summary>
    private static float mCollisionTimer = 1.0f;    
    private static int mCollisionTimerFrame = -1;
    
    /// <summary>
    /// Remaining penalty seconds while in the HIT state.
    /// </summary>
    private float mHitTimer = 0.0f;
    private float mCurrentJumpVelocity = 0.0f;
    private SnIChannel mSFXChannel;
    /// <summary>
    /// Alias transforms per piece and slot, written by the other instance in UpdateAliasObstacle
    /// and by this one in RecordObstPos.
    /// </summary>
    private AliasTrackInfo[] mAliasTrackInfo;
    
    /// <summary>
    /// Yields "LEFT", "RIGHT", "JUMP", "NONE" from the enum values in order.
    /// </summary>
    public override string[] pEventNames
	{
		get
		{
			int lCnt = (int)GameEventId.COUNT;
			
			string[] lNames = new string[lCnt];
			for(int i=0; i<lCnt; i++)
			{
				lNames[i] = ((GameEventId)i).ToString();
			}
			
			return lNames;
		}
	}

    /// <summary>
    /// Limits input to the nunchuk style and enables the alias obstacles used in multiplayer.
    /// </summary>
    void Awake() 
    {
         mInputStylesSupported = (int)InputStyle.NUNCHUK;
         _EnableMultiPlayersAlias = true;
    }

    /// <summary>
    /// Resets the shared readiness flag, which affects both instances, then parks obstacles
    /// off-track and idles the avatar.
    /// </summary>
    public override void PreInit()
    {
        base.PreInit();

        //reset the game instance state
        mIsMultipleInstanceReady = false;

        //put the obstacles and such to sleep to prevent premature triggers
        foreach(GameObject lObstacle in _Obstacles)
        {
            // Obstacles sit at INVALID_POS until the track places them, so no trigger fires early.
            lObstacle.transform.position = INVALID_POS;
        }

        //place the player at the start, as well as waiting to execute any actions
        Transform lAvatarTransform = this.transform.FindChild("PfAvatar");
        AvAvatar  lAvatar = lAvatarTransform.gameObject.GetComponent(typeof(AvAvatar)) as AvAvatar;
        lAvatar.PlayAnim(Anims.ANIM_IDLE, WrapMode.Loop);

        mGenGameState = GenGameState.PRE_GAME;

    }

    /// <summary>
    /// Caches each obstacle's RunTrackBarrier before base.Init; pObstacleScripts later feeds
    /// AddAliasObstacles.
    /// </summary>
    public override void Init()
    {
        mObstacleScripts = new RunTrackBarrier[_Obstacles.Length];
        for (int i = 0; i < _Obstacles.Length; i++)
        {
            mObstacleScripts[i] = (RunTrackBarrier)_Obstacles[i].GetComponent(typeof(RunTrackBarrier));
        }
        base.Init();

        SetupPlayer("PfAvatar");
        SetupAnimEvents();
        InitParticles();
        // InitParticles must run first because InitiateCountdown writes to both speed-line
        // emitters.
        InitiateCountdown();

		// LateUpdate does no game processing until this flag is set.
		mIsInitialized = true;

        //setup variables for key player
        mPrimaryDragCoefficient = _Coefficients.GetCoefficient(GameManager.mDifficulty) / 100.0f;
        mSecDragCoefficient = _Coefficients._NonPrimary / 100.0f;

        //play the Idle animation
        PlayAnimation(Anims.ANIM_IDLE, WrapMode.Loop);
        mGenGameState = GenGameState.PRE_GAME;

        mScoringInstance.ResetScore();

        // Dust emitter is parented to the player at its local origin, so it follows the runner.
        GameObject lDustInstance = Instantiate(_DustParticle) as GameObject;
        lDustInstance.transform.parent = mPlayer.transform;
        lDustInstance.transform.localPosition = Vector3.zero;
        mDustParticle = (ParticleEmitter)lDustInstance.GetComponent(typeof(ParticleEmitter));
        
        UpdateDustParticle(0);
        // Legs animation state is read in UpdateSpeed to time run animation switches.
        mPlayerLegs = mPlayer.transform.FindChild("Legs").gameObject;
        
        GameUtilities.SetUpdateOffScreen(mPlayer.gameObject,true);
    }
    
    
    public RunTrackBarrier[] pObstacleScripts
    {
         get{return mObstacleScripts;}
    }

    /// <summary>
    /// Multiplayer only: lazily allocates alias info for every track piece with five slots each,
    /// keeping any entries that already exist, so repeated calls do not reset recorded transforms.
    /// </summary>
    public override void OnTrackMade()
    {
	    if(!GameManager.pIsSinglePlayer)
        {
            if(mAliasTrackInfo == null)
            {
                mAliasTrackInfo = new AliasTrackInfo[_Track._Pieces.Length];
            }

            for(int lTrackIndex = 0; lTrackIndex < _Track._Pieces.Length; lTrackIndex++)
            {
                if(mAliasTrackInfo[lTrackIndex] == null)
                {
                    mAliasTrackInfo[lTrackIndex] = new AliasTrackInfo();
                }

                if(mAliasTrackInfo[lTrackIndex].pAliasObstacleInfo == null)
                {
                    mAliasTrackInfo[lTrackIndex].pAliasObstacleInfo = new AliasObstaleInfo[5];
                }

                for(int lObstacleIndex = 0; lObstacleIndex < mAliasTrackInfo[lTrackIndex].pAliasObstacleInfo.Length; lObstacleIndex++)
                {
                    if(mAliasTrackInfo[lTrackIndex].pAliasObstacleInfo[lObstacleIndex] == null)
                    {
                        mAliasTrackInfo[lTrackIndex].pAliasObstacleInfo[lObstacleIndex] = new AliasObstaleInfo();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fires ENDED at 90% of the hit and failed-landing clips on the Legs; OnAnimEvent then stops
    /// the runner and grants invincibility.
    /// </summary>
    void SetupAnimEvents()
    {
        RegisterAnimEvent(mPlayer, "Legs", "TakeHit", (int)AnimEventID.ENDED, 0.9f);
        RegisterAnimEvent(mPlayer, "Legs", Anims.ANIM_LAND_FAIL, (int)AnimEventID.ENDED, 0.9f);
    }
    
    /// <summary>
    /// Emitters are switched on with zero emission; UpdateCameraParticle raises it once speed
    /// passes the threshold.
    /// </summary>
    void InitParticles()
    {
        UtDebug.Assert(_CameraSpeedLines != null, "Camera speed lines emitter not assigned");
        UtDebug.Assert(_RunningSpeedLines != null, "Running speed lines emitter not assigned");
        mCameraSpeedLinesEmitter = (ParticleEmitter)_CameraSpeedLines.GetComponent(typeof(ParticleEmitter));
        mRunningSpeedLinesEmitter = (ParticleEmitter)_RunningSpeedLines.GetComponent(typeof(ParticleEmitter));
        mCameraSpeedLinesEmitter.minEmission = 0;
        mCameraSpeedLinesEmitter.maxEmission = 0;
        mRunningSpeedLinesEmitter.minEmission = 0;
        mRunningSpeedLinesEmitter.maxEmission = 0;
        mCameraSpeedLinesEmitter.emit = true;
        mRunningSpeedLinesEmitter.emit = true;
    }

	public override void OnInputEvent(GameInstance.InputEvent inEvent)
	{
		//respond to the event that the gesture was made
		switch(inEvent.pEventID)
		{
			//user attempted a gesture
			case 1 :
				// Gestures are ignored outside RACING, including during the HIT penalty.
				if(mGameState == GameState.RACING)
				{
					GameEvent lGameEvent = inEvent as GameEvent;
					if(lGameEvent != null)
					{
						ProcessReceivedGesture(lGameEvent.pGameEventId);
					}
				}
				break;
			
			// -1 is the restart event's id and restarts in any state.
			case -1 :
				//handle the restart event to restart the game
				RestartGame();
				break;
		}
	}
	
	/// <summary>
	/// Reads raw controller input and turns it into events; nothing is applied here directly.
	/// </summary>
	public override void OnProcessDeviceInput()
	{
		switch(mGameState)
		{
			case GameState.RACING :
				// Controller 0 uses the bare axis name, controller n adds n+1, so controller 1
				// reads "Horizontal2"; an axis value of exactly zero sends no event.
				string lHorizontalButtonName = "Horizontal" + ((mControllerNum == 0)? "" : (mControllerNum+1).ToString());
				if(Input.GetButtonDown(lHorizontalButtonName))
				{
					float lValue = Input.GetAxis(lHorizontalButtonName);
					if(lValue < 0.0f)
					{
						SendInputEvent(new GameEvent(GameEventId.LEFT));
					}
					else if(lValue > 0.0f)
					{
						SendInputEvent(new GameEvent(GameEventId.RIGHT));	
					}
				}
				string lBButtonName = "WiiMappedB_TestOnly" + ((mControllerNum == 0)? "" : (mControllerNum+1).ToString());
				if(Input.GetButtonUp(lBButtonName))
				{
					SendInputEvent(new GameEvent(GameEventId.JUMP));	
				}
				break;

			// After the race, A restarts and B loads the menu level.
			case GameState.ENDED :
				if(Input.GetButtonUp("WiiMappedA_TestOnly"))
				{
					SendInputEvent(new RestartEvent());
				}
				
				if(Input.GetButtonUp("WiiMappedB_TestOnly"))
				{
					RsResourceManager.LoadLevel("GameMenu");
				}
				break;
	
		}
	}
    /// <summary>
    /// Skips all game processing while paused or before Init has finished.
    /// </summary>
    protected override void LateUpdate()
    {
        if(WiiManager.pIsGamePaused)
            return;

        if(mIsInitialized == false)
            return;

        base.LateUpdate();
        
        ProcessGameState();
    }
    
    /// <summary>
    /// Per-frame state machine; in RACING, distance is added from last frame's speed before drag
    /// changes it.
    /// </summary>
    void ProcessGameState()
    {
        switch (mGameState)
        {
            case GameState.RACING:
                mInputTimer += Time.deltaTime;
                UpdateGameEvents();
                DecreaseAvatarSpeed();
                UpdateTrackLoop();
                UpdatePlayer();
                
                break;

            // During HIT the track and the jump still advance, but there is no drag or gesture
            // input; the state returns to RACING when the timer reaches zero.
            case GameState.HIT:
                UpdateTrackLoop();
                UpdatePlayer();
                mHitTimer = Mathf.Max(mHitTimer - Time.deltaTime, 0.0f);
                if(mHitTimer == 0.0f)
                {
                    mGameState = GameState.RACING;
                }
                UpdateDustParticle(mSpeed);
                break;
            
            case GameState.COUNTDOWN:
                UpdateDustParticle(0);
                break;

            case GameState.ENDED:
                UpdateDustParticle(mSpeed);
                break;
        }
        
        //disable collision flag delay!
        if(mCollisionTimerFrame != Time.frameCount)
        {
            // Only the first instance to run in a frame decrements the shared timer; without the
            // frame check two instances would count it down twice as fast.
            mCollisionTimerFrame = Time.frameCount;
            mCollisionTimer = Mathf.Max(0.0f, mCollisionTimer - Time.deltaTime);
        }
        // Clearing the shared flag stops MultiplayerUpdate from syncing alias obstacles.
        if(mCollisionTimer == 0.0f)
        {
           mCollided = false;
        }
        
    }
    
    /// <summary>
    /// Applies a gesture only in the GAME phase; swings change speed and a jump uses the manual
    /// jump velocity.
    /// </summary>
    void ProcessReceivedGesture(GameEventId gameEvent)
    {
        if (mGenGameState != GenGameState.GAME)
            return;

        // The calorie counter receives the id's int value: 0, 1 or 2.
        mGameCalories.UpdateCalorieCounter((int)gameEvent);
        // Resetting this keeps the primary drag in effect for the next 0.3 s.
        mInputTimer = 0.0f;
        
        switch (gameEvent)
        {
            case GameEventId.LEFT:
            case GameEventId.RIGHT:
                ProcessSwing(gameEvent);
                break;
            case GameEventId.JUMP:
                InitiateJump(_JumpVelocity);
                break;
        }
    }
    
    /// <summary>
    /// Hypotenuse of the two distances, e.g. 3 and 4 give 5.
    /// </summary>
    float GetActualDistance(float iDistanceFromCentre, float iDeviation)
    {
        return Mathf.Sqrt(iDistanceFromCentre * iDistanceFromCentre + iDeviation * iDeviation);
    }
    /// <summary>
    /// Zero in single player, otherwise the multiplayer lane offset.
    /// </summary>
    float GetDeviation()
    {
        if(GameManager.pInstance._IsSinglePlayer == true)
            return 0;

        return _MultiPlayerPlacementOffset;
    }
    /// <summary>
    /// Keeps an existing target, so callers clear mObstLeastDist first to force a new search among
    /// the current piece's unpassed, uncollided obstacles.
    /// </summary>
    void FindObstacleLeastDistance()
    {
        // On a piece without obstacles, the old target's raycast is stopped and the target
        // cleared.
        if (_Track._Pieces[mCurrentSpline]._Obstacles.Length == 0)
        {
            if (mObstLeastDist)
            {
                RunTrackBarrier lObstacleScript = (RunTrackBarrier)mObstLeastDist.GetComponent(typeof(RunTrackBarrier));
                if (lObstacleScript)
                {
                    lObstacleScript.StopRayCast();
                }
            }
            mObstLeastDist = null;
        }

        if (mObstLeastDist != null)
            return;
        
        // Start bound of 1000 means an obstacle 1000 or more units away is never chosen.
        float lLeastDistance = 1000.0f;
        for (int i = 0; i < _Track._Pieces[mCurrentSpline]._Obstacles.Length; i++)
        {
            if (_Track._Pieces[mCurrentSpline]._Obstacles[i].pCollided || _Track._Pieces[mCurrentSpline]._Obstacles[i].pPassed)
            {
                continue;
            }
            
            GameObject lNewObstacle = _Track._Pieces[mCurrentSpline]._Obstacles[i]._Obstacle;

            float iNewDistance = Vector3.Distance(mPlayer.GetPosition(), lNewObstacle.transform.position);
            if (lLeastDistance > iNewDistance)
            {
                lLeastDistance = iNewDistance;
                mObstLeastDist = lNewObstacle;

                RunTrackBarrier lObstacleScript = (RunTrackBarrier)lNewObstacle.GetComponent(typeof(RunTrackBarrier));
                lObstacleScript.StartRayCast();
            }
        }
    }

    /// <summary>
    /// Advances the jump arc: height = v*t - |g|*t*t/2, e.g. v 7, g -9.81, t 0.5 gives 3.5 - 1.23 =
    /// 2.27, and the arc peaks near t = 0.71.
    /// </summary>
    void HandlePlayerJump()
    {
       if (mJumpHeight <= 0)
       {
           return;
       }
       // Gravity's y is negative, so Abs turns it into the downward term.
       float iDeltaDist = Mathf.Abs(Physics.gravity.y * mJumpTime * mJumpTime / 2);
       float iDistMoved = mCurrentJumpVelocity * mJumpTime;

       float iPrevJumpHeight = mJumpHeight;

       mJumpHeight = iDistMoved - iDeltaDist;
       
       // The first frame the height drops, a normal jump switches to the fall clip and a failed
       // jump to the fail-fall clip, once per jump.
       if (iPrevJumpHeight > mJumpHeight && mIsFalling == false && mCurrentAnim != Anims.ANIM_FALL_FAIL && mCurrentAnim != Anims.ANIM_FALL)
       {
       	   if(mCurrentAnim == Anims.ANIM_JUMP)
		   {
               PlayAnimation(Anims.ANIM_FALL, WrapMode.ClampForever);
		   }
		   else if(mCurrentAnim == Anims.ANIM_JUMP_FAIL)
		   {
               PlayAnimation(Anims.ANIM_FALL_FAIL, WrapMode.ClampForever);
		   }
           
           mIsFalling = true;
       }
       
       // Below 0.1 while falling, the matching landing clip starts.
       if(mJumpHeight < 0.1f && mIsFalling == true)
       {
		   if(mCurrentAnim == Anims.ANIM_FALL_FAIL)
		   {
               PlayAnimation(Anims.ANIM_LAND_FAIL, WrapMode.ClampForever);
		   }
		   else if(mCurrentAnim == Anims.ANIM_FALL)
		   {
               PlayAnimation(Anims.ANIM_LAND, WrapMode.ClampForever);
		   }
	   }
		
       // Doubling makes the arc run at twice real speed: with v 7 it lasts about 1.43 arc seconds,
       // roughly 0.71 real seconds.
       mJumpTime += Time.deltaTime * 2;

       // On landing, the jump state is reset; if the target obstacle is now behind the player
       // (negative dot with forward), it counts as cleared and scores.
       if (mJumpHeight < 0)
       {
           mJumpHeight = 0;
           
           if (mObstLeastDist != null)
           {
               Vector3 lDirObstacle = mObstLeastDist.transform.position - mPlayer.transform.position;
               
               if (Vector3.Dot(mPlayer.transform.forward, lDirObstacle) < 0)
               {
                   mScoringInstance.ScoringUpdate(((RunningTrackScoring)mScoringInstance)._SecondaryAction, true);
                   
                   TrackObstacle lTrackObstacle = TrackPiece.GetTrackObstacle(mObstLeastDist.name, _Track._Pieces[mCurrentSpline]._Obstacles);
                   if (lTrackObstacle != null)
                   {
                       mObstLeastDist = null;
                       lTrackObstacle.pPassed = true;
                   }
                   
                   FindObstacleLeastDistance();
               }
           }

           mCanJump = true;

           mIsFalling = false;
           mJumpTime = 0;
       }

       // Passes the current height to the controller as an upward move each frame.
       mPlayerController.pController.Move(Vector3.up * mJumpHeight);
    }

    /// <summary>
    /// Detects running past the target on the ground, triggers automatic jumps, then advances any
    /// jump.
    /// </summary>
    void UpdatePlayer()
    {
        if (mObstLeastDist != null)
        {
            // Vector from obstacle to player; a positive dot with the player's forward means the
            // player is already beyond the obstacle.
            Vector3 lDir = mPlayer.GetPosition() - mObstLeastDist.transform.position;

            float lCurDist = Vector3.Distance(mPlayer.GetPosition(), mObstLeastDist.transform.position);

            TrackObstacle lTrackObstacle = TrackPiece.GetTrackObstacle(mObstLeastDist.name, _Track._Pieces[mCurrentSpline]._Obstacles);
            if (lTrackObstacle != null && lCurDist < 3.0f)
            {
                // Within 3 units, at least 0.5 units past it along forward, and still grounded,
                // the runner failed to jump, so it counts as a collision.
                if (Vector3.Dot(mPlayer.pObject.transform.forward, lDir) >= 0.5f && mCanJump)
                {
                    // True unless the obstacle is both passed and collided.
                    if (!lTrackObstacle.pPassed || !lTrackObstacle.pCollided)
                    {
                        if (mObstLeastDist)
                        {
                            RunTrackBarrier lObstacleScript = (RunTrackBarrier)mObstLeastDist.GetComponent(typeof(RunTrackBarrier));
                            if (lObstacleScript)
                            {
                                lObstacleScript.StopRayCast();
                                OnObstacleCollided(mObstLeastDist);
                            }
                        }
                        mObstLeastDist = null;
                        
                        FindObstacleLeastDistance();
                        lTrackObstacle.pPassed = true;
                    }
                }
            }

            // Within 1.3 units and grounded outside a penalty, a weaker automatic jump (default 4
            // against 7) starts.
            if (lCurDist <= 1.3f && mCanJump && mHitTimer <= 0)
            {
                InitiateJump(_AutomaticJumpVelocity);
            }
        }
        HandlePlayerJump();
    }

    /// <summary>
    /// Truncates toward zero, e.g. 12.9 gives 12.
    /// </summary>
    int CalculateScore(float iDistance)
    {
        return (int)iDistance;
    }
    
    /// <summary>
    /// Accumulated here and consumed by UpdateSpeed in _ScoreDistanceMeter chunks.
    /// </summary>
    void UpdateGameEvents()
    {
        mDistance += mSpeed * Time.deltaTime;
    }

    /// <summary>
    /// Gives the opposite side; JUMP and NONE give NONE, so the first swing after start never
    /// counts as alternating.
    /// </summary>
    GameEventId GetAlternateGameEvent(GameEventId iGameEventId)
    {
        GameEventId lAlternateGameEvent = GameEventId.NONE;
        switch (iGameEventId)
        {
            case GameEventId.LEFT:
                lAlternateGameEvent = GameEventId.RIGHT;
                break;
            case GameEventId.RIGHT:
                lAlternateGameEvent = GameEventId.LEFT;
                break;
        }
        return lAlternateGameEvent;     
    }

    /// <summary>
    /// Adds the perfect-swing increment, raising the result to at least MIN_SLOWEST_SPEED, e.g.
    /// speed 0 plus 5 gives 10, the start of the slowest run band.
    /// </summary>
    void IncreaseSpeed()
    {
        float lNewSpeed = mSpeed + _SpeedPerfectIncrement;
        if (lNewSpeed < MIN_SLOWEST_SPEED)
        {
            lNewSpeed = MIN_SLOWEST_SPEED;
        }
        UpdateSpeed(lNewSpeed);
    }
    
    /// <summary>
    /// Picks the run animation for the new speed, updates particles and controller speed, awards
    /// distance score, then stores the new speed.
    /// </summary>
    void UpdateSpeed(float iSpeed)
    {
        if(WiiManager.pIsGamePaused)
            return;

        string lNewAnimation = GetAnimationFromSpeed(iSpeed);
        
        // Animation and particle changes only happen on the ground, so jump and fall clips are not
        // replaced mid-air.
        if(mCanJump)
        {
            if (lNewAnimation == Anims.ANIM_IDLE)
            {
                PlayAnimation(lNewAnimation, WrapMode.Loop);
            }
            else if (mCurrentAnim == Anims.ANIM_RACE_SLOWEST || mCurrentAnim == Anims.ANIM_RACE_SLOW
                         || mCurrentAnim == Anims.ANIM_RACE_NORMAL || mCurrentAnim == Anims.ANIM_RACE_FAST)
            {
    			// Between run clips the switch waits for the end of a cycle; any other clip, such
    			// as after a hit, is replaced at once.
    			if(mPlayerLegs.animation[mCurrentAnim] != null && lNewAnimation != mCurrentAnim)
    			{
    				// Fractional part of the loop time, e.g. 3.97 gives 0.97.
    				float lNormalizedValue = mPlayerLegs.animation[mCurrentAnim].normalizedTime - 
    					(int)mPlayerLegs.animation[mCurrentAnim].normalizedTime;
    					
                    if((lNormalizedValue) >= 0.95f)
                    {
                        PlayAnimation(lNewAnimation, WrapMode.Loop);
                    }
    			}
            }
            else
            {
                PlayAnimation(lNewAnimation, WrapMode.Loop);
            }
            UpdateParticles(iSpeed);
        }
        // The controller gets the previous mSpeed here, since the new value is stored only at the
        // end.
        if (lNewAnimation == Anims.ANIM_IDLE)
        {
            SetControllerSpeed(0.0f);
        }
        else
        {
            SetControllerSpeed(mSpeed);
            // One award per call, then the counter resets to 0, so with meter 1 a distance of 1.4
            // scores once and drops the 0.4.
            if (mDistance > _ScoreDistanceMeter)
            {
                mScoringInstance.ScoringUpdate(((RunningTrackScoring)mScoringInstance)._DistanceAction, true);
                mDistance = 0;
            }
        }
        mSpeed = iSpeed;
    }
    
    void UpdateParticles(float iSpeed)
    {
        UpdateCameraParticle(iSpeed);
        UpdateDustParticle(iSpeed);        
    }
    
    /// <summary>
    /// Scales dust linearly from 0 at speed 10 to 351 at speed 100, keeping the minimum 20 below
    /// the maximum.
    /// </summary>
    void UpdateDustParticle(float iSpeed)
    {
        if(mDustParticle == null)
            return;
        
        // Example: speed 55 gives (55 - 10) * 351 / 90 = 175.5, minimum 155.5.
        mDustParticle.maxEmission = (iSpeed - MIN_SLOWEST_SPEED) * MAX_DUST_EMIT / (100.0f - MIN_SLOWEST_SPEED); 
        mDustParticle.minEmission = mDustParticle.maxEmission - MIN_SLOW_SPEED;
    }
    
    /// <summary>
    /// Sets both speed-line emitters in proportion to speed above the threshold, and zeroes them
    /// otherwise.
    /// </summary>
    void UpdateCameraParticle(float iSpeed)
    {
        if (iSpeed > _MinSpeedForSpeedLines)
        {
            // Example: maximum emission 100, speed 50, _MaxRacingSpeed 100 gives 50.
            int iEmission = (int)(_MaxCameraParticleEmission * iSpeed / _MaxRacingSpeed);
            mCameraSpeedLinesEmitter.minEmission = iEmission;
            mCameraSpeedLinesEmitter.maxEmission = iEmission;
            mRunningSpeedLinesEmitter.minEmission = iEmission;
            mRunningSpeedLinesEmitter.maxEmission = iEmission;
            
        }
        else
        {
            // Only writes zero when emission is not already zero.
            if (mCameraSpeedLinesEmitter.minEmission != 0)
            {
                mCameraSpeedLinesEmitter.minEmission = 0;
                mCameraSpeedLinesEmitter.maxEmission = 0;
                mRunningSpeedLinesEmitter.minEmission = 0;
                mRunningSpeedLinesEmitter.maxEmission = 0;
            }
        }
    }

    /// <summary>
    /// Quadratic drag per frame: speed - speed*speed*c.
    /// </summary>
    void DecreaseAvatarSpeed()
    {
        float lNewSpeed;
        if (mInputTimer <= 0.3f)
        {
            // Example: speed 50 at Medium loses 2500 * 0.00007 = 0.175, giving 49.825; the
            // secondary factor 0.0001 gives 49.75.
            lNewSpeed = mSpeed - mSpeed * mSpeed * mPrimaryDragCoefficient;
        }
        else
        {
            lNewSpeed = mSpeed - mSpeed * mSpeed * mSecDragCoefficient;
        }
        UpdateSpeed(lNewSpeed);
    }

    /// <summary>
    /// Alternating sides speeds the runner up and resets the count; repeating a side counts up, and
    /// from the third repeat on each one scores the primary action as failed.
    /// </summary>
    void ProcessSwing(GameEventId iGameEventId)
    {
        // Example L, R, R, R, R: L counts 1 (no previous side), R alternates and resets, then R,
        // R, R count 1, 2, 3 and the last one is penalized.
        GameEventId lAlternateGameEvent = GetAlternateGameEvent(mCurGameEventId);
        if (iGameEventId == lAlternateGameEvent)
        {
            mNonAlternateCount = 0;
            IncreaseSpeed();   
        }
        else
        {
            mNonAlternateCount++; 
            if (mNonAlternateCount >= 3)
            {
                 mScoringInstance.ScoringUpdate(((RunningTrackScoring)mScoringInstance)._PrimaryAction, false);
            }
        }  
            
        if (mCurGameEventId != iGameEventId)
        {
            mCurGameEventId = iGameEventId;
        }
        // Clamps to 0 to 100 through UpdateSpeed so animation and controller follow.
        UpdateSpeed(Mathf.Clamp(mSpeed, 0, 100.0f));
        SetControllerSpeed(mSpeed);
    }

    /// <summary>
    /// Starts the race: RACING and GAME states, no penalty, and a fresh nearest-obstacle search.
    /// </summary>
    public override void StartPlay()
    {
        base.StartPlay();
        mPlayer.pState = AvAvatarState.PAUSED;
        mPlayer.pState = AvAvatarState.IDLE;
        
        mGameState = GameState.RACING;
        mGenGameState = GenGameState.GAME;
        mPlayerController.pCurrentAnimation = Anims.ANIM_RACE_NORMAL;

        mHitTimer = 0;

        // Cleared first because FindObstacleLeastDistance keeps an existing target.
        mObstLeastDist = null;
        FindObstacleLeastDistance();
    }
    
    /// <summary>
    /// Resets jump, speed, input and score for the countdown; GenGameState is POST_GAME here, so
    /// gestures do nothing until StartPlay.
    /// </summary>
    public override void InitiateCountdown()
    {
        base.InitiateCountdown();
        mCanJump = true;
        mJumpHeight = 0;
        SetControllerSpeed(0);
        mPlayer.pInputEnabled = false;
        PlayAnimation(Anims.ANIM_IDLE, WrapMode.Loop);
        mGenGameState = GenGameState.POST_GAME;
        mScoringInstance.ResetScore();

        mCameraSpeedLinesEmitter.minEmission = 0;
        mCameraSpeedLinesEmitter.maxEmission = 0;
        mRunningSpeedLinesEmitter.minEmission = 0;
        mRunningSpeedLinesEmitter.maxEmission = 0;
    }

    /// <summary>
    /// Plays the clip on the SFX pool; a null clip is ignored.
    /// </summary>
    private void PlaySFX(AudioClip iSFX)
	{
		if(iSFX != null)
		{
	        SnChannel.Play(iSFX, "SFX_Pool", true);
            
		}
	
    }
    
    /// <summary>
    /// Starts a jump only from the ground, with the given launch velocity.
    /// </summary>
    void InitiateJump(float iJumpVelocity)
    {
        if (mCanJump == false)
            return;

        PlaySFX(_ClearObstacle);
        
        mCurrentJumpVelocity = iJumpVelocity;
        float deltaTime = Time.deltaTime;
        // First-step height; e.g. v 7 and dt 0.02 give 0.14 - 0.00196, about 0.138.
        mJumpHeight = mCurrentJumpVelocity * deltaTime + Physics.gravity.y * deltaTime * deltaTime /2; 
        // Blocks further jumps and freezes controller speed changes until landing.
        mCanJump = false;
        mIsFalling = false;
        // The first step uses unscaled deltaTime; HandlePlayerJump doubles later steps.
        mJumpTime += deltaTime;
        
        PlayAnimation(Anims.ANIM_JUMP, WrapMode.ClampForever);
    }
    
    /// <summary>
    /// Stops the runner, shows results and plays the game-over sound.
    /// </summary>
    public override void EndGame()
    {
		base.EndGame();
        
        // Set before SetControllerSpeed(0) so the airborne guard does not block the stop.
        mCanJump = true;
        mJumpHeight = 0;
        SetControllerSpeed(0);

        ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _TotalGameTime);

        //end of game animations
        PlayAnimation(Anims.ANIM_IDLE, WrapMode.Loop);

        mGenGameState = GenGameState.POST_GAME;
        mCameraSpeedLinesEmitter.minEmission = 0;
        mCameraSpeedLinesEmitter.maxEmission = 0;
        mRunningSpeedLinesEmitter.minEmission = 0;
        mRunningSpeedLinesEmitter.maxEmission = 0;

        PlaySFX(_GameOver);
    }
    
    /// <summary>
    /// Ignored while airborne or when unchanged; otherwise converts the 0 to 100 speed to
    /// controller units, e.g. 50 with _MaxRacingSpeed 20 gives 10.
    /// </summary>
    protected override void SetControllerSpeed(float speed)
    {
        //prevent controller speed from updating while jumping
        if(mCanJump == false || speed == mPlayerController.Speed)
            return;
 
        //descale the speed of the player so that it can correctly move
        mPlayerController.Speed = speed * _MaxRacingSpeed / 100.0f;
    }
    
    /// <summary>
    /// Runs when a new track piece attaches; it refreshes animation and speed and resets that
    /// piece's obstacle flags.
    /// </summary>
    public override void OnTrackPieceAttached()
    {   
        // A name no run clip matches, so UpdateSpeed plays the run clip at once instead of waiting
        // for a cycle end.
        mCurrentAnim = "NONE";
        mPlayer.pState = AvAvatarState.IDLE;
        UpdateSpeed(mSpeed);
        mPlayerController.pCurrentAnimation = Anims.ANIM_RACE_NORMAL;
        
        // Obstacles are reused, so their passed and collided flags are cleared for the new piece.
        foreach (TrackObstacle lTrackObstacle in _Track._Pieces[mCurrentSpline]._Obstacles)
        {
            lTrackObstacle.pCollided = false;
            lTrackObstacle.pPassed = false;
        }

        // Keeps the current target if one is still set.
        FindObstacleLeastDistance();
        
        UtDebug.Log("The track piece : "+_Track._Pieces[mCurrentSpline]._PieceObject.name, 3);
    }
    
    /// <summary>
    /// At 90% of the hit or failed-landing clip, unless the race ended, the runner stops and is
    /// invincible for the penalty time.
    /// </summary>
    void OnAnimEvent(AvAvatarAnimEvent inEvent)
    {
        AnimEventID lAnimEvent = (AnimEventID)inEvent.mData._ID;
        string lAnimName = "NONE";
        lAnimName = inEvent._Animation;
        
        switch(lAnimEvent)
        {
            case AnimEventID.ENDED :  
                switch(lAnimName)
                {
                  case "TakeHit":
                  case Anims.ANIM_LAND_FAIL:
                      if (mGameState == GameState.ENDED)
                      {
                          break;
                      }
                       UpdateSpeed(0);
                       mPlayerController._InvincibleTime = _PenaltyTime;
                  break;
                }      
                break;
        }
		
	}


    /// <summary>
    /// Applies one obstacle hit: scoring, HIT state with penalty timer, sound, rumble, a stop and a
    /// fail animation.
    /// </summary>
    void OnObstacleCollided(GameObject obstacle)
    {
        if (mPlayerController == null)
            return;

        // A running penalty blocks further hits, so one penalty per window.
        if (mHitTimer > 0)
        {
            return;
        }
        
        // Sets the shared sync window for alias obstacles even when the obstacle is not found on
        // the current piece.
        mCollided = true;
        mCollisionTimer = 3.0f;
       
        TrackObstacle lTrackObstacle = TrackPiece.GetTrackObstacle(obstacle.name, _Track._Pieces[mCurrentSpline]._Obstacles);
        // Obstacles not on the current piece, or already hit, give no penalty.
        if (lTrackObstacle == null)
        {
            return;
        }
        
        if (lTrackObstacle.pCollided)
        {
            return;
        }
        
        // Marking it first makes a repeated call for the same obstacle return above.
        lTrackObstacle.pCollided = true;
        mScoringInstance.ScoringUpdate(((RunningTrackScoring)mScoringInstance)._SecondaryAction, false);
        
        if (obstacle)
        {
            RunTrackBarrier lObstacleScript = (RunTrackBarrier)obstacle.GetComponent(typeof(RunTrackBarrier));
            if (lObstacleScript)
            {
                lObstacleScript.StopRayCast();
            }
        }
        mObstLeastDist = null;
        FindObstacleLeastDistance();
        
        //setup the hit variables
        mHitTimer = _PenaltyTime;
        mGameState = GameState.HIT;

        PlaySFX(_ObstacleCollision);
        WiiManager.PlayWiiMote(_ObstacleCollision, (int)mControllerNum);
        WiiManager.RumbleWiiMote((int)mControllerNum, 0.15f);

        mPlayerController.Speed = 0;
        // Airborne hits switch to the fail jump or fail fall clip, which HandlePlayerJump carries
        // on to the failed landing; grounded hits play TakeHit.
        if (mCanJump == false)                
        {
           if (mIsFalling)
               PlayAnimation(Anims.ANIM_FALL_FAIL, WrapMode.ClampForever);
            else
               PlayAnimation(Anims.ANIM_JUMP_FAIL, WrapMode.ClampForever);
        }
        else
        {
           PlayAnimation("TakeHit", WrapMode.ClampForever);
        }

        //do a little bounce to signify hit
        Rigidbody obstacleRigidbody = (Rigidbody)obstacle.GetComponent(typeof(Rigidbody));
        // Spins the obstacle about its own right axis as hit feedback.
        if(obstacleRigidbody)
        {
            obstacleRigidbody.AddRelativeTorque((obstacle.transform.right) * -150.0f);
        }
    }

    /// <summary>
    /// Maps speed to a run clip, e.g. 45 gives normal, 20 gives slow, and 9.9 gives idle.
    /// </summary>
    string GetAnimationFromSpeed(float speed)
    {
        float iDistance = speed;
        if (iDistance >= MIN_FAST_SPEED)
        {
            return Anims.ANIM_RACE_FAST;
        }
        else if (iDistance < MIN_FAST_SPEED && iDistance >= MIN_NORMAL_SPEED)
        {
            return Anims.ANIM_RACE_NORMAL;
        }
        else if (iDistance < MIN_NORMAL_SPEED  && iDistance >= MIN_SLOW_SPEED)
        {
            return Anims.ANIM_RACE_SLOW;
        }
        else if (iDistance < MIN_SLOW_SPEED && iDistance >= MIN_SLOWEST_SPEED)
        {
            return Anims.ANIM_RACE_SLOWEST;
        } else
        {
            return Anims.ANIM_IDLE;
        }
    }
    
    /// <summary>
    /// Copies this instance's obstacle transforms on a piece into the other instance's alias info,
    /// then moves this instance's alias pairs to the transforms the other instance recorded here.
    /// </summary>
    void UpdateAliasObstacle(int iTrackIndex)
    {
        if (_Track._Pieces == null)
            return;
            
        if(_Track._Pieces.Length == 0 || iTrackIndex >= _Track._Pieces.Length)
            return;
        
        if(_Track._Pieces[iTrackIndex]._Obstacles == null)
            return;
            
        for (int i = 0; i < _Track._Pieces[iTrackIndex]._Obstacles.Length; i++)
        {
            // Stops while RecordObstPos is waiting, so its recording is not overwritten.
            if(mInObstTransformUpdate == true)
                break;
            GameObject lSelf = _Track._Pieces[iTrackIndex]._Obstacles[i]._Obstacle;
            
            // The x shift is 10000 in opposite directions depending on whether this object is
            // named PfGameInstance.
            if(this.name == "PfGameInstance"){
                mOtherInstance.mAliasTrackInfo[iTrackIndex].pAliasObstacleInfo[i].pPosition = 
                    lSelf.transform.position - new Vector3(10000, 0, 0);
            }else{
                mOtherInstance.mAliasTrackInfo[iTrackIndex].pAliasObstacleInfo[i].pPosition = 
                    lSelf.transform.position + new Vector3(10000, 0, 0);
            }
            mOtherInstance.mAliasTrackInfo[iTrackIndex].pAliasObstacleInfo[i].pRotation = lSelf.transform.rotation;
            // The pair is the alias copy linked in AddAliasObstacles.
            GameObject lAlias = RunTrackBarrier.GetPair(lSelf);
            if(lAlias)
            {
                lAlias.transform.position = mAliasTrackInfo[iTrackIndex].pAliasObstacleInfo[i].pPosition;
                lAlias.transform.rotation = mAliasTrackInfo[iTrackIndex].pAliasObstacleInfo[i].pRotation;
            }

        }
    }

    /// <summary>
    /// After the base update, syncs alias obstacles only during the shared collision window and
    /// only once instances are linked.
    /// </summary>
    public override void MultiplayerUpdate()
    {
        if (mAliasList == null)
        {
            return;
        }
        base.MultiplayerUpdate();

        if (!mCollided)
        {
            return;
        }
        if (mOtherInstance == null)
            return;

        int lIndex = mCurrentSpline;
        // The next piece may be out of range; UpdateAliasObstacle's index check returns for it.
        if (lIndex < _Track._Pieces.Length)
        {
            UpdateAliasObstacle(mCurrentSpline);
            UpdateAliasObstacle(mCurrentSpline + 1);
        }
    }
    
    /// <summary>
    /// Runs once per instance: clones every obstacle as a linked alias, parked off-track and
    /// inactive.
    /// </summary>
    public void AddAliasObstacles(RunTrackBarrier[] iObstacleScripts)
    {
        if (mIsAliasObstacleMade)
            return;
        
        mIsAliasObstacleMade = true;
        
        foreach (RunTrackBarrier lObstacleScript in iObstacleScripts)
        {
            GameObject lObstacle = Instantiate(lObstacleScript.gameObject) as GameObject;
            lObstacle.transform.parent = lObstacleScript.gameObject.transform.parent;
            lObstacle.name = lObstacleScript.gameObject.name + "Alias";
            // An inactive source is switched on during cloning and switched off again afterwards.
            bool iWasActive = lObstacleScript.gameObject.active;
            if (!iWasActive)
                lObstacleScript.gameObject.SetActiveRecursively(true);
                
            RunTrackBarrier lObstacleScriptAlias = (RunTrackBarrier)lObstacle.GetComponent(typeof(RunTrackBarrier));
            
            if (lObstacleScriptAlias == null || lObstacleScript == null)
                continue;
            
            // The link goes both ways so either object can find the other.
            lObstacleScriptAlias.pPair = lObstacleScript;
            lObstacleScript.pPair = lObstacleScriptAlias;
            
            // Parked at INVALID_POS until OnObstacleAdded places it.
            lObstacle.transform.position = INVALID_POS;
            
            if (!iWasActive)
                lObstacleScript.gameObject.SetActiveRecursively(false);
            
            lObstacle.gameObject.SetActiveRecursively(false);
            mBarrierAliasList.Add(lObstacleScriptAlias);
            
        }
    }

    /// <summary>
    /// Places an obstacle and its alias side by side in lanes once both instances are linked and
    /// their tracks are set up.
    /// </summary>
    protected override void OnObstacleAdded(int iTrackIndex, int iObstacleIndex)
    {
        // Before pairing, obstacles keep their single-player placement.
        if (mOtherInstance == null || !mIsMultipleInstanceReady || !mBothSetupTrackReady)
            return;

        if (iTrackIndex >= _Track._Pieces.Length)
        {
            UtDebug.LogError("The track index is more!!! " + iTrackIndex);
            return;
        }

        TrackPiece lTrackPiece = _Track._Pieces[iTrackIndex];

        if (lTrackPiece._Obstacles.Length == 0)
        {
            UtDebug.LogError("The obstacle lenght is zero!!! " + iObstacleIndex);
            return;
        }

        if (iObstacleIndex >= lTrackPiece._Obstacles.Length)
        {
            //This is a null obstacle slot -> ignorable
            return;
        }

        GameObject lObstacle = lTrackPiece._Obstacles[iObstacleIndex]._Obstacle;

        // INVALID_POS means no lane offset is available.
        Vector3 lOffset = GetPlacementOffset();
        if (lOffset == INVALID_POS)
        {
            return;
        }

        RunTrackBarrier lObstacleScript = (RunTrackBarrier)lObstacle.GetComponent(typeof(RunTrackBarrier));
        if (lObstacleScript == null)
        {
            return;
        }

        if (lObstacleScript.pPair == null)
            return;

        lObstacleScript.pPair.gameObject.SetActiveRecursively(true);
        
        // Offset x is scaled by 1.2 along the obstacle's right, e.g. x 2 puts the alias 2.4 right
        // and moves the original 2.4 left.
        Vector3 lRightDir = (Vector3)(lObstacle.transform.right * 1.2f);

        RunTrackBarrier.GetPair(lObstacle).transform.position = lObstacle.transform.position + (lOffset.x * lRightDir);


        RunTrackBarrier.GetPair(lObstacle).transform.rotation = Quaternion.Euler(lTrackPiece._Obstacles[iObstacleIndex]._Rotation);

        lObstacle.transform.position = lObstacle.transform.position -  (lOffset.x * lRightDir);

        // The alias rigidbody is reset under its parent and made dynamic with gravity.
        Rigidbody lRigidbody = (Rigidbody)lObstacleScript.pPair.GetComponentInChildren(typeof(Rigidbody));
        if (lRigidbody != null)
        {
            if (lObstacleScript.pPair.transform.childCount > 0)
            {
                lRigidbody.transform.localRotation = Quaternion.identity;
                lRigidbody.transform.localPosition = Vector3.zero;
            }
            lRigidbody.freezeRotation = false;
            lRigidbody.useGravity = true;
            lRigidbody.isKinematic = false;
        }

        // Records the alias transform after it has had time to move.
        StartCoroutine(RecordObstPos(iTrackIndex, iObstacleIndex));
    }
    /// <summary>
    /// After base setup, hides the aliases of obstacles that are inactive.
    /// </summary>
    protected override void SetupTrack()
    {
        base.SetupTrack();

        foreach (GameObject lObstacle in _Obstacles)
        {
            if (!lObstacle.active)
            {
                GameObject lAlias = RunTrackBarrier.GetPair(lObstacle);
                if(lAlias)
                {
                    lAlias.SetActiveRecursively(false);
                }
            }
        }
    }

    /// <summary>
    /// Waits one second, then stores the alias pose if this instance is on the same or a later
    /// piece than the other.
    /// </summary>
    IEnumerator RecordObstPos(int iTrackIndex, int iObstacleIndex)
    {
        // Held during the wait so UpdateAliasObstacle leaves the alias info alone.
        mInObstTransformUpdate = true;
        yield return new WaitForSeconds(1.0f);

        TrackPiece lTrackPiece = _Track._Pieces[iTrackIndex];

        if (lTrackPiece._Obstacles.Length == 0)
        {
            UtDebug.LogError("The obstacle lenght is zero!!! " + iObstacleIndex);
        }

        GameObject lObstacle = lTrackPiece._Obstacles[iObstacleIndex]._Obstacle;

        // Only the instance that is not behind records, so the trailing one does not overwrite it.
        if (mCurrentSpline >= mOtherInstance.mCurrentSpline)
        {
            mAliasTrackInfo[iTrackIndex].pAliasObstacleInfo[iObstacleIndex].pPosition = RunTrackBarrier.GetPair(lObstacle).transform.position;
            mAliasTrackInfo[iTrackIndex].pAliasObstacleInfo[iObstacleIndex].pRotation = RunTrackBarrier.GetPair(lObstacle).transform.rotation;
        }

        mInObstTransformUpdate = false;
    }

    /// <summary>
    /// Links the two registered instances and builds their aliases; the shared flag makes this run
    /// once per pair.
    /// </summary>
    public override void OnMultipleGameInstanceReady()
    {
        if (mIsMultipleInstanceReady)
        {
            return;
        }

        mIsMultipleInstanceReady = true;

        RunningTrack lRunTrackOne = mInstances[0] as RunningTrack;
        RunningTrack lRunTrackTwo = mInstances[1] as RunningTrack;

        lRunTrackOne.mOtherInstance = lRunTrackTwo;
        lRunTrackTwo.mOtherInstance = lRunTrackOne;

        lRunTrackOne.SetupTrack();
        lRunTrackTwo.SetupTrack();

        // Set before the OnObstacleAdded calls below, which return unless it is true.
        mBothSetupTrackReady = true;

        // Aliases must exist before OnObstacleAdded, which needs each obstacle's pair.
        lRunTrackOne.AddAliasObstacles(lRunTrackOne.pObstacleScripts);
        lRunTrackTwo.AddAliasObstacles(lRunTrackTwo.pObstacleScripts);

        //The second track is an obstacle track and is should always be visible
        if (_Track != null)
        {
            // With more than two pieces, piece 1's obstacles are placed in both lanes straight
            // away.
            if (_Track._Pieces != null)
            {
                if (_Track._Pieces.Length > 2)
                {
                    if (_Track._Pieces[1]._Obstacles != null)
                    {
                        for (int i = 0; i < _Track._Pieces[1]._Obstacles.Length; i++)
                        {
                            lRunTrackOne.OnObstacleAdded(1, i);
                            lRunTrackTwo.OnObstacleAdded(1, i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registers this instance in the shared list once; the second registration links the pair.
    /// </summary>
    protected override void SetupOtherAliasInstances()
    {
        base.SetupOtherAliasInstances();
        if (mInstances == null)
        {
            mInstances = new ArrayList();
            mInstances.Add(this);
        }
        else
        {
            //Add me  to the entry
            if(mInstances.Contains(this) == false)
                mInstances.Add(this);
        
        }
        
        //If there are two instance of the game instance component, then proceed to the next step
        if(mInstances.Count == 2)
        {
            // Exactly two registered instances start the pairing.
            OnMultipleGameInstanceReady();
        }
        
    }
    
    /// <summary>
    /// Clears the shared instance list so a later session registers from scratch, and releases the
    /// SFX channel.
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();
        if (mInstances != null)
        {
            mInstances.Clear();
            mInstances = null;
        }
        
        if(mSFXChannel != null)
            mSFXChannel.Release();
    }
    /// <summary>
    /// Hides an obstacle's alias when the original is disposed; missing obstacles or aliases are
    /// ignored.
    /// </summary>
    protected override void OnDisposeObstacle(RaceSimulator.TrackObstacle iTrackObstacle)
    {
        if (iTrackObstacle == null)
            return;

        if (iTrackObstacle._Obstacle == null)
            return;

        GameObject lAlias = RunTrackBarrier.GetPair(iTrackObstacle._Obstacle);
        if (lAlias == null)
            return;

        lAlias.SetActiveRecursively(false);
    }
}
