/*
 * Runs a tire-run drill in which an avatar hops forward one tire row at a time, alternating left
 * and right hops, and can side-step across the track to avoid obstacles. Input arrives as
 * TireRunGameEvent objects in OnInputEvent, which accepts one action at a time in the Play state
 * and stores it in mAction. Update then carries the action out, moving through the Play, Move,
 * Stumble and TouchDown states while the camera keeps a fixed offset from the avatar. Obstacles
 * come from a fixed pool and are placed on tire rows using bit patterns for the current
 * difficulty, and passed tires are slid ahead so the track seems endless. Collisions reported to
 * OnObstacleCollided cause a stumble penalty or, for a Touchdown object, a score and a full track
 * reset. Init depends on PreInit having set up the avatar reference, start position and obstacle
 * pool; for controller number 1, Init calls PreInit itself.
 */
using UnityEngine;

public class TireRunGame : GameInstance
{
    /// <summary>
    /// Player actions; END is not an action but the count used by pEventNames, so any new action
    /// must go before it.
    /// </summary>
    public enum Action
    {
        None,
        MoveLeft,
        MoveRight,
        SideLeft,
        SideRight,
        END
    }

    /// <summary>
    /// Phases that Update and OnInputEvent switch on; mGameState starts as Init, which Update
    /// ignores until ChangeState moves it on.
    /// </summary>
    public enum GameState
    {
        Init,
        Countdown,
        Play,
        Move,
        Stumble,
        TouchDown,
        Land,
        End
    }

    /// <summary>
    /// Event ID returned by RestartEvent; OnInputEvent calls RestartGame when it sees it.
    /// </summary>
    public const int EVENT_ID_RESTART = -1;
    /// <summary>
    /// Event ID returned by every TireRunGameEvent; OnInputEvent treats these as player actions.
    /// </summary>
    public const int EVENT_ID_ACTION = 1;

    public GameSounds _GameSounds;
    public int _MaxObstacle;
    public int _GameTime;
    public int _TotalObstacle;
    public int _EasyDiffLastIdx;
    public int _LastIdx;
    /// <summary>
    /// Score value for EASY; PreInit replaces it with _BonusScoreMD or _BonusScoreHD for MEDIUM or
    /// HARD difficulty.
    /// </summary>
    public int _BonusScore;
    public int _BonusScoreMD;
    public int _BonusScoreHD;
    /// <summary>
    /// Number of clean hops between feedback calls in Update; it is used as a modulus, so it must
    /// not be zero.
    /// </summary>
    public int _FeedBackTireNum;
    /// <summary>
    /// Forward distance of each hop; SetupTire also adds it to the first tire's distance from the
    /// start.
    /// </summary>
    public float _TireDiameter;
    /// <summary>
    /// Spacing between consecutive tires along the avatar's forward axis, and the gap LoopTire
    /// leaves behind the tire that a recycled tire is placed after.
    /// </summary>
    public float _OffsetX;
    /// <summary>
    /// Seconds spent in Stumble before play resumes.
    /// </summary>
    public float _StumblePenaltyTime;
    /// <summary>
    /// Seconds spent in TouchDown before the track is reset.
    /// </summary>
    public float _TouchDown;
    /// <summary>
    /// Fraction of the remaining distance covered each frame during a hop, not a duration; 0.5
    /// halves the gap every frame.
    /// </summary>
    public float _MoveTime;
    /// <summary>
    /// Per-frame lerp fraction for side steps; OnInputEvent overwrites it with half the jump clip's
    /// length on each side step.
    /// </summary>
    public float _SideStepTime;
    /// <summary>
    /// Per-frame lerp fraction used to slide the recycled tire to its new place.
    /// </summary>
    public float _TireShiftTime;
    public float _RumbleDuration;
    public float _CameraXOffset;
    public float _CameraZOffset;
    public float _CameraYOffset;
    public Vector3 _BlockerScale;
    public GameObject _Obstacle;
    public GameObject _Camera;
    public GameObject[] _Tires;
    public GameObject _ParticleTouchdown;
    /// <summary>
    /// Absolute world Y given to the touchdown particle, not an offset from the avatar.
    /// </summary>
    public float _ParticleTouchdownYOffset;

    public string _IdleAnim;
    public string _HopLeft;
    public string _HopRight;
    public string _HopLeftIdle;
    public string _HopRightIdle;
    public string _JumpLeft;
    public string _JumpRight;
    public string _Stumble;

    /// <summary>
    /// Clips played through SnChannel on the SFX_Pool channel, except _SndTouchdown, which goes to
    /// VO_Pool.
    /// </summary>
    [System.Serializable]
    public sealed class GameSounds
    {
        public AudioClip _SndTireRunLeft;
        public AudioClip _SndTireRunRight;
        public AudioClip _SndTireHop;
        public AudioClip _SndTireScore;
        public AudioClip _SndTireHit;
        public AudioClip _SndTouchdown;  
    }

