/*
 * Runs a step-aerobics mini-game. A randomly chosen routine becomes a column of step images that
 * scroll up the screen, stop at a target spot, and are graded by how soon the matching foot pose
 * arrives. Init places the spot, picks the difficulty and cameras, and starts a countdown;
 * OnCountdownEnded builds two lists, the visible one and the next routine that refills it. Each
 * Update runs CheckForReset, which times the pause at the spot and marks misses, then DoScroll,
 * which moves items every _ScrollTime seconds and recycles those gone off the top. StepEvents are
 * judged only while an item is focused, and mStopped, mStepFocus, mTimeOutTimer and mTiming change
 * together across these paths.
 */
using UnityEngine;
using System;

public sealed class Aerobics : GameInstance
{
    #region Enumerations n common structs
    [Serializable]
    public enum StepAction { LGROUND_RGROUND = 0, LBOARD_RGROUND, LGROUND_RBOARD, LBOARD_RBOARD, LBOARD_RAIR, LAIR_RBOARD, END }
    public enum StepAnimations
    {
        STEP_LEFT = 0, STEP_RETURN_LEFT, STEP_RIGHT, STEP_RETURN_RIGHT, STEP_SIDE_LEFT, STEP_SIDE_RIGHT,
        STEP_TURN_LEFT, STEP_TURN_RIGHT, STEP_LEFT_KICK_RIGHT, STEP_RIGHT_KICK_LEFT, STEP_RETURN_SIDE_LEFT,
        STEP_RETURN_SIDE_RIGHT, STEP_CROSS_LEFT, STEP_CROSS_RIGHT, END
    }

    [Serializable]
    public class Action
    {
        public StepAction _StepAction;
        public Texture _Image;
        /// <summary>
        /// Horizontal offset from the spot column applied when InitRoutineList places this image.
        /// </summary>
        public int _AdjustX;
    }

    [Serializable]
    public class Step
    {
        public string _Animation;
        /// <summary>
        /// One scroll item is made per entry, in order, and only the first one starts the
        /// _Animation clip.
        /// </summary>
        public Action[] _StepActions;
        /// <summary>
        /// Matched against StepRoutineElement._Step to find which images a routine element uses.
        /// </summary>
        public StepAnimations _Step;
    }

    [Serializable]
    public class StepRoutineElement
    {
        public StepAnimations _Step;
        /// <summary>
        /// Truncated to an int, this gives the number of idle slots inserted after the step.
        /// </summary>
        public float _TimeLength;
    }

    [Serializable]
    public class Difficulty
    {
        /// <summary>
        /// Seconds between two 6-pixel scroll moves, so a smaller value scrolls faster.
        /// </summary>
        public float _ScrollTime;
        /// <summary>
        /// Seconds an item stays at the spot before scrolling resumes; also split into thirds for
        /// the Perfect, OK and Poor grades.
        /// </summary>
        public float _TimeOnSpot;
    }
    [Serializable]
    public class Difficulties
    {
        public Difficulty _Easy;
        public Difficulty _Medium;
        public Difficulty _Hard;
    }
    #endregion

    /// <summary>
    /// mMainListIndex is the visible item to recycle next; mNextListIndex is the entry of
    /// mNextRoutineList whose data that item takes.
    /// </summary>
    private int mMainListIndex, mNextListIndex;
    private Step[] mStep;
    /// <summary>
    /// mSpotTop is the line where items stop and mSpotBottom the line where animations start;
    /// mListIndex is the focused item's index, used to mark hits and misses.
    /// </summary>
    private int mSpotY, mSpotX, mSpotTop, mSpotBottom, mListIndex;
    /// <summary>
    /// mScrollSpeed holds elapsed seconds toward the next scroll move, not a speed; mTotalTime is
    /// the duration the next animation is stretched to.
    /// </summary>
    private float mAnimSpeed, mScrollSpeed, mTotalTime;

    /// <summary>
    /// mRoutineScrollList is drawn and scrolled, while mNextRoutineList only supplies data to
    /// recycled items.
    /// </summary>
    private StepScrollList[] mRoutineScrollList, mNextRoutineList;
    /// <summary>
    /// Non-null only while scrolling is stopped with an item at the spot and no correct pose judged
    /// yet.
    /// </summary>
    private StepScrollList mStepFocus;
    private AvAvatar mBravilixBurke;
    private bool mGameStarted, mGameEnded, mStopped, mPlayAnim;
    private string mTiming, mCurrentAnimation;
    /// <summary>
    /// Seconds spent stopped at the spot; reset to zero when scrolling resumes.
    /// </summary>
    private float mTimeOutTimer;

