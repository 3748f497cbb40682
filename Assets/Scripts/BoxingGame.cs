/*
 * Runs one player's side of a timed boxing drill. An NPC shows a random target, the player answers
 * with a punch, kick or duck, and collisions between gloves, targets and obstacles decide the
 * score. Init sets the difficulty timings and enters COUNTDOWN; after the greet animation the game
 * cycles TARGETSETUP, TRANSITION_IN, WAITINPUT, then leaves through TRYAGAIN on a wrong input,
 * SYNCANIM after a scored hit, HIT when a swipe lands, or TRANSITION_OUT on timeout. Update
 * advances states by polling animation progress, while OnInputEvent and OnObstacleCollided react
 * to events; all of them share mAccumTime, mCurrentTarget, mPunchAction and mEventAction. When the
 * game timer ends, CELEB waits for the applause clip and ENDED shows the results.
 */
using UnityEngine;
using System;

public class BoxingGame : GameInstance
{
    /// <summary>
    /// Target kinds the NPC can present. GetActionEvent adds or subtracts one to switch sides, so
    /// each Left value must stay directly before its Right partner (UpperCutLeft 0 and
    /// UpperCutRight 1, HookLeft 2 and HookRight 3, and so on).
    /// </summary>
    public enum Action
    {
        UpperCutLeft,
        UpperCutRight,
        HookLeft,
        HookRight,
        JabLeft,
        JabRight,
        SwipeLeft,
        SwipeRight,
        KickLeft,
        KickRight,
        END
    }

    /// <summary>
    /// BoxingEvent reports EVENT_ID_ACTION and RestartEvent reports EVENT_ID_RESTART; OnInputEvent
    /// branches on these two ids.
    /// </summary>
    public const int EVENT_ID_ACTION = 1;
    public const int EVENT_ID_RESTART = -1;

    public enum GameState
    {
        INIT = 0,
        COUNTDOWN,
        TRANSITION_IN,
        TRANSITION_OUT,
        TARGETSETUP,
        WAITINPUT,
        SYNCANIM,   // event-based anim sync
        TRYAGAIN,
        CELEB,
        HIT,
        ENDED
    }

    /// <summary>
    /// Pairs an NPC animation name with the Action it asks for. "In" and "Hit" are appended to the
    /// name to find the intro clip and the hit-reaction clip.
    /// </summary>
    [System.Serializable]
    public class TargetInfo
    {
        public string _AnimationName;
        public Action _Action;
    }

    [System.Serializable]
    public sealed class FeedBackBrookSounds
    {
            public AudioClip _SndPunchRight;
            public AudioClip _SndPunchLeft;
            public AudioClip _SndLeftKick;
            public AudioClip _SndRightKick;
            public AudioClip _SndDuck;
            public AudioClip _SndPunchIntro;
            public AudioClip _SndKickIntro;
    }

    /// <summary>
    /// Inputs the player can give. pEventNames turns the values before END into names, and
    /// GoToAction maps each target to one of them as the expected answer.
    /// </summary>
    public enum PunchAction
    {
        None = 0,
        Left,
        Right,
        KickLeft,
        KickRight,
        Duck,
        END
    }

    /// <summary>
    /// Input event carrying one PunchAction. It is created by OnProcessDeviceInput and consumed by
    /// OnInputEvent.
    /// </summary>
    public class BoxingEvent : InputEvent
    {
        private PunchAction mAction;

        override public int pEventID
        {
            get { return EVENT_ID_ACTION; }
        }

        public PunchAction pAction
        {
            get { return mAction; }
        }

        internal BoxingEvent(PunchAction inAction)
        {
            mAction = inAction;
        }
    }

    public class RestartEvent : InputEvent
    {
        override public int pEventID
        {
            get { return EVENT_ID_RESTART; }
        }

        public RestartEvent()
        { }
    }

    public bool _PlayReverseAnim;
    public GameObject _NPCTarget;
    public GameObject _NPCCoach;
    public GameObject _MittLeft;
    public GameObject _MittRight;
    public GameObject _ParticleLeft;
    public GameObject _ParticleRight;

    /// <summary>
    /// Target pool. ShowTarget draws from the first mTargetCnt entries (8 or 10), so the array must
    /// hold at least that many.
    /// </summary>
    public TargetInfo[] _TargetInfo;

    public string _IdleAnim;
    public string _ApplaudAnim;
    public string _GreetAnim;
    public string _BoxJabLeft;
    public string _BoxJabRight;
    public string _BoxUpperCutLeft;
    public string _BoxUpperCutRight;
    public string _BoxHookLeft;
    public string _BoxHookRight;
    public string _BoxKickLeft;
    public string _BoxKickRight;
    public string _BoxRight;
    public string _BoxLeft;
    public string _BoxDuck = "BoxDuck"; 
    public string _BoxTakeHitLeft = "BoxTakeHitLeft";
    public string _BoxTakeHitRight = "BoxTakeHitRight";
    public string _BoxDodgeLeft = "BoxDodgeLeft";
    public string _BoxDodgeRight = "BoxDodgeRight";

    public string _CoachIdle = "CoachIdle";
    public string _CoachWince = "CoachWince";
    public string _CoachApplause = "CoachApplause";

    public AudioClip _SndGameStart;
    public AudioClip _SndGameOver;
    public AudioClip _SndTimeLow;
    public AudioClip _SndPunchLeft;
    public AudioClip _SndPunchRight;
    public AudioClip _SndKick;
    public AudioClip _SndDuck;
    public AudioClip _SndStruck;
    public AudioClip _SndCoachApplause;
    public AudioClip[] _SndHit;

