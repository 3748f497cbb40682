/*
 * Runs a serve drill: one gesture tosses the ball and starts a jump, and a second gesture during
 * the jump is judged by how far the ball is above the avatar's apex. The ball is then launched at
 * the chosen target or at a random miss spot. Gestures go through OnInputEvent into
 * ProcessGestureInput, which either starts the toss (PRE_TOSS) or stores a direction (TOSS);
 * Update then settles it at once or through the serve animation's THROW event. Update, HandleJump
 * and OnAnimEvent share the flags mHandleInput, mReceived and mServeThrowEventTriggered, and the
 * unbuilt name in mCurrentAnimation, to decide each step.
 */
using UnityEngine;
using System;
using System.Linq;

public class VolleyballServeDrill : VBVolleyball
{
    #region Helper Classes

    [Serializable]
    public class Interval
    {
        public float _Lower;
        public float _Upper;
    }

    /// <summary>
    /// Three height bands measured from the avatar's apex. At or above _SecFailureZoneUpperBound is
    /// a good serve, from _FirstFailureZoneUpperBound up to it is a net ball, and from
    /// _FirstFailureZoneLowerBound up to the first upper bound is a ball that lands on the server's
    /// own court. Below the lower bound nothing is served.
    /// </summary>
    [Serializable]
    public class DifficultyZoneOptions
    {
        public float _FirstFailureZoneLowerBound;
        public float _FirstFailureZoneUpperBound = 0.5f;
        public float _SecFailureZoneUpperBound = 1.0f;
    }

    [Serializable]
    public class DifficultyOptions
    {
        public DifficultyZoneOptions _Easy;
        public DifficultyZoneOptions _Medium;
        public DifficultyZoneOptions _Hard;

        /// <summary>
        /// Any difficulty value other than the three listed falls back to the easy bands.
        /// </summary>
        public DifficultyZoneOptions GetZoneOptions(GameManager.Difficulty iDifficulty)
        {
            switch (iDifficulty)
            {
                case GameManager.Difficulty.EASY:   return _Easy;
                case GameManager.Difficulty.MEDIUM: return _Medium;
                case GameManager.Difficulty.HARD:   return _Hard;
            }

            return _Easy;
        }

    }

    #endregion

    #region Constants
    const float WAIT_TIME = 0.5f; 
    const float PRETOSS_TIME = 0.5f;    // Amount of time spent playing the getBall animation while the ball is floating in the palm before the Ball enter the TOSS state
    
    #endregion

    #region Member Variables
    /// <summary>
    /// Holds the animation name without its handedness part. Update, HandleJump and OnAnimEvent
    /// compare it against plain names such as "VBallServe", so it must stay unbuilt.
    /// </summary>
    private string mCurrentAnimation;
    private bool mServeAnimDone = false;
    /// <summary>
    /// Delay before the jump opens the input window. InitJump sets it and Update counts it down to
    /// zero.
    /// </summary>
    private float mJumpTime;
    /// <summary>
    /// Set when a direction gesture arrives during TOSS. Update acts on it only while mHandleInput
    /// is also set.
    /// </summary>
    private bool mReceived = false;
    private bool mHandleInput = false;

    private GameObject TargetObjectM;
    private ServeResult mServeResult = ServeResult.NOT_SERVED;
    private GameObject mLeftHand;
    private GameObject mRightHand;

    private GestureDirectionDup mGestureDir;
    private bool mIsJumpStarted = false;
    private AvAvatarController mAvatarController;
    /// <summary>
    /// Current vertical velocity of the jump. HandleJump adds gravity to it every frame, so it
    /// turns negative once the jump peaks.
    /// </summary>
    private Vector3 mUpVelocity;
    /// <summary>
    /// Height gained by the jump, summed from per-frame movement. Below zero it ends the jump and
    /// snaps the avatar back to its start marker.
    /// </summary>
    private float mDistFromGround = 0;
    private VBServeAnims mVBServeAnims = new VBServeAnims();
    private bool mIsTargetPosSelected = false;
    /// <summary>
    /// Set when the serve's THROW event resolves the swing. It ensures the landing animation is
    /// played once, either in HandleJump or in Update after the jump is over.
    /// </summary>
    private bool mServeThrowEventTriggered = false;
    private VBall mBallScript = null;

    public Transform[] _WrongTargetsLeft;
    public Transform[] _WrongTargetsMiddle;
    public Transform[] _WrongTargetsRight;
    public Transform[] _WrongTargetsOnGroundLeft;
    public Transform[] _WrongTargetsOnGroundMiddle;
    public Transform[] _WrongTargetsOnGroundRight;
    public Transform _TargetMiddle;
    public float _UpVelocity;
    public DifficultyOptions _DifficultyOptions;
    public Interval _PopVerticalVelocity;
    public float _ServeSpeed;
    public AudioClip _SoundBallCollidedOnTarget;
    public AudioClip _SoundSwingBad;
    public AudioClip _SoundSwingGood;
    public AudioClip _SoundNoSwing;
    public AudioClip _SoundWrongTarget;
    public AudioClip _WiiRemoteToss;
    public bool _LeftHandedness;
    public GameObject _ServeParticle;

