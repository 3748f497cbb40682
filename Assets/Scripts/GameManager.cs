using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class GameManager : MonoBehaviour
{
    public const int MAX_NUM_PLAYERS = 2;   // Maximum number of player allowed.
    private const string TARGET_NAME = "Target";   // Name of the target game object.
    private const string BLOCKER_NAME = "Blocker"; // Name of the blocker game object.
    public const bool REQUIRE_PREINIT_ON_HELP_END = true; // Do we enter InitFlyCamera state when help UI ends.

    #region Instance membes
    public AudioClip _WinnerAudio;  // Audio played for winning player.
    public AudioClip _LoserAudio;   // Audio pllayed for the rest of players.
    public AudioClip _GameMenuMusic;
    public AudioClip _MusPreGame;
    public GameObject _ParticleYouwin;  // Particle effects played when a player wins.
    private GameObject mParticleYouwin;
    public GameObject _CountdownPrefab; // Prefab for the countdown.
    public GameObject _ControlBackground3dPrefab = null;   // BalanceBoard foot prints animation.
    public GUISkin _MenuTextItemSkin;   // GUI skin for the main menu items.
    public bool _IsSinglePlayer = true; // Is it single player.
    private GameObject[] mGameInstanceObj = null;   // Cached root game object of a game instance.
    private GameInstance[] mGameInstance = null;    // Cached GameInstance component for controlling a game.
    private WiiControllerManager[] mGameInstanceCM = null;  // Cached controller manager component for a game instance.
    private WiiBalanceBoardManager mWiiBalanceBoardManager = null; // Cached balance board controller manager.
    [System.NonSerialized]
    public InputStyle[] mInputStylesSelected = null;           // Cached selected input style.
    private int mCurrentControllerNum = 0;                  // Current controller that we are checking.
    private UiControlsSelection mUiControlsSelection = null;   // Cached controller selection menu.
    private static WiiCursorManager mWiiCursorManager = null;  // Select controller. Static object that can be enable between levels.
    private int mSaveUpdate = 0;                            // Counter for the saves performed.
    private bool mTargetBlockerLoaded = false;              // Are the target and blocker loaded.
    private System.UInt32 mTargetBlockerToLoadCount = 0;  // How many target and blocker to load.
    private System.UInt32 mTargetBlockerLoadedCount = 0;  // Have the target and blocker been loaded.
    private int mNumPlayersAcknowledged = 0;                // Number of player pressed A to continue.
    public AspectRatio mAspectRatio = AspectRatio.STANDARD;   // What kind of aspect ratio the display is.
    private SplineControl mFlyCamSpline = null;            // Cached spline player attached to FlyCam.
    private GameMode mGameMode = GameMode.SinglePlayer;    // Game mode.
    private GameObject mBackground3D = null;  // 3D foot printe animation on balance board.
    private UiHelp mHelpUI = null;            // Cached controls UI help.
    private bool mDrawPlayerIcons = false;    // Do we draw controller player icons.
    private FeedbackText mFeedback = null;    // Cached feedback UI element.
    private int mBalanceBoardPlayerNum = -1;        // Which controller is the balance board connecting to. -1 = not using it.
    private bool mBalanceBoardInitAborted = false;  // Did balance board initialization failed.
    List<string> mSkinRendererList = new List<string>();
    #endregion

    #region Static members
    private static SnIChannel mUiBgMusic = null;    // Audio channel for background music when navigating menu.

    // Following are set in the main menu scene.
    public static PersistString mPersLocation = new PersistString("Fu_mPersLocation", "");             // Location name persistence.
    public static PersistBool mPersIsSkybox = new PersistBool("Fu_mPersIsSkyBox", false);              // Skybox setting persistence.
    public static PersistInt mPersDrillId = new PersistInt("Fu_mPersDrillId", 0);  // Drill ID persistence.
    public static PersistInt mPersGamePlayMode = new PersistInt("Fu_mPersGamePlayMode", 0);  // GamePlayMode persistence.

    private static GameManager mInstance = null;   // Cached this instance.
    #endregion

    #region Implementation
    #region Properites members
    public GameObject pParticleYouwin
    {
        get { return mParticleYouwin; }
    }
    /** Are we drawing player icons on the screen. */
    public bool pDrawPlayerIcons
    {
        get { return mDrawPlayerIcons; }
        set { mDrawPlayerIcons = value; }
    }
    /** Should we draw skybox? */
    public static bool mIsSkybox
    {
        get { return mPersIsSkybox.pValue; }
        set { mPersIsSkybox.pValue = value; }
    }
    /* Get the type of play mode. */
    public static GamePlayMode mGamePlayMode
    {
        get { return (GamePlayMode)mPersGamePlayMode.pValue; }
        set { mPersGamePlayMode.pValue = (int)value; }
    }
    /* Get the drill ID. */
    public static DrillID mDrillId
    {
        get { return (DrillID)mPersDrillId.pValue; }
        set { mPersDrillId.pValue = (int)value; }
    }
    /* Get the name of the location. */
    public static string mLocation
    {
        get { return mPersLocation.pValue; }
        set { mPersLocation.pValue = value; }
    }
    public int pSaveUpdateCount // The number of saves have been performed.
    {
        get { return mSaveUpdate; }
    }
    /** Cached game instances. */
    public GameInstance[] pGameInstances
    {
        get { return mGameInstance; }
    }
    /** Has balance initialization been aborted? */
    public bool pBalanceBoardInitAborted
    {
        get { return mBalanceBoardInitAborted; }
        set { mBalanceBoardInitAborted = value; }
    }
    public static GameMode pGameMode
    {
        get { return mInstance.mGameMode; }
    }
    public static GameManager pInstance
    {
        get { return mInstance; }
    }
    /** Single player. */
    public static bool pIsSinglePlayer
    {
        get { return mInstance._IsSinglePlayer; }
    }
    #endregion

    void Awake()
    {
        WiiManager.pInsideDrill = false;
        // Create places to cache the referenced objects.
        mGameInstanceObj = new GameObject[MAX_NUM_PLAYERS];
        mGameInstance = new GameInstance[MAX_NUM_PLAYERS];
        mGameInstanceCM = new WiiControllerManager[MAX_NUM_PLAYERS];
        mInputStylesSelected = new InputStyle[MAX_NUM_PLAYERS];
        mWiiBalanceBoardManager = GetComponent(typeof(WiiBalanceBoardManager)) as WiiBalanceBoardManager;
        mUiControlsSelection = GetComponent(typeof(UiControlsSelection)) as UiControlsSelection;
        mBalanceBoardPlayerNum = -1;

        mWiiCursorManager = GetComponent(typeof(WiiCursorManager)) as WiiCursorManager;

        if (!string.IsNullOrEmpty(mLocation))
        {
            if (!mIsSkybox)
            {
                // Load the scene aditively.
                RsResourceManager.LoadLevelAdditive(mLocation);
            }
            else
            {
                RsResourceManager.LoadLevelAdditive("Skybox" + mLocation);
            }
        }

        mInstance = this;
    }

    private void AssignGameMode()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        if (aspectRatio < 1.34f)
        {
            mAspectRatio = AspectRatio.STANDARD;
        }
        else
        {
            mAspectRatio = AspectRatio.WIDE;
        }
    }

    public void RestartGame()
    {
        if (mGamePlayMode == GamePlayMode.QUICK_PLAY || mGamePlayMode == GamePlayMode.NONE)
        {
            foreach (GameInstance gameInstance in mGameInstance)
            {
                if (gameInstance != null)
                {
                    gameInstance.RestartGame();
                }
            }
        }
        else if (mGamePlayMode == GamePlayMode.ROUTINE)
        {
            // Start the next drill in a routine.
            RoutineData.pInstance.StartGame(RoutineData.pInstance.pCurrentRoutine, RoutineData.pInstance.pCurrentRoutine.pDifficulty);
        }

        if (mUiBgMusic != null)
        {
            mUiBgMusic.Stop();
        }
        SnChannel.StopPool("VO_Pool");

        mWiiCursorManager.enabled = false;
        TogglePlayerIcons(true);
    }

    void Start()
    {
        // Cache the game instance for the first player.
        mGameInstanceObj[0] = GameObject.Find("PfGameInstance");    // GameInstance for player 1 always exists.
        mGameInstance[0] = (GameInstance)mGameInstanceObj[0].GetComponent("GameInstance");

        // Mute the audio listener on the game instance for player one.
        // There is a dummy camera with an audio listener tag on so that the ears can work outside of a GameInstance state.
        Camera cam = mGameInstanceObj[0].transform.Find("Camera").camera;
        if (cam != null)
        {
            AudioListener audio = cam.GetComponent(typeof(AudioListener)) as AudioListener;
            if (audio != null)
            {
                audio.enabled = false;
            }
        }

        mUiControlsSelection.SetGameDescription(mGameInstance[0]._GameDescription);

        // Set default difficulty level.
        mDifficulty = Difficulty.EASY; 

        if (!string.IsNullOrEmpty(mLocation))
        {
            // Determine if this location has a target and a blocker. If so load the target and blocker scene additively.
            if (mGameInstance[0].mHasTarget)
            {
                ++mTargetBlockerToLoadCount;
                RsResourceManager.LoadLevelAdditive(TARGET_NAME + mLocation);
            }

            if (mGameInstance[0].mHasBlocker)
            {
                ++mTargetBlockerToLoadCount;
                RsResourceManager.LoadLevelAdditive(BLOCKER_NAME + mLocation);
            }
        }
        if(mTargetBlockerToLoadCount == 0) 
        {
            // There isn't a target and a blocker to load.
            mTargetBlockerLoaded = true;
        }

        if (PlayerManager.pInstance != null)
        {
            _IsSinglePlayer = PlayerManager.pInstance.pIsSinglePlayer;
        }

        AssignGameMode();
        if (_IsSinglePlayer)
        {
            mGameMode = GameMode.SinglePlayer;
        }
        else if (mGameInstance[0]._MultiplayerMode == GameInstance.MultiplayerMode.SingleScreen)
        {
            mGameMode = GameMode.MultiplayerSingleScreen;
        }
        else
        {
            mGameMode = GameMode.MultiplayerSplitScreen;
        }

        // Destroy the loading screen.
        RsResourceManager.DestroyLoadScreen();

        StartIntroTutorial(); 

        if (mFlyCamSpline == null)
        {
            GameObject flyCam = GameObject.Find("FlyCam");   // One per level.
            if (flyCam != null)
            {
                mFlyCamSpline = flyCam.GetComponent(typeof(SplineControl)) as SplineControl;
                // Disable the parent of the camera tied to SplineControl.
                mFlyCamSpline.transform.parent.gameObject.SetActiveRecursively(false);

                // Turn off the audio listener on the fly cam.
                AudioListener audio = flyCam.GetComponent(typeof(AudioListener)) as AudioListener;
                if (audio != null)
                {
                    audio.enabled = false;
                }
            }
        }

        mHelpUI = GetComponent(typeof(UiHelp)) as UiHelp;
        mHelpUI.enabled = false;

        GameObject uiGameInstance = GameObject.Find("PfUiGameInstance");
        if (uiGameInstance != null)
        {
            mFeedback = uiGameInstance.GetComponent(typeof(FeedbackText)) as FeedbackText;
        }
    }

    /// <summary>
    /// Enable or disable the cursor manager.
    /// </summary>
    /// <param name="isEnable">
    /// A <see cref="System.Boolean"/>
    /// </param>
    public static void EnableCursorManager(bool isEnable)
    {
        if(mWiiCursorManager != null)
        {
            if(isEnable)
            {
                if(mWiiCursorManager.enabled == false)
                {
                    mWiiCursorManager.enabled = true;
                }
            }
            else if(mGameManagerState == GameManagerState.GameInstanceInitsCalled || mGameManagerState == GameManagerState.GameInstanceRunning)
            {
                // All game instances have been successfully initialized. We can turn off the cursor manager.
                mWiiCursorManager.enabled = false;
            }
        }
    }

    public static void SetInputInControl(bool inEnable, int inSlot)
    {
        EnableCursorManager(inEnable);

        mWiiCursorManager.SetPlayerInControl(inSlot);
    }

    private void StartIntroTutorial()
    {
        mGameManagerState = GameManagerState.IntroTutorial;

        mGameManagerState = GameManagerState.StartControlsSelection;
    }

    private void StartControlsSelection()
    {
        mGameManagerState = GameManagerState.ControlsSelection;


        SetErrorMsg(false, "");
        mUiControlsSelection.enabled = true;
        mWiiCursorManager.enabled = true;

        // Set player 1 or (player 1 and 2) as the input controllers.
        if (mGameMode == GameMode.MultiplayerSingleScreen || mGameMode == GameMode.MultiplayerSplitScreen)
        {
            mWiiCursorManager.SetPlayerInControl(0);    // Set it to controller 1.
        }

        mUiControlsSelection.ShowInputptions(mGameInstance[0].mInputStylesSupported);
        mCurrentControllerNum = 0;
    }

    /** Set the difficulty level. */
    private void SetDifficulty(Difficulty iDifficulty)
    {
        mDifficulty = iDifficulty;
    }

    /**
     * Callback funtion for selecting a difficulty level.
     * @param iDifficulty Difficulty level.
    */
    public void OnDifficultySelected(Difficulty difficulty)
    {
        SetDifficulty(difficulty);
    }

    /**
     * Callback function for the controller selecion.
     * @param inSelectedStyle The style chosen by the user.
     */
    public void OnControlsSelected(InputStyle inSelectedStyle)
    {
        mBalanceBoardPlayerNum = -1;
        if (((int)inSelectedStyle & (int)InputStyle.REMOTE_WITH_BALANCE_BOARD) != 0 || ((int)inSelectedStyle & (int)InputStyle.NUNCHUK_WITH_BALANCE_BOARD) != 0)
        {
            mBalanceBoardPlayerNum = mCurrentControllerNum;
        }
        // Save the selected input style for the current controller number.
        mInputStylesSelected[mCurrentControllerNum] = inSelectedStyle;
        InputStyle aInputStyle = (InputStyle)mGameInstance[0].mInputStylesSupported;
        if(inSelectedStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD && aInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD && pBalanceBoardInitAborted && mGamePlayMode == GamePlayMode.ROUTINE)
        {
            SetMessage(true, "Press A button to continue.");
        }
    }

    /** Called when there is a balance board error. Occurs when user chose not to handle the balance board issue. */
    public void OnBalanceBoardInitAborted()
    {
        pBalanceBoardInitAborted = true;
        SetErrorMsg(false, "");
        mUiControlsSelection.enabled = true;
        mWiiCursorManager.enabled = true;

        mCurrentControllerNum = mBalanceBoardPlayerNum;

        mWiiCursorManager.SetPlayerInControl(mBalanceBoardPlayerNum);
        mBalanceBoardPlayerNum = -1;
        mUiControlsSelection.ShowInputptions(mGameInstance[0].mInputStylesSupported);

        ChooseCorrectScheme(true);
        WiiInputControl.AddInputStyle(0, InputStyle.NUNCHUK);
    }

    /**
     * Callback function for balance board intialization.
     */
    public void OnBalanceBoardInitComplete()
    {
        WiiInputControl.AddInputStyle(0, InputStyle.NUNCHUK_WITH_BALANCE_BOARD);

        mGameManagerState = GameManagerState.HelpInit;
    }
     
    /**
     * Display the game instance's result in UiFeedback.
     * @param The result of the game played.
     */
    public void ShowFeedback(GameInstance iGameInstance)
    {
        if(mFeedback != null)
        {
            mFeedback.SetFeedbackText(iGameInstance);
        }
    }

    /**
     * Setup the game instances.
     */ 
    void SetupGameInstances()
    {
        if (mDifficulty == Difficulty.NONE)
        {
            // No difficulty level was set!! 
            UtDebug.LogWarning(" Difficulty is not setup!!!!");
            return;
        }
	
        // Enable the camera of the first GameInstance.
        EnableDrillCamera(true, 0);

        mGameManagerState = GameManagerState.GameInstanceSetup;

        // Grab multiple controller managers.
        Component[] components = mGameInstanceObj[0].GetComponents(typeof(WiiControllerManager));
        for (int i = 0; i < components.Length; ++i)
        {
            mGameInstanceCM[i] = (WiiControllerManager)components[i];
        }

        // Activate the shared object among the game instances.
        GameObject parentOfGameInstanceSharedObj = GameObject.Find("PfGameInstanceShared");
        parentOfGameInstanceSharedObj.SetActiveRecursively(true);

        Countdown countdown = (_CountdownPrefab != null) ? (Instantiate(_CountdownPrefab) as GameObject).GetComponent(typeof(Countdown)) as Countdown : null;
        if(!pIsSinglePlayer)
        {
            mParticleYouwin = (_ParticleYouwin != null) ? (Instantiate(_ParticleYouwin) as GameObject) : null;
            GameUtilities.SetParticleEmit(mParticleYouwin, false);
        }
        if (mGameMode == GameMode.SinglePlayer)
        {
            mGameInstance[0].mGameManager = this;
            mGameInstance[0].mCountdown = countdown;
            mGameInstance[0].mControllerNum = 0;
            mGameInstance[0].mInputStyle = mInputStylesSelected[0];
            mGameInstance[0].mTarget = mGameInstance[0].transform.Find("PfTarget" + mLocation);
            mGameInstance[0].mBlocker = mGameInstance[0].transform.Find("PfBlocker" + mLocation);
            mGameInstance[0].mUi = GetUi("PfUiGameInstance/PfUiSinglePlayer");
            mGameInstance[0].mUi.enabled = true;
            mGameInstance[0].mUi.mGameInstance = mGameInstance[0];
            if (!Application.isEditor)
            {
                Camera cam = mGameInstanceObj[0].transform.Find("Camera").camera;
                cam.backgroundColor = Color.black;
            }
        }
        else if (mGameMode == GameMode.MultiplayerSingleScreen)
        {
            mGameInstance[0].mGameManager = this;
            mGameInstance[0].mCountdown = countdown;
            mGameInstance[0].mControllerNum = 0;
            mGameInstance[0].mController2Num = 1;
            mGameInstance[0].mInputStyle = mInputStylesSelected[0];
            mGameInstance[0].mInputStyle2 = mInputStylesSelected[1];
            mGameInstance[0].mTarget = mGameInstance[0].transform.Find("PfTarget" + mLocation);
            mGameInstance[0].mBlocker = mGameInstance[0].transform.Find("PfBlocker" + mLocation);
            mGameInstance[0].mUi = GetUi("PfUiGameInstance/PfUiMultiplayer");
            mGameInstance[0].mUi.enabled = true;
            mGameInstance[0].mUi.mGameInstance = mGameInstance[0];
        }
        else if (mGameMode == GameMode.MultiplayerSplitScreen)
        {
            bool isVertical = false;

            mGameInstanceObj[1] = (Instantiate(mGameInstanceObj[0].transform) as Transform).gameObject;
            if (mAspectRatio == AspectRatio.STANDARD)
            {
                if (mGameMode == GameMode.MultiplayerSplitScreen && mGameInstance[0]._MultiplayerMode == GameInstance.MultiplayerMode.SplitScreenVertical)
                {
                    isVertical = true;
                }
            }
            else if (mGameMode == GameMode.MultiplayerSplitScreen && mGameInstance[0]._MultiplayerModeWide == GameInstance.MultiplayerMode.SplitScreenVertical)
            {
                isVertical = true;
            }

            for (int i = 0; i < MAX_NUM_PLAYERS; ++i)
            {
                Camera cam = mGameInstanceObj[i].transform.Find("Camera").camera;
                if (!Application.isEditor)
                {
                    cam.backgroundColor = Color.black;
                }

                if (i == 0)
                {
                    if (!isVertical)
                    {
                        cam.rect = new Rect(0f, 0.5f, 1f, 0.5f);
                    }
                    else
                    {
                        cam.rect = new Rect(0f, 0, 0.5f, 1f);
                    }
                }
                else
                {
                    if (!isVertical)
                    {
                        cam.rect = new Rect(0f, 0f, 1f, 0.5f);
                    }
                    else
                    {
                        cam.rect = new Rect(0.5f, 0f, 1f, 1f);
                    }
                    cam.clearFlags = CameraClearFlags.Skybox;

                    AudioListener audioListener = cam.GetComponent(typeof(AudioListener)) as AudioListener;
                    if (audioListener != null)
                    {
                        audioListener.enabled = false;
                    }

                    mGameInstance[i] = (GameInstance)mGameInstanceObj[i].GetComponent("GameInstance");
                    mGameInstanceCM[i] = (WiiControllerManager)mGameInstanceObj[i].GetComponent(typeof(WiiControllerManager));

                    mGameInstanceObj[i].transform.Translate(cam.transform.right * 10000);
                    CloneLocation(cam.transform.right * 10000, i);
                }

                /*
                * Update the camera if it needed.
                */
                mGameInstance[i].mGameManager = this;
                if (mGameInstance[i]._MultiplayerCameraUpdates != null)
                {
                    if (mGameInstance[i]._MultiplayerCameraUpdates._IsUpdateCamera)
                    {
                        GameInstance.CameraSettings cameraSettings = null;
                        if (mAspectRatio == AspectRatio.STANDARD)
                        {
                            cameraSettings = mGameInstance[i]._MultiplayerCameraUpdates._StandardMode;
                        }
                        else
                        {
                            cameraSettings = mGameInstance[i]._MultiplayerCameraUpdates._WideMode;
                        }
                        if (cameraSettings != null)
                        {
                            cam.transform.localPosition = cameraSettings._CameraPosition;
                            Quaternion q = Quaternion.identity;
                            q.eulerAngles = cameraSettings._CameraRotation;
                            cam.transform.localRotation = q;
                            cam.fieldOfView = cameraSettings._CameraFov;
                            cam.farClipPlane = cameraSettings._FarClipPlane;
                        }
                    }
                }
                mGameInstance[i].mCountdown = countdown;
                mGameInstance[i].mControllerNum = (uint)i;
                mGameInstance[i].mInputStyle = mInputStylesSelected[i];
                mGameInstance[i].mTarget = mGameInstance[i].transform.Find("PfTarget" + mLocation);
                mGameInstance[i].mBlocker = mGameInstance[i].transform.Find("PfBlocker" + mLocation);
                mGameInstance[i].mUi = GetUi("PfUiGameInstance/PfUiMulti", (i + 1));   // One based.
                mGameInstance[i].mUi.enabled = true;
                mGameInstance[i].mUi.mGameInstance = mGameInstance[i];

                GUILayer guiLayer = cam.GetComponent(typeof(GUILayer)) as GUILayer;
                if(guiLayer != null)
                {
                    guiLayer.enabled = true;
                }

                if (mGameInstance[i].mUi._Divider != null)
                {
                    mGameInstance[i].mUi._Divider.enabled = true;
                    if (mGameInstance[i].mUi._Divider.name.Contains("PfUiDividerV"))
                    {
                        float xScale = 4f / cam.pixelWidth;
                        float xPos = (cam.pixelWidth - 2f) / cam.pixelWidth;
                        mGameInstance[i].mUi._Divider.transform.localScale = new Vector3(xScale, 1f, 1f);
                        mGameInstance[i].mUi._Divider.transform.localPosition = new Vector3(xPos, 0.5f, 0);
                    }
                    else
                    {
                        float yScale = 4f / cam.pixelHeight;
                        float yPos = 2f / cam.pixelHeight;

                        mGameInstance[i].mUi._Divider.transform.localScale = new Vector3(1f, yScale, 1f);
                        mGameInstance[i].mUi._Divider.transform.localPosition = new Vector3(0.5f, yPos, 0);
                    }
                }
            }
        }
        mGameManagerState = GameManagerState.GameInstanceSetupComplete;
        mNumPlayersAcknowledged = 0;
        ResetDPad();
    }

    /**
     * Clone a level at a new location.
     * @param offset The new location.
     * @param locId The clone number.
     */
    private void CloneLocation(Vector3 offset, int locId)
    {
        if (!string.IsNullOrEmpty(mLocation))
        {
            string objName = "Pf" + mLocation + "Draw";
            if (mLocation == "Beach")
            {
                objName = objName + "Total";
            }
            else if (mLocation == "Dinosaur")
            {
                objName = "PF" + mLocation + "Draw";
            }
            else if (mLocation == "Moon")
            {
                objName = "PfMoonCraterDraw";
            }

            GameObject tgtObj = GameObject.Find(objName);
            if (tgtObj != null)
            {
                GameObject newObj = Instantiate(tgtObj) as GameObject;
                newObj.name = tgtObj.name + "_" + locId;

                tgtObj.transform.position = tgtObj.transform.position + offset;
            }
        }
    }

    /**
     * Get a UIGameInstance GameObject.
     * @param objPath Which UIGameInstance to grab.
     * @param index The index of the UIGameInstance to access.
     * @return A UiGameInstance object.
     */
    UiGameInstance GetUi(string objPath, int index)
    {
        if (mAspectRatio == AspectRatio.STANDARD)
        {
            if (mGameMode == GameMode.MultiplayerSplitScreen)
            {
                if (mGameInstance[0]._MultiplayerMode == GameInstance.MultiplayerMode.SplitScreenHorizontal)
                {
                    objPath += "Split" + index;
                }
                else if (mGameInstance[0]._MultiplayerMode == GameInstance.MultiplayerMode.SplitScreenVertical)
                {
                    objPath += "VSplit" + index;
                }
            }
        }
        else
        {
            if (mGameMode == GameMode.SinglePlayer)
            {
                objPath += "WS";
            }
            else if (mGameMode == GameMode.MultiplayerSingleScreen)
            {
                objPath += "WS";
            }
            else if (mGameMode == GameMode.MultiplayerSplitScreen)
            {
                if (mGameInstance[0]._MultiplayerModeWide == GameInstance.MultiplayerMode.SplitScreenHorizontal)
                {
                    objPath += "Split" + index + "WS";
                }
                else if (mGameInstance[0]._MultiplayerModeWide == GameInstance.MultiplayerMode.SplitScreenVertical)
                {
                    objPath += "VSplit" + index + "WS";
                }
            }
        }
        UiGameInstance ui = (UiGameInstance)(GameObject.Find(objPath).GetComponent(typeof(UiGameInstance)));
         ui.ResetTime();
        ui.AcknowledgeAPress(index, Application.isEditor ? false : true);
        return ui;
    }

    /**
     * Get a UIGameInstance GameObject.
     * @param objPath Which UIGameInstance to grab.
     * @return A UiGameInstance object.
     */
    UiGameInstance GetUi(string objPath)
    {
        if (mAspectRatio == AspectRatio.WIDE)
        {
            if (mGameMode == GameMode.SinglePlayer)
            {
                objPath += "WS";
            }
            else if (mGameMode == GameMode.MultiplayerSingleScreen)
            {
                objPath += "WS";
            }
        }
        UiGameInstance ui = (UiGameInstance)(GameObject.Find(objPath).GetComponent(typeof(UiGameInstance)));
        ui.ResetTime();
        ui.AcknowledgeAPress(1, Application.isEditor ? false : true);
        return ui;
    }

    /**
     * Check that the target and blocker were loaded before instantiating all the GameInstances.
     */    
    private void CheckTargetBlockerLoaded()
    {
        GameObject target_or_blocker = null;
        if (mGameInstance[0].mHasTarget)
        {
            target_or_blocker = GameObject.Find("PfTarget" + mLocation);
        }
        CheckTargetBlockerLoadState(target_or_blocker);

        if (mGameInstance[0].mHasBlocker)
        {
            target_or_blocker = GameObject.Find("PfBlocker" + mLocation);
        }
        CheckTargetBlockerLoadState(target_or_blocker);

        if (mTargetBlockerLoadedCount == mTargetBlockerToLoadCount) // All loaded.
        {
            mTargetBlockerLoaded = true;
        }
    }

    /**
     * Check a target or a blocker was loaded.
     * @param target_or_blocker A target or a blocker.
     */
    private void CheckTargetBlockerLoadState(GameObject target_or_blocker)
    {
        if (target_or_blocker != null)
        {
            if (target_or_blocker.transform.parent == null) // A loaded level has no parent.
            {
                target_or_blocker.transform.parent = mGameInstance[0].transform;
                ++mTargetBlockerLoadedCount;
            }
        }        
    }

    public void EnableHelp(UiInterface pauseInterface, bool requirePreinitOnHelpEnd)
    {
        if (mHelpUI != null)
        {
            mHelpUI.enabled = true;
            mHelpUI.ShowHelp(pauseInterface, requirePreinitOnHelpEnd);
        }
    }

    /**
     * Show the controls UI help.
     */
    private void ShowHelp()
    {
        EnableHelp(null, true);

        mWiiCursorManager.enabled = false;
        mGameManagerState = GameManagerState.HelpRunning;
    }

	/**
	 * Prepare the game instance for initialization. This may perform loading of level and instanting game jetties.
	 * Refer to the individual game instance for more infomation.
	 */
	IEnumerator DoPreInit()
	{
        mGameInstance[0].mTarget = mGameInstance[0].transform.Find("PfTarget" + mLocation);
        mGameInstance[0].mBlocker = mGameInstance[0].transform.Find("PfBlocker" + mLocation);
		mGameInstance[0].PreInit();
        if (PlayerManager.pInstance != null)
        {
            PlayerData profile = PlayerManager.pInstance.pPlayers[0];
            while (profile.pProfileData.pAvatarParts.pIsInitialized == false)
			{
				yield return 0;	// Wait while avatar is initialize.
			}
		}
		else
		{
			yield return 0;
		}
	}

	/**
	 * Callback function for controls UI help ending.
	 * @param isRequirePrelnitOnHelpEnd True requires to go into InitFlyCamera state.
	 */
	public void OnEndHelp(bool iRequirePreinitOnHelpEnd)
	{
        if (iRequirePreinitOnHelpEnd)
		{
            if (mUiBgMusic != null)
            {
                mUiBgMusic.Stop();
            }

            mGameManagerState = GameManagerState.FlyCameraInit;
		}
	}

    public void EnableDrillCamera(bool isEnable, int instanceId)
    {
        if (mGameInstanceObj[instanceId] == null)
        {
            return;
        }

        Camera cam = mGameInstanceObj[instanceId].transform.Find("Camera").camera;
        if (cam != null)
        {
            cam.enabled = isEnable;
        }
    }

    /**
     * Get the avatar state initialized for the first player. 
     * To optimize loading time avatar object is instantiated in the second level.
     * If the first player does not have an avatar init is skipped.
     */
    private void InitFlyCamera()
    {
        mGameManagerState = GameManagerState.AvatarInitReady;

        mWiiCursorManager.enabled = false;
    }

    /**
     * Start executing the FlyCam after avatar has been initialize.
     */
    private void StartFlyCamera()
    {
        Destroy(mBackground3D);

        mHelpUI.EndHelp();
		
        if (mFlyCamSpline == null)
        {
            SetupGameInstances();
        }
		else
		{
			BackgroundAudio.pFlyThrough = true;
            mFlyCamSpline.transform.parent.gameObject.SetActiveRecursively(true);
			mGameManagerState = GameManagerState.FlyCameraFlying;
		}
    }

    /**
     * Set up the game for the game player.
     */
    private void SetupGame()
    {
		BackgroundAudio.pFlyThrough = false;
		
        SetErrorMsg(false, "");

        if (mFlyCamSpline != null)
        {
            mFlyCamSpline.transform.parent.gameObject.SetActiveRecursively(false);
        }

        if (!_IsSinglePlayer)
        {
            MakePlayerVisible(0, false);
            MakePlayerVisible(1, false);
        }
        SetupGameInstances();
    }

    void Update()
    {
        if (WiiManager.pIsGamePaused)
        {
            return;
        }

        if (!mTargetBlockerLoaded)
        {
            CheckTargetBlockerLoaded();
            return;
        }
        
        if (mGameManagerState == GameManagerState.OtherScheme)
        {
            // no-op.    
        }
        else if (mGameManagerState == GameManagerState.StartControlsSelection)
        {
            PlayBgMusic(_MusPreGame);
            StartCoroutine(DoPreInit());

            EnableDrillCamera(false, 0);

            // Create balance board foot prints animation.
            mBackground3D = Instantiate(_ControlBackground3dPrefab) as GameObject;
            mBackground3D.name = "Background3D";

            if (mGamePlayMode == GamePlayMode.ROUTINE)
            {
                // Increamenting the drill to be played.
                RoutineData.pInstance.pCurrentRoutine.pCurrentDrillIndex++;

                int drillIndex = RoutineData.pInstance.pCurrentRoutine.pCurrentDrillIndex;
                GameManager.Difficulty difficulty = RoutineData.pInstance.pCurrentRoutine.pDifficulty;
                RoutineDrill[] drills = RoutineData.pInstance.pCurrentRoutine._Drills;
                RoutineDrill drill = drills[drillIndex];
                GameManager.Difficulty modifiedDifficulty = drill.GetDifficulty(difficulty);
                SetDifficulty(modifiedDifficulty);
                InitGame();
            }
            else
            {
                StartControlsSelection();
            }
        }
        else if (mGameManagerState == GameManagerState.HelpInit)
        {
            // Should we show the controls help UI.
            ShowHelp();
        }
        else if (mGameManagerState == GameManagerState.HelpRunning)
        {
            // no-op.
        }
        else if (mGameManagerState == GameManagerState.AvatarInitReady)
        {
            if (PlayerManager.pInstance != null)
            {
                PlayerData profile = PlayerManager.pInstance.pPlayers[0];
                if (profile.mAvatar != null)
                {
                    if (profile.pProfileData.pAvatarParts.pIsInitialized)
                    {
                        StartFlyCamera();
                    }
                }
                else
                {
                    StartFlyCamera();
                }
            }
            else
            {
                StartFlyCamera();
            }
        }
        else if (mGameManagerState == GameManagerState.FlyCameraInit)
        {
            InitFlyCamera();
        }
        else if (mGameManagerState == GameManagerState.FlyCameraFlying)
        {
            // Start flying thru the levels. When the fly by done start game instances.
            bool setup = false;
            if (mFlyCamSpline != null && mFlyCamSpline.mEndReached)
            {
                setup = true;
            }
            else if (Input.GetButtonUp("WiiMappedA_TestOnly"))
            {
                setup = true;
            }
            if (setup)
            {
                SetupGame();
            }
        }
        else if (mGameManagerState == GameManagerState.PressA)
        {
            if (Application.isEditor)
            {
                bool isReadyToInit = false;
                if (!_IsSinglePlayer)
                {
                    if (IsPlayerInitialized(0) && IsPlayerInitialized(1))
                    {
                        isReadyToInit = true;
                        MakePlayerVisible(0, true);
                        MakePlayerVisible(1, true);
                    }
                }
                else
                {
                    isReadyToInit = true;
                }

                if (isReadyToInit)
                {
					mGameManagerState = GameManagerState.GameInstanceInitsCalled;
                    mGameInstance[0].StartCountdown();
                    if (!_IsSinglePlayer)
                    {
                        mGameInstance[1].StartCountdown();
                    }
                }                
            }
            else
            {
                bool isCheckPlayer = false;
                if (!_IsSinglePlayer)
                {
                    if (IsPlayerInitialized(0) && IsPlayerInitialized(1))
                    {
                        MakePlayerVisible(0, true);
                        MakePlayerVisible(1, true);

                        isCheckPlayer = true;
                    }
                }
                else
                {
                    isCheckPlayer = true;
                }

                if (isCheckPlayer)
                {
                    int playerLength = (!_IsSinglePlayer) ? 2 : 1;

                    for (int i = 0; i < playerLength; ++i)
                    {
                        if (WiiInput.GetControllerState((uint)i).GetButtonUp(WiiButton.A)
                            && mGameInstance[i].mUi.IsAcknowledgePending())
                        {
                            mGameInstance[i].mUi.AcknowledgeAPress(i, false);
                            ++mNumPlayersAcknowledged;
                        }
                    }
                    if (mNumPlayersAcknowledged == playerLength)
                    {
                        mGameManagerState = GameManagerState.GameInstanceInitsCalled;
                        mGameInstance[0].StartCountdown();
                        if (!_IsSinglePlayer)
                        {
                            mGameInstance[1].StartCountdown();
                        }
                        mNumPlayersAcknowledged = 0;
                    }
                }
            }
        }
        else if (mGameManagerState == GameManagerState.ControllerCheck)
        {
            bool bpConditionCheckPassed = true;
            if (mGamePlayMode == GamePlayMode.ROUTINE)
            {
                if (IsPlayerInitialized(0))
                {
                    bpConditionCheckPassed = true;
                }
                else
                {
                    bpConditionCheckPassed = false;
                }
            }

            if (CheckController())
            {
                if (bpConditionCheckPassed)
                {
                    mUiControlsSelection.enabled = false;
                    if (mBalanceBoardPlayerNum >= 0)
                    {
                        StartBalanceBoardSetup();
                        mGameManagerState = GameManagerState.BalanceBoardSetup;
                    }
                    else
                    {
                        mGameManagerState = GameManagerState.HelpInit;
                    }
                }
            }
        }
        else if (mGameManagerState == GameManagerState.BalanceBoardSetup)
        {
            InputStyle aInputStyle = mInputStylesSelected[mCurrentControllerNum];
            InputStyle bInputStyle = (InputStyle)mGameInstance[0].mInputStylesSupported;
            if (aInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD && bInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD && pBalanceBoardInitAborted && Input.GetButtonUp("WiiMappedA_TestOnly") && mGamePlayMode == GamePlayMode.ROUTINE)
            {
                SetMessage(false, "");
                InitGame();
            }
        }
        else if (mGameManagerState == GameManagerState.GameInstanceSetupComplete)
        {
            if (PlayerManager.pInstance != null)
            {
                PlayerData profile = null;
                for (int i = 0; i < MAX_NUM_PLAYERS; ++i)
                {
                    profile = PlayerManager.pInstance.pPlayers[i];
                    if (mGameInstance[i] != null)
                    {
                        profile.mControllerIndex = mGameInstance[i].mControllerNum;
                    }
                }
            }

            mGameInstance[0].Init();
            if (mGameInstanceCM[0])
            {
                mGameInstanceCM[0].Init(mGameInstance[0].mControllerNum);
            }
            if (mGameMode == GameMode.MultiplayerSplitScreen)
            {
                mGameInstance[1].Init();
                if (mGameInstanceCM[1])
                {
                    mGameInstanceCM[1].Init(mGameInstance[1].mControllerNum);
                }
            }
            else if (mGameMode == GameMode.MultiplayerSingleScreen)
            {
                if (mGameInstanceCM[1])
                {
                    mGameInstanceCM[1].Init(mGameInstance[0].mController2Num);
                }
            }
			mGameManagerState = GameManagerState.PressA;

            if (ProfileSnap.mInstance != null)
            {
                TogglePlayerIcons(true);
            }
        }

        if (Application.isEditor)
        {
            foreach (GameInstance gameInstance in mGameInstance)
            {
                if (gameInstance != null)
                {
                    if (UiDrillHighScore.pInstance != null)
                    {
                        if (UiDrillHighScore.pInstance.enabled == false)
                        {
                            gameInstance.OnProcessDeviceInput();
                        }
                    }
                    else
                    {
                        gameInstance.OnProcessDeviceInput();
                    }
                }
            }
        }
    }

    /**
     * Is the player initializd.
     * @param iIndex The player to check.
     * @return True if initialized. False otherwise.
     */ 
    private bool IsPlayerInitialized(int iIndex)
    {
        if (PlayerManager.pInstance == null)
        {
            return true;
        }
        PlayerData profile = PlayerManager.pInstance.pPlayers[iIndex];
        if (profile.pProfileData.pAvatarParts.pIsInitialized)
        {
            return true;
        }
        return false;
    }

    /**
     * Reset the Dpad so that the cursor manager can detect that a key has been pressed.
     */
    public void ResetDPad()
    {
        if (mWiiCursorManager != null)
        {
            mWiiCursorManager.ResetInfo();
        }
    }

    /**
     * Make avatar visible or invisible when initialized.
     * @param iIndex Which avatar to target.
     * @param iVisibility True to make it visible, false to make it invisible.
     */
    private void MakePlayerVisible(int iIndex, bool iVisibility)
    {
        if (PlayerManager.pInstance == null)
        {
            return;
        }

        AvAvatar avatar = PlayerManager.pInstance.pPlayers[iIndex].mAvatar;
        Component[] components = null;
        if (avatar == null)
        {
            return;
        }

        // Hide or show the first person avatar.
        if (!iVisibility)
        {
            components = avatar.gameObject.GetComponentsInChildren(typeof(Renderer));
            foreach (Component c in components)
            {
                Renderer render = (Renderer)c;
                if (render.enabled)
                {
                    mSkinRendererList.Add(render.name);
                    render.enabled = false;
                }
            }
        }
        else
        {
            components = avatar.gameObject.GetComponentsInChildren(typeof(Renderer));
            foreach (Component c in components)
            {
                Renderer render = (Renderer)c;
                if (mSkinRendererList.Contains(render.name) == true)
                {
                    render.enabled = true;
                }
            }
        }

        // Show the third person avatar clones.
        if (iVisibility)
        {
            Component[] avatarComponents = mGameInstance[iIndex].gameObject.GetComponentsInChildren(typeof(AvAvatar));
            AvAvatar avatarClone = null;
            foreach (Component c in avatarComponents)
            {
                avatarClone = (AvAvatar)c;
                if (avatarClone.pObject != avatar.pObject)
                {
                    components = avatarClone.pObject.GetComponentsInChildren(typeof(Renderer));
                    Renderer render = null;
                    foreach (Component cc in components)
                    {
                        render = (Renderer)cc;
                        if (mSkinRendererList.Contains(render.name) == true)
                        {
                            render.enabled = true;
                        }
                    }
                }
            }
        }

        if (iIndex == 1)
        {
            if (iVisibility)
            {
                mSkinRendererList.Clear();
            }
        }
    }

    /**
     * Play the winner and loser sound.
     */
    private void PlayWinnerLoserSound()
    {
        if (mGameMode == GameMode.SinglePlayer)
        {
            return;
        }
		
		if(_WinnerAudio != null && _LoserAudio != null )
		{
			if (mGameInstance[0].pScore > mGameInstance[1].pScore)
			{
				WiiManager.PlayWiiMote(_WinnerAudio, (int)mGameInstance[0].mControllerNum);
				WiiManager.PlayWiiMote(_LoserAudio, (int)mGameInstance[1].mControllerNum);
			}
			else
			{
				WiiManager.PlayWiiMote(_WinnerAudio, (int)mGameInstance[1].mControllerNum);
				WiiManager.PlayWiiMote(_LoserAudio, (int)mGameInstance[0].mControllerNum);
			}
		}
    }

    /** Stop the background music. */    
    public void StopBgMusic()
    {
        if (mUiBgMusic != null)
        {
            mUiBgMusic.Stop();
        }
    }
    
    /** Toggle the background music. */
    public void PlayOrStopBgMusic(bool isPlay)
    {
        if (isPlay)
        {
            PlayBgMusic(_MusPreGame);
        }
        else
        {            
            StopBgMusic();
        }
    }
    
    /**
     * Play the specfied background music.
     * @param aClip The audio clip for the background music.
     */
    private void PlayBgMusic(AudioClip aClip)
    {
        if (aClip != null)
        {
            mUiBgMusic = SnChannel.Play(aClip, "Pool1", true);
            if (mUiBgMusic != null)
            {
                mUiBgMusic.pLoop = true;
            }
        }
    }
    
    /**
     * Save the score of the player.
     * @playerIsGuest Is the player a guest player.
     */
    public void SaveScore(bool playerIsGuest)
    {
        ++mSaveUpdate;
        if (mGameMode == GameMode.SinglePlayer || mGameMode == GameMode.MultiplayerSingleScreen)
        {
            PlayWinnerLoserSound();
            if (!playerIsGuest)
            {
                ProductData.pInstance.Save();
                WiiManager.ForcedSaveRecord();    // Force saving of game data.
            }
            mSaveUpdate = 0;
            mWiiCursorManager.enabled = true;

            UiDrillHighScore.pInstance.ShowDrillScore();

            PlayBgMusic(_GameMenuMusic);
        }
        else if (mGameMode == GameMode.MultiplayerSplitScreen && mInstance.mSaveUpdate == 2)
        {
            PlayWinnerLoserSound();
            ProductData.pInstance.Save();
            WiiManager.ForcedSaveRecord();    // Force saving of game data.
            mSaveUpdate = 0;
            mWiiCursorManager.enabled = true;

            UiDrillHighScore.pInstance.ShowDrillScore();
            PlayBgMusic(_GameMenuMusic);
        }
    }
    
    /**
     * Set the error message of the controls selection UI.
     * @inShow Show or hide the error message.
     * @inMsg The error message.
     */
    public void SetErrorMsg(bool inShow, string inMsg)
    {
        mUiControlsSelection.ShowErrorDlg(inShow, inMsg);
    }

    /**
     * Setup a message to display in the controls selection UI.
     * @inShow Show or hide the message.
     * @inMsg The message to display.
     */
    private void SetMessage(bool inShow, string inMsg)
    {
        if (mUiControlsSelection == null)
        {
            return;
        }
        mUiControlsSelection.ShowMessage(inShow, inMsg);
    }

    /**
     * Start balance board initalization and calibration.
     */
    private void StartBalanceBoardSetup()
    {
        mWiiBalanceBoardManager.Init(mBalanceBoardPlayerNum);
    }

    /**
     * Display a message for a few seconds before continuing.
     */
    IEnumerator OtherSchemeTimeOut()
    {
        yield return new WaitForSeconds(3);
        UiPauseMenu.DisableMsgBox();
        mWiiCursorManager.enabled = true;
        mGameManagerState = GameManagerState.ControllerCheck;
    }

    /**
     * Get the input style name.
     * @param otherScheme The input style selected and supported.
     * @return A name of the controller.
     */
    private string GetCorrectName(InputStyle otherScheme)
    {
        if (otherScheme == InputStyle.REMOTE)
        {
            return "Using Wii Remote controls";
        }
        
        return "Using Wii Remote and Nunchuk controls";
    }

    /**
     * Choose the correct controller input style for the specified hasSkippedBB flag.
     * @param hasSkippedBB Has the player skipped the balance board controller.
     */
    private void ChooseCorrectScheme(bool hasSkippedBB) 
    {
        InputStyle inputStyleSupported = InputStyle.NUNCHUK;
        InputStyle inputStyleUserRequest = InputStyle.NUNCHUK;
        if (PlayerManager.pInstance != null)
        {
            inputStyleSupported = (InputStyle)mGameInstance[0].mInputStylesSupported;
            inputStyleUserRequest = PlayerManager.pInstance.pPlayers[0].pInputStyle;
        }
        if (_IsSinglePlayer && PlayerManager.pInstance != null)
        {
            // Choose first supported input by user request.
            if (inputStyleUserRequest == InputStyle.NONE)
            {
                if (((int)inputStyleSupported & (int)InputStyle.REMOTE) != 0)
                {
                    inputStyleUserRequest = InputStyle.REMOTE;
                }
                else if (((int)inputStyleSupported & (int)InputStyle.NUNCHUK) != 0)
                {
                    inputStyleUserRequest = InputStyle.NUNCHUK;
                }
                else if (((int)inputStyleSupported & (int)InputStyle.REMOTE_WITH_BALANCE_BOARD) != 0)
                {
                    inputStyleUserRequest = InputStyle.REMOTE_WITH_BALANCE_BOARD;
                }
                else
                {
                    inputStyleUserRequest = InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
                }
            }
            
            if(inputStyleUserRequest == InputStyle.NUNCHUK) 
            {
                if(((int)inputStyleSupported & (int)InputStyle.NUNCHUK) == 0) 
                {
                    inputStyleUserRequest = InputStyle.REMOTE;
                }
            }
            else if(inputStyleUserRequest == InputStyle.NUNCHUK_WITH_BALANCE_BOARD) 
            {
                if(((int)inputStyleSupported & (int)InputStyle.NUNCHUK_WITH_BALANCE_BOARD) == 0) 
                {
                    inputStyleUserRequest = InputStyle.REMOTE_WITH_BALANCE_BOARD;
                }
            }
            if (((int)inputStyleSupported & (int)inputStyleUserRequest) != 0)
            {
                if (!hasSkippedBB)
                {
                    // Show user all options to choose from.
                    // The input style selected will normally be set to input style supported anyway.
                    OnControlsSelected(inputStyleUserRequest);
                }
                else
                {
                    InputStyle otherScheme = (InputStyle)(((int)inputStyleSupported) & ~((int)inputStyleUserRequest));

                    if (((int)otherScheme & (int)inputStyleSupported) != 0)
                    {
                        mUiControlsSelection.enabled = false;
                        OnControlsSelected(otherScheme);
                        UiPauseMenu.ShowGenericMsgBox(GetCorrectName(otherScheme));
                        mGameManagerState = GameManagerState.OtherScheme;
                        StartCoroutine(OtherSchemeTimeOut());
                    }
                    else
                    {
                        OnControlsSelected(inputStyleUserRequest);
                    }
                }
            }
            else // nunchuk not connected.
            {
                OnControlsSelected(inputStyleSupported);
            }
        }
        else
        {
            // Set controller default to player 1 and player 2.
            if (((int)inputStyleSupported & (int)InputStyle.NUNCHUK) == 0)
            {
                inputStyleUserRequest = InputStyle.REMOTE;
            }
            else
            {
                inputStyleUserRequest = InputStyle.NUNCHUK;
            }

            mCurrentControllerNum = 0;
            OnControlsSelected(inputStyleUserRequest);

            mCurrentControllerNum = 1;
            OnControlsSelected(inputStyleUserRequest);
        }
    }

    /**
     * Initialize the game to be played.
     */
    private void InitGame()
    {
        ChooseCorrectScheme(false);
        mGameManagerState = GameManagerState.ControllerCheck;
    }

    #region Controller check

    /**
     * Check the controllers that are connected and enabled.
     * @return True to indicate that all controllers players chose are connected and enabled exist.
     */
    private bool CheckController()
    {
        if (Application.isEditor)
        {
            return true;
        }

        // Get the number of game instance to check.
        int numToCheck = 1;
        if (!_IsSinglePlayer)
        {
            numToCheck = 2;
        }

        bool isInitializeGame = true;
        for (int i = 0; i < numToCheck; ++i)
        {
            bool inOurNunchukMode = ((int)(mInputStylesSelected[i]) & (int)InputStyle.NUNCHUK) != 0 || ((int)(mInputStylesSelected[i]) & (int)InputStyle.NUNCHUK_WITH_BALANCE_BOARD) != 0;
            WiiDevType outWiiDevType = WiiDevType.UNKNOWN;
            WiiInput.Probe((uint)i, out outWiiDevType);

            if (inOurNunchukMode)
            {
                if (outWiiDevType != WiiDevType.NUNCHUK && outWiiDevType != WiiDevType.UNKNOWN)
                {
                    if (!mUiControlsSelection.enabled)
                    {
                        mUiControlsSelection.enabled = true;
                    }
                    isInitializeGame = false;
                    SetErrorMsg((outWiiDevType == WiiDevType.NONE) ? false : true, "Nunchuk for player " + (i + 1));
                }
            }
        }

        return isInitializeGame;
    }
    #endregion

    /**
     * Remove support for the specified controller.
     * @param inSupportedStyle A supported input controller style.
     * @param inStyle An input style to remove from the supported list.
     */
    public static void RemoveInputSupport(ref int inSupportedStyle, InputStyle inStyle)
    {
        inSupportedStyle &= ~((int)inStyle);
    }

    /**
     * Display a player profile texture.
     */
    public IEnumerator DisplayProfileTextureForItem()
    {
        mDrawPlayerIcons = false;

        ProfileSnap.mInstance.mProfileTextures.Clear();

        ProfileSnap.ProfileSnapEnable(true);
        
        // Show each player's icon.
        int numOfIcon = (!_IsSinglePlayer) ? 2 : 1;

        for (int i = 0; i < numOfIcon; ++i)
        {
            UiGameInstance ui = mGameInstance[i].mUi;

            // Find the score board's root item.
            UiItem item = ui.FindItem("ScoreBoard");
            // Find the avatar head icon's root item.
            item = item.FindChildItemAt(2);

            if ((i == 1))   // Position the second avatar next to the first.
            {
                if (mAspectRatio == AspectRatio.STANDARD)
                {
                    if (mGameInstance[i]._MultiplayerMode == GameInstance.MultiplayerMode.SplitScreenVertical)
                    {
                        item.mItemInfo._Pos.x = -95;
                    }
                }
                else
                {
                    if (mGameInstance[i]._MultiplayerModeWide == GameInstance.MultiplayerMode.SplitScreenVertical)
                    {
                        item.mItemInfo._Pos.x = -145;
                    }
                }
            }

            /*
			 * When taking player avatar snap shot use profile id
			 * for generating a unique name to avoid being replaced
			 * by another local player.
			 */
            PlayerData profile = PlayerManager.pInstance.pPlayers[i];
            int currProfileId = profile.mProfileID;
            if (profile.mIsGuest)
            {
                ProfileSnap.mInstance.TakeSnap(5, item, false, true);
            }
            else
            {
                ProfileSnap.mInstance.TakeSnap(currProfileId - 1, item, false);   // Zero based.
            }

            while (ProfileSnap.pCurrentAvatar != null && ProfileSnap.pCurrentAvatar.pIsInitialized == false)
            {
                // Not ready.
                yield return 0;
            }

            // Allow texture to update.
            yield return new WaitForEndOfFrame();
        }

        // Allow textures to be draw before disabling the profile snap.
        yield return new WaitForEndOfFrame();

        mDrawPlayerIcons = true;

        ProfileSnap.ProfileSnapEnable(false);
    }
    
    /**
     * Display or hide player's icons.
     * @param enable Enable displaying the player icons.
     */
    public void TogglePlayerIcons(bool enable)
    {
        if (!enable)
        {
            mDrawPlayerIcons = false;
        }
        else if (ProfileSnap.mInstance != null)
        {
            StartCoroutine(DisplayProfileTextureForItem());
        }
    }
    
    /**
     * If game instance needs to exit, do some clean up first.
     */
    public static void OnGameQuit()
    {        
        if(mInstance != null)
        {
            if (mInstance._IsSinglePlayer)
            {
                mInstance.EnableDrillCamera(false, 0);
            
                if(mInstance.pGameInstances[0] != null && mInstance.pGameInstances[0].mUi != null) 
                {
                    mInstance.pGameInstances[0].mUi.enabled = false;
                }
            }
            else
            {
                mInstance.EnableDrillCamera(false, 0);
                mInstance.EnableDrillCamera(false, 1);
                
                for(int i = 0; i < MAX_NUM_PLAYERS; ++i) 
                {
                    if(mInstance.pGameInstances[i] != null && mInstance.pGameInstances[i].mUi != null)
                    {
                        mInstance.pGameInstances[i].mUi.enabled = false;
                    }
                }
            }       
         
            mInstance.pDrawPlayerIcons = false;
            ProfileSnap.mInstance.mProfileTextures.Clear();
        }
        if (mUiBgMusic != null)
        {
            mUiBgMusic.Stop();
        }
    }
    
    /** Draw player's icon. */
    public void OnGUI()
    {
        if (ProfileSnap.mInstance == null || mDrawPlayerIcons == false)
        {
            return;
        }
    
        for (int i = 0; i < ProfileSnap.mInstance.mProfileTextures.Count; ++i)
        {
            Rect rect = ProfileSnap.mInstance.mProfileTextures[i].mItem.GetRenderRectOnScreen();
            GUI.DrawTexture(rect, ProfileSnap.mInstance.mProfileTextures[i].mTexture);
        }
    }
    
    public enum GameManagerState
    {
        Starting,
        IntroTutorial,
        StartControlsSelection,
        ControlsSelection,
        GameInstanceSetup,
        ControllerCheck,
        OtherScheme,
        GameInstanceSetupComplete,
        BalanceBoardSetup,
        HelpInit,
        HelpRunning,
        PressA,
        AvatarInitReady,
        FlyCameraInit,
        FlyCameraFlying,
        GameInstanceInitsCalled,
        GameInstanceCountdown,
        GameInstanceRunning,
        GameInstanceResults
    }

    public enum GameMode
    {
        SinglePlayer,
        MultiplayerSingleScreen,
        MultiplayerSplitScreen
    }

    public enum AspectRatio
    {
        STANDARD,   // 4:3
        WIDE        // Wider than 4:3
    }

    public enum Difficulty
    {
        EASY,
        MEDIUM,
        HARD,
        NONE
    }

    #region Members
    public static GameManagerState mGameManagerState = GameManagerState.Starting;
    public static Difficulty mDifficulty = Difficulty.EASY;
    #endregion
    #endregion
}