    /// <summary>
    /// Marker layout for one tire row of five markers. Each X is an obstacle, and the value is the
    /// name read as binary, so the rightmost letter is bit 0 and marker child 0. For example, oXoXo
    /// is 10, which has bits 1 and 3 set and places obstacles at markers 1 and 3.
    /// </summary>
    [System.Serializable]
    public enum RowPattern
    {
        ooooo, //0
        ooooX, //1
        oooXo, //2
        oooXX, //3
        ooXoo, //4
        ooXoX, //5
        ooXXo, //6
        ooXXX, //7
        oXooo, //8
        oXooX, //9
        oXoXo, //10
        oXoXX, //11
        oXXoo, //12
        oXXoX, //13
        oXXXo, //14
        oXXXX, //15
        Xoooo, //16
        XoooX, //17
        XooXo, //18
        XooXX, //19
        XoXoo, //20
        XoXoX, //21
        XoXXo, //22
        XoXXX, //23
        XXooo, //24
        XXooX, //25
        XXoXo, //26
        XXoXX, //27
        XXXoo, //28
        XXXoX, //29
        XXXXo, //30
        XXXXX  //31
    }

    [System.Serializable]
    public class PatternEntry
    {
        public RowPattern _Row = RowPattern.ooooo;
    }

    /// <summary>
    /// Obstacle pattern for one difficulty; PrepareObstaclePattern copies the _RowList entries of
    /// every matching ObstacleInfo into mObstaclePatterns.
    /// </summary>
    [System.Serializable]
    public class ObstacleInfo
    {
        public GameManager.Difficulty _DiffLevel = GameManager.Difficulty.EASY;
        public PatternEntry[] _RowList;
    }

    /// <summary>
    /// Pattern list set in the inspector; PrepareObstaclePattern reads it once and Init then sets
    /// it to null, so afterwards only mObstaclePatterns holds the patterns.
    /// </summary>
    public ObstacleInfo[] _ObstaclePattern;
    /// <summary>
    /// Names of the Action values from None up to but not including END, so index i holds the name
    /// of Action i.
    /// </summary>
    public override string[] pEventNames
    {
        get
        {
            int len = (int)Action.END;
            string[] eventNames = new string[len];
            for (int i = 0; i < len; i++)
            {
                eventNames[i] = ((TireRunGame.Action)i).ToString();
            }

            return eventNames;
        }
    }

    /// <summary>
    /// Direction of the last forward hop, or None after a side step, a stumble or a reset.
    /// </summary>
    public Action pLastMoveAction
    {
        get { return mLastMoveAction; }
    }

    private AvAvatar        mAvatar;
    private Vector3         mCamOffset;
    private GameObject      mLastTire;
    private Vector3         mStartPos;
    private Vector3         mTargetPos;
    private int             mTireRow;                           //the row that the next action will move to
    private bool            mDisableLoop = false;			    // the optimization for tire loop end.
    /// <summary>
    /// Side-step counters that move in opposite directions. Each is capped below 2, so the avatar
    /// stays within two side steps of its starting lane on either side. For example, two SideLeft
    /// actions leave left at 2 and right at -2, which blocks a third left step; four SideRight
    /// steps are then allowed.
    /// </summary>
    private int             mStepLeftCount;
    private int             mStepRightCount;
    private int             mStepMoveCount;
    /// <summary>
    /// Forward hops since the last stumble or reset; because it is a byte, it wraps to 0 after 255.
    /// </summary>
    private byte            mNoObstacleHitTireCnt;
    private Action          mAction;
    private Action          mLastMoveAction;                    // last move Action
    private GameState       mGameState;
    /// <summary>
    /// Countdown in seconds for the Stumble and TouchDown states; Update decreases it every frame
    /// outside Init, Countdown and End.
    /// </summary>
    private float           mAccumTime;

    //Obstacle
    private GameObject[]    mObstacles;
    /// <summary>
    /// Pool cursor; it is incremented before use and wraps to 0, so the first placement takes
    /// mObstacles[1].
    /// </summary>
    private int             mLstObstIdx;
    /// <summary>
    /// Pattern bytes indexed by [pattern, column], built by PrepareObstaclePattern.
    /// </summary>
    private byte[,]         mObstaclePatterns;
    private int             mNumRow = 0;
    /// <summary>
    /// Read cursor into mObstaclePatterns; SpawnObstacle draws a new random pattern whenever
    /// mCurCol is a multiple of 5.
    /// </summary>
    private int             mCurRow = 0;
    private int             mCurCol = 0;

    //animations
    private string          mCurAnim;
    private GameObject      mLoopTire;      //the tire that will be moved deeper so the player doesnt have to walk forever
    private Vector3         mTireDestnPos;  //the target position for the tire that will be looped


    public void Awake()
    {
        mInputStylesSupported = (int)InputStyle.NUNCHUK;

        // if the obstacle's parent has a blocker, then all obstacles will share the blocker,
        //otherwise, instantiate a blocker and give it to each obstacle
        mHasBlocker = true;
        // The particle object is optional, and every later use of it is guarded the same way.
        if (!_ParticleTouchdown) return;
        //set false at the beginning.
        GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
        _ParticleTouchdown.SetActiveRecursively(false);
    }

    #region override function