    /// <summary>
    /// Last action passed on for judging, used to ignore repeats of the same pose.
    /// </summary>
    private StepAction mCurrentAction;
    private Difficulty mCurrentDifficulty;
    private int mScaleFactor, mCorrectSteps;
    private Rect mTimingRect;
    public Step[] _Steps;
    /// <summary>
    /// Round length in seconds, passed to StartTimer and ShowResults.
    /// </summary>
    public int _GameTime = 60;
    public int _BottomDisplacement;
    /// <summary>
    /// Vertical pixel gap between consecutive step images.
    /// </summary>
    public int _DistanceBetweenStates = 40;
    public Texture _Spot, _IdleTexture;
    public int _DisplaceX_FromCenter, _DisplaceY_FromCenter;
    public Difficulties _Difficulties;
    public GameObject[] _Cameras;
    public GameSounds _GameSounds;
    public WordTextures _WordTextures;
    [System.Serializable]
    public sealed class GameSounds
    {
        public AudioClip _PerfectStep;
        public AudioClip _Countdown;
        public AudioClip _YouReadyVO;
        public AudioClip _LetsGoVO;
    }
    [System.Serializable]
    public sealed class WordTextures
    {
        public Texture _Miss;
        public Texture _Bad;
        public Texture _OK;
        public Texture _Good;
        public Texture _Perfect;
    }
    /// <summary>
    /// Names every StepAction before END in enum order, so index 0 is LGROUND_RGROUND.
    /// </summary>
    public override string[] pEventNames
    {
        get
        {
            int lNumActions = (int)StepAction.END;
            string[] lActionNames = new string[lNumActions];
            for (int i = 0; i < lNumActions; i++)
            {
                lActionNames[i] = ((StepAction)(i)).ToString();
            }
            return (lActionNames);
        }
    }
    /// <summary>
    /// One step image on screen. mPosY decreases as it scrolls up, and mTimeLength holds its pixel
    /// spacing (image height plus mScaleFactor plus _DistanceBetweenStates), not a duration.
    /// </summary>
    class StepScrollList
    {
        public float mPosY, mPosX, mTimeLength, mTotalTime;
        public string mAnimation;
        /// <summary>
        /// mSpotFocus stops an item from being focused twice in one pass; mPlayAnim marks the items
        /// that start an animation when they cross mSpotBottom.
        /// </summary>
        public bool mSpotFocus, mPlayAnim, mMissed;
        public Action mStepAction;
        /// <summary>
        /// Clears mSpotFocus, so an item that has been recycled can be focused again on its next
        /// pass.
        /// </summary>
        public void Init(int posx, float posy)
        {
            mPosX = posx;
            mPosY = posy;
            mSpotFocus = false;
        }
        /// <summary>
        /// Copies content but not mPosY or mSpotFocus, which RemoveItemIfOnTop sets through Init
        /// beforehand; clearing mMissed stops the recycled image from being drawn greyed.
        /// </summary>
        public void UpdateData(StepScrollList stepData)
        {
            mMissed = false;
            mPosX = stepData.mPosX;
            mAnimation = stepData.mAnimation;
            mStepAction = stepData.mStepAction;
            mTimeLength = stepData.mTimeLength;
            mPlayAnim = stepData.mPlayAnim;
            mTotalTime = stepData.mTotalTime;
        }
    }


    [Serializable]
    public class StepRoutine
    {
        public StepRoutineElement[] _Actions;
    }
    /// <summary>
    /// Carries one foot pose from the board controller or the keyboard to OnInputEvent.
    /// </summary>
    public class StepEvent : InputEvent
    {
        private StepAction mAction = StepAction.END;
        internal StepEvent(StepAction inAction)
        {
            mAction = inAction;
        }
        public StepAction pAction
        {
            get
            {
                return (mAction);
            }
        }
    }

