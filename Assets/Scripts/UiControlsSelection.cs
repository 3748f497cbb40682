/*
 * Drives a game's pre-start screen: picking a difficulty, showing which controller styles can be
 * used, and reporting a missing controller. Behaviour splits on GameManager.mGamePlayMode. ROUTINE
 * hides the difficulty choices and shows a start button; other modes show Easy/Medium/Hard buttons
 * that start the game directly, and QUICK_PLAY also lets the player scroll a difficulty label.
 * Choices leave the screen as SendMessage calls (OnDifficultySelected, OnControlsSelected,
 * InitGame) to components on the same GameObject, while Back quits through GameManager and loads
 * the GameMenu level. Initialize must run before the Show methods, since it resolves every item
 * they use.
 */
using UnityEngine;

public class UiControlsSelection : UiInterface
{
    /// <summary>
    /// Labels for the scrolling difficulty display. An entry's index is cast straight to
    /// GameManager.Difficulty, so the order must follow that enum.
    /// </summary>
    public string[] _DifficultyTexts;

    private UiItem mDlgUi;
    private UiText mDescrText;
    private UiItem mStartButton;

    private UiItem mEasy;
    private UiItem mMedium;
    private UiItem mHard;
    
    private UiItem mMessageBox;
    
    /// <summary>
    /// Current position in _DifficultyTexts, kept inside its bounds by UpdateScroll.
    /// </summary>
    private int mIdx = 0;
    
    /// <summary>
    /// Slot 0 is the nunchuk option and slot 1 the nunchuk-with-balance-board option, as
    /// ShowInputptions enables them.
    /// </summary>
    private UiToggleButton[] mControllerOptions = new UiToggleButton[2];
    private UiItem mDiffText;

    public void Awake()
	{
	    base.Awake();

        // In ROUTINE mode every item except the error dialog and Back is hidden; Initialize later
        // shows the start button again.
        if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
        {
            foreach (UiItem item in mItems)
            {
                if ((item.GetName() != "ErrorDlg") &&
                    (item.GetName() != "Back"))
                {
                    item.SetVisibility(false);
                }
            }
        }
    }

    public override void Start()
    {
        // Records a click time so that the HasTimeElapsed check guarding the B-button shortcut in
        // Update has a starting point.
        UiClickTime.RecordClickTime();
        base.UpdateFocusItems();
    }

    void OnEnable()
    {
        GameManager.EnableCursorManager(true);
    }

    public override void Initialize()
    {
        base.Initialize();

        mDlgUi    = FindItem("ErrorDlg");
        mDescrText = (UiText) FindItem("GameDescription");
        
        // Asserted because the label is set from entry mIdx straight away.
        UtDebug.Assert(_DifficultyTexts.Length > 0, "Difficulty lable is not setup!!");
        mDiffText = FindItem("DiffLabel");
        mDiffText.SetText(_DifficultyTexts[mIdx]);
        
        mStartButton = FindItem("BtnStart");
        
        mMessageBox = FindItem("MessageBox");

        mEasy   = FindItem("Easy");
        mMedium = FindItem("Medium");
        mHard   = FindItem("Hard");
        
        mControllerOptions[0] = (UiToggleButton) FindItem("Controls1");
        mControllerOptions[1] = (UiToggleButton) FindItem("Controls2");
        
        // The two layouts exclude each other: ROUTINE starts through BtnStart, and other modes
        // start by choosing a difficulty button. Each hidden item is also disabled, and the start
        // button is additionally made non-interactive.
        if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
        {
            mEasy.Disable();
            mEasy.SetVisibility(false);
            
            mMedium.Disable();
            mMedium.SetVisibility(false);
            
            mHard.Disable();
            mHard.SetVisibility(false);
            
            mStartButton.Enable();
            mStartButton.SetVisibility(true);
            mStartButton.SetInteractive(true);
        }
        else
        {
            mEasy.Enable();
            mEasy.SetVisibility(true);
            
            mMedium.Enable();
            mMedium.SetVisibility(true);
            
            mHard.Enable();
            mHard.SetVisibility(true);
            
            mStartButton.Disable();
            mStartButton.SetVisibility(false);    
            mStartButton.SetInteractive(false);
        }
    }

