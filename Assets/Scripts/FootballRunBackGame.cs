/*
 * Runs a single-player running-back drill. The avatar runs forward along three lanes, hopping
 * sideways on turn input and gaining speed from run input, while blockers and defenders are sent
 * toward it until the game timer ends. Input arrives as FootballRunBackEvent objects, from the
 * keyboard in OnProcessDeviceInput or from the Wii controller manager, and OnInputEvent applies
 * them to lane, speed and score. Update moves the avatar and camera according to GameState, and
 * mGameState is written only in ChangeState, which also does each state's entry work. Collisions
 * come back through OnObstacleCollided and tackles through OnTackle, and either can return the run
 * to the start line.
 */
using UnityEngine;

public class FootballRunBackGame : FootballCommon
{
  /// <summary>
  /// Event id carried by every FootballRunBackEvent; OnInputEvent handles it alongside
  /// EVENT_ID_RESTART.
  /// </summary>
  public const int EVENT_ID_ACTION = 1;

  /// <summary>
  /// Update does nothing in Init, Countdown and End, and OnInputEvent ignores action input in Hit,
  /// Tackled, Countdown and End.
  /// </summary>
  public enum GameState
  {
    Init,
    Countdown,
    Run,
    Hit,
    Tackled,
    Touchdown,
    End
  }

  /// <summary>
  /// Lane change asked for by an event; a hop is accepted only while mTurnAction is None.
  /// </summary>
  public enum TurnAction
  {
    None,
    Left,
    Right
  }

  /// <summary>
  /// Side of a run gesture; any value other than None adds speed, and the last one received is
  /// exposed through pLastRunAction.
  /// </summary>
  public enum RunAction
  {
    None,
    Left,
    Right
  }

  /// <summary>
  /// Hops move one lane at a time, so going from Left to Right passes through Middle.
  /// </summary>
  private enum Track
  {
    Left,
    Middle,
    Right
  }


  public int _GameTime = 20;
  public int _YardDist = 5;
  /// <summary>
  /// Upper bound of blockers per wave, and through SetupGame the number of PfBlocker children that
  /// exist, PfBlocker0 up to PfBlocker(_MaxBloacker-1).
  /// </summary>
  public int _MaxBloacker = 3;
  /// <summary>
  /// Feedback shows whenever the yard count is a multiple of this, so it must not be zero.
  /// </summary>
  public int _FeedBackYardCover = 2;
  public float _MaxSpeed = 5.0F;
  public float _CamZOffset = 5.0F;
  public float _CamYOffset = 3.5F;
  public float _LaneOffset = 8.0F;
  public float _LaneShiftZDist = 2.0F;
  /// <summary>
  /// Serves both as the hop duration that sets the hop animation speed and as the Lerp factor per
  /// second while moving to the lane target.
  /// </summary>
  public float _LaneShiftTime = .2F;
  public float _HitBackTime = .2F;
  public float _BlockerSpawnDelay = .2F;
  public float _AiSpawnDelay = 5.0F;
  public float _SuccesiveDelay = .4F;
  public float _AttackerSpeed = .25F;
  public float _BlockerSpeed = 3.25F;
  public float _HitBack = 5.0F;
  public float _FallTime = 18.0F;
  /// <summary>
  /// Run speed rises by _SpeedIncPerInput per run input, counts as a walk above _WalkMinThreshold
  /// and as a run above _RunMinThreshold, and loses _Drag each _RunInputInterval seconds without
  /// input.
  /// </summary>
  public float _SpeedIncPerInput = .6F;
  public float _WalkMinThreshold = .5F;
  public float _RunMinThreshold = .9F;
  public float _RunInputInterval = .3F;
  public float _Drag = .1F;
  public float _ParticleTouchdownYOffset = 3.5F;
  public float _TouchdownCelebrateTime = 2.0F;
  public string _Idle = "RunBackIdle";
  public string _Run = "RunBackRun";
  public string _Walk = "Walk";
  public string _TakeHit = "RunBackTakeHit";
  public string _HitIdle = "RunBackTakeHitIdle";
  public string _HitLand = "RunBackTakeHitLand";
  public string _StiffArmLeft = "RunBackStiffArmL";
  public string _StiffArmRight = "RunBackStiffArmR";
  public string _Tackled = "RunBackTackled01";
  public string _HopLeft = "TireJumpL";
  public string _HopRight = "TireJumpR";
  public string _AiRun = "RunBackPursuit";
  public string _AiTackle = "RunBackTackle01";
  public GameObject _ParticleTouchdown;
  public GameObject _Camera;
  public AudioClip _SndBlockerHit;
  public AudioClip _SndTouchDown;
  public AudioClip _SndLaneShitf;
  public AudioClip _SndTouchdownVO;