    public FeedBackBrookSounds _BrookDlgSnd;

    /// <summary>
    /// Seconds since the current target was shown or last hit. It drives the mitt colour fade, the
    /// timeout into TRANSITION_OUT and the optimal-time bonus, and it is reset by ShowTarget, a
    /// scored hit and CELEB.
    /// </summary>
    private float mAccumTime = 0.0f;

    public Color _ColorStart = Color.green;
    public Color _ColorEnd = Color.red;

    /// <summary>
    /// Per-difficulty copies chosen in Init. With the defaults, easy gives 2.0 s to answer with a
    /// 1.0 s bonus window, medium 1.5 s with 0.7 s, and hard 1.0 s with 0.3 s.
    /// </summary>
    private float mOptimalTime;
    public float _TargetDisplayTime = 2.0f;
    public float _TargetDisplayTime_DM = 1.5f;
    public float _TargetDisplayTime_DH = 1.0f;
    public float _OptimalTime = 1.0f;
    public float _OptimalTime_DM = 0.7f;
    public float _OptimalTime_DH = 0.3f;
    public float _CelebTime = 0.2f;
    public float _ActionTextDelay = 0.4f;
    public float _RumbleDuration = 0.2f;

    public int _LowSndTime = 10; // time that game gets into fast mode for the last N seconds
    public int _GameTime = 90;
    /// <summary>
    /// A feedback popup is shown each time the correct-hit count reaches a multiple of this value.
    /// </summary>
    public int _FeedBackNumCorrectHit = 3;

    /// <summary>
    /// mPunchAction is the answer the current target expects and is set in GoToAction. mEventAction
    /// is the last input received; TARGETSETUP resets it to None so it can tell whether any input
    /// arrived.
    /// </summary>
    private PunchAction mPunchAction = PunchAction.None;
    private PunchAction mEventAction = PunchAction.None;
    private Color mColor;
    private float mTargetTime;
    /// <summary>
    /// Index of the previous target. Starting at -1 lets the first draw accept any index.
    /// </summary>
    private int mLastIdx = -1;
    /// <summary>
    /// Number of _TargetInfo entries in play. Init sets it to 10 in the editor or with a balance
    /// board, and to 8 otherwise.
    /// </summary>
    private int mTargetCnt = 8;
    private bool mIsDuck = false;
    private bool mNPCToIdle = false;
     /// <summary>
     /// Counts correct hits and successful ducks for the feedback popup. As a byte it wraps to 0
     /// after 255.
     /// </summary>
     private byte mCorrectHitCnt = 0; // play feedback every  N correct hits 
    /// <summary>
    /// mCurAnim is the clip last started on the player avatar through PlayAnimation. mNPCAnim is
    /// the NPC clip whose progress Update and IsTransitionAnimEnd watch: the target's "In" clip or
    /// its "Hit" clip.
    /// </summary>
    private String mCurAnim = "";
    private String mNPCAnim = "";

    private AvAvatar mNPC;
    private AvAvatar mCoach;
    private GameState mGameState = GameState.INIT;
    private AvAvatar mAvatar;
    private TargetInfo mCurrentTarget = null;

    public override string[] pEventNames
    {
        get
        {
            // Builds one name per PunchAction below END, from None (0) up to Duck (5), which gives
            // six entries indexed by enum value.
            int cnt = (int)PunchAction.END;
            string[] retNames = new string[cnt];
            for (int i = 0; i < cnt; ++i)
            {
                retNames[i] = ((PunchAction)i).ToString();
            }
            return retNames;
        }
    }

    public PunchAction pCurrentAction
    {
        get { return mPunchAction; }
    }

    void Awake()
    {
        // Declares which input styles this game accepts, as a bit mask of InputStyle flags.
        mInputStylesSupported = (int)InputStyle.NUNCHUK | (int)InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
    }

    public override void PreInit()
    {
        GameObject lObj = null;
        // load p1 avatar
        lObj = ((Component)(gameObject.transform.FindChild("PfAvatarBoxing"))).gameObject;
        UtDebug.Assert(lObj != null, " Avatar data not found");
        if (PlayerManager.pInstance != null)
        {
            // Each player slot uses its own PlayerData, indexed by controller number.
            PlayerData lData = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            lData.InitAvatar(lObj);
        }

        mAvatar = lObj.GetComponent(typeof(AvAvatar)) as AvAvatar;

        PlayAnimation(_IdleAnim, WrapMode.Loop);
        // Controller 0 is moved 10 units down here and raised by 10 in Init, so it ends where it
        // started. Controller 1 runs PreInit from Init and is only raised.
        if (mControllerNum == 0)
        {
            mAvatar.transform.position += Vector3.up * -10.0f;
        }

        mNPC = (_NPCTarget.GetComponentInChildren(typeof(AvAvatar)) as AvAvatar);
        mCoach = (_NPCCoach.GetComponentInChildren(typeof(AvAvatar)) as AvAvatar);

        UtDebug.Assert(mNPC != null, " NPC Animation component not found!");
        UtDebug.Assert(mCoach != null, " Coach Animation component not found!");

        // PLAY IDLE
        mNPC.PlayAnim(_IdleAnim, WrapMode.Loop);
        mCoach.PlayAnim(_CoachIdle, WrapMode.Loop);

        // Stops emission and deactivates both hit particle objects so that none show before the
        // first scored hit.
        GameUtilities.SetParticleEmit(_ParticleLeft, false);
        GameUtilities.SetParticleEmit(_ParticleRight, false);

        _ParticleLeft.SetActiveRecursively(false);
        _ParticleRight.SetActiveRecursively(false);
    }

