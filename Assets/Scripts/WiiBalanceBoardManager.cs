/*
 * Runs the balance board calibration check as a per-frame state machine in Update. Init picks one
 * of two modes and starts at CheckForSynch, and the flow then goes: wait for sync, ask the user to
 * step off, zero the board, ask the user to step on, average the readings, and judge them.
 * Coroutines started once the board is synced poll controller channel 3 for disconnects and low
 * battery, setting flags that Update turns into the DisconnectMsg or LowBattery states at the
 * start of every frame. A null calling interface means standalone mode, with on-screen A/B prompts
 * and results reported to GameManager; a non-null one means a menu launched the check, B cancels
 * at any point, and results go back to that UiOptions. InitializationDone ends every path: it
 * disables the component, stops the pollers and reports the outcome.
 */
using UnityEngine;
using System;
using System.Collections;

public class WiiBalanceBoardManager : MonoBehaviour
{
    /// <summary>
    /// Threshold for the smoothed total weight to count as someone standing on the board in
    /// RecordWeight and PostRecordWeight, and the minimum each of the four averaged sensor readings
    /// must reach in RecordingWeight.
    /// </summary>
    private const float MIN_WEIGHT          = 2f;
    /// <summary>
    /// A total weight above this in CheckValidWeight or StepOn means someone is still on the board,
    /// which sends the flow to the Warning state.
    /// </summary>
    private const float OFF_BOARD_WEIGHT    = 7f; // total estimated weight
    /// <summary>
    /// Used three ways, in seconds: the delay in WaitForTwoSeconds, how long StepOn must see an
    /// empty board before zeroing, and the length of the averaging window in PostRecordWeight.
    /// </summary>
    private const float ANALYZE_TIME_OUT    = 2.5f;
    /// <summary>
    /// Seconds RecordWeight waits for the smoothed weight to rise above MIN_WEIGHT before it counts
    /// a failed attempt.
    /// </summary>
    private const int   TIME_OUT_DURATION   = 10;
    /// <summary>
    /// CheckFailure compares with equality, so the third counted failure ends the check negatively;
    /// the counter is reset in CheckForSynch and InitializationDone.
    /// </summary>
    private const int   MAX_FAILURE_ATTEMPTS= 3;
    public  const float TGC_WEIGHT_RATIO    = 0.7f; // share of the weight on one side that counts as a step to that side
    //[texts]
    private const string ST_STEP_ON                 = "Please step on the Wii Balance Board with your feet placed evenly on the left and right sides.";
    private const string ST_LOW_BATTERY             = "Replace the batteries for the Wii Balance Board.";
    private const string ST_LOST_CONNECTION         = "Communications with the Wii Balance Board have been interrupted.";
    private const string ST_SYNCHRONIZE             = "Please Synchronize the Wii Balance Board.";
    private const string ST_STEP_OFF                = "Please step off the Wii Balance Board. \n\n Press the A button to continue.";
    private const string ST_IT_APPEARS              = "It appears you are standing on the Wii Balance Board.\n\nPlease step off and press the A button to continue.";
    private const string ST_NOT_OPERATING           = "The Wii Balance Board is not operating correctly";
    private const string ST_NOT_RECOGNIZE           = "Could not recognize correctly.\n\nStep off the Wii Balance Board and press the A button.";
    private const string ST_EXCESS_LOAD             = "A load has been applied that exceeds the allowable range.";
    private const string ST_OPERATING_FINE          = "The Wii Balance Board is operating correctly.";
    //[end]

    private enum ManagerState
    {
        /// <summary>
        /// The switch in Update has no case for Start, so nothing happens until Init moves the
        /// machine to CheckForSynch.
        /// </summary>
        Start = 0,
        
        /// <summary>
        /// Holding state while WaitForTwoSeconds runs after sync; the coroutine moves the machine
        /// on to Zero.
        /// </summary>
        BatteryCheck,
        LowBattery,
        LowBatteryCheckDone,

        CheckForSynch,
        Synching,
        
        Zero,
        CheckValidWeight,
        StepOn,
        
        /// <summary>
        /// Holding state while EndSetup shows a result; the coroutine later sets PositiveEnd or
        /// NegativeEnd, so Update does nothing here in the meantime.
        /// </summary>
        Analyze,
        