    private readonly float INVALID_DIST;
    private readonly Vector3 INVALID_POS;
    #endregion

    #region Properties
    public string pCurrentAnimation
    {
        get { return mCurrentAnimation; }
        set { mCurrentAnimation = value; }
    }

    public GameObject pTargetObjectM
    {
        get { return TargetObjectM; }
        set { TargetObjectM = value; }
    }

    public ServeResult pServeResult
    {
        get { return mServeResult; }
        set { mServeResult = value; }
    }

    public bool pIsTargetPosSelected
    {
        get { return mIsTargetPosSelected; }
        set { mIsTargetPosSelected = value; }
    }

    /// <summary>
    /// Loads the first entry of pBallScripts on first use and reuses it after that. The drill
    /// handles only that one ball.
    /// </summary>
    public VBall pBallScript
    {
        get
        {
            if (mBallScript == null)
                mBallScript = (VBall)pBallScripts[0];
            return mBallScript;
        }
    }
    #endregion 

    #region Iunput Handling
    public override void OnProcessDeviceInput()
    {
        // With mControllerNum 0 or below the plain axis name is used; controller 1 reads
        // "Horizontal2", controller 2 reads "Horizontal3", and so on.
        string tHorizontalKey = "Horizontal" + (mControllerNum <= 0 ? "" : (mControllerNum + 1).ToString());
        float mMouseX = Input.GetAxis(tHorizontalKey);
        string tVerticalKey = "Vertical" + (mControllerNum <= 0 ? "" : (mControllerNum + 1).ToString());
        float mMouseY = Input.GetAxis(tVerticalKey);

        /* For debugging only */
        if (Application.isEditor)
        {
            // Horizontal input wins over vertical, so only one gesture is sent per frame. Up maps
            // to a middle swing and down to starting the serve.
            if (mMouseX > 0f)
                SendInputEvent(new VBEventDup(GestureDirectionDup.RIGHT));
            else if (mMouseX < 0f)
                SendInputEvent(new VBEventDup(GestureDirectionDup.LEFT));
            else if (mMouseY > 0f)
                SendInputEvent(new VBEventDup(GestureDirectionDup.MIDDLE));
            else if (mMouseY < 0f)
                SendInputEvent(new VBEventDup(GestureDirectionDup.SETUP_SERVE));
        }
    }

    public override void OnInputEvent(GameInstance.InputEvent inEvent)
    {
        // Gestures outside the GAME state are dropped before the cast.
        if (pGameState != GameState.GAME)
            return;

        VBEventDup tVBEvent = inEvent as VBEventDup;

        ProcessGestureInput(tVBEvent.pGestureDirection);
    }

    #endregion 

    private void InitJump()
    {
        // For 0.15 s after take-off the window stays closed, unless the VBallTossUpJump THROW
        // event opens it first.
        mJumpTime = 0.15f;
        mDistFromGround = 0;
        // Take-off speed comes from _UpVelocity. HandleJump then integrates this under gravity;
        // for example, 5 units/s against -9.81 rises for about 0.51 s.
        mUpVelocity = _UpVelocity * Vector3.up;
        mIsJumpStarted = true;
        PlayPlayerAnim("VBallTossUpJump", WrapMode.Once, true);
    }

    private void HandleSuccessZone(float iBallAvatarApexDist, GestureDirectionDup iGestureDirection)
    {
        /* time it right if this is the case */
        if (mTargetDirection == iGestureDirection)
        {
            UtDebug.Log("Correct Timing and correct direction!!! " + iGestureDirection.ToString(), 3);
            mServeResult = ServeResult.OVERNET_CORRECT_DIR;
            WiiManager.PlayWiiMote(_SoundSwingGood, (int)mControllerNum);
            SnChannel.Play(_SoundSwingGood, "SFX_Pool", true);
        }
        else
        {
            mServeResult = ServeResult.OVERNET_WRONG_DIR;
            UtDebug.Log("Correct Timing but wrong direction!!! " + iGestureDirection.ToString(), 3);
            WiiManager.PlayWiiMote(_SoundSwingBad, (int)mControllerNum);
            SnChannel.Play(_SoundSwingBad, "SFX_Pool", true);
        }

        // Either way the ball flies to the centre of the side the player swung at, and
        // mTarget/_TargetObject are switched to that side's target object.
        Transform tGestureTarget = null;
        switch (iGestureDirection)
        {
            case GestureDirectionDup.LEFT:
                tGestureTarget = _TargetLeft;
                mTarget = TargetObjectL.transform;
                _TargetObject = TargetObjectL;
                break;
            case GestureDirectionDup.MIDDLE:
                tGestureTarget = _TargetMiddle;
                mTarget = TargetObjectM.transform;
                _TargetObject = TargetObjectM;
                break;
            case GestureDirectionDup.RIGHT:
                tGestureTarget = _TargetRight;
                mTarget = TargetObjectR.transform;
                _TargetObject = TargetObjectR;
                break;
        }

        Vector3 tTargetCenter = GetTargetCenter(tGestureTarget);
        ServeBall(pBallScript.gameObject, pBallScript.gameObject.transform.position, tTargetCenter, iBallAvatarApexDist);
    }