  private RunAction mLastRunAction = RunAction.Left;
  public RunAction pLastRunAction { get { return mLastRunAction; } }
  private Track mOnTrack = Track.Middle;

  private Vector3 mAvatarStartPos;
  /// <summary>
  /// Point the avatar moves toward: a lane center during a hop, the knock-back point during Hit,
  /// and its own position otherwise.
  /// </summary>
  private Vector3 mTargetPos;

  private GameState mGameState;
  /// <summary>
  /// Pending lane hop; the Run branch of Update clears it once the avatar reaches mTargetPos, which
  /// unlocks the next hop.
  /// </summary>
  private TurnAction mTurnAction;

  private int mNumAttacker;
  private int mNumBlocker;
  private int mYardCover;
  private float mRunSpeed;
  /// <summary>
  /// Holds seconds added up toward the next blocker wave while none is pending, then an absolute
  /// Time.time at which the next blocker may launch, and goes back to 0 after each wave;
  /// mAiAccumTime works the same way for attackers.
  /// </summary>
  private float mTargetAccumTime = 0;
  private float mAiAccumTime = 0;
  /// <summary>
  /// Time of the last accepted action event; drag is applied once per _RunInputInterval after it.
  /// </summary>
  private float mLastValidInputTime = 0;
  private AvAvatarAnimation mRunAnimationSettings;
  private float mTouchdownCelebrateTime = 0;


  public void Awake()
  {
    // Only nunchuk input is declared, and mHasBlocker makes SetupGame swap PfBlocker0 for
    // mBlocker.
    mInputStylesSupported = (int)InputStyle.NUNCHUK;
    mHasBlocker = true;
    if (_ParticleTouchdown)
    {
      // Touchdown particles start hidden and are shown only on entering Touchdown.
      GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
      _ParticleTouchdown.SetActiveRecursively(false);
    }
  }


  public override void PreInit()
  {
    // Sets up the shared avatar, then builds blockers and NPCs through SetupGame with one scene
    // attacker.
    InitCommon("PfAvatarRunBack");
    PlayAnimation(_Idle, WrapMode.Loop);
    SetupGame(1);
    GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
    _ParticleTouchdown.SetActiveRecursively(false);
  }


  public override void Init()
  {
    if (mControllerNum == 1)
    {
      PreInit();
    }
    SetPlayerName();
    // The start position is the point ResetGame returns to and the lane origin the Hit knock-back
    // is measured from.
    mAvatarStartPos = mAvatar.transform.position;
    mOnTrack = Track.Middle;
    mTargetPos = mAvatar.transform.position;
    object[] blockers = gameObject.GetComponentsInChildren(typeof(Obstacle));
    foreach (Obstacle obs in blockers)
    {
      obs.pParent = gameObject;
    }
    // The camera sits _CamZOffset behind and _CamYOffset above the avatar; the same placement
    // repeats in ResetGame and at the end of each Update.
    _Camera.transform.position = mAvatar.transform.position -
      mAvatar.transform.forward * _CamZOffset +
      Vector3.up * _CamYOffset;
    mRunAnimationSettings = new AvAvatarAnimation(_Walk, 0, 0.2F, WrapMode.Loop, 0);
    mRunAnimationSettings.mEnabledSettings = AvAvatarAnimation.EnabledSettings.SPEED;
    // These DefensiveController values are static, so they apply to every defender.
    DefensiveController.mReachDistance = 16;
    DefensiveController.mArcAngle = 45;
    // Entering Countdown starts the countdown; the Run state and the game timer begin only in
    // OnCountdownEnded.
    ChangeState(GameState.Countdown);
    GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
    _ParticleTouchdown.SetActiveRecursively(false);
  }