        AnalyzeWeight,
        RecordWeight,
        PostRecordWeight,
        RecordingWeight,
        RecordWeightError,
        Warning,
        
        DisconnectedState,
        /// <summary>
        /// Forced at the top of every Update while mIsDisconnected is set.
        /// </summary>
        DisconnectMsg,

        Ok,
        InitDone,
        PositiveEnd,
        NegativeEnd,
    }

    /// <summary>
    /// For smoothing reads.
    /// </summary>
    private const int   AVERAGE_VALUE_COUNT = 10;

    private GameManager                 mGameManager;
    private UiBalanceBoardCalibration   mUiBalanceBoardCalibration = null;    

    /// <summary>
    /// Read by the switch in Update, but also written by coroutines (WaitForTwoSeconds, EndSetup,
    /// CheckForLowBattery) and overridden by the disconnect and low-battery flags each frame.
    /// </summary>
    private ManagerState    mManagerState       = ManagerState.Start;
    /// <summary>
    /// Null selects standalone mode; non-null selects menu mode, where InitializationDone casts it
    /// to UiOptions.
    /// </summary>
    private UiInterface     mCallingInterface   = null;       

    [NonSerialized]
    public  double[]        mWeight                 = {0, 0, 0, 0};
    [NonSerialized]
    public  double          mTgcWeight              = 0;
    private double[]        mAverageValues          = new double[AVERAGE_VALUE_COUNT];

    /// <summary>
    /// Controller channel Update uses for button input; the polling coroutines read channel 3
    /// instead.
    /// </summary>
    private uint            mBalanceBoardPlayerNum  = 0;
    private int             mNumAttempts            = 0;
    /// <summary>
    /// Holds two kinds of value: an absolute Time.time deadline while DisconnectMsg is showing, and
    /// a running count of elapsed seconds in StepOn, RecordWeight and PostRecordWeight.
    /// </summary>
    private float           mTimeOut                = 0f;
    /// <summary>
    /// A running sum, not a mean, of total weight; it is divided by mFrameCount only when
    /// PostRecordWeight finishes.
    /// </summary>
    private double          mAverageWeight          = 0;

    private int             mFrameCount             = 0;
    
    /// <summary>
    /// Set by CheckForDisconnect; while true, Update forces DisconnectMsg every frame.
    /// </summary>
    private bool            mIsDisconnected         = false;
    /// <summary>
    /// Set and cleared by CheckForLowBattery; while true and not disconnected, Update forces
    /// LowBattery.
    /// </summary>
    private bool            mIsLowBattery           = false;   
    /// <summary>
    /// Set when someone seems to be on the board; in standalone mode it lets B abort from Warning.
    /// Warning is also reached from CheckFailure with this false, so B does not abort there.
    /// </summary>
    private bool            mAppears                = false;
    /// <summary>
    /// Carries the result of the IsDisconnected coroutine back to CheckForLowBattery, since a
    /// coroutine cannot return a value.
    /// </summary>
    private bool            mDisconnectOnLow        = false;

    /// <summary>
    /// Finds game manager.
    /// </summary>
    void Awake()
    {
        // GameManager must sit on the same GameObject; InitializationDone calls into it in
        // standalone mode.
        mGameManager = (GameManager)GetComponent(typeof(GameManager));
    }
    
    /// <summary>
    /// Gets the UI created.
    /// </summary>
    void Start()
    {
        // The first Init overload fetches this again if it is still null, but the second overload
        // uses it directly, so Start must have run before that one is called.
        mUiBalanceBoardCalibration = (UiBalanceBoardCalibration)GetComponent(typeof(UiBalanceBoardCalibration));
    }

    /// <summary>
    /// With isFromMenu true the call goes to the UiGameMenu singleton; otherwise it goes to the
    /// GameManager singleton, and only if that exists.
    /// </summary>
    private void PlayOrStopBgMusic( bool isPlay, bool isFromMenu )
    {
        if( isFromMenu )
        {
            // if called from ui game menu
            UiGameMenu.pInstance.PlayOrStopBgMusic( isPlay );
        }
        else if( GameManager.pInstance != null )
        {
            // if called from other Ui
            GameManager.pInstance.PlayOrStopBgMusic( isPlay );
        }
    }   
    