    /// <summary>
    /// Binds the avatar, builds the obstacle pool and picks the bonus score; Init and SetupTire
    /// later rely on mAvatar, mStartPos and mObstacles set here.
    /// </summary>
    public override void PreInit()
    {
        GameObject avatarObj = null;
        avatarObj = gameObject.transform.FindChild("PfAvatarTire").gameObject;

        UtDebug.Assert(avatarObj != null, " Avatar data not found");

        // Player-specific avatar setup runs only when a PlayerManager exists.
        if (PlayerManager.pInstance != null)
        {
            PlayerData data = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            data.InitAvatar(avatarObj);
        }

        mAvatar = avatarObj.GetComponent("AvAvatar") as AvAvatar;

        PlayAnimation(_IdleAnim, WrapMode.Loop);

        // the first obstacle is got from prefab
        Obstacle obj = _Obstacle.GetComponent(typeof(Obstacle)) as Obstacle;

        // The prefab obstacle reports collisions to this game; when a shared blocker is used, the
        // prefab is destroyed below.
        obj.pParent = gameObject;
        obj._SendCollisionWith = true;

        //tire parent needs to be setup before Init is called
        UtDebug.Assert(_Tires.Length != 0, " Tires are not setup!");

        // Setup sharing Blocker
        if (mHasBlocker && mBlocker)
        {
            Destroy(_Obstacle);               // get ride of original blocker
            _Obstacle = null;                 // clear prefab blocker
            _Obstacle = mBlocker.gameObject;  // assign sharing blocker;

            // re-setup parameters of blocker
            _Obstacle.name = "PfBlocker0";
            // Parked far below the track until SpawnObstacle places it; y -1000 is the hidden
            // position used throughout this class.
            _Obstacle.transform.position = Vector3.up * -1000;
            // The shared blocker gets its own trigger box and Obstacle component, because
            // mBlocker's object replaces the prefab.
            BoxCollider blockerBox = _Obstacle.AddComponent(typeof(BoxCollider)) as BoxCollider;
            blockerBox.isTrigger = true;
            blockerBox.center = new Vector3(0.0f, -0.8f, 0.0f);
            blockerBox.size = new Vector3(1.8f, 0.4f, 1.1f);
            _Obstacle.transform.localScale = _BlockerScale;

            Obstacle blockerObj = _Obstacle.AddComponent(typeof(Obstacle)) as Obstacle;
            blockerObj._ForceCollision = true;
            blockerObj.pParent = gameObject;
        }

        // save obstacles to mObstacles;
        mObstacles = new GameObject[_TotalObstacle];
        // Slot 0 is the prefab or the shared blocker, and slots 1 and up are clones of it, so
        // _TotalObstacle must be at least 1.
        mObstacles[0] = _Obstacle;

        // from index 1 instantiate obstacle.
        for (int i = 1; i < _TotalObstacle; i++)
        {
            // Each clone is parked at its own depth, -1000 times its index, until it is first
            // used.
            GameObject obstacleClone = Instantiate(_Obstacle, Vector3.up * -1000 * i, Quaternion.identity) as GameObject;
            obstacleClone.transform.parent = this.transform;
            obstacleClone.name = "PfBlocker" + i;
            Obstacle obstacle = obstacleClone.GetComponent(typeof(Obstacle)) as Obstacle;
            obstacle._SendCollisionWith = true;
            obstacle.pParent = gameObject;
            obstacle._ForceCollision = true;

            mObstacles[i] = obstacleClone;
        }


        // EASY keeps the inspector value of _BonusScore.
        if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
            _BonusScore = _BonusScoreMD;
        else if(GameManager.mDifficulty == GameManager.Difficulty.HARD)
            _BonusScore = _BonusScoreHD;

        // Recorded after InitAvatar; SetupTire and ResetGame use it as the avatar's home position.
        mStartPos = mAvatar.transform.position;
    }

    /// <summary>
    /// Order matters here: patterns must be built before SetupTire spawns obstacles from them, and
    /// PreInit must have run before SetupTire reads mAvatar and mStartPos.
    /// </summary>
    public override void Init()
    {
        UtDebug.Assert(mScoringInstance != null, " Game score instance not found!!");
        UtDebug.Assert(_Obstacle != null, " Obstacle is not setup!!");
        mScoringInstance.ResetScore();

        PrepareObstaclePattern();

        if (mControllerNum == 1)
            PreInit();

        SetupTire();

        // The fallback name is one-based, so controller 0 shows as Player: 1; it is used when no
        // PlayerManager supplies a name.
        string name = "Player: " + (mControllerNum + 1);

        if (PlayerManager.pInstance != null)
        {
            PlayerData data = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            name = data.GetPlayerName();
        }

        SetPlayerName(name);

        // Appends the controller number to the avatar's name.
        mAvatar.name += mControllerNum;
        // Camera offset in the avatar's local space; Update reapplies it each frame so the camera
        // follows both the avatar's position and its facing.
        mCamOffset = mAvatar.transform.InverseTransformPoint(_Camera.transform.position);

        mStepMoveCount = 0;

        _ObstaclePattern = null;

        ChangeState(GameState.Countdown);
    }