    public void SetGameDescription(string iDescr)
    {
        mDescrText.SetText(iDescr);
    }

    /// <summary>
    /// Moves one step through _DifficultyTexts and clamps at the ends instead of wrapping. With
    /// three entries, pressing right at index 2 leaves it at 2, yet the label and the
    /// OnDifficultySelected message are still sent again.
    /// </summary>
    private void UpdateScroll(bool isLeft)
    {
        if (isLeft)
        {
            mIdx--;
            
            if (mIdx < 0)
            {
                mIdx = 0;
            }
        }
        else
        {
            mIdx++;

            if (mIdx >= _DifficultyTexts.Length)
            {
                mIdx = _DifficultyTexts.Length - 1;
            }
        }
        
        mDiffText.SetText(_DifficultyTexts[mIdx]);

        SendMessage("OnDifficultySelected", (GameManager.Difficulty) mIdx);
    }

    public override void Update()
	{
        base.Update();
        // Lets the controller's B button act like clicking Back, but only once the click delay has
        // passed and the game is not paused.
        if( Input.GetButtonUp("WiiMappedB_TestOnly") &&
            UiClickTime.HasTimeElapsed()             &&
            !WiiManager.pIsGamePaused)
         {
             ProcessClicked(FindItem("Back"));
         }
    }
    
    public override void ProcessClicked(UiItem inItem)
    {
        UtDebug.Log("UiControlsSelection::ProcessClicked : " + inItem.GetName());
        base.ProcessClicked(inItem);

        string name = inItem.GetName();
        
        // Scrolling is honoured only in QUICK_PLAY; in other modes LScroll and RScroll clicks have
        // no effect.
        if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
        {
            if (name == "LScroll")
            {
                UpdateScroll(true);
            }
            else if (name == "RScroll")
            {
                UpdateScroll(false);
            }
        }
        
        if (name == "BtnStart")
        {
            SendMessage("InitGame");                
        }
        else if (name == "Back")
        {
            // Returns at once so the difficulty checks below never run after leaving the screen.
            GameManager.OnGameQuit();
            RsResourceManager.LoadLevel("GameMenu");
            return;
        }
        
        // Each difficulty button stores its choice on GameManager before InitGame is sent, so the
        // game starts with that difficulty.
        if (name == "Easy")
        {
            GameManager.mDifficulty = GameManager.Difficulty.EASY;           
            SendMessage("InitGame");
        }
        else if (name == "Medium")
        {
            GameManager.mDifficulty = GameManager.Difficulty.MEDIUM;           
            SendMessage("InitGame");
        }
        else if (name == "Hard")
        {
            GameManager.mDifficulty = GameManager.Difficulty.HARD;           
            SendMessage("InitGame");
        }
    }
    
    public void ShowMessage (bool inShow, string inMsg )
    {
        UtDebug.Assert (mMessageBox != null, " Error Dialog Ui not setup!");
        mMessageBox.SetVisibility( inShow );
        // The first child's text is replaced only when showing; hiding keeps the previous message.
        if (inShow)
        {
            mMessageBox.FindChildItemAt(0).SetText( inMsg );
        }
    }
    
	public void ShowErrorDlg(bool inShow, string inMsg)
	{
        UtDebug.Assert(mDlgUi != null, " Error Dialog Ui not setup!");
        
        // In ROUTINE mode the description stays hidden whatever the dialog state; otherwise it is
        // shown only while no error is shown.
        if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
        {
            mDescrText.SetVisibility(false);
        }
        else
        {
            mDescrText.SetVisibility(!inShow); 
        }
        
        // Blocks both controller options and the start button while the error is up, and releases
        // them when it is hidden.
        mControllerOptions[0].SetDisabled(inShow);
        mControllerOptions[1].SetDisabled(inShow);
        
        mStartButton.SetDisabled(inShow);

        // The message names the missing device; for example, "Nunchuk" becomes "Nunchuk is
        // required.".
        mDlgUi.FindChildItemAt(0).SetText(inMsg + " is required.");
        mDlgUi.SetVisibility(inShow);
	}
    
