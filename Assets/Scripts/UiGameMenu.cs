/*
 * Runs the front-end menu by switching between screen components. Start caches one UiInterface per
 * screen and picks the first screen from the last loaded level, the game play mode and two
 * persisted quit flags. Each switch hides the current screen and starts SetMenuState. That
 * coroutine waits for the slide, disables every cached screen, then enables and shows only the one
 * mapped to the requested MenuState. Other menus reach this object through the static pInstance,
 * which Start sets. While a slide-out runs, both GoToMenuState overloads ignore new requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RENTELIO.Social;

/**
 * @brief UI game menu. Also part of CUiInterface.
 */
public class UiGameMenu : UiInterface
{
    /// <summary>
    /// Read in Start: it returns a quick-play player to the drills list, or a routine player to the
    /// routines list. It takes priority over mQuitToMainMenu, and Start clears both flags when it
    /// is used.
    /// </summary>
    private static PersistBool mQuitFromGameOrPause = new PersistBool("Gm_mQuitFromGameOrPause", false);
    /// <summary>
    /// Read in Start to open the main menu instead of the mode's usual screen. It only takes effect
    /// when mQuitFromGameOrPause is not set, and it is cleared once used.
    /// </summary>
    public static PersistBool mQuitToMainMenu = new PersistBool("Gm_mQuitToMainMenu", false);
    public GameObject _MainMenu;
    public GameObject _DrillsMenu;
    public GameObject _ProfilesMenu;
    public GameObject _HighScores;
    public GameObject _Achievements;
    public GameObject _CreditsMenu;
    public GameObject _PlayersMenu;
    public GameObject _RoutinesMenu;
    public GameObject _RoutineDifficulty;
    public GameObject _Ambience;
    /// <summary>
    /// ShowBackgroundMenu activates each of these whose lower-cased name contains the current
    /// screen name and deactivates all the others.
    /// </summary>
    public GameObject[] _GameMenuBackgroundObjs;
    public WiiCursorManager _CursorManager;

    /** @brief Returns current instance of CUiGameMenu */
    public static UiGameMenu pInstance
    {
        get 
        {
            // mInstance is assigned in Start, so a call made before this menu has started trips
            // the assertion and returns null.
            UtDebug.Assert(mInstance != null, " UiGameMenu Instance is not set!!");
            return mInstance;
        }
    }

    public static bool pQuitToMainMenu
    {
        // The getter relies on PersistBool converting to bool; the setter writes through pValue.
        get { return mQuitToMainMenu; }
        set { mQuitToMainMenu.pValue = value; }
    }

    public static bool pQuitFromGameOrPause
    {
        get { return mQuitFromGameOrPause; }
        set { mQuitFromGameOrPause.pValue = value; }
    }

    public WiiCursorManager pCursorManager
    {
        get { return _CursorManager; }
    }

    /// <summary>
    /// Filled in Start by GetComponent. GetUiInterfaceFromState maps MenuState values to these
    /// fields, and SetMenuState disables all of them on every transition.
    /// </summary>
    private UiMainMenu mUiMainMenu;
    private UiDrillMode mUiDrills;
    private UiProfiles mUiProfiles;
    private UiHighScores mUiHighScores;
    private UiAchievements mUiAchievements;
    private UiPlayerMenu mUiPlayerMenu;
    private UiDrillSubMenu mUiDrillSubMenu;
    private UiLocationMenu mUiLocationMenu;
    private UiSelection mUiSelection;
    private UiRoutines mUiRoutines;
    
    /** @brief Public API added to be accessed from UiItem for Return */
    public UiPlayerMenu pPlayersMenu
    {
        get { return mUiPlayerMenu; }
    }

    /** @brief Public API added to be accessed from UiItem for Return */
    public UiDrillSubMenu pDrillSubMenu
    {
        get { return mUiDrillSubMenu; }
    }

    private UiOptions mUiOptions;
    private UiControlsMenu mUiRoutineDifficulty;