    /// <summary>
    /// Accepts an action only in Play with no pending mAction, so input during a hop, side step,
    /// stumble or touchdown is dropped; Update consumes mAction.
    /// </summary>
    public override void OnInputEvent(InputEvent inEvent)
    {
        switch (inEvent.pEventID)
        {
            case EVENT_ID_ACTION:
                {
                    if (mGameState != GameState.Play || mAction != Action.None)
                        break;

                    TireRunGameEvent evt = inEvent as TireRunGameEvent;
                    // Sideways distance of one side step along the avatar's right axis.
                    float zOff = 0.84f;

                    // Hops must alternate: repeating the last hop direction is turned into the
                    // opposite hop, so pressing MoveLeft twice gives a left hop and then a right
                    // hop. Every hop branch scores _SecondaryAction.
                    if (evt.pAction == Action.MoveLeft)
                    {
                        if (evt.pAction != mLastMoveAction)
                        {
                            PlayAnimation(_HopLeft, WrapMode.ClampForever);
                            SnChannel.Play(_GameSounds._SndTireRunLeft, "SFX_Pool", true);

                            mAction = evt.pAction;
                            mLastMoveAction = evt.pAction;
                            mScoringInstance.ScoringUpdate(((TireRunScoring)mScoringInstance)._SecondaryAction, true);
                            mGameCalories.UpdateCalorieCounter(0);
                        }
                        else
                        {
                            PlayAnimation(_HopRight, WrapMode.ClampForever);
                            SnChannel.Play(_GameSounds._SndTireRunRight, "SFX_Pool", true);
                            mAction = Action.MoveRight;
                            mLastMoveAction = Action.MoveRight;
                            mScoringInstance.ScoringUpdate(((TireRunScoring)mScoringInstance)._SecondaryAction, true);
                            mGameCalories.UpdateCalorieCounter(0);
                        }
                    }
                    else if (evt.pAction == Action.MoveRight)
                    {
                        if (evt.pAction != mLastMoveAction)
                        {
                            PlayAnimation(_HopRight, WrapMode.ClampForever);
                            SnChannel.Play(_GameSounds._SndTireRunRight, "SFX_Pool", true);
                            mAction = evt.pAction;
                            mLastMoveAction = evt.pAction;
                            mScoringInstance.ScoringUpdate(((TireRunScoring)mScoringInstance)._SecondaryAction, true);
                            mGameCalories.UpdateCalorieCounter(0);
                        }
                        else
                        {
                            PlayAnimation(_HopLeft, WrapMode.ClampForever);
                            SnChannel.Play(_GameSounds._SndTireRunLeft, "SFX_Pool", true);
                            mAction = Action.MoveLeft;
                            mLastMoveAction = Action.MoveLeft;
                            mScoringInstance.ScoringUpdate(((TireRunScoring)mScoringInstance)._SecondaryAction, true);
                            mGameCalories.UpdateCalorieCounter(0);
                        }
                    }
                    else if (evt.pAction == Action.SideLeft )
                    {
                        // The counters change before the move so that the next check sees the new
                        // lane; see mStepLeftCount.
                        if (mStepLeftCount < 2)
                        {
                            mStepRightCount--;
                            mStepLeftCount++;
                            
                            mTargetPos = mAvatar.transform.position + mAvatar.transform.right * -zOff;
                            mAction = evt.pAction;
                            PlayAnimation(_JumpLeft, WrapMode.ClampForever);
                            // This must run after PlayAnimation, which sets mCurAnim to the jump
                            // clip whose length is read here.
                            _SideStepTime = mAvatar.pAnimation[mCurAnim].length * 0.5f;
                            SnChannel.Play(_GameSounds._SndTireHop, "SFX_Pool", true);
                            mGameCalories.UpdateCalorieCounter(1);
                        }
                    }
                    else if (evt.pAction == Action.SideRight)
                    {
                        if (mStepRightCount < 2)
                        {
                            mStepLeftCount--;
                            mStepRightCount++;
                            mTargetPos = mAvatar.transform.position + mAvatar.transform.right *  zOff;
                            mAction = evt.pAction;
                            PlayAnimation(_JumpRight, WrapMode.ClampForever);
                            SnChannel.Play(_GameSounds._SndTireHop, "SFX_Pool", true);
                            _SideStepTime = mAvatar.pAnimation[mCurAnim].length * 0.5f;
                            mGameCalories.UpdateCalorieCounter(1);
                        }
                    }
                }
                break;

            // Restart is accepted in any state.
            case EVENT_ID_RESTART:
                RestartGame();               
                break;
        }
    }

    /// <summary>
    /// Keyboard shortcuts for testing; they work only in the Unity editor and only during Play.
    /// </summary>
    public override void OnProcessDeviceInput()
    {
        if (mGameState == GameState.End)
            return;

        if (!Application.isEditor || mGameState != GameState.Play)
           return;

        if (Input.GetKeyUp(KeyCode.A))
        {
            SendInputEvent(new TireRunGameEvent(Action.MoveLeft));
        }

        // A is tested on its own, but D, Z or the left arrow, and X or the right arrow form one
        // chain, so at most one of those three sends an event per frame.
        if (Input.GetKeyUp(KeyCode.D))
        {
            SendInputEvent(new TireRunGameEvent(Action.MoveRight));
        }
        else if (Input.GetKeyUp(KeyCode.Z) || Input.GetKeyUp(KeyCode.LeftArrow))
        {
            SendInputEvent(new TireRunGameEvent(Action.SideLeft));
        }
        else if (Input.GetKeyUp(KeyCode.X) || Input.GetKeyUp(KeyCode.RightArrow))
        {
            SendInputEvent(new TireRunGameEvent(Action.SideRight));
        }
    }

    /// <summary>
    /// The timer starts only when the countdown ends, so countdown time does not count toward
    /// _GameTime.
    /// </summary>
    public override void OnCountdownEnded()
    {
        StartTimer(_GameTime);

        ChangeState(GameState.Play);
    }

    /// <summary>
    /// Rebuilds the track and the score, then goes back through the countdown.
    /// </summary>
    public override void OnRestartGame()
    {
        ResetGame();
        mScoringInstance.ResetScore();

        ChangeState(GameState.Countdown);
    }