    private void HandleSecFailureZone(float iBallAvatarApexDist, GestureDirectionDup iGestureDirection)
    {
        // Random.Next has an exclusive upper bound, so any index from 0 to Length-1 can be picked.
        // Each wrong-target array needs at least one entry, or indexing throws.
        System.Random tRandomTarget = new System.Random();
        
        /* toss is not in the right range */
        UtDebug.Log("Wrong Timing!!!", 3);
        // Timing in the middle band counts as a ball into the net and is sent to a random spot
        // from that side's net set.
        mServeResult = ServeResult.ON_NET;
        SnChannel.Play(_SoundSwingBad, "SFX_Pool", true);
        WiiManager.PlayWiiMote(_SoundSwingBad, (int)mControllerNum);
        switch (iGestureDirection)
        {
            case GestureDirectionDup.LEFT:
                ServeBall(pBallScript.gameObject, pBallScript.gameObject.transform.position, _WrongTargetsLeft[tRandomTarget.Next(0, _WrongTargetsLeft.Length)].position, iBallAvatarApexDist);
                break;
            case GestureDirectionDup.MIDDLE:
                ServeBall(pBallScript.gameObject, pBallScript.gameObject.transform.position, _WrongTargetsMiddle[tRandomTarget.Next(0, _WrongTargetsMiddle.Length)].position, iBallAvatarApexDist);
                break;
            case GestureDirectionDup.RIGHT:
                ServeBall(pBallScript.gameObject, pBallScript.gameObject.transform.position, _WrongTargetsRight[tRandomTarget.Next(0, _WrongTargetsRight.Length)].position, iBallAvatarApexDist);
                break;
        }
    }

    private void HandleFirstFailureZone(float iBallAvatarApexDist, GestureDirectionDup iGestureDirection)
    {
        System.Random tRandomTarget = new System.Random();
        
        /* toss is not in the right range */
        UtDebug.Log("Wrong Timing!!!", 3);
        // Timing in the lowest scored band sends the ball to a random ground spot from the side's
        // on-ground set.
        mServeResult = ServeResult.ON_SAME_COURT;
        WiiManager.PlayWiiMote(_SoundSwingBad, (int)mControllerNum);
        SnChannel.Play(_SoundSwingBad, "SFX_Pool", true);
        switch (iGestureDirection)
        {
            case GestureDirectionDup.LEFT:
                ServeBall(pBallScript.gameObject, pBallScript.gameObject.transform.position, _WrongTargetsOnGroundLeft[tRandomTarget.Next(0, _WrongTargetsOnGroundLeft.Length)].position, iBallAvatarApexDist);
                break;
            case GestureDirectionDup.MIDDLE:
                ServeBall(pBallScript.gameObject, pBallScript.gameObject.transform.position, _WrongTargetsOnGroundMiddle[tRandomTarget.Next(0, _WrongTargetsOnGroundMiddle.Length)].position, iBallAvatarApexDist);
                break;
            case GestureDirectionDup.RIGHT:
                ServeBall(pBallScript.gameObject, pBallScript.gameObject.transform.position, _WrongTargetsOnGroundRight[tRandomTarget.Next(0, _WrongTargetsOnGroundRight.Length)].position, iBallAvatarApexDist);
                break;
        }
    }

    private void ProcessTossGestureInput(GestureDirectionDup iGestureDirection)
    {
        // SETUP_SERVE only starts a toss, so it is never judged as a swing here.
        if (pGameState != GameState.GAME || iGestureDirection == GestureDirectionDup.SETUP_SERVE)
            return;

        float tBallAvatarApexDist = GetYDistFromAvatarApex(mMyAvatar.pObject, pBallScript.gameObject);
        if (tBallAvatarApexDist == INVALID_DIST)
            UtDebug.LogError("Invalid distance!!!", 3);

        // With the field defaults (0, 0.5, 1.0): a ball 1.2 above the apex is a good serve, 0.7 is
        // a net ball, 0.2 lands on the own court, and -0.3 is NOT_SERVED, which launches nothing.
        DifficultyZoneOptions tZoneOptions = _DifficultyOptions.GetZoneOptions(GameManager.mDifficulty);
        /* toss is in the right range */
        if (tBallAvatarApexDist >= tZoneOptions._SecFailureZoneUpperBound)
            HandleSuccessZone(tBallAvatarApexDist, iGestureDirection);
        else if (tBallAvatarApexDist >= tZoneOptions._FirstFailureZoneUpperBound)
            HandleSecFailureZone(tBallAvatarApexDist, iGestureDirection);
        else if (tBallAvatarApexDist >= tZoneOptions._FirstFailureZoneLowerBound)
            HandleFirstFailureZone(tBallAvatarApexDist, iGestureDirection);
        else
            mServeResult = ServeResult.NOT_SERVED; /* missed ball */

        // Calories are counted for every judged swing, missed balls included, using the direction
        // as an integer.
        mGameCalories.UpdateCalorieCounter((int)iGestureDirection);
    }