    /// <summary>
    /// Shows which controller styles can be picked from a bit mask of InputStyle flags and
    /// preselects the first one. Both options start released and disabled. Remote support is then
    /// re-expressed as its nunchuk counterpart, since only nunchuk options have buttons here.
    /// </summary>
    public void ShowInputptions(byte inControlOptions)
    {
        mControllerOptions[0].SetStateUp(true); 
        mControllerOptions[1].SetStateUp(true);
        
        mControllerOptions[0].SetDisabled(true);
        mControllerOptions[1].SetDisabled(true);
        
        int lControlOptions = inControlOptions;
        // When REMOTE is set, NUNCHUK is always added. If REMOTE_WITH_BALANCE_BOARD is also set,
        // the mask is first replaced by lControlOptions after GameManager.RemoveInputSupport has
        // been given both remote styles, and NUNCHUK_WITH_BALANCE_BOARD is added to it.
        if ((lControlOptions & (int) InputStyle.REMOTE) != 0)
        {
            GameManager.RemoveInputSupport( ref lControlOptions, InputStyle.REMOTE);
            
            if ((lControlOptions & (int) InputStyle.REMOTE_WITH_BALANCE_BOARD) != 0)
            {   
                GameManager.RemoveInputSupport( ref lControlOptions, InputStyle.REMOTE_WITH_BALANCE_BOARD); 
               
                inControlOptions  = (byte) lControlOptions;
                inControlOptions |= (byte) InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
            }
            inControlOptions |= (byte) InputStyle.NUNCHUK;
        }
        
        // make group trick can be invoked when single player...
        // group trick mode is invoked on detecting two controller. 
        if (!GameManager.pIsSinglePlayer && ((int) InputStyle.NUNCHUK_WITH_BALANCE_BOARD == (int)WiiInputControl.GetInputStyle(0) ||
                                              (int) InputStyle.NUNCHUK_WITH_BALANCE_BOARD == (int)WiiInputControl.GetInputStyle(1)))
        {
            // In multiplayer, when controller 0 or 1 already reports the
            // nunchuk-with-balance-board style, that option is handed to RemoveInputSupport before
            // the buttons are enabled.
            lControlOptions = inControlOptions;
            if ((lControlOptions & (int) InputStyle.NUNCHUK_WITH_BALANCE_BOARD) != 0)
            {
                GameManager.RemoveInputSupport( ref lControlOptions, InputStyle.NUNCHUK_WITH_BALANCE_BOARD);     
                inControlOptions = (byte) lControlOptions;
            }   
        }
        
        // Counts the options enabled so far. Only the first one found, checked in the order
        // nunchuk then nunchuk with board, is pressed down and announced through
        // OnControlsSelected.
        int lIdx = 0;
        if ((inControlOptions & (int) InputStyle.NUNCHUK) != 0)
        {
            mControllerOptions[0].SetDisabled(false);
            if (lIdx == 0)
            {
                mControllerOptions[0].SetStateUp(false);
                SendMessage("OnControlsSelected", InputStyle.NUNCHUK);
            }
        
            lIdx++;
        }
        
        if ((inControlOptions & (int) InputStyle.NUNCHUK_WITH_BALANCE_BOARD) != 0)
        {   
            mControllerOptions[1].SetDisabled(false);
            if (lIdx ==0)
            {   
                mControllerOptions[1].SetStateUp(false);
                SendMessage("OnControlsSelected", InputStyle.NUNCHUK_WITH_BALANCE_BOARD);
            }
            lIdx++;
        }
    }
}