    public override void Init()
    {
        UtDebug.Assert(mScoringInstance != null, " Game score instance not found!!");
        UtDebug.Assert(_ParticleLeft != null, " Game score instance not found!!");
        UtDebug.Assert(_ParticleRight != null, " Game score instance not found!!");
        UtDebug.Assert(_MittLeft != null && _MittRight != null, " Mitts are not setup " + mControllerNum);
        UtDebug.Assert(_NPCTarget != null, "NPC not present!");
        UtDebug.Assert(_TargetInfo.Length > 0, " Targets are not setup!!!");

        // mTargetCnt is reset on every Init so that a repeat Init picks the count for the current
        // input style again.
        mScoringInstance.ResetScore();
        mTargetCnt = 8;
        if (Application.isEditor || (mInputStyle & InputStyle.NUNCHUK_WITH_BALANCE_BOARD) != InputStyle.NONE)
        {
            mTargetCnt = 10;
        }
        
        // Player 2's avatar and NPC references are set up here, because Init uses mAvatar right
        // after this.
        if (mControllerNum == 1)
        {
            // player 2 setup
            PreInit();
        }
        
        // Appends the controller number so that two players' avatars get distinct names.
        mAvatar.name = mAvatar.name + mControllerNum;

        mAvatar.transform.position += Vector3.up * 10.0f;

        String lPlayerName = "Player: " + (mControllerNum + 1);
        if (PlayerManager.pInstance != null)
        {
            PlayerData lData = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            lPlayerName = lData.GetPlayerName();
        }
        SetPlayerName(lPlayerName);

        // Stores the mitt's starting colour as the resting colour, and also makes it the end point
        // of the fade, so a mitt fades from _ColorStart back to its normal colour over the answer
        // window.
        mColor = _MittRight.renderer.material.color;
        _ColorEnd = mColor;
        mOptimalTime = _OptimalTime;
        mTargetTime = _TargetDisplayTime;
        if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
        {
            mOptimalTime = _OptimalTime_DM;
            mTargetTime = _TargetDisplayTime_DM;

        }
        else if (GameManager.mDifficulty == GameManager.Difficulty.HARD)
        {
            mOptimalTime = _OptimalTime_DH;
            mTargetTime = _TargetDisplayTime_DH;

        }

        // COUNTDOWN also resets the score and calories and starts the countdown, so this is the
        // last step of Init.
        ChangeState(GameState.COUNTDOWN);
    }

    public override void OnCountdownEnded()
    {
        // Freezes the avatar so the game, not normal avatar control, drives it. The greet
        // animation that starts here ends in an animation event, and OnAnimationEvent then starts
        // the first target.
        mAvatar.pState = AvAvatarState.FROZEN; 
        mAvatar.pSubState = AvAvatarSubState.NONE;
        PlaySFXSound(_SndGameStart);
        mNPC.PlayAnim(_GreetAnim, WrapMode.ClampForever);
        PlayAnimation(_GreetAnim, WrapMode.ClampForever);

        StartTimer(_GameTime);
        SetLowTime(_LowSndTime);
    }

    public override void OnInputEvent(InputEvent inEvent)
    {
        if (inEvent.pEventID == EVENT_ID_ACTION)
        {
            // Actions count only while a target is waiting for an answer; inputs during
            // transitions, hits, the countdown or the end screen are dropped.
            if (mGameState != GameState.WAITINPUT && mGameState != GameState.TRYAGAIN)
            {
                return;
            }

            BoxingEvent lEvent = inEvent as BoxingEvent;
            if (lEvent != null)
            {
                // Recording the action before any early return tells TARGETSETUP that the player
                // answered, even with a duck.
                mEventAction = lEvent.pAction;
                mGameCalories.UpdateCalorieCounter((int)lEvent.pAction);
                if (lEvent.pAction == PunchAction.Duck)
                {
                    // A duck plays only once until mIsDuck is cleared, which happens when the duck
                    // clip ends during a swipe, on a HIT or at TARGETSETUP. Ducks never count as
                    // wrong answers.
                    if (!mIsDuck)
                    {
                        PlaySFXSound(_SndDuck);
                        PlayAnimation(_BoxDuck, WrapMode.ClampForever);
                        mIsDuck = true;
                    }
                    return;
                }

                if (mCurrentTarget._Action == Action.SwipeLeft || mCurrentTarget._Action == Action.SwipeRight)
                    // Ignore the input until the target arrive
                    return;

                // The swing animation plays even for a wrong input. GetActionEvent picks the clip
                // from the key pressed, not from the target.
                PlayActionAnimation(false);
                // A wrong key, or an answer after the display time, costs a miss and sends the NPC
                // into a dodge. A correct input scores nothing here; points come only when the
                // glove collides with the target in OnObstacleCollided.
                if (mPunchAction != lEvent.pAction || mAccumTime > mTargetTime)
                {
                    // WRONG ANSWER 
                    mScoringInstance.ScoringUpdate(((BoxingGameScore)mScoringInstance)._PrimaryAction, false);
                    ChangeState(GameState.TRYAGAIN);
                }
            }
        }
        else if (inEvent.pEventID == EVENT_ID_RESTART)
        {
            RestartGame();
        }
    }