    /// <summary>
    /// Set at the end of every SetMenuState, even when the requested state has no screen.
    /// mLastMenuState and mCurrentMenuState change only when a screen exists.
    /// </summary>
    private MenuState mMenuState;
    private bool mIsHighScores = false;
    private bool mIsSlideLeftToMiddle = false;
    private static UiGameMenu mInstance = null;
    /// <summary>
    /// True from the moment the old screen is told to hide until the new screen's slide delay has
    /// passed. Requests arriving in that window are dropped, not queued.
    /// </summary>
    private bool mIsUiSlidingOut = false;
    /// <summary>
    /// Cleared by Initialize. Update turns this component off while it is set, once the manager has
    /// loaded and is out of its settings state.
    /// </summary>
    private bool mWaitingState = false;
    private MenuState mLastMenuState;
    private MenuState mCurrentMenuState;

    /** @brief Access to the high score UI. */
    public UiInterface pHighScore
    {
        get
        {
            // The assertion checks the prefab field, but the value returned is the component
            // cached in Start.
            UtDebug.Assert(pInstance._HighScores != null, " Hight score Prefab not found/setup!");
            return mUiHighScores;
        }
    }

    /** @brief What high level of state the UI is in, menu, profiles, play. The
     *  play selcted will override the drills, routine, fitness and coaching
     *  menu systems. */
    public MenuState pMenuState
    {
        get { return mMenuState; }
    }

    /** @brief Is the current UiState the high scores? */
    public bool pIsHighScores
    {
        get { return mIsHighScores; }
    }

    /** @brief Playing music or voice track
     *  @param isPlay 
     */
    public void PlayOrStopBgMusic(bool isPlay)
    {
        // Without an ambience object this does nothing. Otherwise it plays or pauses the SnChannel
        // found on that object, which is assumed to be present.
        if (_Ambience == null) return;
        if (isPlay)
        {
            Debug.LogError("Play");
            SnChannel lSnChannel = _Ambience.GetComponent(typeof(SnChannel)) as SnChannel;
            lSnChannel.Play();
        }
        else
        {
            Debug.LogError("Pause");
            SnChannel lSnChannel = _Ambience.GetComponent(typeof(SnChannel)) as SnChannel;
            lSnChannel.Pause();
        }
    }