    /// <summary>
    /// Initializes the WBB manager, the UI and enables the component.
    /// </summary>
    public void Init( int balanceBoardPlayerNum, UiInterface callingInterface)
    {        
        // Menu-mode entry: music is stopped through UiGameMenu, and InitializationDone restarts it
        // through the same route because the calling interface is non-null.
        PlayOrStopBgMusic( false, true );
        
        if( mUiBalanceBoardCalibration == null ) mUiBalanceBoardCalibration = (UiBalanceBoardCalibration)GetComponent(typeof(UiBalanceBoardCalibration));
        mUiBalanceBoardCalibration.SetText("");
        mUiBalanceBoardCalibration.enabled = true;
        mUiBalanceBoardCalibration.ShowButton( false, false );
        
        mCallingInterface = callingInterface;        
        
        WiiInput.allowWiiBalanceBoard   = true; // to handle exclusions
        mBalanceBoardPlayerNum          = (uint)balanceBoardPlayerNum;
        
        mIsDisconnected = false;
        mIsLowBattery   = false;   
        
        // CheckForSynch resets the timers and attempt counter on the first Update; enabling the
        // component is what lets Update run, since InitializationDone turns it off.
        mManagerState   = ManagerState.CheckForSynch;
        enabled         = true;
    }

    /// <summary>
    /// Standalone entry: clearing the calling interface makes Update show A/B prompts and send the
    /// result to GameManager.
    /// </summary>
    public void Init( int balanceBoardPlayerNum )
    {
        PlayOrStopBgMusic( false, false );

        mUiBalanceBoardCalibration.ShowButton(false, false);

        mUiBalanceBoardCalibration.SetText("");
        mUiBalanceBoardCalibration.enabled = true; 
        mCallingInterface = null;

        WiiInput.allowWiiBalanceBoard   = true; // to handle exclusions
        mBalanceBoardPlayerNum = (uint)balanceBoardPlayerNum;

        mIsDisconnected = false;
        mIsLowBattery   = false;

        mManagerState   = ManagerState.CheckForSynch;
        enabled         = true;
    }

    /// <summary>
    /// Shows the analyzing text, waits ANALYZE_TIME_OUT (2.5 s) and then sets the target state. An
    /// empty toShow keeps the analyzing text; Synching passes an empty string because Zero sets its
    /// own text.
    /// </summary>
    private IEnumerator WaitForTwoSeconds( ManagerState toState, string toShow )
    {
        mUiBalanceBoardCalibration.SetText("Analyzing.....");
        yield return new WaitForSeconds( ANALYZE_TIME_OUT );
        if( toShow != "") mUiBalanceBoardCalibration.SetText( toShow );
        mManagerState = toState;
    }

    /// <summary>
    /// Shows the result text for 2 seconds before moving to PositiveEnd or NegativeEnd. In
    /// standalone mode the negative path calls ShowButton again with the second argument true,
    /// matching NegativeEnd, which accepts both A and B.
    /// </summary>
    private IEnumerator EndSetup( string toShow, bool isPositive )
    {
        mUiBalanceBoardCalibration.SetText( toShow );

        yield return new WaitForSeconds( 2f );        

        // allow ya to advance again if different interface
        if( mCallingInterface == null ) mUiBalanceBoardCalibration.ShowButton( true, false );
        
        if( isPositive ) mManagerState = ManagerState.PositiveEnd;
        else 
        {
            mManagerState = ManagerState.NegativeEnd;
            if( mCallingInterface == null ) mUiBalanceBoardCalibration.ShowButton( true, true );
        }
    }
    