  public override void OnCountdownEnded()
  {
    base.OnCountdownEnded();
    // TargetController.mUpdate is static; it is switched off again on restart and at timer end.
    TargetController.mUpdate = true;
    ChangeState(GameState.Run);
    StartTimer(_GameTime);
  }


  public override void OnInputEvent(GameInstance.InputEvent inEvent)
  {
    switch (inEvent.pEventID)
    {
      case EVENT_ID_ACTION:
        // Action input is ignored while the avatar is knocked back, tackled, counting down or
        // finished.
        if (mGameState == GameState.Hit || mGameState == GameState.Tackled || mGameState == GameState.Countdown || mGameState == GameState.End)
        {
          break;
        }
        FootballRunBackEvent evt = inEvent as FootballRunBackEvent;
        // A hop is taken only when none is pending and the avatar is not already in the outer lane
        // on that side; from Middle, Left moves to Left, from Left it is ignored, and from Right
        // it returns to Middle.
        if (mTurnAction == TurnAction.None && evt.pTurnAction == TurnAction.Left && mOnTrack != Track.Left)
        {
          mTurnAction = evt.pTurnAction;
          // The target is one lane width to the avatar's left, and hop animation speed is lane
          // width over hop time, 8 / 0.2 = 40 with the defaults.
          mTargetPos = mAvatar.transform.position + mAvatar.transform.right * -_LaneOffset;
          float hopSpeed = _LaneOffset / _LaneShiftTime;
          mCurAnim = _HopLeft;
          mAvatar.PlayAnim(_HopLeft, 0, 0, WrapMode.ClampForever, hopSpeed);
          if (mOnTrack == Track.Middle)
          {
            mOnTrack = Track.Left;
            PlaySFXSound(_SndLaneShitf);
          }
          else
          {
            mOnTrack = Track.Middle;
            PlaySFXSound(_SndLaneShitf);
          }
          // A lane change adds a calorie update of 1; every accepted event also adds one of 0
          // below.
          mGameCalories.UpdateCalorieCounter(1);
        }
        else if (mTurnAction == TurnAction.None && evt.pTurnAction == TurnAction.Right && mOnTrack != Track.Right)
        {
          mTurnAction = evt.pTurnAction;
          mTargetPos = mAvatar.transform.position + mAvatar.transform.right * _LaneOffset;
          float hopSpeed = _LaneOffset / _LaneShiftTime;
          mCurAnim = _HopRight;
          mAvatar.PlayAnim(_HopRight, 0, 0, WrapMode.ClampForever, hopSpeed);
          if (mOnTrack == Track.Middle)
          {
            mOnTrack = Track.Right;
            PlaySFXSound(_SndLaneShitf);
          }
          else
          {
            mOnTrack = Track.Middle;
            PlaySFXSound(_SndLaneShitf);
          }
          mGameCalories.UpdateCalorieCounter(1);
        }

        // Speed grows only on run input, and the cap is checked before adding, so with the
        // defaults 4.8 becomes 5.4 and then stops growing.
        if (mRunSpeed < _MaxSpeed && evt.pRunAction != RunAction.None)
        {
          mRunSpeed += _SpeedIncPerInput;
        }
        // Any accepted event, including a lane-only one, restarts the drag interval and overwrites
        // mLastRunAction, which may become None.
        mLastValidInputTime = Time.time;
        mLastRunAction = evt.pRunAction;
        mScoringInstance.ScoringUpdate(((FootballRunBackScoring)mScoringInstance)._PrimaryMeterUpdate, true);

        mGameCalories.UpdateCalorieCounter(0);
        break;

      case EVENT_ID_RESTART:

        RestartGame();
        break;
    }
  }