    /** @brief Monobehavior start function. */
    public override void Start()
    {
        // Stop intro movie, if it is playing.
        WiiMoviePlayer.Stop();

        // Resume the game time if it has been paused
        if (Time.timeScale == 0) 
        {
            // SetMenuState waits with WaitForSeconds, which uses scaled time. If the scale stayed
            // at zero, that wait would never end and no screen would appear.
            Time.timeScale = 1;
        }

        base.Start();

        WiiInputControl.AddExclusiveLevel("AvatarCreator");
        WiiInputControl.AddExclusiveLevel("GameMenu");

        // Assigned before any GoToMenuState call below, because SetMenuState reaches this object
        // through pInstance.
        mInstance = this;
        WiiManager.pInsideDrill = false;
        // Every screen field must be assigned, or these lookups throw. _PlayersMenu carries three
        // of the components (players, locations, selection) and _DrillsMenu two; UiOptions lives
        // on _CreditsMenu.
        mUiMainMenu = _MainMenu.GetComponent(typeof(UiMainMenu)) as UiMainMenu;
        mUiDrills = _DrillsMenu.GetComponent(typeof(UiDrillMode)) as UiDrillMode;
        mUiProfiles = _ProfilesMenu.GetComponent(typeof(UiProfiles)) as UiProfiles;
        mUiHighScores = _HighScores.GetComponent(typeof(UiHighScores)) as UiHighScores;
        mUiAchievements = _Achievements.GetComponent(typeof(UiAchievements)) as UiAchievements;
        mUiOptions = _CreditsMenu.GetComponent(typeof(UiOptions)) as UiOptions;
        
        mUiPlayerMenu = _PlayersMenu.GetComponent(typeof(UiPlayerMenu)) as UiPlayerMenu;
        mUiLocationMenu = _PlayersMenu.GetComponent(typeof(UiLocationMenu)) as UiLocationMenu;
        mUiDrillSubMenu = _DrillsMenu.GetComponent(typeof(UiDrillSubMenu)) as UiDrillSubMenu;
        mUiSelection = _PlayersMenu.GetComponent(typeof(UiSelection)) as UiSelection;
        mUiRoutines = _RoutinesMenu.GetComponent(typeof(UiRoutines)) as UiRoutines;
        mUiRoutineDifficulty = _RoutineDifficulty.GetComponent(typeof(UiControlsMenu)) as UiControlsMenu;

        // After avatar creation, a pending players-menu selection resumes slot selection. Any
        // other selection resets the slots and opens the profiles screen.
        if (RsResourceManager.pLastLevel == "AvatarCreator")
        {
            if (UiProfiles.mCurrentSelection == MenuState.PLAYERSMENU)
            {
                UiProfiles.ProcessSlotSelection(false);
            }
            else
            {
                UiProfiles.ResetProfileSlotSelection();
                GoToMenuState(MenuState.PROFILES);
            }
        }
        else if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
        {
            // The quit-from-game flag wins over quit-to-main. It clears both flags and goes to
            // DRILLS. Quit-to-main goes to MAINMENU, and with neither flag set the screen is
            // LOCATIONS.
            if (pQuitFromGameOrPause)
            {
                pQuitToMainMenu = false;
                pQuitFromGameOrPause = false;
                GoToMenuState(MenuState.DRILLS);
            }
            else if (mQuitToMainMenu)
            {
                GoToMenuState(MenuState.MAINMENU);
                pQuitToMainMenu = false;
            }
            else
            {
                GoToMenuState(MenuState.LOCATIONS);
            }
        }
        else if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
        {
            // The current routine is cleared before any branch runs. Both the quit-from-game case
            // and the default case land on ROUTINES.
            RoutineData.pInstance.pCurrentRoutine = null;
            if (pQuitFromGameOrPause)
            {
                pQuitToMainMenu = false;
                pQuitFromGameOrPause = false;
                GoToMenuState(MenuState.ROUTINES);
            }
            else if (mQuitToMainMenu)
            {
                GoToMenuState(MenuState.MAINMENU);
                mQuitToMainMenu.pValue = false;
            }
            else
            {
                GoToMenuState(MenuState.ROUTINES);
            }
        }
        else if (RsResourceManager.pLastLevel == "" || RsResourceManager.pLastLevel == "Startup")
        {
            // Reached only when the mode is neither quick play nor routine. For any other last
            // level no state is requested, so no screen is shown.
            GoToMenuState("MainMenu");
        }
    }

    /** @brief This will reset the framework variables so when a game is quit
     *  and re-loaded the UI doesn't lose focus and other things. */
    public override void Initialize()
    {
        base.Initialize();

        //Cleanup
        RsResourceManager.DestroyLoadScreen();

		// Clickables stay globally inactive while this menu is enabled; OnDisable turns them back
		// on.
		ObClickable.pGlobalActive = false;
        mWaitingState = false;
    }

    /** @brief Monobehavior Update function. */
    public override void Update()
    {
        base.Update();

        if (mWaitingState == true)
        {
            if (WiiManager.pIsLoaded && WiiManager.pWiiState != WiiState.SETTINGS)
            {
                base.enabled = false;
                mWaitingState = false;
            }
        }
    }

    /** @brief Monobehavior OnDisable function. */
    public void OnDisable()
    {
        ObClickable.pGlobalActive = true;
    }