    /// <summary>
    /// Check if the device is even plugged in
    /// </summary>
    private IEnumerator CheckForDisconnect()
    {
        // Runs once per frame for as long as the component is enabled. Synching starts it by name
        // so that the string form of StopCoroutine can stop it.
        while( enabled )
        {
            // The check skips the sync states and DisconnectMsg itself; otherwise the deadline
            // would be pushed one second ahead every frame and DisconnectMsg would never accept
            // input.
            WiiRemote lRemote = WiiInput.GetControllerState( 3 );
            
            // device reporting error - can't be an error condition during synching
            if (    lRemote.deviceType != WiiDevType.BALANCE && 
                    lRemote.error == WiiErrorStatus.UNKNOWN_DEVICE &&
                    mManagerState != ManagerState.Synching &&
                    mManagerState != ManagerState.CheckForSynch &&
                    mManagerState != ManagerState.DisconnectMsg)
            {
                if( mCallingInterface == null ) 
                {
                    mUiBalanceBoardCalibration.SetText(ST_LOST_CONNECTION);
                    mUiBalanceBoardCalibration.ShowButton( true, false );
                }
                else
                {
                    mUiBalanceBoardCalibration.SetText(ST_LOST_CONNECTION);                    
                }
                
                // One-second delay before DisconnectMsg responds to buttons. The low-battery flag
                // is cleared so the disconnect message takes over.
                mTimeOut = Time.time + 1f;
                mIsLowBattery = false;
                mIsDisconnected = true;
            }
            
            // Yielding 0 resumes the loop on the next frame.
            yield return 0;
        }            
    }
    
    /// <summary>
    /// Reads the controller state once, then tests that reading up to twice with a one-second wait
    /// after each test, stopping early once the flag is set, so it takes about two seconds when the
    /// board looks fine.
    /// </summary>
    private IEnumerator IsDisconnected()
    {
        mDisconnectOnLow = false;
        
        WiiRemote lRemote = WiiInput.GetControllerState( 3 );

        // device reporting error
        for ( int i = 0; i < 2 && !mDisconnectOnLow; i++ )
        {
            if( lRemote.deviceType != WiiDevType.BALANCE && lRemote.error == WiiErrorStatus.UNKNOWN_DEVICE ) mDisconnectOnLow = true;

            yield return new WaitForSeconds( 1f );
        }        
    }
    
    /// <summary>
    /// Polls the battery only while channel 3 reports a working balance board and no disconnect is
    /// flagged. It requests pad info, waits frame by frame until it is ready, then runs
    /// IsDisconnected before trusting the reading.
    /// </summary>
    private IEnumerator CheckForLowBattery()
    {
        while( enabled )
        {
            WiiRemote lRemote = WiiInput.GetControllerState( 3 );

            // device is a Balance board and is operational            
            if (lRemote.deviceType == WiiDevType.BALANCE && lRemote.error == WiiErrorStatus.NO_ERROR && !mIsDisconnected)
            {
                // The request status is kept so that a failed request also makes the reading be
                // ignored.
                WiiErrorStatus wiiStatus = WiiInput.RequestPadInfo(3);

                while (!WiiInput.IsPadInfoReady(3))
                    yield return 0;

                WiiPadInfo t = WiiInput.GetPadInfo(3);

                // Yielding the started coroutine suspends this loop until IsDisconnected finishes.
                yield return StartCoroutine( IsDisconnected());

                if (t.asyncResult == WiiErrorStatus.NO_ERROR && wiiStatus == WiiErrorStatus.NO_ERROR && !mDisconnectOnLow)
                {
                    // Hysteresis: a battery level of 0 sets the flag, and only a level of 2 or
                    // more clears it; level 1 keeps whichever state is current.
                    if (!mIsLowBattery)
                    {
                        if (t.batteryLevel == 0) mIsLowBattery = true;
                    }
                    else
                    {
                        // once battery return to good extent
                        if (t.batteryLevel >= 2)
                        {
                            // Recovery restarts the whole flow from sync, because the LowBattery
                            // state has replaced whatever step was active.
                            mManagerState   = ManagerState.CheckForSynch;
                            mIsLowBattery   = false;
                        }
                    }
                }
            }
            
            yield return 0;
        }
    }

    /// <summary>
    /// Called after mNumAttempts has been incremented. Attempts 1 and 2 go to Warning, where A
    /// retries from CheckValidWeight; attempt 3 ends negatively.
    /// </summary>
    private void CheckFailure()
    {
        if( mNumAttempts == MAX_FAILURE_ATTEMPTS )
        {
            // Analyze keeps Update idle while EndSetup runs.
            mManagerState = ManagerState.Analyze;
            StartCoroutine( EndSetup( ST_NOT_OPERATING, false ) );
        }
        else
        {            
            // make sure to tell them again
            mUiBalanceBoardCalibration.SetText( ST_NOT_RECOGNIZE );
            mManagerState = ManagerState.Warning;
        }
    }