    /// <summary>
    /// Outside the editor only the remote with balance board is accepted; the editor also allows
    /// the plain remote.
    /// </summary>
    void Awake()
    {
        if (!Application.isEditor)
        {
            mInputStylesSupported = (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
        }
        else
        {
            mInputStylesSupported = (int)InputStyle.REMOTE | (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
        }
    }
    void OnGUI()
    {
        if (UiGameMenu.pQuitFromGameOrPause)
            return;
        GUI.depth = 8;
        Texture playTiming = null;

        if (mGameStarted)
        {
            if (_Spot != null)
            {
                // The spot is drawn 10 px wider on each side and 24 px taller than its texture.
                Rect destRect = new Rect(mSpotX - 10, mSpotY, _Spot.width + 20, _Spot.height + 24);
                GUI.DrawTexture(destRect, _Spot);
            }
            DrawRoutineList();

            // mTiming selects a word texture, with Poor shown as _Bad; an empty string draws no
            // word.
            if (mTiming == "Poor")
            {
                playTiming = _WordTextures._Bad;
            }
            else
                if (mTiming == "OK")
                {
                    playTiming = _WordTextures._OK;
                }
                else
                    if (mTiming == "Good")
                    {
                        playTiming = _WordTextures._Good;
                    }
                    else
                    {
                        if (mTiming == "Perfect")
                        {
                            playTiming = _WordTextures._Perfect;
                        }
                        else if (mTiming == "Miss")
                        {
                            playTiming = _WordTextures._Miss;
                        }
                    }

            if (playTiming != null)
            {
                GUI.DrawTexture(mTimingRect, playTiming);
            }
        }
    }

    /// <summary>
    /// Estimates the seconds a group of actionLength items takes. The pixel distance is divided by
    /// the 6 px moved per scroll tick and multiplied by the seconds per tick, then one _TimeOnSpot
    /// pause per item is added. With actionLength 2, spacing 40, _ScrollTime 0.02 and _TimeOnSpot
    /// 1: (80 + 264) * 0.02 / 6 is about 1.15, plus 2 gives about 3.15 s. Returns 1 when no
    /// difficulty is set.
    /// </summary>
    private float GetTime(int actionLength)
    {
        if (mCurrentDifficulty != null)
        {
            int actionTotalDistance = (_DistanceBetweenStates * actionLength) + (88 * (actionLength + 1));
            float scrollTime = (actionTotalDistance * mCurrentDifficulty._ScrollTime) / 6.0f;
            float spotTime = mCurrentDifficulty._TimeOnSpot * actionLength;
            return scrollTime + spotTime;
        }
        else
            return 1.0f;
    }
    /// <summary>
    /// SearchAndReference must run before the lists are built because item X positions come from
    /// mSpotX, and GetDifficulty before the countdown ends because CheckForReset and DoScroll read
    /// mCurrentDifficulty.
    /// </summary>
    public override void Init()
    {
        // Every Time.deltaTime-based timer in this class runs at this 0.8 scale.
        Time.timeScale = 0.8f;
        SearchAndReference();
        StartCountdown();
        GetDifficulty();
        ResetCamera();
        SnChannel.Play(_GameSounds._YouReadyVO, "VO_Pool", true);

    }
    // Finds the instructor and places the spot, where the steps stop, and the timing word beside it.
    private void SearchAndReference()
    {
        mBravilixBurke = GetComponentInChildren(typeof(AvAvatar)) as AvAvatar;
        mSpotX = (Screen.width / 2) + _DisplaceX_FromCenter;
        mSpotY = (Screen.height / 2) + _DisplaceY_FromCenter;
        mSpotTop = mSpotY;
        // Items cross this line on their way up; with a positive _BottomDisplacement it sits below
        // the spot, so the instructor's move starts before the item reaches the stop.
        mSpotBottom = mSpotTop + _BottomDisplacement;
        mTimingRect = new Rect(mSpotX + _Spot.width + 20, mSpotY, _Spot.width, _Spot.height);
    }
    /// <summary>
    /// Any other GameManager difficulty leaves mCurrentDifficulty unchanged.
    /// </summary>
    private void GetDifficulty()
    {
        if (GameManager.mDifficulty == GameManager.Difficulty.EASY)
        {
            mCurrentDifficulty = _Difficulties._Easy;
        }
        else if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
        {
            mCurrentDifficulty = _Difficulties._Medium;
        }
        if (GameManager.mDifficulty == GameManager.Difficulty.HARD)
        {
            mCurrentDifficulty = _Difficulties._Hard;
        }
    }
    /// <summary>
    /// Stretches the clip to last mTotalTime seconds, e.g. a 2 s clip with mTotalTime 4 plays at
    /// speed 0.5, and blends it in over 0.3 s starting at once.
    /// </summary>
    private void StartAnimationSequence(string animationName, bool reverse, WrapMode animWrapMode)
    {
        mAnimSpeed = mBravilixBurke.animation[animationName].length / mTotalTime;
        AnimationState animQueued = mBravilixBurke.animation.CrossFadeQueued(animationName, 0.3f, QueueMode.PlayNow);
        animQueued.speed = mAnimSpeed;
        animQueued.wrapMode = animWrapMode;
    }
    /// <summary>
    /// Builds scroll items for one randomly chosen routine from the UtDataInfo on PfDataInfo; if
    /// either is missing, scrollList is left as it was.
    /// </summary>
    private void InitRoutineList(ref StepScrollList[] scrollList)
    {
        GameObject dataObj = GameObject.Find("PfDataInfo");
        if (dataObj != null)
        {
            // One shared idle Action serves every idle slot of this routine.
            Action idleStepAction = new Action();
            idleStepAction._StepAction = StepAction.LGROUND_RGROUND;
            idleStepAction._Image = _IdleTexture;

            UtDataInfo data = dataObj.GetComponent("UtDataInfo") as UtDataInfo;
            if (data != null)
            {
                int routineListIndex = UnityEngine.Random.Range(0, data._RoutineList.Length);
                if (routineListIndex >= data._RoutineList.Length)
                {
                    routineListIndex = data._RoutineList.Length - 1;
                }
                StepRoutineElement[] steps = data._RoutineList[routineListIndex]._Actions;
                int stepLength = steps.Length;
                int scrollArraySize = 0, stepIndex = 0;

                // Items start at the bottom edge and each is placed below the previous one, so the
                // routine scrolls in from off-screen.
                float stepYPos = Screen.height;

                // The first pass sizes the array: each routine element adds its step's action
                // count plus its truncated _TimeLength. An element whose _Step matches nothing in
                // _Steps adds nothing here and nothing in the second pass, so both passes agree.
                for (int stepCount = 0; stepCount < stepLength; stepCount++)
                {
                    foreach (Step process in _Steps)
                    {
                        if (process._Step == steps[stepCount]._Step)
                        {
                            scrollArraySize += process._StepActions.Length;
                            scrollArraySize += (int)steps[stepCount]._TimeLength;
                            break;
                        }
                    }
                }
                scrollList = new StepScrollList[scrollArraySize];

                for (int stepCount = 0; stepCount < stepLength; stepCount++)
                {
                    foreach (Step process in _Steps)
                    {
                        if (process._Step == steps[stepCount]._Step)
                        {
                            for (int stepActionCount = 0; stepActionCount < process._StepActions.Length; stepActionCount++)
                            {
                                scrollList[stepIndex] = new StepScrollList();
                                scrollList[stepIndex].Init(mSpotX + process._StepActions[stepActionCount]._AdjustX, stepYPos);
                                scrollList[stepIndex].mAnimation = process._Animation;
                                scrollList[stepIndex].mStepAction = process._StepActions[stepActionCount];
                                stepYPos += scrollList[stepIndex].mStepAction._Image.height + mScaleFactor + _DistanceBetweenStates;
                                scrollList[stepIndex].mTimeLength = scrollList[stepIndex].mStepAction._Image.height + mScaleFactor + _DistanceBetweenStates;
                                scrollList[stepIndex].mTotalTime = 0;
                                scrollList[stepIndex].mPlayAnim = false;
                                // Only the first item of a step starts its animation, timed by
                                // GetTime over all of the step's items.
                                if (stepActionCount == 0)
                                {
                                    scrollList[stepIndex].mPlayAnim = true;
                                    scrollList[stepIndex].mTotalTime = GetTime(process._StepActions.Length);
                                }
                                stepIndex++;
                            }

                            // Idle slots follow the step, e.g. a 2-action step with _TimeLength 3
                            // yields 5 items: 2 step images, then 3 idle ones.
                            int totalTime = (int)steps[stepCount]._TimeLength;
                            for (int time = 0; time < totalTime; time++)
                            {
                                scrollList[stepIndex] = new StepScrollList();
                                scrollList[stepIndex].Init(mSpotX, stepYPos);
                                scrollList[stepIndex].mAnimation = "StepIdle";
                                scrollList[stepIndex].mStepAction = idleStepAction;
                                scrollList[stepIndex].mPlayAnim = false;

                                stepYPos += scrollList[stepIndex].mStepAction._Image.height + mScaleFactor + _DistanceBetweenStates;
                                scrollList[stepIndex].mTimeLength = scrollList[stepIndex].mStepAction._Image.height + mScaleFactor + _DistanceBetweenStates;
                                // Even idle slots (0, 2, ...) restart StepIdle, each timed to
                                // cover two slots.
                                if (time % 2 == 0)
                                {
                                    scrollList[stepIndex].mPlayAnim = true;
                                    scrollList[stepIndex].mTotalTime = GetTime(2);
                                }
                                stepIndex++;

                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears per-round state. Both lists become null and are rebuilt by StartGame after the next
    /// countdown, and mStopped is true so CheckForReset runs its timer first.
    /// </summary>
    private void ResetGame()
    {
        mListIndex = 0;
        mCorrectSteps = 0;
        mTiming = "";
        mStepFocus = null;
        mNextRoutineList = null;
        mRoutineScrollList = null;

        mPlayAnim = false;
        mMainListIndex = 0;
        mNextListIndex = 0;
        mCurrentAction = StepAction.END;

        mTimeOutTimer = 0.0f;
        mStopped = true;
        mCurrentAnimation = "";
        mScrollSpeed = 0.0f;
    }
    /// <summary>
    /// Draws only items between one spot-height above the screen and its bottom edge. Missed items
    /// are drawn with GUI disabled, which greys them, and GUI.enabled is restored after the loop.
    /// </summary>
    private void DrawRoutineList()
    {
        StepScrollList scrollRoutine = null;
        Texture routineTexture = null;
        int scrollRoutineArraySize = mRoutineScrollList.Length;

        for (int stepCount = 0; stepCount < scrollRoutineArraySize; stepCount++)
        {
            scrollRoutine = mRoutineScrollList[stepCount];
            if ((scrollRoutine.mPosY > (-_Spot.height)) &&
                (scrollRoutine.mPosY < Screen.height))
            {
                routineTexture = scrollRoutine.mStepAction._Image;
                if (scrollRoutine.mMissed)
                {
                    GUI.enabled = false;
                }
                else
                {
                    GUI.enabled = true;
                }
                GUIStyle texture = new GUIStyle();
                // The image must be a Texture2D to serve as a GUIStyle background.
                texture.normal.background = (Texture2D)routineTexture;
                texture.active.background = (Texture2D)routineTexture;
                Rect destRect = new Rect(scrollRoutine.mPosX + 2, scrollRoutine.mPosY, routineTexture.width, routineTexture.height + mScaleFactor);
                GUI.Box(destRect, "", texture);
            }
        }
        GUI.enabled = true;
    }

    /// <summary>
    /// Time builds up only while scrolling. Each time it reaches _ScrollTime, ArrangeRoutine moves
    /// everything once and the count restarts at zero, dropping any remainder.
    /// </summary>
    private void DoScroll()
    {
        if (!mStopped && mGameStarted)
        {
            mScrollSpeed += Time.deltaTime;
            if (mScrollSpeed >= mCurrentDifficulty._ScrollTime)
            {
                mScrollSpeed = 0.0f;
                ArrangeRoutine();
            }
        }
    }
    /// <summary>
    /// CheckForReset runs first, so a pause that has just run out lets this frame's DoScroll move
    /// again.
    /// </summary>
    void Update()
    {
        CheckForReset();
        DoScroll();
    }
    /// <summary>
    /// Moves every item up 6 px, finds the lowest item for recycling, focuses an item reaching the
    /// spot, and queues the animation of an item reaching mSpotBottom.
    /// </summary>
    private void ArrangeRoutine()
    {
        float highValue = 0.0f, posYValue = 0.0f;
        bool focused = false;
        if (mRoutineScrollList == null)
            return;
        for (int stepCount = 0; stepCount < mRoutineScrollList.Length; stepCount++)
        {
            mRoutineScrollList[stepCount].mPosY -= 6;
            // highValue ends as the largest Y, the lowest item on screen, or 0 if every item is
            // above the top edge.
            if (mRoutineScrollList[stepCount].mPosY > highValue)
            {
                highValue = mRoutineScrollList[stepCount].mPosY;
            }
            posYValue = mRoutineScrollList[stepCount].mPosY;

            // The window from mSpotTop to mSpotTop + 7 is 8 px wide, wider than the 6 px step, so
            // no item can jump past it; mSpotFocus keeps an item from being caught twice.
            if (posYValue >= mSpotTop && posYValue <= (mSpotTop + 7) && !mRoutineScrollList[stepCount].mSpotFocus)
            {
                mListIndex = stepCount;
                mStepFocus = mRoutineScrollList[stepCount];
                // Snapping to mSpotTop + 4 draws every stopped item at the same place.
                mStepFocus.mPosY = mSpotTop + 4;
                focused = true;
                mRoutineScrollList[stepCount].mSpotFocus = true;
            }
            // The 7 px window from mSpotBottom - 7 up to mSpotBottom also exceeds the 6 px step,
            // so an item passing through always lands in it.
            if ((posYValue < mSpotBottom) && (posYValue >= (mSpotBottom - 7)) && mRoutineScrollList[stepCount].mPlayAnim)
            {
                mCurrentAnimation = mRoutineScrollList[stepCount].mAnimation;
                mTotalTime = mRoutineScrollList[stepCount].mTotalTime;
                mPlayAnim = true;
            }
        }

        // A new focus clears the last verdict and pauses scrolling, which starts the timer in
        // CheckForReset.
        if (focused)
        {
            mTiming = "";
            mStopped = true;
        }
        RemoveItemIfOnTop(highValue);
        PlayBravilixAnimation();
    }
    /// <summary>
    /// Flags the item at mListIndex so DrawRoutineList greys or restores it.
    /// </summary>
    private void SetMissedOrNot(bool isMissed)
    {
        if (mRoutineScrollList != null && mRoutineScrollList[mListIndex] != null)
        {
            mRoutineScrollList[mListIndex].mMissed = isMissed;
        }
    }

    /// <summary>
    /// When the pause exceeds _TimeOnSpot, scrolling resumes and the focus is dropped; a focus left
    /// with no verdict during a non-idle animation counts as Miss.
    /// </summary>
    private void CheckForReset()
    {
        if (mStopped)
        {
            mTimeOutTimer += Time.deltaTime;
            if (mTimeOutTimer > mCurrentDifficulty._TimeOnSpot)
            {
                mTimeOutTimer = 0;
                mStepFocus = null;
                mStopped = false;
                if (mTiming == "" && mCurrentAnimation != "StepIdle")
                {
                    SetMissedOrNot(true);
                    mTiming = "Miss";
                }
            }
        }
    }
    /// <summary>
    /// Leaves only the first camera active.
    /// </summary>
    private void ResetCamera()
    {
        for (int count = 0; count < _Cameras.Length; count++)
        {
            _Cameras[count].active = (count == 0 ? true : false);
        }
    }
    /// <summary>
    /// Switches off the first active camera and activates the next one, wrapping from the last back
    /// to index 0.
    /// </summary>
    private void ChangeCamera()
    {
        if (_Cameras == null)
        {
            return;
        }
        int activeCamera = 0;
        for (int count = 0; count < _Cameras.Length; count++)
        {
            if (_Cameras[count].active)
            {
                activeCamera = count;
                _Cameras[count].active = false;
                break;
            }
        }
        if (activeCamera < _Cameras.Length - 1)
        {
            activeCamera++;
        }
        else
        {
            activeCamera = 0;
        }
        if (_Cameras[activeCamera] != null)
        {
            _Cameras[activeCamera].active = true;
        }
    }
    /// <summary>
    /// Recycles the visible item at mMainListIndex once it is a spot-height above the screen. It
    /// moves to its own spacing below the lowest item and takes the next entry of mNextRoutineList.
    /// Items were laid out in index order and each recycled one goes to the bottom, so they leave
    /// the top in index order; at most one is recycled per tick.
    /// </summary>
    private void RemoveItemIfOnTop(float highValue)
    {
        if (mRoutineScrollList[mMainListIndex] != null && mRoutineScrollList[mMainListIndex].mPosY < (-_Spot.height))
        {
            mRoutineScrollList[mMainListIndex].Init(mSpotX, highValue + (mRoutineScrollList[mMainListIndex].mTimeLength));
            mRoutineScrollList[mMainListIndex].UpdateData(mNextRoutineList[mNextListIndex]);

            mMainListIndex++;
            mNextListIndex++;

            // Each full cycle through the visible list switches the camera.
            if (mMainListIndex == mRoutineScrollList.Length)
            {
                ChangeCamera();
                mMainListIndex = 0;
            }
            // When the next routine is used up, a new random one replaces it, so routines keep
            // following each other.
            if (mNextListIndex == mNextRoutineList.Length)
            {
                // start new routine
                InitRoutineList(ref mNextRoutineList);
                mNextListIndex = 0;
            }
        }
    }



    /// <summary>
    /// Starts at most one queued animation per scroll tick and clears the flag so it is not
    /// restarted.
    /// </summary>
    private void PlayBravilixAnimation()
    {
        if (mPlayAnim)
        {
            mPlayAnim = false;
            StartAnimationSequence(mCurrentAnimation, false, WrapMode.ClampForever);
        }
    }
    /// <summary>
    /// Judges a pose only while an item is focused and the current animation isn't StepIdle. A
    /// matching pose is graded by the time since the stop, in thirds of _TimeOnSpot: with 1.5 s,
    /// 0.3 s is Perfect, 0.8 s OK and 1.2 s Poor. Each grade updates a different scoring action and
    /// the calorie counter.
    /// </summary>
    private void CheckValidHitWaitTiming(StepAction action)
    {

        if (mStepFocus != null && mCurrentAnimation != "StepIdle")
        {
            if (mStepFocus.mStepAction._StepAction == action)
            {
                float totalTime = mCurrentDifficulty._TimeOnSpot / 3;
                if (mTimeOutTimer > totalTime && mTimeOutTimer <= (totalTime * 2))
                {
                    SetMissedOrNot(false);
                    mTiming = "OK";
                    mScoringInstance.ScoringUpdate(((AerobicsScoring)mScoringInstance)._SecondaryAction, true);
                    mGameCalories.UpdateCalorieCounter((int)action);
                }
                else
                    if (mTimeOutTimer >= 0 && mTimeOutTimer <= totalTime)
                    {
                        SetMissedOrNot(false);
                        Debug.LogError("The timing is perfect");
                        mTiming = "Perfect";
                        mScoringInstance.ScoringUpdate(((AerobicsScoring)mScoringInstance)._PrimaryAction, true);
                        mGameCalories.UpdateCalorieCounter((int)action);
                        SnChannel.Play(_GameSounds._PerfectStep, "SFX_Pool", true);      // play ingame perfect sound

                    }
                    else
                        if (mTimeOutTimer >= (totalTime * 2))
                        {
                            SetMissedOrNot(false);
                            mTiming = "Poor";
                            mScoringInstance.ScoringUpdate(((AerobicsScoring)mScoringInstance)._TertiaryAction, true);
                            mGameCalories.UpdateCalorieCounter((int)action);
                        }
                // Every second consecutive match shows feedback; the streak is reset only when
                // GameManager.pInstance exists.
                mCorrectSteps++;
                if (mCorrectSteps >= 2)
                {
                    if (GameManager.pInstance != null)
                    {
                        GameManager.pInstance.ShowFeedback(this);
                        mCorrectSteps = 0;
                    }
                }

                // Clearing the focus stops further judging of this item, and because mTiming is
                // set, CheckForReset won't mark a miss.
                mStepFocus = null;
            }
            else
            {
                // A wrong pose breaks the streak and reports a failed primary action, but the item
                // stays focused, so a later matching pose can still score.
                mCorrectSteps = 0;
                mScoringInstance.ScoringUpdate(((AerobicsScoring)mScoringInstance)._PrimaryAction, false);
            }
            Debug.Log("Timing is " + mTiming + " * " + mTimeOutTimer);
        }
    }
    /// <summary>
    /// Builds the visible list and then a second, separately chosen routine that feeds recycling,
    /// before DoScroll and OnGUI start using them.
    /// </summary>
    private void StartGame()
    {
        InitRoutineList(ref mRoutineScrollList);
        InitRoutineList(ref mNextRoutineList);
        mGameStarted = true;
    }
    /// <summary>
    /// Ends the round; once mGameStarted is false, OnGUI stops drawing and keyboard poses stop
    /// being sent.
    /// </summary>
    public override void OnTimerEnded()
    {
        mGameStarted = false;
        mGameEnded = true;
        ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);
        mBravilixBurke.PlayAnim("StepIdle", 0.0f, 0.3f, WrapMode.Once, 1.0f);
    }
    /// <summary>
    /// Returns to the pre-countdown state; StartCountdown leads to OnCountdownEnded, which rebuilds
    /// the lists.
    /// </summary>
    public override void OnRestartGame()
    {
        ResetGame();

        mGameEnded = false;
        mGameStarted = false;
        mScoringInstance.ResetScore();
        mGameCalories.ResetCalories();
        mBravilixBurke.PlayAnim("StepIdle", 0.0f, 0.3f, WrapMode.Loop, 1.0f);
        ResetCamera();
        StartCountdown();
        mTiming = "";
    }
    public override void OnCountdownEnded()
    {
        StartTimer(_GameTime);
        StartGame();
        SnChannel.Play(_GameSounds._LetsGoVO, "VO_Pool", true);
    }
    private void ProcessReceivedGesture(StepAction action)
    {
        CheckValidHitWaitTiming(action);
    }
    /// <summary>
    /// Events are ignored when no item is focused. mCurrentAction changes only while an item is
    /// focused, so a pose equal to the last one processed is ignored, even for a new item.
    /// </summary>
    public override void OnInputEvent(InputEvent inEvent)
    {
        StepEvent stepEvent = inEvent as StepEvent;
        if (stepEvent != null)
        {
            if (mStepFocus != null)
            {
                if (stepEvent.pAction != mCurrentAction)
                {
                    mCurrentAction = stepEvent.pAction;
                    ProcessReceivedGesture(stepEvent.pAction);
                }
            }
        }
    }
    /// <summary>
    /// While the game runs, held key pairs map to poses, the first matching pair wins, and both
    /// feet on the ground is the fallback; an event is sent every frame. After the round,
    /// WiiMappedA_TestOnly restarts and WiiMappedB_TestOnly loads GameMenu.
    /// </summary>
    public override void OnProcessDeviceInput()
    {
        if (mGameStarted)
        {
            StepAction newAction = StepAction.LGROUND_RGROUND;

            if (Input.GetKey(KeyCode.C) && Input.GetKey(KeyCode.V))
            {
                newAction = StepAction.LGROUND_RGROUND;
            }
            else
            {
                if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S))
                {
                    newAction = StepAction.LGROUND_RGROUND;
                }
                else
                {
                    if (Input.GetKey(KeyCode.G) && Input.GetKey(KeyCode.H))
                    {
                        newAction = StepAction.LGROUND_RGROUND;
                    }
                    else
                    {
                        if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.V))
                        {
                            newAction = StepAction.LBOARD_RGROUND;
                        }
                        else
                        {
                            if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.H))
                            {
                                newAction = StepAction.LBOARD_RGROUND;
                            }
                            else
                            {
                                if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.D))
                                {
                                    newAction = StepAction.LGROUND_RBOARD;
                                }
                                else
                                {
                                    if (Input.GetKey(KeyCode.C) && Input.GetKey(KeyCode.F))
                                    {
                                        newAction = StepAction.LGROUND_RBOARD;
                                    }
                                    else
                                    {
                                        if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.F))
                                        {
                                            newAction = StepAction.LGROUND_RBOARD;
                                        }
                                        else
                                        {
                                            if (Input.GetKey(KeyCode.F) && Input.GetKey(KeyCode.H))
                                            {
                                                newAction = StepAction.LBOARD_RGROUND;
                                            }
                                            else
                                            {
                                                if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.F))
                                                {
                                                    newAction = StepAction.LBOARD_RBOARD;
                                                }
                                                else
                                                {
                                                    // Single-key poses use GetKeyDown, so they last one
                                                    // frame and the next frame falls back to
                                                    // LGROUND_RGROUND.
                                                    if (Input.GetKeyDown(KeyCode.D))
                                                    {
                                                        newAction = StepAction.LBOARD_RAIR;
                                                    }
                                                    else
                                                    {
                                                        if (Input.GetKeyDown(KeyCode.F))
                                                        {
                                                            newAction = StepAction.LAIR_RBOARD;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            SendInputEvent(new StepEvent(newAction));
        }
        else if (mGameEnded)
        {
            if (Input.GetButtonUp("WiiMappedA_TestOnly"))
            {
                RestartGame();
            }
            else if (Input.GetButtonUp("WiiMappedB_TestOnly"))
            {
                RsResourceManager.LoadLevel("GameMenu");
            }
        }
    }
}