    /** @brief reimplemented CUiInterface.Process given item. */
    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);
    }

    /** @brief Menu name is lower case, may append more stuff if needed,
     *  currently only doing this for the background. */
    public void ShowBackgroundMenu( string menuName)
    {
        // These screens have no background of their own and borrow one. For example, "options" is
        // rewritten to "credits". "drillsubmenu" returns without changes, so whatever background
        // the caller set stays visible.
        if (menuName == "selection")
        {
            menuName = "playersmenu";
        }
        else if (menuName == "routinedifficulty")
        {
            menuName = "profiles";
        }
        else if (menuName == "options")
        {
            menuName = "credits";
        }
        else if (menuName == "drillsubmenu")
        {
            return;
        }

        foreach (GameObject lObj in _GameMenuBackgroundObjs)
        {
            string lObjName = lObj.name.ToLower();
            // This is a substring match, so one screen name can activate several objects, for
            // example "drills" with any object whose name contains "Drills". The active check
            // avoids a recursive toggle on objects already in the right state.
            if (lObjName.Contains(menuName))
            {
                if (lObj.active == false)
                {
                    lObj.SetActiveRecursively(true);
                }
            }
            else
            {
                if (lObj.active == true)
                {
                    lObj.SetActiveRecursively(false);
                }
            }
        }
    }

    #region Accessors

    public MenuState pLastMenuState
    {
        get { return mLastMenuState; }
    }
    public MenuState pCurrentMenuState
    {
        get { return mCurrentMenuState; }
    }

    #endregion

    #region Menu_State_Functions

    /// <summary>
    /// Ignored while a slide-out is in progress, like the enum overload.
    /// </summary>
    public void GoToMenuState(string newState)
    {
        if (mIsUiSlidingOut)
        {
            return;
        }

        // Names are compared case-insensitively, and any unmatched name falls back to MAINMENU.
        // Every name except HighScores clears mIsHighScores.
        MenuState lSelectedState = MenuState.MAINMENU;
        mIsHighScores = false;

        if ( string.Compare(newState, "MainMenu", true) == 0)
        {
            lSelectedState = MenuState.MAINMENU;
        }
        else if ( string.Compare(newState, "Profiles", true) == 0)
        {
            UiProfiles.ResetAll();
            UiProfiles.mCurrentSelection = MenuState.PROFILES;
            lSelectedState = MenuState.PROFILES;
        }
        else if ( string.Compare(newState, "Play", true) == 0)
        {
            UiProfiles.mCurrentSelection = MenuState.PLAYERSMENU;
            lSelectedState = MenuState.PLAYERSMENU;
        }
        else if ( string.Compare(newState, "HighScores", true) == 0)
        {
            mIsHighScores = true;
            UiProfiles.mCurrentSelection = MenuState.HIGHSCORES;
            lSelectedState = MenuState.HIGHSCORES;
        }
        else if ( string.Compare(newState, "Achievements", true) == 0)
        {
            UiProfiles.mCurrentSelection = MenuState.ACHIEVEMENTS;
            // Achievements has no state of its own. It opens the profiles screen with
            // UiProfiles.mCurrentSelection set to ACHIEVEMENTS.
            lSelectedState = MenuState.PROFILES;
        }
        else if (string.Compare(newState, "Options", true) == 0)
        {
            lSelectedState = MenuState.OPTIONS;
        }
        else if (string.Compare(newState, "Routines", true) == 0)
        {
            lSelectedState = MenuState.ROUTINES;
        }
        else if (string.Compare(newState, "RoutineDifficulty", true) == 0)
        { 
            lSelectedState = MenuState.ROUTINEDIFFICULTY; 
        }
        
        GoToMenuState(lSelectedState);
    }

    public void SetupSlide(UiInterface iUi)
    {
        // This 0.25 s is also how long SetMenuState waits before it treats the slide as finished.
        iUi._SlideDuration = .25f;
        // The direction alternates on each call. The first call gives an offset of (-1000, 0), the
        // next gives (0, -1000), then back to the left offset.
        mIsSlideLeftToMiddle = !mIsSlideLeftToMiddle;
        if (mIsSlideLeftToMiddle)
        {
            iUi._SlideOutPos = Vector2.right * -1000.0f;
        }
        else
        {
            iUi._SlideOutPos = Vector2.up * -1000.0f;
        }
    }

    public void GoToMenuState(MenuState newState)
    {
        if (mIsUiSlidingOut)
        {
            return;
        }

        UiInterface oldUi;
        // Only the outgoing screen is hidden here; it slides with the _SlideOutPos it was given
        // when it was shown.
        oldUi = GetUiInterfaceFromState(mCurrentMenuState);

        if (oldUi != null)
        {
            // Set only when there is a screen to hide; SetMenuState clears it after its wait.
            mIsUiSlidingOut = true;
            oldUi.Show(false);
        }
        StartCoroutine(SetMenuState(newState));
    }

    private IEnumerator SetMenuState(MenuState newState)
    {
        // A state with no mapped screen skips the slide, the wait and the show step.
        UiInterface iUi = GetUiInterfaceFromState(newState);

        if (iUi != null)
        {
            SetupSlide(iUi);

            // Wait a little for the slide to be done.
            yield return new WaitForSeconds(iUi._SlideDuration);

            mIsUiSlidingOut = false;
        }

        // Show Background for Drills, Profiles, Play, Credits.
        ShowBackgroundMenu(newState.ToString().ToLower());

        // Called before any screen is re-enabled below.
        UiInterface.MarkInputProcessed();

        // Every screen is disabled, including those that share a GameObject, so that only the
        // newly selected one stays enabled.
        mUiOptions.enabled = false;
        mUiMainMenu.enabled = false;
        mUiOptions.enabled = false;
        mUiDrills.enabled = false;
        mUiProfiles.enabled = false;
        mUiHighScores.enabled = false;
        mUiAchievements.enabled = false;
        mUiPlayerMenu.enabled = false;
        mUiLocationMenu.enabled = false;
        mUiDrillSubMenu.enabled = false;
        mUiSelection.enabled = false;
        mUiRoutines.enabled = false;
        mUiRoutineDifficulty.enabled = false;

        mMenuState = newState;

        if (iUi != null)
        {
            // The outgoing current state becomes the last state. pInstance is this same object
            // once Start has run.
            UiGameMenu.pInstance.mLastMenuState = mCurrentMenuState;
            UiGameMenu.pInstance.mCurrentMenuState = newState;

            // The new screen starts at its slide-out offset and is then shown from there.
            iUi.SetPosition( iUi._SlideOutPos.x, iUi._SlideOutPos.y);
            iUi.enabled = true;
            iUi.Show(true);
        }
        // Screens check UiClickTime.HasTimeElapsed before acting on buttons, so recording the time
        // here holds off input right after a transition.
        UiClickTime.RecordClickTime();
    }

    #endregion

    /// <summary>
    /// States with no case here, such as CREDITS, log a warning and return null. Callers then skip
    /// hiding or showing a screen.
    /// </summary>
    public UiInterface GetUiInterfaceFromState(MenuState state)
    {
        switch (state)
        {
            case MenuState.SELECTION:
                return mUiSelection;
            case MenuState.MAINMENU:
                return mUiMainMenu;
            case MenuState.HIGHSCORES:
                return mUiHighScores;
            case MenuState.DRILLS:
                return mUiDrills;
            case MenuState.PROFILES:
                return mUiProfiles;
            case MenuState.ACHIEVEMENTS:
                return mUiAchievements;
            case MenuState.OPTIONS:
                return mUiOptions;
            case MenuState.PLAYERSMENU:
                return mUiPlayerMenu;
            case MenuState.LOCATIONS:
                return mUiLocationMenu;
            case MenuState.DRILLSUBMENU:
                return mUiDrillSubMenu;
            case MenuState.ROUTINES:
                return mUiRoutines;
            case MenuState.ROUTINEDIFFICULTY:
                return mUiRoutineDifficulty;
            default:
                Debug.LogWarning("Invalid Menu State, returning NULL");
                break;
        }

        return null;
    }
}