    private void ProcessGestureInput(GestureDirectionDup iGestureDirection)
    {
        // Only two ball states react. In TOSS a direction is stored for Update to settle later. In
        // PRE_TOSS the serve gesture throws the ball up and starts the jump. Every other state
        // ignores input.
        switch (pBallScript.pVBState)
        {
            case VBState.TOSS:
                if (iGestureDirection != GestureDirectionDup.SETUP_SERVE)
                {
                    mGestureDir = iGestureDirection;
                    mReceived = true;
                }
                break;

            case VBState.PRE_TOSS:
                if (iGestureDirection == GestureDirectionDup.SETUP_SERVE)
                {
                    TossBall(pBallScript.gameObject);
                    InitJump();
                }
                break;
        }
    }

    #region Initialization

    public override void PreInit()
    {
        base.PreInit();
        if (mMyAvatar == null)
            return;
        mAvatarController = mMyAvatar.pObject.GetComponent(typeof(AvAvatarController)) as AvAvatarController;
        TargetObjectM = Instantiate(TargetObjectL) as GameObject;
        TargetObjectM.name = "TempMiddleTarget";
        TargetObjectM.transform.parent = gameObject.transform;
        TargetObjectM.transform.position = _TargetMiddle.position;
        TargetObjectM.transform.rotation = _TargetMiddle.rotation;
        TargetObjectM.transform.LookAt(mMyAvatar.pObject.transform);
        PlayHold(TargetObjectM.transform, false);
        PlayPlayerAnimLowerParts("VBallIdleHoldBall", WrapMode.Loop, true);
        PlayPlayerAnim("VBallIdleHoldNoBall", WrapMode.Loop, true);
        StopParticlePlay(_ServeParticle);
    }

    public override void Init()
    {
        GameObject tTempMiddleTarget = GameObject.Find(name + "/TempMiddleTarget");
        Destroy(tTempMiddleTarget);
        base.Init();
        // hide the ball
        pBallScript.SetVisible(false);
         mAvatarController = mMyAvatar.pObject.GetComponent(typeof(AvAvatarController)) as AvAvatarController; 
        mMyAvatar.pState = AvAvatarState.NONE;
        mMyAvatar.pSubState = AvAvatarSubState.NONE;
        mMyAvatar.SetPosition(mAvatarStartMarker);
        PlayPlayerAnimLowerParts("VBallIdleHoldBall", WrapMode.Loop, true);
        PlayPlayerAnim("VBallIdleHoldNoBall", WrapMode.Loop, true);
        mLeftHand = GetHandBone(mMyAvatar.pObject.transform, PLAYER_HANDBONE_L);
        mRightHand = GetHandBone(mMyAvatar.pObject.transform, PLAYER_HANDBONE_R);
        pBallScript.gameObject.SetActiveRecursively(true);
        SphereCollider tBallSphereCollider = pBallScript.gameObject.GetComponentInChildren(typeof(SphereCollider)) as SphereCollider;
        // Stops the ball from hitting the avatar's own controller when it is tossed and struck
        // near the body.
        Physics.IgnoreCollision(tBallSphereCollider, mAvatarController.pController);

        // The real middle target is cloned from _TargetObject, placed on the _TargetMiddle marker
        // and turned to face the avatar.
        TargetObjectM = Instantiate(_TargetObject) as GameObject;
        TargetObjectM.name = "MiddleTarget";
        TargetObjectM.transform.parent = gameObject.transform;
        TargetObjectM.transform.position = _TargetMiddle.position;
        TargetObjectM.transform.rotation = _TargetMiddle.rotation;
        TargetObjectM.transform.LookAt(mMyAvatar.pObject.transform);
        PlayHold(TargetObjectM.transform, false);

        // Adds a blob shadow that follows the middle target.
        GameObject tBlobShadow = Instantiate(_TargetShadow) as GameObject;
        BlobToObject tBlobToObject = tBlobShadow.GetComponent(typeof(BlobToObject)) as BlobToObject;
        tBlobToObject._ShadowObject = TargetObjectM;
        tBlobShadow.transform.parent = gameObject.transform;
        StopParticlePlay(_ServeParticle);

        // The drill uses a single ball at a time.
        mCanMultipleBalls = false;
    }