  public override void OnProcessDeviceInput()
  {
    if (mGameState == GameState.End)
    {
      return;
    }
    // Keyboard input is read only in Run, so no keys act during Hit, Tackled or Touchdown.
    if (mGameState != GameState.Run)
    {
      return;
    }
    TurnAction action = TurnAction.None;
    RunAction runAction = RunAction.None;
    bool sendEvent = false;
    // Arrow keys pick a lane and A/D a run side; one release of each kind can share a single
    // event, and the left key wins when both of a pair are released in the same frame.
    if (Input.GetKeyUp(KeyCode.LeftArrow))
    {
      sendEvent = true;
      action = TurnAction.Left;
    }
    else if (Input.GetKeyUp(KeyCode.RightArrow))
    {
      sendEvent = true;
      action = TurnAction.Right;
    }
    if (Input.GetKeyUp(KeyCode.A))
    {
      sendEvent = true;
      runAction = RunAction.Left;
    }
    else if (Input.GetKeyUp(KeyCode.D))
    {
      sendEvent = true;
      runAction = RunAction.Right;
    }
    if (sendEvent)
    {
      SendInputEvent(new FootballRunBackEvent(action, runAction));
    }
  }


  public override void OnRestartGame()
  {
    // ResetGame enters Run, then the state is moved to Countdown, so play restarts after a new
    // countdown with speed at zero.
    ResetGame();
    TargetController.mUpdate = false;
    mTargetAccumTime = 0.0F;
    mScoringInstance.ResetScore();
    ChangeState(GameState.Countdown);
  }