    private void ResetAverage()
    {
        // Clears all slots so that readings from an earlier run cannot lift the new average.
        for (int i = 0; i < mAverageValues.Length; i++)
        {
            mAverageValues[i] = 0;
        }
    }

    private double GetAverage()
    {
        double average = 0;

        foreach (double d in mAverageValues)
            average += d;

        // Always divides by the full buffer length, including slots not yet written this run.
        average /= (double)mAverageValues.Length;

        return average;
    }

    private void UpdateAverage(double inValue)
    {
        // Indexing by Time.frameCount modulo 10 lets consecutive frames overwrite the oldest slot
        // in turn.
        mAverageValues[Time.frameCount % mAverageValues.Length] = inValue;
    }
    
    /// <summary>
    /// Main update loop for game states.
    /// </summary>
    private void Update()
    {        
        // if weight check is across multiple states cache out for readability most time it'll just grab cache.
        WiiRemote lRemote = WiiInput.GetControllerState( mBalanceBoardPlayerNum );
        // Board state is read once per frame and shared by all states; button input comes from
        // mBalanceBoardPlayerNum.
        WiiBalanceBoard lBalanceBoard = WiiInput.GetWiiBalanceBoardState();
                
        //////////////////
        //// ON STATE ////
        //////////////////
        if( mIsDisconnected ) mManagerState = ManagerState.DisconnectMsg;
        else if (mIsLowBattery) mManagerState = ManagerState.LowBattery;              
        
        // The flags are applied before the switch, so a disconnect takes priority over low
        // battery, and both persist until the flags are cleared.
        switch( mManagerState )
        {
        // Repeats the message each frame and ignores buttons until the one-second deadline set by
        // CheckForDisconnect has passed.
        case ManagerState.DisconnectMsg:
            if( mCallingInterface == null ) mUiBalanceBoardCalibration.ShowButton( true, false );
            mUiBalanceBoardCalibration.SetText( ST_LOST_CONNECTION );
            
            if( Time.time > mTimeOut )   
            {
                // Standalone mode: A clears the flag and restarts from sync.
                if( mCallingInterface == null && ( lRemote.GetButtonUp ( WiiButton.A ) || Input.GetKeyUp( KeyCode.A ) ) )
                {
                    // If returning from OnPause state 
                    mTimeOut            = 0f;
                    mIsDisconnected     = false; 
                    mManagerState       = ManagerState.CheckForSynch;          

                    // remove button
                    mUiBalanceBoardCalibration.ShowButton( false, false );
                }
                
                // Menu mode: B clears the flag and cancels the check.
                if( mCallingInterface != null && ( lRemote.GetButtonUp ( WiiButton.B ) || Input.GetKeyUp( KeyCode.B )) )
                {
                    mTimeOut        = 0f;
                    mUiBalanceBoardCalibration.ShowButton( false, false );
                    mIsDisconnected = false;

                    InitializationDone( false );
                }
            }
            break;
      
        case ManagerState.BatteryCheck:
            // for some reason the plug in and plug out valid to invalid is not acurate. This slight pause helps somewhat.           
            break;
      
        // Standalone mode lets A abort. In menu mode only the B check after the switch exits;
        // otherwise CheckForLowBattery ends this state when the battery recovers.
        case ManagerState.LowBattery:
            mUiBalanceBoardCalibration.SetText(ST_LOW_BATTERY);
            
            if( mCallingInterface == null )
            {
                mUiBalanceBoardCalibration.ShowButton( true, false );

                if( lRemote.GetButtonUp ( WiiButton.A ) || Input.GetKeyUp( KeyCode.A ) )
                {
                    InitializationDone( false );
                }
            }
            break;
      
        case ManagerState.LowBatteryCheckDone:
            // No transition leads here, and Update does nothing in this state.
            break;

        //////////////////
        // SYNCH STATE ///
        //////////////////
        case ManagerState.CheckForSynch:
            // One-frame reset state that hides buttons and clears the timers and attempt count
            // before waiting for sync.
            mUiBalanceBoardCalibration.ShowButton(false, false);
            
            mTimeOut        = 0f;
            mNumAttempts    = 0;

            // Cleared here so that only a B press in Synching marks the initialization as aborted.
            if(    GameManager.pInstance != null ) GameManager.pInstance.pBalanceBoardInitAborted = false;
            mManagerState = ManagerState.Synching;
            break;
      
        case ManagerState.Synching:  
            
            if( mCallingInterface == null )
            {
                if( lRemote.GetButtonUp ( WiiButton.B ) || Input.GetKeyUp( KeyCode.B ) )
                {
                    if( GameManager.pInstance != null ) GameManager.pInstance.pBalanceBoardInitAborted = true;
                    InitializationDone( false );
                }
                
            }
            
            // Waits for an error-free board state and for the library to finish its own
            // calibration before going on.
            if( lBalanceBoard.error == 0 )
            {
                // Set some state vars
                if (!WiiInput.balanceBoardCalibrating)
                {
                    mAverageWeight  = 0;
                    mFrameCount     = 0;

                    mManagerState   = ManagerState.BatteryCheck;
                    
                    // start some ticking routines that check the LoBat messages and the Synched / Unsynched messages
                    StopCoroutine( "CheckForDisconnect" );
                    // Stopping before starting keeps re-entry into sync, after a NegativeEnd retry
                    // or battery recovery, from running duplicate pollers; the string form stops
                    // only coroutines started by name.
                    StopCoroutine( "CheckForLowBattery" );
                    
                    StartCoroutine( "CheckForDisconnect");
                    StartCoroutine( "CheckForLowBattery");
                    // Update idles in BatteryCheck during the 2.5-second delay, and the coroutine
                    // then moves the machine to Zero.
                    StartCoroutine( WaitForTwoSeconds( ManagerState.Zero, "" ) );
                }
            }                  
            else
            {
                mUiBalanceBoardCalibration.ShowButton(false, false);
                if( mCallingInterface == null )
                {
                    mUiBalanceBoardCalibration.SetText(ST_SYNCHRONIZE + "\n\nPress the B button to skip.");
                }
                else
                {
                    mUiBalanceBoardCalibration.SetText(ST_SYNCHRONIZE);                    
                }
            }
            break;
      
        case ManagerState.Analyze:
            break;
        
        // Asks for an empty board. In both modes B cancels here, and A moves on to check that the
        // board really is empty.
        case ManagerState.Zero:     
            if( mCallingInterface == null )
            {
                mUiBalanceBoardCalibration.SetText(ST_STEP_OFF + "\n\n Press the B button to skip.");
            }
            else
            {
                mUiBalanceBoardCalibration.SetText(ST_STEP_OFF);
            }

            if (lRemote.GetButtonUp(WiiButton.B) || Input.GetKeyUp(KeyCode.B))
            {
                InitializationDone(false);
            }
            else if (lRemote.GetButtonUp(WiiButton.A) || Input.GetKeyUp(KeyCode.A))
            {
                mManagerState = ManagerState.CheckValidWeight;
            }
            break;
        
        case ManagerState.CheckValidWeight:
            // If someone is still on the board the flow shows the warning and waits for A;
            // otherwise timing for the empty-board window starts from zero.
            if( lBalanceBoard.tgcWeight > OFF_BOARD_WEIGHT ) 
            {
                mAppears = true;

                if ( mCallingInterface == null )
                {
                    mUiBalanceBoardCalibration.SetText( ST_IT_APPEARS + "\n\n Press the B button to skip." );
                }
                else
                {                    
                    mUiBalanceBoardCalibration.SetText( ST_IT_APPEARS );
                }
                mManagerState = ManagerState.Warning;
            }
            else
            {
                mManagerState = ManagerState.StepOn;                
                mUiBalanceBoardCalibration.SetText( "Analyzing....." );                
                mTimeOut = 0f;
            }
            break;
        
        case ManagerState.Warning:
            if( lRemote.GetButtonUp ( WiiButton.A ) || Input.GetKeyUp( KeyCode.A ) )
            {
                mAppears        = false;
                mManagerState   = ManagerState.CheckValidWeight;
            }
            else if ( (mCallingInterface == null && mAppears ) && ( lRemote.GetButtonUp ( WiiButton.B ) || Input.GetKeyUp( KeyCode.B ) ) )
            {
                mAppears = false;
                InitializationDone( false );
            }
            break;

        // In the editor the check passes at once, because there is no board to read.
        case ManagerState.StepOn:
            if( Application.isEditor )
            {
                InitializationDone( true );
            }
            else
            {
                if( lBalanceBoard.tgcWeight > OFF_BOARD_WEIGHT )
                {
                    mAppears = true;

                    if ( mCallingInterface == null )
                    {
                        mUiBalanceBoardCalibration.SetText( ST_IT_APPEARS + "\n\n Press the B button to skip." );
                    }
                    else
                    {                    
                        mUiBalanceBoardCalibration.SetText( ST_IT_APPEARS );
                    }
                    mManagerState = ManagerState.Warning;
                    
                }
                else
                {
                    // The board must stay under OFF_BOARD_WEIGHT for 2.5 s in a row. Any reading
                    // above it goes to Warning, and the return path through CheckValidWeight
                    // resets the timer.
                    mTimeOut += Time.deltaTime;
                    if( mTimeOut >= ANALYZE_TIME_OUT )
                    {
                        mAverageWeight = 0;
                        mFrameCount = 0;

                        // Zeroing happens while the board is empty, so later readings are taken
                        // relative to this baseline.
                        WiiInput.SetBalanceBoardZeroValues();
                        mUiBalanceBoardCalibration.SetText(ST_STEP_ON);
                        mManagerState   = ManagerState.RecordWeight;
                        mTimeOut        = 0f;

                        ResetAverage();
                    }
                }
            }
            break;
        
        // Waits for the 10-frame smoothed weight to rise above MIN_WEIGHT; a steady 30 crosses on
        // the first frame (30/10 = 3).
        case ManagerState.RecordWeight:
            #region Check min weight
            bool found = false;
            mAverageWeight += lBalanceBoard.tgcWeight;
            mFrameCount++;

            UpdateAverage(lBalanceBoard.tgcWeight);
            if( GetAverage() > MIN_WEIGHT )
            {
                mManagerState   	= ManagerState.PostRecordWeight;
                mTimeOut        	= 0f;
                mAverageWeight  	= 0;
                mFrameCount     	= 0;            
                mUiBalanceBoardCalibration.SetText("Analyzing.....");            
                found = true;
                
                // Per-sensor sums restart here, because PostRecordWeight adds to them every frame.
                for (uint wt = 0; wt < 4; ++wt)
                {   
                    mWeight[wt] = 0f;
                }
            }
            
            if( !found )
            {
                mTimeOut += Time.deltaTime;
                // After 10 s with no one detected an attempt is counted, and the timer restarts
                // for the retry.
                if( mTimeOut > TIME_OUT_DURATION )
                {                
                    mTimeOut = 0f;
                    mNumAttempts++;
                    CheckFailure();
                }                
            }
            #endregion
            break;
        
        // Collects total and per-sensor readings for 2.5 s. If the smoothed weight drops below
        // MIN_WEIGHT, for example because the user stepped off, an attempt is counted instead.
        case ManagerState.PostRecordWeight:
            #region Check Post Min weight
            mTimeOut        += Time.deltaTime;
            mAverageWeight  += lBalanceBoard.tgcWeight;
            mFrameCount     ++;

            for( uint wt = 0; wt < 4; ++wt )
            {   
                mWeight[wt] += lBalanceBoard.GetWeight(wt);
            }

            UpdateAverage(lBalanceBoard.tgcWeight);
            if (GetAverage() < MIN_WEIGHT )
            {
                mTimeOut = 0f;
                mNumAttempts++;
                CheckFailure();
            }
            else if( mTimeOut >= ANALYZE_TIME_OUT )
            {            
                // mFrameCount is at least 1 here because it was incremented this frame; at 60 fps,
                // about 150 frames are divided out.
                mTgcWeight      = ( mAverageWeight / mFrameCount);

                for ( uint wt = 0; wt < 4; ++wt )
                {   
                    mWeight[wt] = mWeight[wt] / mFrameCount;
                }
                
                mManagerState   = ManagerState.RecordingWeight;
                mAverageWeight = 0;
                mFrameCount = 0;
            }
            #endregion
            break;
        
        // Judges the averages once: a total above 150 means excess load, any sensor below
        // MIN_WEIGHT means not operating, and anything else passes.
        case ManagerState.RecordingWeight:
            #region Weight Validity Check
            
            if( mTgcWeight > 150d )
            {
                mManagerState = ManagerState.Analyze;
                StartCoroutine( EndSetup( ST_EXCESS_LOAD, false ) );
            }
            else if( mWeight[0] < MIN_WEIGHT || mWeight[1] < MIN_WEIGHT || mWeight[2] < MIN_WEIGHT || mWeight[3] < MIN_WEIGHT )
            {
                // With feet placed evenly, every corner sensor should carry part of the load, so a
                // near-zero average on any one of them fails the check.
                mManagerState = ManagerState.Analyze;
                StartCoroutine( EndSetup( ST_NOT_OPERATING, false ) );
            }
            else
            {
                mManagerState = ManagerState.Analyze;
                StartCoroutine( EndSetup( ST_OPERATING_FINE, true ) );
            }
            #endregion
            break;

        case ManagerState.PositiveEnd:
            // Only standalone mode waits for A; in menu mode the check stays here until B triggers
            // the cancel after the switch.
            if( mCallingInterface == null )
            {
                if( lRemote.GetButtonUp ( WiiButton.A ) || Input.GetKeyUp( KeyCode.A ) )
                {
                    InitializationDone( true );
                }
            }
            break;
        
        case ManagerState.NegativeEnd:
            if( mCallingInterface == null )
            {
                if(    lRemote.GetButtonUp ( WiiButton.A ) || Input.GetKeyUp( KeyCode.A ) )
                {
                    InitializationDone( false );
                }
                // B retries from sync instead of aborting.
                if( lRemote.GetButtonUp ( WiiButton.B ) || Input.GetKeyUp( KeyCode.B ) )
                {
                    // remove button
                    mUiBalanceBoardCalibration.ShowButton( false, false );

                    // reinterate re-initialize
                    mManagerState = ManagerState.CheckForSynch;
                }                
            }
            break;
        }

        // Menu mode: B cancels from any state, and the check runs after the switch every frame.
        if( mCallingInterface != null && ( lRemote.GetButtonUp ( WiiButton.B ) || Input.GetKeyUp( KeyCode.B ) ) )
        {
            InitializationDone( false );
        }
    }