    /// <summary>
    /// Moves the avatar by the jump velocity for this frame and adds gravity afterwards. On the way
    /// down it switches to falling and landing animations based on the height left.
    /// </summary>
    private void HandleJump()
    {
        Vector3 tDeltaPos = mUpVelocity * Time.deltaTime;
        if (tDeltaPos.y < 0)
        {
            // Falling: the height is counted down by the distance moved in this frame.
            mDistFromGround -= tDeltaPos.magnitude;

            if (mCurrentAnimation == "VBallTossUpJump")
            {
                PlayPlayerAnim("VBallTossUpFall", WrapMode.Once, true);
            }
            else if (mCurrentAnimation == "VBallServe" && mServeAnimDone == true)
            {
                PlayPlayerAnim("VBallServeFall", WrapMode.Once, true);
            }

            // Within 0.1 of the ground the input window closes.
            if (mDistFromGround <= 0.1f && mHandleInput)
            {
                mHandleInput = false;
            }

            // Landing animations start 0.5 above the ground so they blend in before touchdown. A
            // serve landing plays only if the swing has been resolved, and it clears the flag so
            // it is not repeated.
            if (mDistFromGround <= 0.5f)
            {
                if (mCurrentAnimation == "VBallTossUpFall")
                {
                    PlayPlayerAnim("VBallTossUpLand", WrapMode.Once, true);
                }
                else if (mCurrentAnimation == "VBallServe" || mCurrentAnimation == "VBallServeFall")
                {
                    if (mServeThrowEventTriggered == true)
                    {
                        PlayPlayerAnimLowerParts("VBallTossUpLand", WrapMode.Once, true);
                        PlayPlayerAnim("VBallServeLand", WrapMode.Once, true);
                        mServeThrowEventTriggered = false;
                    }
                }
            }
        }
        else
            mDistFromGround += tDeltaPos.magnitude;

        mAvatarController.pController.Move(tDeltaPos);
        mUpVelocity += Physics.gravity * Time.deltaTime;

        // Once the height goes below zero, the avatar is snapped to the start marker. This removes
        // any overshoot and ends the jump.
        if (mDistFromGround < 0)
        {
            mMyAvatar.pObject.transform.position = mAvatarStartMarker.position;
            mIsJumpStarted = false;
        }
    }