  public override void OnTimerEnded()
  {
    if (_ParticleTouchdown)
    {
      GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
      _ParticleTouchdown.SetActiveRecursively(false);
    }
    PlaySFXSound(_SndGameOver);
    ChangeState(GameState.End);
    PlayAnimation(_Idle, WrapMode.Loop);
    TargetController.mUpdate = false;
    // SelfReset and InitNPC go to all children so blockers and defenders return to their start
    // state before the results show.
    BroadcastMessage("SelfReset", SendMessageOptions.DontRequireReceiver);
    gameObject.BroadcastMessage("InitNPC", SendMessageOptions.DontRequireReceiver);
    ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);
  }


  private void ChangeState(GameState inState)
  {
    mGameState = inState;
    switch (mGameState)
    {
      case GameState.Countdown:
        StartCountdown();
        PlayAnimation(_Idle, WrapMode.Loop);
        break;

      case GameState.Run:
        // Each entry into Run stops the avatar, so after a hit or a tackle speed must be built up
        // again.
        mRunSpeed = 0;
        PlayAnimation(_Idle, WrapMode.Loop);
        break;

      case GameState.Hit:
        {
          // Snaps to any unfinished hop target so the knock-back starts from the lane center.
          mAvatar.transform.position = mTargetPos;
          // Knock-back length is the distance from the lane's start point, capped at _HitBack; 12
          // units down the field with _HitBack 5 sends the target 5 back and 2.5 up, and Update
          // then lowers it while the avatar follows.
          Vector3 dir = mAvatarStartPos;
          if (mOnTrack == Track.Left)
          {
            dir = mAvatarStartPos + mAvatar.transform.right * -_LaneOffset;
          }
          else if (mOnTrack == Track.Right)
          {
            dir = mAvatarStartPos + mAvatar.transform.right * _LaneOffset;
          }
          Vector3 offset = (mAvatar.transform.position - dir);
          float distance = offset.magnitude;
          if (distance > _HitBack)
          {
            distance = _HitBack;
          }
          mTargetPos = mAvatar.transform.position + mAvatar.transform.forward * -distance;
          mTargetPos.y += distance * 0.5F;
          PlayAnimation(_TakeHit, WrapMode.ClampForever);
          mScoringInstance.ScoringUpdate(((FootballRunBackScoring)mScoringInstance)._SecondaryAction, false);
          PlaySFXSound(_SndBlockerHit);
          // Hits and tackles clear the yard count, so feedback counting starts over.
          mYardCover = 0;
        }
        break;

      case GameState.Tackled:
        mYardCover = 0;
        mScoringInstance.ScoringUpdate(((FootballRunBackScoring)mScoringInstance)._SecondaryAction, false);
        PlayAnimation(_Tackled, WrapMode.ClampForever);
        break;

      case GameState.Touchdown:
        PlayAnimation(_Idle, WrapMode.Loop);
        // Update counts this down and resets the run when it reaches zero.
        mTouchdownCelebrateTime = _TouchdownCelebrateTime;
        if (_ParticleTouchdown)
        {
          _ParticleTouchdown.SetActiveRecursively(true);
          Vector3 pos = mAvatar.GetPosition();
          pos.y = _ParticleTouchdownYOffset;
          _ParticleTouchdown.transform.position = pos;
          GameUtilities.SetParticleEmit(_ParticleTouchdown, true);
          PlaySFXSound(_SndTouchdownVO, "VO_Pool");
        }
        break;

      case GameState.End:
        break;
    }
  }


  private void ResetGame()
  {
    // Returns lane, avatar, target and camera to the start, resets children, and enters Run with
    // speed zero; callers wanting another state change it afterwards, as OnRestartGame does.
    mLastRunAction = RunAction.Left;
    mOnTrack = Track.Middle;
    mAvatar.transform.position = mAvatarStartPos;
    mTargetPos = mAvatar.transform.position;
    mYardCover = 0;
    _Camera.transform.position = mAvatar.transform.position -
      mAvatar.transform.forward * _CamZOffset +
      Vector3.up * _CamYOffset;
    BroadcastMessage("SelfReset", SendMessageOptions.DontRequireReceiver);
    ChangeState(GameState.Run);
    if (_ParticleTouchdown)
    {
      GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
      _ParticleTouchdown.SetActiveRecursively(false);
    }
  }


  private void OnObstacleCollided(GameObject inObject)
  {
    // Collisions are ignored once the timer has ended.
    if (mGameState == GameState.End)
    {
      return;
    }
    // Object names decide the outcome: names containing Touchdown score, but only PfTouchdownBack
    // starts the celebration, and any other touchdown object resets the run at once.
    if (inObject.name.Contains("Touchdown"))
    {
      PlaySFXSound(_SndTouchDown);
      mScoringInstance.ScoringUpdate(((FootballRunBackScoring)mScoringInstance)._PrimaryAction, true);
      if (inObject.name == "PfTouchdownBack")
      {
        ChangeState(GameState.Touchdown);
      }
      else
      {
        ResetGame();
      }
    }
    else if (inObject.name.Contains("Yard"))
    {
      // Each yard marker passed scores; with _FeedBackYardCover 2, feedback appears at 2, 4 and 6
      // yards.
      mYardCover++;
      mScoringInstance.ScoringUpdate(((FootballRunBackScoring)mScoringInstance)._PrimaryAction, true);
      if (mYardCover % _FeedBackYardCover == 0)
      {
        mGameManager.ShowFeedback(this);
      }
    }
    else
    {
      // Any other object counts as a blocker hit: it is told to play its destroy animation and the
      // avatar is knocked back.
      inObject.SendMessage("PlayDestroyAnim", SendMessageOptions.DontRequireReceiver);
      ChangeState(GameState.Hit);
    }
  }


  private void CheckObstacleSpawn()
  {
    // While a wave is pending, blockers launch one at a time; otherwise time adds up until
    // _BlockerSpawnDelay passes.
    if (mNumBlocker > 0)
    {
      SpawnObstacles();
      return;
    }
    mTargetAccumTime += Time.deltaTime;
    if (mTargetAccumTime > _BlockerSpawnDelay)
    {
      // Wave size is 1 to _MaxBloacker inclusive, since the integer Random.Range excludes its
      // upper bound, and the first blocker launches _SuccesiveDelay seconds later.
      mNumBlocker = Random.Range(1, _MaxBloacker + 1);
      mTargetAccumTime = Time.time + _SuccesiveDelay;
    }
  }


  private void SpawnObstacles()
  {
    // Waits until the launch time stored in mTargetAccumTime.
    if (mTargetAccumTime > Time.time)
    {
      return;
    }
    // Blockers launch from the highest index down, so a wave of 3 uses PfBlocker2, 1, then 0; a
    // blocker that is still moving holds the wave until it stops, checked again each frame.
    GameObject blocker = transform.Find("PfBlocker" + (mNumBlocker - 1)).gameObject;
    TargetController ctrl = blocker.GetComponent(typeof(TargetController)) as TargetController;
    UtDebug.Assert(ctrl != null, " TargetController script not attached to : " + blocker.name);
    if (ctrl.pMoveDir != TargetController.MovementDir.NONE)
    {
      return;
    }

    string spawn = "";
    // Each of the three spawn markers is equally likely; the marker children must exist, since
    // their position is read directly.
    int spawnLane = Random.Range(0, 3);
    if (spawnLane == 0)
    {
      spawn = "SpawnMarker_L";
    }
    else if (spawnLane == 1)
    {
      spawn = "SpawnMarker_M";
    }
    else if (spawnLane == 2)
    {
      spawn = "SpawnMarker_R";
    }
    ctrl._MoveSpeed = _BlockerSpeed;
    ctrl.transform.position = gameObject.transform.Find(spawn).position;
    mTargetAccumTime = Time.time + _SuccesiveDelay;
    // Sends the blocker 46 units forward from its marker.
    Vector3 distAway = ctrl.transform.position + ctrl.transform.forward * 46.0F;
    ctrl.SetMovement(ctrl.transform.forward, distAway, TargetController.MovementDir.FORWARD);
    mNumBlocker--;
    // After the last blocker the field goes back to 0, so the delay toward the next wave starts
    // over.
    if (mNumBlocker <= 0)
    {
      mTargetAccumTime = 0.0F;
    }
  }


  /// <summary>
  /// Same wave scheme as the blockers, using _AiSpawnDelay, _MaxAI and the PfAttacker children.
  /// </summary>
  private void SpawnAi()
  {
    if (mNumAttacker > 0)
    {
      SpawnAttacker();
      return;
    }
    mAiAccumTime += Time.deltaTime;
    if (mAiAccumTime > _AiSpawnDelay)
    {
      mNumAttacker = Random.Range(1, _MaxAI + 1);
      mAiAccumTime = Time.time + _SuccesiveDelay;
    }
  }


  private void SpawnAttacker()
  {
    if (mAiAccumTime > Time.time)
    {
      return;
    }
    GameObject attacker = transform.Find("PfAttacker" + (mNumAttacker - 1)).gameObject;

    DefensiveController controller = attacker.GetComponent(typeof(DefensiveController)) as DefensiveController;
    UtDebug.Assert(controller != null, " DefensiveController script not attached to : " + attacker.name);
    // An attacker is reused only once it is back in Rest.
    if (controller.pState != DefensiveController.State.Rest)
    {
      return;
    }

    string spawn = "";
    int spawnLane = Random.Range(0, 3);
    if (spawnLane == 0)
    {
      spawn = "SpawnMarker_L";
    }
    else if (spawnLane == 1)
    {
      spawn = "SpawnMarker_M";
    }
    else if (spawnLane == 2)
    {
      spawn = "SpawnMarker_R";
    }

    // The defender reports to this game and chases the avatar.
    controller.mEventReceiver = this;
    controller.mTarget = mAvatar.transform;
    controller._MoveSpeed = _AttackerSpeed;
    controller.transform.position = gameObject.transform.Find(spawn).position;
    mAiAccumTime = Time.time + _SuccesiveDelay;
    controller.SetDirAndState(controller.transform.forward, DefensiveController.State.Attack);
    mNumAttacker--;
    if (mNumAttacker <= 0)
    {
      mAiAccumTime = 0.0F;
    }
  }


  private void Update()
  {
    // The camera is not moved while Update returns here.
    if (mGameState == GameState.Init || mGameState == GameState.Countdown || mGameState == GameState.End)
    {
      return;
    }

    switch (mGameState)
    {
      case GameState.Run:
        CheckObstacleSpawn();
        SpawnAi();
        // Until the hop target is reached the avatar only moves sideways; forward running,
        // animation choice and drag resume once it arrives.
        Vector3 offset = mAvatar.transform.position - mTargetPos;
        float mov = offset.sqrMagnitude;
        if (mov >= 0.001F)
        {
          // note : if mCurAnim is changed to another value from current animation (i.e. stiff arm), lane change may done while the animation is playing.
          //        so measured animation play time is checked before changing its position.
          if (CheckAnimationTime(0.08F))
          {
            mAvatar.transform.position = Vector3.Lerp(mAvatar.transform.position, mTargetPos, _LaneShiftTime * Time.deltaTime);
          }
        }
        else
        {
          // Speed picks the animation: above _WalkMinThreshold and below _RunMinThreshold it
          // walks, above _RunMinThreshold it runs, exactly at it the current clip stays, and at or
          // below _WalkMinThreshold speed drops to zero and the avatar idles.
          if (mRunSpeed > _WalkMinThreshold)
          {
            if (mRunSpeed < _RunMinThreshold && mCurAnim != _Walk)
            {
              PlayAnimation(_Walk, WrapMode.Loop);
            }
            else if (mRunSpeed > _RunMinThreshold && mCurAnim != _Run)
            {
              PlayAnimation(_Run, WrapMode.Loop);
            }
          }
          else if (mCurAnim != _Idle)
          {
            mRunSpeed = 0.0F;
            PlayAnimation(_Idle, WrapMode.Loop);
          }

          // The target follows the avatar so no hop is seen as pending, and clearing mTurnAction
          // unlocks the next hop.
          mAvatar.transform.position += mAvatar.transform.forward * mRunSpeed * Time.deltaTime;
          mTargetPos = mAvatar.transform.position;
          mTurnAction = TurnAction.None;
          // With the defaults, one run input gives 0.6; after 0.3 s without input it drops to 0.5,
          // which is not above _WalkMinThreshold, so the next frame idles and zeroes speed.
          if (Time.time - mLastValidInputTime > _RunInputInterval)
          {
            mRunSpeed = Mathf.Max(0.0F, mRunSpeed - _Drag);
            mLastValidInputTime = Time.time;
          }
        }
        break;

      case GameState.Hit:

        // play idle stance
        if (mTargetPos.y < 6.5F && mCurAnim == _TakeHit)
        {
          PlayAnimation(_HitIdle, WrapMode.Loop);
        }

        // play landing animation
        if (mTargetPos.y <= 1.5F && mCurAnim == _HitIdle)
        {
          PlayAnimation(_HitLand, WrapMode.ClampForever);
        }
        // Target height falls _FallTime per second down to 0.6; Run resumes once the avatar is
        // within 0.01 units of the target.
        mTargetPos.y -= _FallTime * Time.deltaTime;
        if (mTargetPos.y < 0.6F)
        {
          mTargetPos.y = 0.6F;
        }
        mAvatar.transform.position = Vector3.Lerp(mAvatar.transform.position, mTargetPos, _HitBackTime * Time.deltaTime);
        Vector3 hitOffset = mAvatar.transform.position - mTargetPos;
        float sqrMag = hitOffset.sqrMagnitude;
        if (sqrMag <= 0.0001F)
        {
          ChangeState(GameState.Run);
        }
        break;

      case GameState.Tackled:
        // The run restarts from the start line once the tackle animation ends.
        if (IsCurrentAnimationEnded())
        {
          ResetGame();
          ChangeState(GameState.Run);
        }
        break;

      case GameState.Touchdown:
        mTouchdownCelebrateTime = Mathf.Max(0.0F, mTouchdownCelebrateTime - Time.deltaTime);
        if (mTouchdownCelebrateTime == 0.0F)
        {
          if (_ParticleTouchdown)
          {
            GameUtilities.SetParticleEmit(_ParticleTouchdown, false);
            _ParticleTouchdown.SetActiveRecursively(false);
          }
          ResetGame();
        }
        break;
    }
    _Camera.transform.position = mAvatar.transform.position -
      mAvatar.transform.forward * _CamZOffset +
      Vector3.up * _CamYOffset;
  }


  protected override void SetupGame(int inSceneAttacker)
  {
    // Base setup runs first; PfBlocker0 must be a child of this object, and with _MaxBloacker of 1
    // or less no clones are made.
    base.SetupGame(inSceneAttacker);

    int BlockerCount = 0;
    if (_MaxBloacker > 1)
    {
      BlockerCount = _MaxBloacker - 1;
    }

    GameObject Blocker = gameObject.transform.Find("PfBlocker0").gameObject;
    GameObject templateBlocker = null;
    GameObject Shadow = null;
    if (gameObject.transform.Find("Shadow/attacker0") != null)
    {
      Shadow = gameObject.transform.Find("Shadow").gameObject;
      templateBlocker = gameObject.transform.Find("Shadow/blocker0").gameObject;
    }

    // At the start of the game , only one blocker is spawned , which is linked 
    // to the blocker shadow . If the blocker is destroyed , then to generate another blocker ,
    // the game instantiates the game objects from the first blocker and destroys that blocker
    // object . Therefore the shadow loses link to the blocker object the game is using .
    // Therefore the code below manages to find the correct blocker object to link to its 
    // shadow object . This made the blocker shadow appear like the attacker shadow
    // This issue is only sloved by recreating the game object . Before re-creating the object ,  
    // rename the game object destryoing it , planting the new object in its place and giving the 
    // new object the name of the old object . THis always keeps the set of blocker objects initially 
    // created in the attacker game .


    if (mBlocker && mHasBlocker)
    {
      // mBlocker is parked out of view at y -1000, turned -90 degrees about up, and given the
      // obstacle, mover and trigger collider that spawning and collision handling rely on.
      mBlocker.gameObject.name = Blocker.name;
      Object.Destroy(Blocker);
      Blocker = mBlocker.gameObject;
      Blocker.transform.position = new Vector3(0.0F, -1000, 0.0F);
      Blocker.transform.eulerAngles = Vector3.up * -90;
      Blocker.AddComponent(typeof(Obstacle));
      TargetController ctrl = Blocker.AddComponent(typeof(TargetController)) as TargetController;
      ctrl._LoopMovement = false;
      Blocker.AddComponent(typeof(BoxCollider));
      BoxCollider coll = Blocker.GetComponent(typeof(BoxCollider)) as BoxCollider;
      coll.isTrigger = true;
      coll.center = new Vector3(0.0F, 2.5F, 0.6F);
      coll.size = new Vector3(5.0F, 5.0F, 1.0F);
      if (templateBlocker != null)
      {
        BlobToObject blob = templateBlocker.GetComponent(typeof(BlobToObject)) as BlobToObject;
        blob._ShadowObject = mBlocker.gameObject;
      }
    }

    for (int i = 0; i < BlockerCount; i++)
    {
      // Clones copy Blocker, which is mBlocker after the swap, and are named PfBlocker1 upward to
      // match the lookup in SpawnObstacles; each gets its own shadow blob when a shadow template
      // exists.
      GameObject clone = Instantiate(Blocker, Vector3.up * -1000, Blocker.transform.rotation) as GameObject;
      clone.name = "PfBlocker" + (i + 1);
      clone.transform.parent = transform;
      if (templateBlocker == null)
      {
        continue;
      }
      GameObject Blob = Instantiate(templateBlocker, templateBlocker.transform.position, templateBlocker.transform.rotation) as GameObject;
      Blob.transform.parent = Shadow.transform;
      BlobToObject blob = Blob.GetComponent(typeof(BlobToObject)) as BlobToObject;
      blob._ShadowObject = clone;
    }

    // Defender animation names are static and shared by every DefensiveController.
    DefensiveController._Run = _AiRun;
    DefensiveController._Tackle = _AiTackle;

    gameObject.BroadcastMessage("InitNPC", SendMessageOptions.DontRequireReceiver);
  }


  public override void OnTackle(GameObject inObject)
  {
    // Tackles after the timer ends are ignored.
    if (mGameState == GameState.End)
    {
      return;
    }
    base.OnTackle(inObject);
    ChangeState(GameState.Tackled);
  }


  public override bool IsTackled()
  {
    return (mGameState == GameState.Tackled);
  }


  /// <summary>
  /// Carries one lane hop and one run side; keyboard input may set both, while the Wii manager sets
  /// one at a time.
  /// </summary>
  public class FootballRunBackEvent : GameInstance.InputEvent
  {
    private TurnAction mTurnAction;
    private RunAction mRunAction;

    internal FootballRunBackEvent(TurnAction inTurnAction, RunAction inRunAction)
    {
      mTurnAction = inTurnAction;
      mRunAction = inRunAction;
    }

    public override int pEventID { get { return EVENT_ID_ACTION; } }
    public TurnAction pTurnAction { get { return mTurnAction; } }
    public RunAction pRunAction { get { return mRunAction; } }
  }
}