    /// <summary>
    /// Particles are switched off before End so none keep running behind the results.
    /// </summary>
    public override void OnTimerEnded()
    {
        if (_ParticleTouchdown)
        {
            //set false at the beginning.
            GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
            _ParticleTouchdown.SetActiveRecursively(false);
        }

        ChangeState(GameState.End);
		
        ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);
    }

    #endregion
    
    	/// <summary>
    	/// Drives per-frame movement for the current state, then moves the camera and the recycled
    	/// tire and chooses the idle pose. It does nothing before the countdown ends or after the
    	/// game ends.
    	/// </summary>
    	void Update()
    	{
    	    if (mAvatar == null || mGameState == GameState.Init || mGameState == GameState.End || mGameState == GameState.Countdown)
    	        return;
    	
    	    // Counted down in every active state, but only the Stumble and TouchDown branches read
    	    // it.
    	    mAccumTime -= Time.deltaTime;
    	
            if (mGameState == GameState.Move)
    	    {
                // Frame-rate-dependent approach: each frame covers the fraction _MoveTime of the
                // remaining gap, and the hop ends once the gap is under about 0.03 units (0.001
                // squared).
                mAvatar.transform.position = Vector3.Lerp(mAvatar.transform.position, mTargetPos, _MoveTime);
                if ((mAvatar.transform.position - mTargetPos).sqrMagnitude < 0.001f)
    	        {
                    // Works out which tire row was just passed and clears its obstacles, with two
                    // rows per tire. With five tires, mTireRow 4 gives tire 1 row 1, mTireRow 5
                    // gives tire 1 row 2, and mTireRow 10 gives num -1, which wraps to tire 4 row
                    // 1.
                    int num = mTireRow / 2;
                    num = (num % _Tires.Length) - 1;
                    int row = (mTireRow % 2 == 0) ? 1 : 2;

                    // Rows 0 and 1 have no passed row to clear.
                    if( mTireRow > 1 )
                    {
                        if (num < 0) 
                            num = _Tires.Length - 1;

                        ClearRowObstacle(_Tires[num], row);
                    }
                    mAvatar.transform.position = mTargetPos;
                    // Shows feedback after every _FeedBackTireNum clean hops in a row; the counter
                    // is at least 1 here because the hop incremented it.
                    if( mNoObstacleHitTireCnt % _FeedBackTireNum == 0)
                        mGameManager.ShowFeedback(this);
                    
                    // Set directly instead of through ChangeState, so the hop clip is not replaced
                    // by idle; the end of Update then switches to the hop idle pose.
                    mGameState = GameState.Play;
                }
    	    }
    	    else if (mGameState == GameState.Play)
    	    {
                if (mAction == Action.MoveLeft || mAction == Action.MoveRight)
    	        {
                    // One hop advances one tire row; LoopTire reads the new mTireRow.
                    mTireRow++;
                    mNoObstacleHitTireCnt++;
                    LoopTire();
                    // Recycling stops once mTireRow reaches a multiple of 52, and it stays off
                    // until ResetGame or a touchdown clears mDisableLoop.
                    if (!mDisableLoop)
                        mDisableLoop = (mTireRow % 52) == 0;

                    // The hop target is taken from the current position, and the Move state then
                    // approaches it.
                    mTargetPos = mAvatar.transform.position + mAvatar.transform.forward * _TireDiameter;
    	            
                    mScoringInstance.ScoringUpdate(((TireRunScoring)mScoringInstance)._PrimaryAction, true);
                    ChangeState(GameState.Move);
                    mStepMoveCount++;
                    mAction = Action.None;
                    
                }
                else if (mAction == Action.SideLeft || mAction == Action.SideRight)
    	        {

                    // The sideways slide starts only after 30% of the jump clip has played, and
                    // the step is snapped to its target when the clip ends.
                    if (CheckAnimationTime(0.3f))
    	            {
                        mAvatar.transform.position = Vector3.Lerp(mAvatar.transform.position, mTargetPos, _SideStepTime);
    	            }

                    if (IsCurrentAnimationEnded())
    	            {
                        mAvatar.transform.position = mTargetPos;
                        PlayAnimation(_IdleAnim, WrapMode.Loop);
                        mAction = Action.None;
                        // Clearing the last hop means the next MoveLeft or MoveRight is taken as
                        // pressed instead of being flipped.
                        mLastMoveAction = Action.None;
                        mStepMoveCount = 0;
    	            }

                    
                }
    	    }
            else if (mGameState == GameState.Stumble)
    	    {
                // Play resumes when the penalty time runs out, even if the stumble clip is still
                // playing.
                if (mAccumTime < 0.0f)
    	        {
                    ChangeState(GameState.Play);
    	        }

                // After the stumble clip ends, repeated idle requests have no effect because
                // PlayAnimation ignores a name that is already current.
                if (IsCurrentAnimationEnded())
                {
                    PlayAnimation(_IdleAnim, WrapMode.Loop);
                }
    	        
    	    }
            else if (mGameState == GameState.TouchDown)
            {
                if (mAccumTime < 0.0f)
                {
                    // Play is set before ResetGame, which returns the avatar to mStartPos and
                    // rebuilds the tires and obstacles.
                    ChangeState(GameState.Play);
                    if (_ParticleTouchdown)
                    {
                        //back to false with default
                        GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
                        _ParticleTouchdown.SetActiveRecursively(false);
                    }
                    ResetGame();
                }
            }
    	   
    	  	// Runs in every active state, so the camera tracks hops, side steps and resets.
    	  	_Camera.transform.position = mAvatar.transform.TransformPoint(mCamOffset);

            if (mLoopTire != null)
    	    {
                // Lerps toward the new spot each frame; mLoopTire stays set until the next
                // LoopTire call or ResetGame.
                mLoopTire.transform.position = Vector3.Lerp(mLoopTire.transform.position, mTireDestnPos, _TireShiftTime);
    	    }

            // Outside Move, a remembered hop direction shows the matching hop idle loop, unless
            // idle or a side jump is already playing.
            if (mGameState != GameState.Move && ((mLastMoveAction == Action.MoveLeft) || (mLastMoveAction == Action.MoveRight)))
            {
                if (mCurAnim == _IdleAnim || mCurAnim == _JumpLeft || mCurAnim == _JumpRight)
                    return;

                if (mLastMoveAction == Action.MoveLeft)
                {
                    PlayAnimation(_HopLeftIdle, WrapMode.Loop);
                }
                else if (mLastMoveAction == Action.MoveRight)
                {
                    PlayAnimation(_HopRightIdle, WrapMode.Loop);
                }
            }
    	            
    	}

    #region misc declaration
    /// <summary>
    /// Handles a pool obstacle touching the avatar: inCollInfo[0] is the obstacle and inCollInfo[1]
    /// is the avatar part, whose name is checked against the foot of the last hop.
    /// </summary>
    void OnObstacleCollided(GameObject[] inCollInfo)
    {

        if (mGameState == GameState.End)
            return;

        Obstacle obstacle = inCollInfo[0].GetComponent(typeof(Obstacle)) as Obstacle;

        if (obstacle == null)
        {
            return;
        }

        //always get hit when stumbling
        if (mGameState == GameState.Stumble)
        {
            // During a stumble the obstacle is only parked out of the way, so a second stumble
            // does not start.
            obstacle.transform.position = Vector3.up * -1000;
            return;
        }

        bool hit = false;

        // Any contact during a side step counts. During hops only the foot of the last hop
        // direction counts, so FootR touching after a left hop is ignored.
        if (mAction == Action.SideLeft || mAction == Action.SideRight)
        {
            hit = true;
        }
        else if( mLastMoveAction == Action.MoveLeft && inCollInfo[1].name.Contains("FootL") )
        {
            hit = true;
            SnChannel.Play(_GameSounds._SndTireHit, "SFX_Pool", true);
        }
        else if (mLastMoveAction == Action.MoveRight && inCollInfo[1].name.Contains("FootR"))
        {
            hit = true;
            SnChannel.Play(_GameSounds._SndTireHit, "SFX_Pool", true);
        }

        if (!hit)
            return;

        ChangeState(GameState.Stumble);

        // Breaks the clean-hop streak used for feedback.
        mNoObstacleHitTireCnt = 0;

        // The hit obstacle is parked below the track and stays in the pool for later reuse.
        obstacle.pParent = null;
        obstacle.transform.position = Vector3.up * -1000;		

    }
    /// <summary>
    /// Overload for single objects; only an object whose name contains Touchdown has an effect, and
    /// it starts the TouchDown state.
    /// </summary>
    void OnObstacleCollided(GameObject inObject)
    {
        if (mGameState == GameState.End)
            return;

        if (inObject.name.Contains("Touchdown"))
        {
            ChangeState(GameState.TouchDown);
        }
    }

    // Recycles the tire that is at the beginning of the track and places it at the back
    // to give the impression that the game is endless
    void LoopTire()
    {
        // No recycling happens for the first rows or after mDisableLoop is set.
        if (mTireRow < 4 || mDisableLoop)
            return;

        // Only the odd values 1 to 9 pick a tire, mapped to indices 3, 4, 0, 1 and 2, so this
        // assumes five tires. With five tires, mTireRow 5 gives 5, sending tire 0 behind tire 4,
        // and mTireRow 11 gives 1, sending tire 3 behind tire 2.
        int num = mTireRow % (_Tires.Length * 2);
        int p = -1;
        int lastPos = _Tires.Length - 1;

        switch (num)
        {
            case 1: p = 3;
                break;
            case 3: p = 4;
                break;
            case 5: p = 0;
                break;
            case 7: p = 1;
                break;
            case 9: p = 2;
                break;
        }

        if (p == -1)
            return;

        GameObject tireToLoop = _Tires[p];
        if (p != 0)
        {
            lastPos = p - 1;
        }

        // The previously recycled tire gets fresh obstacles on both rows before mLoopTire moves on
        // to the new one.
        if (mLoopTire != null)
        {
            SpawnObstacle(mLoopTire, 1);
            SpawnObstacle(mLoopTire, 2);
        }

        // The tire being recycled drops its obstacles before it slides forward.
        ClearObstacle(tireToLoop);

        mLoopTire = tireToLoop;
        // The target is computed from the current position of the tire it goes behind, plus the
        // _OffsetX gap.
        mTireDestnPos = _Tires[lastPos].transform.position + mAvatar.transform.forward * _OffsetX;

    }

    /// <summary>
    /// Spawns both rows on inRowCnt consecutive tires starting at inIdx; an index past the end
    /// becomes 0 instead of wrapping by modulo, so only one wrap is handled.
    /// </summary>
    void SpawnRowObstacle(int inRowCnt, int inIdx)
    {
        for (int i = 0; i < inRowCnt; i++)
        {
            int idx = inIdx + i;
            if (idx >= _Tires.Length)
            {
                idx = 0;
            }
            SpawnObstacle(_Tires[idx], 1);
            SpawnObstacle(_Tires[idx], 2);
        }
    }

    void SpawnObstacle(GameObject inObject, int inRow)
    {
        Transform markerContainer = inObject.transform.Find("row" + inRow);
       
        // Each pattern supplies five row bytes, columns 0 to 4, before a new random pattern is
        // drawn. Because mCurCol 0 also triggers a draw, the first call replaces the pattern
        // chosen in PrepareObstaclePattern.
        if (mCurCol % 5 == 0)
        {
            mCurRow = UnityEngine.Random.Range(0, mNumRow);
            mCurCol = 0;
        }
        // Every _RowList must hold at least five entries, because columns up to 4 are read.
        byte patternRow = mObstaclePatterns[mCurRow, mCurCol++];
        // Bit i marks marker child i. RowPattern values only reach 31, so bits 5 to 7 stay clear
        // and each row needs only five markers.
        for (byte i = 0; i < 8; ++i)
        {
            int tempFlag = 1 << i;
            if ((patternRow & tempFlag) != 0)
            {
                Transform marker = markerContainer.GetChild(i);
                UtDebug.Assert(marker != null, " Obstacle Marker now found!!");

                // The pool is reused round robin, so once more than _TotalObstacle obstacles have
                // been placed, the slot used longest ago is moved here.
                if(++mLstObstIdx >= mObstacles.Length )
                    mLstObstIdx = 0;

                GameObject obstacle = mObstacles[mLstObstIdx];
                Vector3 pos;
                pos = marker.position;
                // Parented to the row so it moves with the tire when LoopTire slides it.
                obstacle.transform.parent = markerContainer;
                // The height is the tire's height plus 0.3; the marker's Y is ignored.
                pos.y = inObject.transform.position.y + 0.3f;
                // prevent block move to Z axis
                if (mHasBlocker && mBlocker)
                {
                    pos.x = pos.x - 0.1f;
                }
                obstacle.transform.position = pos;
                obstacle.transform.rotation = marker.rotation;
            }
        }

        
    }

    //unparents all obstacles from this tire
    private void ClearObstacle(GameObject inObj)
    {
        // Every Obstacle under the object goes back under this game object and is parked below the
        // track.
        Component[] comp = inObj.GetComponentsInChildren(typeof(Obstacle));
        foreach (Obstacle obstacle in comp)
        {
            obstacle.transform.parent = transform;
            obstacle.transform.position = Vector3.up * -1000;
        }
    }

    // Clear up the spawned obstacles on the ground when passed.
    // Parent's name that is related obstacle. (Tire parent name is row.)
    void ClearRowObstacle(GameObject inObject, int inRow)
    {
        // Rows are child objects named row1 and row2.
        Transform row = inObject.transform.Find("row" + inRow);

        if (row == null)
        {
            UtDebug.LogError(" the game object is not found");
            return;
        }

        ClearObstacle(row.gameObject);
    }

    /// <summary>
    /// Sets the state and runs its entry actions; Move, Init and Land have no entry actions.
    /// </summary>
    void ChangeState(GameState inState)
    {
        mGameState = inState;
        switch (mGameState)
        {
            case GameState.Countdown:
                PlayAnimation(_IdleAnim, WrapMode.Loop);
                StartCountdown();
                break;
            case GameState.Play:
            case GameState.End:
                PlayAnimation(_IdleAnim, WrapMode.Loop);
                break;
            case GameState.Stumble:
                // Stumbling ends any movement at once: the avatar snaps to mTargetPos, the pending
                // and last actions are cleared, and _SecondaryAction is scored as failed.
                WiiManager.RumbleWiiMote((int)mControllerNum, _RumbleDuration);
                mAvatar.transform.position = mTargetPos;
                mAccumTime = _StumblePenaltyTime;
                mAction = Action.None;
                mLastMoveAction = Action.None;
                mStepMoveCount = 0;
                PlayAnimation(_Stumble, WrapMode.ClampForever);
                mScoringInstance.ScoringUpdate(((TireRunScoring)mScoringInstance)._SecondaryAction, false);
                
                break;
            case GameState.TouchDown:
                {
                    // A touchdown turns tire recycling back on and scores _PrimaryAction; the
                    // touchdown voice clip plays only when the particle object is set.
                    mDisableLoop = false;
                    mScoringInstance.ScoringUpdate(((TireRunScoring)mScoringInstance)._PrimaryAction, true);
                    PlayAnimation(_IdleAnim, WrapMode.Loop);
                    SnChannel.Play(_GameSounds._SndTireScore, "SFX_Pool", true);
                    mAccumTime = _TouchDown;
                    if (_ParticleTouchdown)
                    {
                        _ParticleTouchdown.SetActiveRecursively(true);
                        Vector3 particlePos = mAvatar.GetPosition();
                        particlePos.y = _ParticleTouchdownYOffset;
                        _ParticleTouchdown.transform.position = particlePos;
                        GameUtilities.SetParticleEmit(_ParticleTouchdown, true);
                        SnChannel.Play(_GameSounds._SndTouchdown, "VO_Pool", true);
                    }
                    break;
                }
        }
    }
    #endregion


    #region funciton

    /// <summary>
    /// Sets up the track and spawns the first obstacles.
    /// </summary>
    void SetupTire()
    {
        // Tires are laid out along the avatar's forward axis: the first sits _TireDiameter plus
        // 0.2 from the start, each next one is _OffsetX further, and all are shifted 0.2 to the
        // right. With a diameter of 1 and _OffsetX of 1.5, the distances are 1.2, 2.7, 4.2 and so
        // on.
        float offset = _TireDiameter + 0.2f;
        Vector3 pos = mStartPos;
        //hard patching 
        pos.z -= 0.05f;
        for (int i = 0; i < _Tires.Length; i++)
        {
            _Tires[i].transform.position = pos + offset * mAvatar.transform.forward + 0.2f * mAvatar.transform.right;
            offset += _OffsetX;
        }

        // Tire 0 gets only row 1, while tires 1 to 3 get both rows; mObstaclePatterns must already
        // be built.
        SpawnObstacle(_Tires[0], 1);
        SpawnRowObstacle(3, 1);
    }

    #endregion

    #region animation helpers
    /// <summary>
    /// True once the current clip's normalized time passes 1, meaning it has played through once.
    /// </summary>
    protected bool IsCurrentAnimationEnded()
    {
        UtDebug.Assert(mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + "is in different part try setting the AnimEvent!");
        return mAvatar.pAnimation[mCurAnim].normalizedTime > 1.0f;
    }

    /// <summary>
    /// Ignores a request for the clip that is already current, so a clip cannot be restarted by
    /// name; mCurAnim tracks the last requested clip.
    /// </summary>
    protected void PlayAnimation(string inAnimName, WrapMode inWrapMode)
    {
        if (mCurAnim == inAnimName)
            return;

        mCurAnim = inAnimName;
        mAvatar.PlayAnim(inAnimName, inWrapMode);
    }
    #endregion
    #region Patching functions

    /// <summary>
    /// If timeing of animation is matched with moving action, return 'TRUE'.
    /// </summary>
    /// <param name="inTime"></param>
    /// <returns></returns>
    private bool CheckAnimationTime(float inTime)
    {
        // normalizedTime is 0 at the start of the clip and 1 at its end, so an inTime of 0.3 means
        // 30% of the way through.
        UtDebug.Assert(mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + "is in different part try setting the AnimEvent!");

        if (mAvatar.pAnimation[mCurAnim].normalizedTime > inTime)
            return true;

        return false;
    }

    /// <summary>
    /// Select random obstacles by level.( ex: Easy, Medium, Hard )  
    /// </summary>
    private void PrepareObstaclePattern()
    {
        // The first pass counts the patterns for the current difficulty to size the array; the
        // second pass copies them.
        int num = 0;
        for (int i = 0; i < _ObstaclePattern.Length; i++)
        {
            if (GameManager.mDifficulty == _ObstaclePattern[i]._DiffLevel)
                num++;
        }

        // The width comes from the first entry of the whole list, so every matching _RowList needs
        // at least that many rows.
        int len = _ObstaclePattern[0]._RowList.Length;
        mObstaclePatterns = new byte[num, len];
        num = 0;

        for (int i = 0; i < _ObstaclePattern.Length; i++)
        {
            if (GameManager.mDifficulty == _ObstaclePattern[i]._DiffLevel)
            {
                for (int j = 0; j < len; j++)
                {
                    // RowPattern values from 0 to 31 fit in a byte.
                    byte sub = (byte)_ObstaclePattern[i]._RowList[j]._Row;
                    mObstaclePatterns[num, j] = sub;
                }
                num++;
            }
        }

        // mNumRow is the number of matching patterns; SpawnObstacle draws random rows from 0 to
        // mNumRow minus 1.
        mNumRow = mObstaclePatterns.GetLength(0);
        mCurRow = UnityEngine.Random.Range(0, mNumRow);
        mCurCol = 0;
    }
    #endregion
    #region Restart Game
    /// <summary>
    /// Returns the track to its start: counters and loop state are cleared, the avatar and camera
    /// go back to the start, and every tire's obstacles are parked and then respawned by SetupTire.
    /// The score is not changed here.
    /// </summary>
    void ResetGame()
    {
        mLoopTire = null;
        mNoObstacleHitTireCnt = 0;
        mTireRow = 0;
        mDisableLoop = false;
        mStepMoveCount = 0;
        mStepLeftCount = 0;
        mStepRightCount = 0;

        mAvatar.transform.position = mStartPos;
        _Camera.transform.position = mAvatar.transform.TransformPoint(mCamOffset);

        for (int i = 0; i < _Tires.Length; i++)
        {
            ClearObstacle(_Tires[i]);
        }

        SetupTire();

        mAction = Action.None;
        mLastMoveAction = Action.None;

        if (_ParticleTouchdown)
        {
            //set false at the beginning.
            GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
            _ParticleTouchdown.SetActiveRecursively(false);
        }
    }
    #endregion
    #region event classes
    /// <summary>
    /// Contains the action that is sent
    /// to the engine
    /// </summary>
    public class TireRunGameEvent : GameInstance.InputEvent
    {
        /// <summary>
        /// Wraps one Action; pEventID is always EVENT_ID_ACTION.
        /// </summary>
        internal TireRunGameEvent(Action inAction)
        {
            mAction = inAction;
        }

        public override int pEventID
        {
            get { return EVENT_ID_ACTION; }
        }

        public Action pAction
        {
            get { return mAction; }
        }

        private Action mAction;
    }

    /// <summary>
    /// Is called when triggered to restart the track from the beginning
    /// </summary>
    public class RestartEvent : GameInstance.InputEvent
    {
        /// <summary>
        /// Carries no data; its ID routes it to the restart case of OnInputEvent.
        /// </summary>
        public override int pEventID { get { return EVENT_ID_RESTART; } }
    }
    #endregion
}