    public override void Update()
    {
        base.Update();

        if (WiiManager.pIsGamePaused)
            return;

        // A stored gesture is acted on only while the window is open. If the avatar is already
        // falling, the swing is judged at once. Otherwise the serve animation starts, and its
        // THROW event judges it later.
        if (mHandleInput && mReceived)
        {
            if (mCurrentAnimation == "VBallTossUpFall")
                ProcessTossGestureInput(mGestureDir);
            else if (pCurrentAnimation != "VBallServe")
            {
                mServeThrowEventTriggered = false;
                mServeAnimDone = false;
                PlayPlayerAnim("VBallServe", WrapMode.Once, true);
            }

            // Both flags are cleared so the same gesture is not processed again on the next frame.
            mHandleInput = false;
            mReceived = false;
        }

        // Counts down to zero without going negative. When the delay is over during a jump, the
        // window reopens and any earlier gesture is dropped.
        mJumpTime = Mathf.Max(0, mJumpTime - Time.deltaTime);
        if (mIsJumpStarted)
        {
            if (mJumpTime <= 0 && mHandleInput == false)
            {
                mHandleInput = true;
                mReceived = false;
            }
            HandleJump();
        }
        else if (mServeThrowEventTriggered == true)
        {
            PlayPlayerAnimLowerParts("VBallTossUpLand", WrapMode.Once, true);
            PlayPlayerAnim("VBallServeLand", WrapMode.Once, true);
            mServeThrowEventTriggered = false;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Bitmask of the two remote-based input styles this drill accepts.
        mInputStylesSupported = (int)InputStyle.REMOTE | (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
    }

    #endregion 

    #region Exernal Call Backs from Managers
    public override void OnRestartGame()
    {
        // Resets first, so the countdown begins from PRE_GAME with a cleared score.
        ResetGame();
        StartCountdown();
    }

    public override void ResetGame()
    {
        SetGameState(GameState.PRE_GAME);
        pBallScript.SetVBState(VBState.WAITING);
        // Clears the previous state so the ball logic does not react to a state left over from the
        // last round.
        pBallScript.pPreviousVBState = VBState.NONE;
        mScoringInstance.ResetScore();
        mServeResult = ServeResult.NOT_SERVED;
        PlayPlayerAnimLowerParts("VBallIdleHoldBall", WrapMode.Loop, true);
        PlayPlayerAnim("VBallIdleHoldNoBall", WrapMode.Loop, true);

        // The result was just set to NOT_SERVED, so this call goes through the NOT_SERVED branch
        // of UpdateScore.
        UpdateScore();

        // Each target is checked for null because a reset can run before all three targets exist.
        if (TargetObjectL != null)
            PlayHold(TargetObjectL.transform, false);
        if (TargetObjectM != null)
            PlayHold(TargetObjectM.transform, false);
        if (TargetObjectR != null)
            PlayHold(TargetObjectR.transform, false);
    }

    public override void OnTimerEnded()
    {
        pBallScript.SetVisible(false);
        SetGameState(GameState.POST_GAME);
        ShowResult();
    }

    private void ShowResult()
    {
        ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);
    }

    public override void OnCountdownEnded()
    {
        SetGameState(GameState.GAME);
        StartTimer(_GameTime);
    }

    #endregion

    #region Getter/Setters
    /// <summary>
    /// Returns the ball's height minus the apex height, positive when the object is above the apex.
    /// For example, a ball at y 2.6 with the apex at 1.7 gives 0.9. A missing object returns
    /// INVALID_DIST.
    /// </summary>
    public float GetYDistFromAvatarApex(GameObject iGOAvatar, GameObject iObject)
    {
        if (!iGOAvatar || !iObject)
        {
            UtDebug.LogError("Avatar object does not exit", 3);
            return INVALID_DIST;
        }
        Transform tApexTransform = GetAvatarApexPos(iGOAvatar);
        Vector3 tAvatarApexPos = tApexTransform.transform.position;
        float tBallAvatarApexDist = (iObject.transform.position.y - tAvatarApexPos.y);
        return tBallAvatarApexDist;
    }
    #endregion 

    private void TossBall(GameObject iBall)
    {
        // A toss happens only from PRE_TOSS during play, so a second serve gesture does nothing
        // while the ball is in the air.
        if (!iBall || pBallScript.pVBState != VBState.PRE_TOSS || pGameState != GameState.GAME)
            return;

        pBallScript.gameObject.rigidbody.isKinematic = false;
        pBallScript.SetVBState(VBState.TOSS);
        Transform tAvatarApexPos = GetAvatarApexPos(mMyAvatar.pObject);
        // Places the ball 0.6 units in front of the apex, then launches it straight up at a random
        // speed within _PopVerticalVelocity, both ends included.
        iBall.transform.position = tAvatarApexPos.position + (mMyAvatar.pObject.transform.forward) * 0.6f;
        iBall.rigidbody.useGravity = true;
        iBall.rigidbody.velocity = new Vector3(0, UnityEngine.Random.Range(_PopVerticalVelocity._Lower, _PopVerticalVelocity._Upper), 0);
    }

    public void UpdateScore()
    {
        // Turns the last serve result into scoring: a good serve scores both actions, a wrong
        // direction scores only the primary one, and every other result fails the primary one.
        // Only the correct-direction case sends positive feedback.
        VolleyBallScoring tScoring = (VolleyBallScoring)mScoringInstance;
        switch (mServeResult)
        {
            case ServeResult.OVERNET_CORRECT_DIR:
                mScoringInstance.ScoringUpdate(tScoring._PrimaryAction, true);
                mScoringInstance.ScoringUpdate(tScoring._SecondaryAction, true);
                CheckForFeedbackEvent(true);
                break;
            case ServeResult.OVERNET_WRONG_DIR:
                mScoringInstance.ScoringUpdate(tScoring._PrimaryAction, true);
                mScoringInstance.ScoringUpdate(tScoring._SecondaryAction, false);
                CheckForFeedbackEvent(false);
                break;
            case ServeResult.ON_NET:
            case ServeResult.ON_SAME_COURT:
                mScoringInstance.ScoringUpdate(tScoring._PrimaryAction, false);
                CheckForFeedbackEvent(false);
                break;
            case ServeResult.NOT_SERVED:
                mScoringInstance.ScoringUpdate(tScoring._PrimaryAction, false);
                CheckForFeedbackEvent(false);
                break;
        }
        // The result is reset after scoring, so a later call with no new serve is scored as a
        // miss.
        mServeResult = ServeResult.NOT_SERVED;
    }

    private void ServeBall(GameObject iBall, Vector3 iStartPos, Vector3 iDestPos, float iBallAvatarApexDist)
    {
        if (pGameState != GameState.GAME)
            return;

        if (!iBall)
        {
            UtDebug.Log("Ball game object is null", 3);
            return;
        }

        // Marks the ball as served and turns its physics on before starting it from iStartPos.
        pBallScript.SetVBState(VBState.SERVE);
        iBall.rigidbody.useGravity = true;
        iBall.rigidbody.isKinematic = false;
        iBall.transform.position = iStartPos;
        WiiManager.RumbleWiiMote((int)mControllerNum,0.1f);

        // The launch velocity comes from GameUtilities.PredictVelocity, given the destination, the
        // start and _ServeSpeed.
        iBall.rigidbody.velocity = GameUtilities.PredictVelocity(iDestPos, iStartPos, _ServeSpeed);

    }

    public void GetRandomTargetPos()
    {
        /* Easy: choose between left or middle */
        if (GameManager.mDifficulty == GameManager.Difficulty.EASY)
        {
            // Random.Range(1, 100) with integers gives 1 to 99. Modulo 4 then picks left for 24 of
            // those values, middle for 50 and right for 25.
            float tRandomPos = Mathf.Floor(UnityEngine.Random.Range(1, 100)) % 4;
            // All holds are turned off before the chosen target is highlighted, so only one target
            // is lit.
            PlayHold(TargetObjectL.transform, false);
            PlayHold(TargetObjectM.transform, false);
            PlayHold(TargetObjectR.transform, false);

            if (tRandomPos == 0)
            {
                mTarget = TargetObjectL.transform;
                mTargetDirection = GestureDirectionDup.LEFT;
            }
            else if (tRandomPos == 1 || tRandomPos == 2)
            {
                mTarget = TargetObjectM.transform;
                mTargetDirection = GestureDirectionDup.MIDDLE;
            }
            else
            {
                mTarget = TargetObjectR.transform;
                mTargetDirection = GestureDirectionDup.RIGHT;
            }

            PlayHold(mTarget, true);
        }
        else
        {
            // Modulo 3 over 1 to 99 gives each remainder exactly 33 values, so left, middle and
            // right are equally likely.
            float tRandomPos = Mathf.Floor(UnityEngine.Random.Range(1, 100)) % 3;
            PlayHold(TargetObjectL.transform, false);
            PlayHold(TargetObjectM.transform, false);
            PlayHold(TargetObjectR.transform, false);

            if (tRandomPos == 0)
            {
                mTarget = TargetObjectL.transform;
                mTargetDirection = GestureDirectionDup.LEFT;
            }
            else if (tRandomPos == 1)
            {
                mTarget = TargetObjectM.transform;
                mTargetDirection = GestureDirectionDup.MIDDLE;
            }
            else
            {
                mTarget = TargetObjectR.transform;
                mTargetDirection = GestureDirectionDup.RIGHT;
            }

            PlayHold(mTarget, true);
        }
    }

    public void UpdateBallSync()
    {
        // Puts the ball at the midpoint of the two hands. For example, hands at (0, 1, 0) and
        // (0.4, 1.2, 0) give (0.2, 1.1, 0).
        Vector3 tBallPos = (mLeftHand.transform.position + mRightHand.transform.position) / 2;
        pBallScript.gameObject.rigidbody.transform.position = tBallPos;
    }

    private GameObject GetHandBone(Transform obj, string iBonePath)
    {
        if (obj == null || String.IsNullOrEmpty(iBonePath))
            return null;

        GameObject tHandBone = obj.Find(iBonePath).gameObject;
        return tHandBone;
    }

    protected override void SetGameState(GameState iGameState)
    {
        // Setting the current state again does nothing, so the state-entry work below runs only on
        // a real change.
        if (iGameState == pGameState)
            return;

        base.SetGameState(iGameState);
        switch (iGameState)
        {
            case GameState.PRE_GAME:
                break;
            case GameState.GAME:
                // On entering play the ball is enabled and parked at INVALID_POS until a toss
                // moves it.
                EnableBall(_Ball[0], true);
                _Ball[0].transform.position = INVALID_POS;

                break;
            case GameState.POST_GAME:
                break;
        }
    }

    public void PlayPlayerAnim(string iAnim, WrapMode iWrapMode, bool iUseHandedness)
    {
        if (String.IsNullOrEmpty(iAnim))
            return;

        // Compares the plain name with the stored unbuilt name, so a clip that is already playing
        // is not restarted for either handedness.
        if (mCurrentAnimation == iAnim)
            return;

        if (iUseHandedness)
            iAnim = mVBServeAnims.BuildAnimString(iAnim, pIsLeftHanded);

        // Only the unbuilt name is stored, even though the built, handed name is the one played.
        mCurrentAnimation = mVBServeAnims.UnbuildAnimString(iAnim);
        mMyAvatar.PlayAnim(iAnim, iWrapMode);
    }

    public void PlayPlayerAnimLowerParts(string iAnim, WrapMode iWrapMode, bool iUseHandedness)
    {
        if (String.IsNullOrEmpty(iAnim))
            return;

        // Shares mCurrentAnimation with PlayPlayerAnim. A lower-body call with the current name is
        // skipped, and a successful one becomes the current animation.
        if (mCurrentAnimation == iAnim)
            return;

        if (iUseHandedness)
            iAnim = mVBServeAnims.BuildAnimString(iAnim, pIsLeftHanded);

        mCurrentAnimation = mVBServeAnims.UnbuildAnimString(iAnim);
        String[] tLowerBoneParts = { "Legs", "FootL", "FootR" };
        // Passes only the leg and foot bones, so the upper body keeps its own clip.
        mMyAvatar.PlayAnim(iAnim, 0f, 0.2f, iWrapMode, 1.0f, 0, tLowerBoneParts);
    }

    override public void RegisterAvAnimEvents()
    {
        // The GetBall THROW at half of the clip moves the ball into PRE_TOSS. The TossUpJump THROW
        // at 0.3 opens the input window, and the Serve THROW at 0.3 resolves the swing.
        RegisterAnimEvent(mMyAvatar, "Legs", "VBallGetBall", AnimEventID.THROW, 0.5f);
        RegisterAnimEvent(mMyAvatar, "Legs", "VBallGetBall", AnimEventID.ENDED, 0.95f);
        RegisterAnimEvent(mMyAvatar, "Legs", "VBallIdleHoldBall", AnimEventID.ENDED, 0.9f);

        RegisterAnimEvent(mMyAvatar, "Legs", "VBallTossUpLand", AnimEventID.ENDED, 0.9f);
        RegisterAnimEvent(mMyAvatar, "Legs", "VBallTossUpJump", AnimEventID.THROW, 0.3f);

        RegisterAnimEvent(mMyAvatar, "Legs/Root_J/Top", "VBallServe", AnimEventID.THROW, 0.3f);
        RegisterAnimEvent(mMyAvatar, "Legs/Root_J/Top", "VBallServe", AnimEventID.ENDED, 0.95f);
        RegisterAnimEvent(mMyAvatar, "Legs/Root_J/Top", "VBallServeLand", AnimEventID.ENDED, 0.9f);
    }

    override public void RegisterAnimEvent(AvAvatar initiator, String bonePart, String anim, AnimEventID eventId, float normTime)
    {
        // Builds the handed clip name, so events match the clips that PlayPlayerAnim actually
        // plays.
        String tVBAnim = mVBServeAnims.BuildAnimString(anim, pIsLeftHanded);
        base.RegisterAnimEvent(initiator, bonePart, tVBAnim, eventId, normTime);
    }

    //Animation Events' Callbacks
    private void OnAnimEvent(AvAvatarAnimEvent inEvent)
    {
        AnimEventID inEventId = (AnimEventID)inEvent.mData._ID;

        // Events from clips that are no longer current are dropped. This relies on
        // mCurrentAnimation holding the unbuilt name.
        string tAnimStringUnbuilt = mVBServeAnims.UnbuildAnimString(inEvent._Animation);
        if (tAnimStringUnbuilt != mCurrentAnimation)
            return;

        switch (tAnimStringUnbuilt)
        {
            case "VBallGetBall":
                {
                    if (inEventId == AnimEventID.ENDED)
                    {
                        if (mCurrentAnimation != "VBallTossUpJump")
                            PlayPlayerAnim("VBallIdleHoldBall", WrapMode.Loop, true);
                    }
                    else
                        if (inEventId == AnimEventID.THROW)
                        {
                            // Keeps the ball in PRE_TOSS for PRETOSS_TIME, held between the hands
                            // and now visible, ready for the serve gesture.
                            pBallScript.SetStateTimer(PRETOSS_TIME);
                            pBallScript.SetVBState(VBState.PRE_TOSS);
                            UpdateBallSync();
                            pBallScript.SetVisible(true);
                        }
                    break;
                }
            case "VBallServe":
                {
                    if (inEventId == AnimEventID.ENDED)
                        mServeAnimDone = true;
                    else
                        if (inEventId == AnimEventID.THROW || mServeThrowEventTriggered == false)
                        {
                            // The flag is set before the swing is judged, so HandleJump and Update
                            // play the landing once it is resolved.
                            mServeThrowEventTriggered = true;
                            ProcessTossGestureInput(mGestureDir);
                        }
                    break;
                }
            case "VBallServeLand":
                {
                    if (inEventId == AnimEventID.ENDED)
                    {
                        PlayPlayerAnimLowerParts("VBallIdleHoldBall", WrapMode.Loop, true);
                        PlayPlayerAnim("VBallIdleHoldNoBall", WrapMode.Loop, true);
                    }
                    break;
                }
            case "VBallTossUpLand":
                {
                    // After a toss landing with no swing resolved, the avatar goes back to holding
                    // the ball.
                    if (mServeThrowEventTriggered == false)
                    {
                        PlayPlayerAnim("VBallIdleHoldBall", WrapMode.Loop, true);
                    }
                    break;
                }
            case "VBallTossUpJump":
                {
                    // Opens the input window and drops any earlier gesture, so only a swing made
                    // after this point counts.
                    mHandleInput = true;
                    mReceived = false;
                    break;
                }
            default: return;
        }
    }
}