    //Called upon successful completion / cancel of the WBB calibration
    public void InitializationDone( bool bCompleted )
    {
        // Music is restarted through the same route Init used to stop it.
        PlayOrStopBgMusic( true, mCallingInterface == null ? false : true  );

        mManagerState = ManagerState.InitDone;
        mUiBalanceBoardCalibration.enabled  = false;
        // Disabling the component stops Update, and the polling loops end because they check
        // enabled.
        enabled = false;

        //reset some of the things
        mTimeOut            = 0f;
        mNumAttempts        = 0;
        mIsDisconnected     = false;
        mIsLowBattery       = false;
        mAppears            = false;

        // Stops the pollers started by name in Synching, so none keep running while the component
        // is disabled.
        StopCoroutine("CheckForDisconnect");
        StopCoroutine("CheckForLowBattery");
        
        if ( bCompleted )
        {
            // Menu mode casts the calling interface to UiOptions, so it must be one, then shows
            // its buttons and re-enables it; standalone mode notifies GameManager.
            if (mCallingInterface == null ) 
            {
                mGameManager.OnBalanceBoardInitComplete();
            }
            else
            {
                ((UiOptions)mCallingInterface).ShowButtons(true);               
                mCallingInterface.enabled = true;
            }
        }
        else
        {
            if( mCallingInterface == null ) 
            {
                // Standalone abort: reached through B presses, low battery, a disconnect or a
                // failed analysis.
                mGameManager.OnBalanceBoardInitAborted();
            }
            else
            {
                ((UiOptions)mCallingInterface).ShowButtons ( true );
                mCallingInterface.enabled = true;
            }
        }        

    }
}