    public override void OnProcessDeviceInput()
    {
        if (mGameState == GameState.ENDED)
            return;

        // Keyboard controls fire on key release. The else-if chain sends at most one action per
        // frame, with earlier keys winning.
        if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow))
        {
            SendInputEvent(new BoxingEvent(PunchAction.Left));
        }
        else if (Input.GetKeyUp(KeyCode.S) || Input.GetKeyUp(KeyCode.RightArrow))
        {
            SendInputEvent(new BoxingEvent(PunchAction.Right));
        }
        else if (Input.GetKeyUp(KeyCode.D))
        {
            SendInputEvent(new BoxingEvent(PunchAction.KickLeft));
        }
        else if (Input.GetKeyUp(KeyCode.F))
        {
            SendInputEvent(new BoxingEvent(PunchAction.KickRight));
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            SendInputEvent(new BoxingEvent(PunchAction.Duck));
        }
    }

    public override void OnRestartGame()
    {
        ResetGame();
        ChangeState(GameState.COUNTDOWN);
    }

    public override void OnTimerEnded()
    {
        PlaySFXSound(_SndGameOver);
        // The timer has run out: particles and coach are reset, and CELEB plays the applause that
        // leads to ENDED.
        ResetGame();
        ChangeState(GameState.CELEB);
    }

    public override void OnTimeLow()
    {
        PlaySFXSound(_SndTimeLow);
    }

    void Update()
    {
        // No timing or polling runs before play starts or after it ends, so mAccumTime stays
        // frozen then.
        if (mGameState == GameState.INIT
            || mGameState == GameState.COUNTDOWN 
            || mGameState == GameState.ENDED)
        {
            return;
        }

        mAccumTime += Time.deltaTime;

        // In CELEB both mitts return to their resting colour, and ENDED follows once the applause
        // clip has played through.
        if (mGameState == GameState.CELEB)
        {
            _MittLeft.renderer.material.color = mColor;
            _MittRight.renderer.material.color = mColor;

            if (IsCurrentAnimationEnded())
            {
                ChangeState(GameState.ENDED);
            }
            return;
        }
        else if (mGameState == GameState.TRANSITION_IN)
        {
            if (IsTransitionAnimEnd())
            {
                GoToAction();
            }
        }
        else if (mGameState == GameState.TRANSITION_OUT)
        {
            if (IsTransitionAnimEnd())
            {
                ChangeState(GameState.TARGETSETUP);
            }
        }
        else if (mGameState == GameState.SYNCANIM)
        {
            // From 30% of the NPC's hit clip onward, each frame turns particle emission off,
            // deactivates both particle objects and then turns emission back on. At 100% the next
            // target is set up.
            if (mNPC.pAnimation[mNPCAnim].normalizedTime > 0.3f)
            {
                GameUtilities.SetParticleEmit(_ParticleLeft, false);
                GameUtilities.SetParticleEmit(_ParticleRight, false);

                _ParticleLeft.SetActiveRecursively(false);
                _ParticleRight.SetActiveRecursively(false);
                GameUtilities.SetParticleEmit(_ParticleLeft, true, true);
                GameUtilities.SetParticleEmit(_ParticleRight, true, true);

            }

            if (mNPC.pAnimation[mNPCAnim].normalizedTime > 1.0f)
            {
                ChangeState(GameState.TARGETSETUP);
            }
        }
        else if (mGameState == GameState.WAITINPUT || mGameState == GameState.TRYAGAIN)
        {
            // Fraction of the answer window used, which drives the mitt fade. On hard (1.0 s), 0.5
            // s in gives 0.5, halfway between _ColorStart and _ColorEnd; Color.Lerp clamps values
            // past 1.
            float lTime = mAccumTime / mTargetTime;
            // Only the mitt on the expected side fades. Hooks name their side directly; other
            // targets use mPunchAction, and swipes and kicks leave both mitts at the resting
            // colour.
            if (mCurrentTarget._Action == Action.HookLeft)
            {
                _MittRight.renderer.material.color = mColor;
                _MittLeft.renderer.material.color = Color.Lerp(_ColorStart, _ColorEnd, lTime);
            }
            else if (mCurrentTarget._Action == Action.HookRight)
            {
                _MittRight.renderer.material.color = Color.Lerp(_ColorStart, _ColorEnd, lTime);
                _MittLeft.renderer.material.color = mColor;
            }
            else if (mPunchAction == PunchAction.Left && mCurrentTarget._Action != Action.SwipeLeft)
            {
                _MittRight.renderer.material.color = mColor;
                _MittLeft.renderer.material.color = Color.Lerp(_ColorStart, _ColorEnd, lTime);
            }
            else if (mPunchAction == PunchAction.Right && mCurrentTarget._Action != Action.SwipeRight)
            {
                _MittRight.renderer.material.color = Color.Lerp(_ColorStart, _ColorEnd, lTime);
                _MittLeft.renderer.material.color = mColor;
            }
            else
            {
                _MittLeft.renderer.material.color = mColor;
                _MittRight.renderer.material.color = mColor;
            }

            // During a swipe the player returns to idle once the duck clip ends. After a
            // successful duck, OnObstacleCollided sets mNPCToIdle, and the NPC returns to idle
            // once its swipe clip passes its end.
            if (mCurrentTarget._Action == Action.SwipeLeft || mCurrentTarget._Action == Action.SwipeRight)
            {
                if (mIsDuck && IsCurrentAnimationEnded())
                {
                    PlayAnimation(_IdleAnim, WrapMode.Loop);
                    mIsDuck = false;
                }

                if (mNPCToIdle && mNPC.pAnimation[mCurrentTarget._AnimationName].normalizedTime > 1.0f)
                {
                    mNPC.PlayAnim(_IdleAnim, WrapMode.Loop);
                    mNPCToIdle = false;
                }
            }
            
            if (mCurAnim != _IdleAnim && IsCurrentAnimationEnded())
            {
                PlayAnimation(_IdleAnim, WrapMode.Loop);
            }

            // When no scored hit happens within the display time, the target withdraws, and
            // TARGETSETUP then counts it as a miss if no input arrived.
            if (mAccumTime >= mTargetTime)
            {
                ChangeState(GameState.TRANSITION_OUT);
            }
        }
        else if (mGameState == GameState.HIT)
        {            
            // After taking a swipe, the next target starts when the take-hit clip ends.
            if (IsCurrentAnimationEnded())
            {
                ChangeState(GameState.TARGETSETUP);
            }
        }
    }

    void ShowTarget()
    {
        mAccumTime = 0.0f;

        // Random.Range with int arguments excludes the upper bound, so indexes run from 0 to
        // mTargetCnt - 1. The loop redraws until the index differs from the previous one, which
        // needs mTargetCnt of at least 2 to finish.
        int lTarget = int.MaxValue;
        while (true)
        {
            lTarget = UnityEngine.Random.Range(0, mTargetCnt);
            if (lTarget != mLastIdx)
            {
                break;
            }
        }

        mLastIdx = lTarget;
        mCurrentTarget = _TargetInfo[lTarget];
        // The NPC's intro clip is the target animation name plus "In", for example "Jab" becomes
        // "JabIn".
        mNPCAnim = mCurrentTarget._AnimationName + "In";
        ChangeState(GameState.TRANSITION_IN);
    }

    /// <summary>
    /// Starts the NPC's target loop and derives the expected answer from the Action's enum name.
    /// "KickLeft" gives KickLeft, any other name with "Left" (such as HookLeft or SwipeLeft) gives
    /// Left, and the rest give Right.
    /// </summary>
    void GoToAction()
    {
        // Swipes play once and hold their last frame, so Update can tell when they pass their end.
        // Other targets loop until they are answered or time out.
        if (mCurrentTarget._Action == Action.SwipeLeft || mCurrentTarget._Action == Action.SwipeRight)
            mNPC.PlayAnim(mCurrentTarget._AnimationName, WrapMode.ClampForever);
        else
            mNPC.PlayAnim(mCurrentTarget._AnimationName, WrapMode.Loop);

        String lStr = mCurrentTarget._Action.ToString();
        if (lStr.Contains("Kick"))
        {
            if (lStr.Contains("Left"))
                mPunchAction = PunchAction.KickLeft;
            else
                mPunchAction = PunchAction.KickRight;
        }
        else if (lStr.Contains("Left"))
        {
            mPunchAction = PunchAction.Left;
        }
        else
        {
            mPunchAction = PunchAction.Right;
        }
        
        PlayBrookDlgSound();
        ChangeState(GameState.WAITINPUT);
    }

    void ChangeState(GameState inState)
    {
        // The new state is stored before its entry actions run, so nested calls work:
        // TRANSITION_IN for a swipe calls GoToAction, which switches to WAITINPUT before this call
        // returns.
        mGameState = inState;
        switch (inState)
        {
            case GameState.COUNTDOWN:
                mScoringInstance.ResetScore();
                mGameCalories.ResetCalories();
                PlayAnimation(_IdleAnim, WrapMode.Loop);
                mNPC.PlayAnim(_IdleAnim, WrapMode.Loop);
                StartCountdown();
                break;
            case GameState.TARGETSETUP:
                mNPC.PlayAnim(_IdleAnim, WrapMode.Loop);
                mCoach.PlayAnim(_CoachIdle, WrapMode.Loop);
                mIsDuck = false;
                // No input at all during a non-swipe target is a miss and resets the correct-hit
                // streak. An unanswered swipe costs nothing here.
                if (mEventAction == PunchAction.None)
                {
                    // NO ANSWER
                    if (mCurrentTarget != null && mCurrentTarget._Action != Action.SwipeLeft && mCurrentTarget._Action != Action.SwipeRight)
                    {
                        mCorrectHitCnt = 0;
                        mScoringInstance.ScoringUpdate(((BoxingGameScore)mScoringInstance)._PrimaryAction, false);
                    }
                }
                mEventAction = PunchAction.None;
                ShowTarget();
                break;
            case GameState.TRANSITION_IN: // Show
                // Swipes have no intro clip, so they go straight to the action; other targets play
                // their "In" clip, and Update waits for it to finish.
                if (mCurrentTarget._Action == Action.SwipeLeft || mCurrentTarget._Action == Action.SwipeRight)
                    GoToAction();
                else
                    mNPC.PlayAnim(mNPCAnim, WrapMode.ClampForever);
                break;
            case GameState.TRANSITION_OUT:
                // Replays the intro clip for the exit. IsTransitionAnimEnd treats the exit as done
                // once this clip's normalized time drops below zero.
                mNPC.PlayAnim(mNPCAnim, 0.0f, 0.0f, WrapMode.ClampForever, -1.0f);
                PlayAnimation(_IdleAnim, WrapMode.Loop);
                
                break;
            case GameState.CELEB:
                mAccumTime = 0.0f;
                mNPC.PlayAnim(_ApplaudAnim, WrapMode.ClampForever);
                PlayAnimation(_ApplaudAnim, WrapMode.ClampForever);
                break;
            case GameState.HIT: // Hit from an obstacle
                PlaySFXSound(_SndStruck);
                mCoach.PlayAnim(_CoachWince, WrapMode.ClampForever);
                // Rumbles only this player's controller, indexed by mControllerNum.
                WiiManager.RumbleWiiMote((int)mControllerNum, _RumbleDuration);
                mIsDuck = false;
                break;
            case GameState.ENDED:
                // Reports the final score, calories and the configured game length to the results
                // screen.
                ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);
                PlayAnimation(_IdleAnim, WrapMode.Loop);
                mNPC.PlayAnim(_IdleAnim, WrapMode.Loop);
                break;
            case GameState.TRYAGAIN: // Wrong  
                // After a wrong input the NPC dodges. Hooks dodge toward their own side, other
                // Left targets dodge right and other Right targets dodge left; kicks play no
                // dodge. The dodge clip's animation event then restarts the target loop in
                // OnAnimationEvent.
                if (mCurrentTarget._Action == Action.HookLeft)
                {
                    mNPC.PlayAnim(_BoxDodgeLeft, WrapMode.ClampForever);
                }
                else if (mCurrentTarget._Action == Action.HookRight)
                {
                    mNPC.PlayAnim(_BoxDodgeRight, WrapMode.ClampForever);
                }
                else if (mCurrentTarget._Action.ToString().Contains("Left") && mCurrentTarget._Action != Action.KickLeft)
                {
                    mNPC.PlayAnim(_BoxDodgeRight, WrapMode.ClampForever);
                }
                else if (mCurrentTarget._Action.ToString().Contains("Right") && mCurrentTarget._Action != Action.KickRight)
                {
                    mNPC.PlayAnim(_BoxDodgeLeft, WrapMode.ClampForever);
                }
                break;
        }
    }

    void OnAnimationEvent(AvAvatarAnimEvent inEvent)
    {

        // The greet clip's event ends the intro and starts the first target.
        if (inEvent._Animation == _GreetAnim)
        {
            mNPC.PlayAnim(_IdleAnim, WrapMode.Loop);
            PlayAnimation(_IdleAnim, WrapMode.Loop);

            ChangeState(GameState.TARGETSETUP);
        }
        else if (mGameState == GameState.TRYAGAIN)
        {
            // called after dodge anim
            if (inEvent._Animation == _BoxDodgeLeft || inEvent._Animation == _BoxDodgeRight)
            {
                // The state stays TRYAGAIN, so the player can still land the right hit on the
                // restored target before the time runs out.
                if (mCurrentTarget._Action == Action.SwipeLeft || mCurrentTarget._Action == Action.SwipeRight)
                    mNPC.PlayAnim(mCurrentTarget._AnimationName, WrapMode.ClampForever);
                else
                    mNPC.PlayAnim(mCurrentTarget._AnimationName, WrapMode.Loop);
            }
        }
    }

    /// <summary>
    /// Plays the player's swing for the action picked by GetActionEvent. lAnim is the body clip and
    /// lBoxAnim the glove clip; kicks use the same clip for both, so the second PlayAnimation call
    /// is skipped. With inReverse, used after a scored hit, it either plays both clips on the
    /// avatar with a -1 final argument, bypassing mCurAnim, or returns the avatar to idle.
    /// </summary>
    void PlayActionAnimation(bool inReverse)
    {
        String lAnim = "";
        String lBoxAnim = "";

        Action lDir = (Action)GetActionEvent();
        AudioClip lSfx = _SndKick;
        switch (lDir)
        {
            case Action.UpperCutLeft:
                lSfx = _SndPunchLeft;
                lAnim = _BoxUpperCutLeft;
                lBoxAnim = _BoxLeft;
                break;
            case Action.UpperCutRight:
                lSfx = _SndPunchRight;
                lAnim = _BoxUpperCutRight;
                lBoxAnim = _BoxRight;
                break;
            case Action.HookLeft:
                lSfx = _SndPunchLeft;
                lAnim = _BoxHookLeft;
                lBoxAnim = _BoxLeft;
                break;
            case Action.HookRight:
                lSfx = _SndPunchRight;
                lAnim = _BoxHookRight;
                lBoxAnim = _BoxRight;
                break;
            case Action.JabLeft:
                lSfx = _SndPunchLeft;
                lAnim = _BoxJabLeft;
                lBoxAnim = _BoxLeft;
                break;
            case Action.JabRight:
                lSfx = _SndPunchRight;
                lAnim = _BoxJabRight;
                lBoxAnim = _BoxRight; 
                break;
            case Action.KickLeft:
                lSfx = _SndKick;
                lAnim = _BoxKickLeft;
                lBoxAnim = _BoxKickLeft;
                break;
            case Action.KickRight:
                lSfx = _SndKick;
                lAnim = _BoxKickRight;
                lBoxAnim = _BoxKickRight;
                break;
        }
        if (!inReverse)
        {
            PlayAnimation(lAnim, WrapMode.ClampForever);
            PlayAnimation(lBoxAnim, WrapMode.ClampForever);
            PlaySFXSound(lSfx);
        }
        else if (_PlayReverseAnim)
        {
            mAvatar.PlayAnim(lAnim, 0.0f, 0.5f, WrapMode.ClampForever, -1.0f);
            mAvatar.PlayAnim(lBoxAnim, 0.0f, 0.5f, WrapMode.ClampForever, -1.0f);
        }
        else
        {
            PlayAnimation(_IdleAnim, WrapMode.Loop);
        }
    }

    void PlayAnimation(string inAnimName, WrapMode inWrapMode)
    {
        // Skips restarting a clip that is already current, so Update can request idle every frame
        // without resetting it. Calls that go straight to mAvatar.PlayAnim leave mCurAnim
        // unchanged.
        if (mCurAnim == inAnimName)
        {
            return;
        }

        mCurAnim = inAnimName;
        mAvatar.PlayAnim(inAnimName, inWrapMode);
    }

    bool IsTransitionAnimEnd()
    {
        // Swipe anims do not have intro and exit
        if (mCurrentTarget._Action == Action.SwipeLeft || mCurrentTarget._Action == Action.SwipeRight)
            return true;

        UtDebug.Assert(mNPC.pAnimation[mNPCAnim] != null, " Animation " + mCurAnim + " is in different part try setting the AnimEvent!");
        // The intro ends when normalized time passes 1. The exit, started by TRANSITION_OUT, ends
        // when it falls below 0.
        if (mGameState == GameState.TRANSITION_IN)
        {
            return mNPC.pAnimation[mNPCAnim].normalizedTime > 1.0f;
        }
        else
        {
            return mNPC.pAnimation[mNPCAnim].normalizedTime < 0.0f;
        }
    }

    bool IsCurrentAnimationEnded()
    {
        UtDebug.Assert(mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + " is in different part try setting the AnimEvent!");
        // A clip not found on the avatar counts as not ended, so callers keep waiting rather than
        // failing.
        if (mAvatar.pAnimation[mCurAnim] == null)
        {
            return false;
        }
        return mAvatar.pAnimation[mCurAnim].normalizedTime > 1.0f;
    }

    bool CheckAnimationTime(float inTime)
    {
        UtDebug.Assert(mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + " is in different part try setting the AnimEvent!");
        return mAvatar.pAnimation[mCurAnim].normalizedTime > inTime;

    }

    /// <summary>
    /// Lights the hit particle for the struck side. Hooks use the particle on the same side as the
    /// punch, while other left punches and left kicks light the right particle, and right ones
    /// light the left.
    /// </summary>
    void SpawnParticle()
    {
        if (mCurrentTarget._Action == Action.HookLeft || mCurrentTarget._Action == Action.HookRight)
        {
            if (mPunchAction == PunchAction.Left)
            {
                _ParticleLeft.SetActiveRecursively(true);
                GameUtilities.SetParticleEmit(_ParticleLeft, true, true);
            }
            else if (mPunchAction == PunchAction.Right)
            {
                _ParticleRight.SetActiveRecursively(true);
                GameUtilities.SetParticleEmit(_ParticleRight, true, true);
            }
        }
        else if (mPunchAction == PunchAction.Left || mPunchAction == PunchAction.KickLeft)
        {
            _ParticleRight.SetActiveRecursively(true);
            GameUtilities.SetParticleEmit(_ParticleRight, true, true);
        }
        else if (mPunchAction == PunchAction.Right || mPunchAction == PunchAction.KickRight)
        {
            _ParticleLeft.SetActiveRecursively(true);
            GameUtilities.SetParticleEmit(_ParticleLeft, true, true);
        }
    }

    void OnObstacleCollided(GameObject[] inObjects)
    {
        // inObjects[1] is the object the target was struck by. Blocker and PfBravilix contacts are
        // ignored, as are all contacts outside the answer states.
        if (inObjects[1].name == "PfAvatarBoxingBlocker" || inObjects[1].name == "PfBravilix" || (mGameState != GameState.WAITINPUT && mGameState != GameState.TRYAGAIN))
        {
            return;
        }
        // A hook counts only from the matching glove; a right hook touched by the left glove is
        // ignored.
        if (mCurrentTarget._Action == Action.HookRight && inObjects[1].name == "PfAvatarBoxingGloveL"
            || mCurrentTarget._Action == Action.HookLeft && inObjects[1].name == "PfAvatarBoxingGloveR")
            return;

        // Saved so that feedback fires only when this collision changed the hit count.
        byte lPrevCnt = mCorrectHitCnt;

        if (mCurrentTarget._Action != Action.SwipeLeft && mCurrentTarget._Action != Action.SwipeRight)
        {
            // A hit scores only if the last input matched the expected answer. Within mOptimalTime
            // it earns the secondary (bonus) score, otherwise the primary; on medium, a hit at 0.5
            // s earns the bonus and one at 0.9 s does not.
            if (mEventAction == mPunchAction)
            {
                if (mAccumTime <= mOptimalTime)
                {
                    mScoringInstance.ScoringUpdate(((BoxingGameScore)mScoringInstance)._SecondaryAction, true);
                }
                else
                {
                    mScoringInstance.ScoringUpdate(((BoxingGameScore)mScoringInstance)._PrimaryAction, true);
                }

                mCorrectHitCnt++;

                // Random.Range(0, 3) yields 0, 1 or 2, so _SndHit needs at least three clips.
                int i = UnityEngine.Random.Range(0, 3);
                PlaySFXSound(_SndHit[i],true);

                // Values 5 to 9 out of 0 to 9 trigger applause, which is a 50% chance.
                int lSndChance = UnityEngine.Random.Range(0, 10);
                if (lSndChance >= 5)
                {
                    SnChannel.Play(_SndCoachApplause, "Pool1", false);
                    mCoach.PlayAnim(_CoachApplause, WrapMode.ClampForever);
                }

                // The NPC plays the target's "Hit" clip. Storing it in mNPCAnim lets SYNCANIM
                // track its progress before the next target.
                String lAnim = mCurrentTarget._AnimationName + "Hit";
                mNPC.PlayAnim(lAnim, WrapMode.ClampForever);
                mNPCAnim = lAnim;
                SpawnParticle();
                mAccumTime = 0.0f;
                PlayActionAnimation(true);
                ChangeState(GameState.SYNCANIM);
            }                                                               
        }
        else if (!mIsDuck && !inObjects[1].name.Contains("Glove"))  
        {
            if (mCurrentTarget._Action == Action.SwipeLeft)
            {
                PlayAnimation(_BoxTakeHitLeft, WrapMode.ClampForever);
                ChangeState(GameState.HIT);
            }
            else if (mCurrentTarget._Action == Action.SwipeRight)
            {
                PlayAnimation(_BoxTakeHitRight, WrapMode.ClampForever);
                ChangeState(GameState.HIT);
            }

            mScoringInstance.ScoringUpdate(((BoxingGameScore)mScoringInstance)._PrimaryAction, false);
        }
        else if (mIsDuck && inObjects[1].name.Contains("Avatar"))
        {
            mScoringInstance.ScoringUpdate(((BoxingGameScore)mScoringInstance)._TertiaryAction, true);
            mNPCToIdle = true;
            mCorrectHitCnt++;
        }

        // With the default of 3, feedback appears on the 3rd, 6th and 9th correct hit, and so on.
        if( mCorrectHitCnt != lPrevCnt && mCorrectHitCnt % _FeedBackNumCorrectHit == 0)
        {
             mGameManager.ShowFeedback(this);
        }
      
    }

    /// <summary>
    /// Returns the Action whose swing clip should play for the last input. A matching input returns
    /// the target itself. A kick input returns that kick. A punch on a kick target returns the jab
    /// on the pressed side. A punch on the wrong side moves one enum slot: target JabRight (5) with
    /// Left pressed gives 4, JabLeft.
    /// </summary>
    int GetActionEvent()
    {
        int lIdx = (int)mCurrentTarget._Action;
        if (mPunchAction == mEventAction)
        {
            return lIdx;
        }

        if (mEventAction == PunchAction.KickLeft)
        {
            lIdx = (int)Action.KickLeft;
        }
        else if (mEventAction == PunchAction.KickRight)
        {
            lIdx = (int)Action.KickRight;
        }
        else if (mCurrentTarget._Action == Action.KickLeft || mCurrentTarget._Action == Action.KickRight)
        {
            lIdx = (mEventAction == PunchAction.Left) ? (int)Action.JabLeft : (int)Action.JabRight;
        }
        else if (mCurrentTarget._Action.ToString().Contains("Left"))
        {
            lIdx += 1; // plus one will return as right punch
        }
        else
        {
            lIdx -= 1; // minus one will return as left punch
        }

        return lIdx;
    }

    /// <summary>
    /// All effect sounds go through the "SFX_Pool" channel. Hit sounds pass true for inForce, and
    /// the others pass false.
    /// </summary>
    private void PlaySFXSound(AudioClip inClip, bool inForce)
    {
        SnChannel.Play(inClip, "SFX_Pool", 0, inForce);
    }

    private void PlaySFXSound(AudioClip inClip)
    {
        PlaySFXSound(inClip, false);
    }


    /// <summary>
    /// Clears the hit streak, puts the coach back to idle and hides the particles. Score and
    /// calories are reset separately in COUNTDOWN.
    /// </summary>
    private void ResetGame()
    {
        mCorrectHitCnt = 0;
        mCoach.PlayAnim(_CoachIdle, WrapMode.Loop);
        GameUtilities.SetParticleEmit(_ParticleLeft, false);
        GameUtilities.SetParticleEmit(_ParticleRight, false);

        _ParticleLeft.SetActiveRecursively(false);
        _ParticleRight.SetActiveRecursively(false);
    }

    /// <summary>
    /// Plays a coach voice line on "VO_Pool" for the new target in single-player games only. Kicks
    /// use the kick clip for their side, swipes use the duck clip, and other left or right targets
    /// use the punch clip for that side.
    /// </summary>
    void PlayBrookDlgSound()
    {
        // Try to play feedback sounds on Single Player mode
        if(!GameManager.pIsSinglePlayer)
            return;
        
        bool lfirstTime = false;
        bool lKickFirstTime = false;
        
        if (mCurrentTarget._Action == Action.KickLeft)
        {
            if(lKickFirstTime){
                SnChannel.Play(_BrookDlgSnd._SndKickIntro, "VO_Pool", false);
                _BrookDlgSnd._SndKickIntro = null;
            }else{
                SnChannel.Play(_BrookDlgSnd._SndLeftKick, "VO_Pool", false);
            }
        }
        else if (mCurrentTarget._Action == Action.KickRight)
        {
            if(lKickFirstTime){
                SnChannel.Play(_BrookDlgSnd._SndKickIntro, "VO_Pool", false);
                _BrookDlgSnd._SndKickIntro = null;
            }else{
                SnChannel.Play(_BrookDlgSnd._SndRightKick, "VO_Pool", false);
            }
        }
        else if (mCurrentTarget._Action.ToString().Contains("Left"))
        {
            if (mCurrentTarget._Action == Action.SwipeLeft)
                SnChannel.Play(_BrookDlgSnd._SndDuck, "VO_Pool", false);
            else 
            {
                if(lfirstTime){
                    SnChannel.Play(_BrookDlgSnd._SndPunchIntro, "VO_Pool", false);
                    _BrookDlgSnd._SndPunchIntro = null;
                }else{
                    SnChannel.Play(_BrookDlgSnd._SndPunchLeft, "VO_Pool", false);
                }
            }
        }
        else if (mCurrentTarget._Action.ToString().Contains("Right"))
        {
             if (mCurrentTarget._Action == Action.SwipeRight)
                SnChannel.Play(_BrookDlgSnd._SndDuck, "VO_Pool", false);
             else 
             {
                 if(lfirstTime){
                     SnChannel.Play(_BrookDlgSnd._SndPunchIntro, "VO_Pool", false);
                    _BrookDlgSnd._SndPunchIntro = null;
                 }else{
                    SnChannel.Play(_BrookDlgSnd._SndPunchRight, "VO_Pool", false);
                }
             }
        }

    }
}
