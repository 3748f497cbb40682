/*
 * Runs the in-game pause overlay and the shared dialog boxes. Update polls the Home button on
 * controller 0, and on controller 1 when more than one controller is active. Inside a drill, a
 * Home press calls SetPauseVar, which freezes time, audio and clickables and shows the menu;
 * SetUnPauseVar restores the saved values. Once paused, Update ignores Home for the first 10
 * frames so the press that paused cannot also unpause. A separate controller-error path (PauseGame
 * and UnPauseGame, flagged by mOnControllError) pauses with the menu hidden and offers the quit
 * dialog on A. Awake finds the "PfUiGenericDB" object and keeps its dialog and message box in
 * static fields, which the static Show helpers use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UiPauseMenu : UiInterface
{
	public float _MaskAlpha = 0.6f;
	
	/// <summary>
	/// Time.timeScale captured by SetPauseVar and written back by SetUnPauseVar. SetPauseVar
	/// returns early when already paused, so this is never overwritten with 0.
	/// </summary>
	private float mSavedTimeScale;
	private float mGameVolume = 0.0f;
	/// <summary>
	/// Index of the controller whose Home press paused the game. The paused branch of Update polls
	/// only this controller for the unpausing press.
	/// </summary>
	private int mControllerNum = 0;
	/// <summary>
	/// Frame stamp taken at pause or when a dialog closes. Update only accepts a button once more
	/// than 10 frames have passed since this frame.
	/// </summary>
	private int mFrameCount = 0;
	
	/// <summary>
	/// Set by PauseGame for any index but -1. While it is true, Update stops watching Home and
	/// watches for A to open the quit dialog instead. UnPauseGame and OnYesButton clear it.
	/// </summary>
	private bool mOnControllError = false;
	
	/// <summary>
	/// Static and filled only in Awake, so every static helper below needs Awake to have run first.
	/// </summary>
	public static UiGenericDB mGenericDB = null;
	public static UiGenericMsgBox mGenericMsgBox = null;
	
	/// <summary>
	/// Copy of _Visible taken by PauseGame, so UnPauseGame knows whether to bring the menu back
	/// rather than fully unpausing.
	/// </summary>
	private bool mVisible = false;
	public bool mHelpActive = false;
	
	/// <summary>
	/// Both this object and the dialog object survive scene loads. GameObject.Find must locate
	/// "PfUiGenericDB" here, or the GetComponent call fails. The menu starts hidden and disabled.
	/// </summary>
	public override void Awake()
	{
		DontDestroyOnLoad(gameObject);
		GameObject lGenericDBObj = GameObject.Find("PfUiGenericDB");
		mGenericDB = (UiGenericDB)lGenericDBObj.GetComponent(typeof(UiGenericDB));
		mGenericMsgBox = lGenericDBObj.GetComponent(typeof(UiGenericMsgBox)) as UiGenericMsgBox;
		DontDestroyOnLoad(lGenericDBObj);
		mGenericDB.enabled = false;
		mGenericMsgBox.enabled = false;
		SetVisibility(false);
		base.SetDisabled(true);
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		WiiManager.pPauseInstance = gameObject;
		WiiManager.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
		base.UpdateFocusItems();
	}
	
	/// <summary>
	/// Static value of ObClickable.pGlobalActive from before the pause, put back by SetUnPauseVar.
	/// </summary>
	private static bool mSavedGlobalActive = true;
	
	public override void Update()
	{
		// While loading, or with no GameManager in a scene where pause is disabled, the Paused
		// flag is forced off and base.Update is skipped.
		if (WiiLoadingScreen.pActive || (GameManager.pInstance == null && IsPauseDisabled()))
		{
			WiiManager.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
			return;
		}
		if (!WiiManager.pIsGamePaused)
		{
			// A controller error that arrives while unpaused pauses at once, with the menu hidden.
			if (mOnControllError)
			{
				PauseGame(0);
				return;
			}
		
			bool lPadPressed = false;
			
			WiiRemote? pWii0 = WiiInput.GetControllerState(0);
			WiiRemote? pWii1 = null;
			
			if (WiiInputControl.pNbControllers > 1)
			{
				pWii1 = WiiInput.GetControllerState(1);
			}
			
			if (pWii0 != null)
			{
				WiiRemote lWii = pWii0.Value;
				if (lWii.GetButtonUp(WiiButton.HOME))
				{
					mControllerNum = 0;
					lPadPressed = true;
				}
			}
			
			// Controller 0 wins when both controllers release Home in the same frame.
			if (!lPadPressed && pWii1 != null)
			{
				if (pWii1.Value.GetButtonUp(WiiButton.HOME) == true)
				{
					mControllerNum = 1;
					lPadPressed = true;
				}
			}
			
			// Home only pauses inside a drill. In the editor, the P key does the same.
			if (WiiManager.pInsideDrill)
			{
				if (lPadPressed || (Application.isEditor && Input.GetKeyUp(KeyCode.P)))
				{
					mFrameCount = Time.frameCount;
					GameManager.pInstance.ResetDPad();
					SetPauseVar();
				}
			}
		}
		else if (WiiManager.pIsGamePaused)
		{
			// Example: if the game paused at frame 500, Home is accepted from frame 511 on,
			// because 511 - 500 = 11 > 10.
			bool lCheckSkipFrame = (Time.frameCount - mFrameCount) > 10;
			
			if (!lCheckSkipFrame)
			{
				// in the same frame, will stop rumble started outside UiPauseMenu
				WiiManager.StopRumble();
			}
			
			if (!mOnControllError)
			{
				WiiRemote lWii = WiiInput.GetControllerState((uint)mControllerNum);
				
				// && binds tighter than ||, so the editor P key is not held back by the 10-frame
				// wait. Home does nothing while the menu is hidden, for example during help.
				if (lCheckSkipFrame && lWii.GetButtonUp(WiiButton.HOME) || (Application.isEditor && Input.GetKeyUp(KeyCode.P)))
				{
					if (_Visible)
					{
						GameManager.pInstance.ResetDPad();
						// Unpause by Home shortcut
						SetUnPauseVar();
					}
				}
			}
			// wiimessage processing, popup the quit dialog box if 'a' message is received
			else if (WiiManager.pWiiMessage != WiiMessageType.None)
			{
				// skip the quit to main menu dialog box if it is a message from pad 2 when in single player
				if (WiiManager.pWiiMessage == WiiMessageType.WiiMoteDisConnect && WiiManager.pControllerNum == 0) {;}
				else
				{
					// Only controller 0 can confirm opening the "Return to the Main Menu?" dialog.
					WiiRemote lWii = WiiInput.GetControllerState(0);
					if (lCheckSkipFrame)
					{
						if (lWii.GetButtonUp(WiiButton.A) || (Application.isEditor && Input.GetKeyUp(KeyCode.A)))
						{
							GameManager.SetInputInControl(true, 0);
							if (GameManager.pIsSinglePlayer)
							{
								WiiManager.mDisableWiiMessageController = 0;
							}
							else
							{
								WiiManager.mDisableWiiMessageController = 1;
							}
							ShowDialogBox(true);
						}
					}
				}
			}
		}
		// base.Update runs in both branches, but not after the early return above.
		base.Update();
	}
	
	/// <summary>
	/// Items are told apart by name. "Quit" asks no confirmation and goes straight to OnYesButton.
	/// </summary>
	public override void ProcessClicked (UiItem item)
	{
		string itemName = item.GetName();
		if (itemName == "Resume")
		{
			SetUnPauseVar();
		}
		else if (itemName == "Quit")
		{
			UiGameMenu.pQuitFromGameOrPause = true;
			OnYesButton();
		}
		else if (itemName == "Retry")
		{
			GameManager.pInstance.RestartGame();
			SetUnPauseVar();
		}
		else if (itemName == "Help")
		{
			PlayHelpMovie();
		}
	}

	/// <summary>
	/// The game stays paused. The menu hides and the mask stays up, with no exclusive UI, while
	/// GameManager.EnableHelp takes over.
	/// </summary>
	void PlayHelpMovie()
	{
		UiInterface.SetExclusive(null, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
		
		SetVisibility(false);
		GameManager.pInstance.EnableHelp(this, false);
	}

    /// <summary>
    /// True outside a drill, and in any of the listed non-gameplay scenes.
    /// </summary>
    private bool IsPauseDisabled() 
	{
		return (!WiiManager.pInsideDrill || Application.loadedLevelName == "LoadTransition" || Application.loadedLevelName == "Startup" || Application.loadedLevelName == "GameMenu" || Application.loadedLevelName == "AdvWii_Intro" || Application.loadedLevelName == "AdvWii_Outro");
	}
	
	void PauseGame(int inControllerIdx)
	{
		// if function is not called from the update Pause when the home button in pressed
		// in such a scenario, unpause will not happen automatically since home button is already released
		// hence we have to setup the controller index for which we will poll for button press!
		if (inControllerIdx != -1)
		{
			mFrameCount = Time.frameCount;
			mOnControllError = true;
			
			mVisible = _Visible;
		}
		
		// SetPauseVar shows the menu and SetVisibility(false) hides it again, so this pauses with
		// no menu on screen.
		SetPauseVar();
		SetVisibility(false);
	}
	
	/// <summary>
	/// Acts only when an error pause is pending and the quit dialog is closed. If the menu or help
	/// was showing, the menu comes back and the game stays paused; help re-hides it behind the
	/// mask. Otherwise the game fully unpauses. The index argument is not read.
	/// </summary>
	void UnPauseGame(int inControllerIdx)
	{
		// Input goes to controller 0 first. mControllerNum replaces it only when the menu is
		// restored.
		GameManager.SetInputInControl(true, 0);
		if (mOnControllError && !mGenericDB.enabled)
		{
			mOnControllError = false;
			
			if (mVisible || mHelpActive)
			{
				// disable only if this translation is triggered by a controller disconnect
				SetVisibility(true);
				mVisible = false;
				GameManager.SetInputInControl(true, mControllerNum);
				
				if (mHelpActive)
				{
					UiInterface.SetExclusive(null, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
					SetVisibility(false);
				}
			}
			else
			{
				// need to do the operation that call at the end of the ProcessClicked
				SetUnPauseVar();
			}
		}
	}
	
	/// <summary>
	/// Rumble and remote audio stop even when already paused. The early return then keeps the saved
	/// time scale and clickable state from being overwritten with paused values.
	/// </summary>
	private void SetPauseVar()
	{
		// Stop wiimote audio (rumble stop sound)
		WiiManager.StopWiiMoteAudio();
		WiiManager.StopRumble();
		
		if (WiiManager.pIsGamePaused)
		{
			return;
		}

		// An index of -1 leaves input control where it is.
		if (mControllerNum != -1)
		{
			GameManager.SetInputInControl(true, mControllerNum);
		}
		
		UiInterface.SetExclusive(this, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
		base.SetPriority(5);
		WiiManager.pWiiSystemFlags |= WiiSystemFlags.Paused;
		WiiManager.StopRumble();
		
		// Save current timeScale
		mSavedTimeScale = Time.timeScale;
		Time.timeScale = 0;
		// Disable audio at AudioListenener
		AudioListener.pause = true;
		SnChannel.PauseAll();
		
		// Saved before disabling, so unpausing restores whatever the gameplay had set.
		mSavedGlobalActive = ObClickable.pGlobalActive;
		ObClickable.pGlobalActive = false;
		
		SetVisibility(true);
		base.SetDisabled(false);

	}
	
	private void SetUnPauseVar()
	{
		WiiManager.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
		Time.timeScale = mSavedTimeScale;
		// Re-enable audio at AudioListener
		AudioListener.pause = false;
		SnChannel.ResumeAll();
		
		base.SetPriority(5);
		UiInterface.SetExclusive(null, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
		
		ObClickable.pGlobalActive = mSavedGlobalActive;
		
		SetVisibility(false);
		base.SetDisabled(true);
		// Input is marked processed and the axes and Wii input are reset, so the press that closed
		// the menu is not read again this frame.
		UiInterface.MarkInputProcessed();
		
		Input.ResetInputAxes();
		WiiInput.Reset();

		GameManager.SetInputInControl(false, 0);
	}
	
	/// <summary>
	/// Calls ShowDialogBox(false) each frame until the last save completes, then unpauses and loads
	/// "GameMenu". If the save is already complete, all of this happens inside StartCoroutine,
	/// before the first yield.
	/// </summary>
	IEnumerator WaitForSave()
	{
		while (!WiiManager.pLastSaveComplete)
		{
			ShowDialogBox(false);
			yield return 0;
		}
		
		SetUnPauseVar();
		WiiManager.pSlotIndex = -1;
		UiInterface.SetExclusive(null, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
		UiGameMenu.pQuitToMainMenu = true;
		RsResourceManager.LoadLevel("GameMenu");
	}
	
	/// <summary>
	/// A save is forced first. In the editor the game quits and loads the menu at once; on the
	/// device, WaitForSave holds the level load until the save finishes.
	/// </summary>
	public void OnYesButton()
	{
		WiiManager.ForcedSaveRecord3();
		
		// Must set pInsideDrill to false here, 
		// because the Unpause will always check for InsideDrill (so home button must work when not inside gameplay)
		WiiManager.pInsideDrill = false;
		mVisible = false; // no need to restore back state, going to quit anyway
		mOnControllError = false; // will be setup depending on the condition by its calling function
		
		if (Application.isEditor)
		{
			SetUnPauseVar();
			WiiManager.pSlotIndex = -1;
			ShowDialogBox(false);
			UiInterface.SetExclusive(null, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
			UiGameMenu.pQuitToMainMenu = true;
			GameManager.OnGameQuit();
			RsResourceManager.LoadLevel("GameMenu");
			return;
		}
		
		GameManager.OnGameQuit();
		StartCoroutine(WaitForSave());
	}
	
	/// <summary>
	/// Closes the quit dialog and restamps mFrameCount, so the same press is ignored for 10 frames.
	/// After an error pause, the game unpauses only if no Wii message is still pending.
	/// </summary>
	public void OnNoButton()
	{
		UiHelp.mSkipFrame = true;
		ShowDialogBox(false);
		mFrameCount = Time.frameCount;
		
		if (mOnControllError)
		{
			// re-enable one message scanner
			WiiManager.mDisableWiiMessageController = -1;

			// message will be disable automatically inside UnPauseGame
			// only if pWiiMessage == WiiMessageType.None
			if (WiiManager.pWiiMessage == WiiMessageType.None)
			{
				UnPauseGame(mControllerNum);
			}
		}
	}
	
	/// <summary>
	/// true disables this component, which stops its Update, and gives the dialog exclusive focus
	/// with its first two buttons. false takes focus back and hides those buttons. The text is set
	/// in both cases.
	/// </summary>
	void ShowDialogBox(bool inFlag)
	{
		enabled = !inFlag;
		
		if (inFlag)
		{
			mGenericDB._MessageObject = gameObject;
			UiInterface.SetExclusive(mGenericDB, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
			
			mGenericDB.SetPriority(5);
		}
		else
		{
			mGenericDB._MessageObject = null;
			UiInterface.SetExclusive(this, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
			
			mGenericDB.SetPriority(5);
		}
		GameManager.EnableCursorManager(inFlag);
		mGenericDB.SetText("Return to the Main Menu?", false);
		mGenericDB.SetButtonVisibility(inFlag, inFlag, false, false);
		mGenericDB.enabled = inFlag;
		UiInterface.MarkInputProcessed();
	}
	
	public static void DisableMsgBox()
	{
		mGenericMsgBox.enabled = false;
	}
	
	public static void ShowGenericMsgBox(string inDisplayText)
	{
		mGenericMsgBox.SetText(inDisplayText, false);
		mGenericMsgBox.enabled = true;
	}

	/// <summary>
	/// Message only: all four buttons are hidden.
	/// </summary>
	public static void ShowDialogBox(bool inFlag, GameObject inObj, string inDisplayText)
	{
		mGenericDB._MessageObject = inObj;
		mGenericDB.SetText(inDisplayText, false);
		mGenericDB.SetButtonVisibility(false, false, false, false);
		mGenericDB.enabled = inFlag;
		UiInterface.MarkInputProcessed();
	}

	/// <summary>
	/// Yes/No style: the first two buttons follow inFlag, and the calling menu is disabled while
	/// the dialog shows. inScript may be null.
	/// </summary>
	public static void ShowDialogBox(bool inFlag, UiInterface inScript, GameObject inObj, string inDisplayText)
	{
		if (inScript != null)
		{
			inScript.SetDisabled(inFlag);
		}
		mGenericDB._MessageObject = inObj;
		mGenericDB.SetText(inDisplayText, false);
		mGenericDB.SetButtonVisibility(inFlag, inFlag, false, false);
		mGenericDB.enabled = inFlag;
		UiInterface.MarkInputProcessed();
	}
	
	/// <summary>
	/// Only the third button is shown. Unlike the other overloads, inScript is used without a null
	/// check.
	/// </summary>
	public static void ShowOKDialog(bool inFlag, UiInterface inScript, GameObject inObj, string inDisplayText)
	{
		inScript.SetDisabled(inFlag);
		
		mGenericDB._MessageObject = inObj;
		mGenericDB.SetText(inDisplayText, false);
		mGenericDB.SetButtonVisibility(false, false, inFlag, false);
		mGenericDB.enabled = inFlag;
		UiInterface.MarkInputProcessed();
	}
	
	/// <summary>
	/// Only the button chosen by the fifth argument of SetButtonVisibility is shown.
	/// </summary>
	public static void ShowAButtonDialog(bool inFlag, UiInterface inScript, GameObject inObj, string inDisplayText)
	{
		if (inScript != null)
		{
			inScript.SetDisabled(inFlag);
		}
		mGenericDB._MessageObject = inObj;
		mGenericDB.SetText(inDisplayText, false);
		mGenericDB.SetButtonVisibility(false, false, false, false, true);
		mGenericDB.enabled = inFlag;
		UiInterface.MarkInputProcessed();
	}
	
	public void ProcessReset()
	{
		if (RsResourceManager.IsResetEnabled())
		{
			// Started by name so that ResetProc can stop itself with StopCoroutine("ResetProc").
			StartCoroutine("ResetProc");
		}
	}

	/// <summary>
	/// Each slot whose id is not -1 copies its guest flag and id into the player at the same index,
	/// so pPlayers needs at least as many entries as mPlayerSlotIds. Non-guests start a data load.
	/// The controller count becomes pPlayerCount, or 1 when that is 0. If any load started, the
	/// routine waits for loading and saving to finish before resetting.
	/// </summary>
	IEnumerator ResetProc()
	{
		bool lLoading = false;
		for (int i = 0; i < UiProfiles.mPlayerSlotIds.Length; i++)
		{
			if (UiProfiles.mPlayerSlotIds[i].pValue != -1)
			{
				PlayerManager.pInstance.pPlayers[i].mIsGuest = UiProfiles.mPlayerIsGuest[i].pValue;
				PlayerManager.pInstance.pPlayers[i].mProfileID = UiProfiles.mPlayerSlotIds[i].pValue;
				
				if (!PlayerManager.pInstance.pPlayers[i].mIsGuest)
				{
					PlayerManager.pInstance.pPlayers[i].pProfileData.mToBeLoaded = true;
					WiiManager.LoadUserDataBySlot(PlayerManager.pInstance.pPlayers[i].mProfileID, true);
					lLoading = true;
				}
			}
		}
		WiiInputControl.pNbControllers = (uint)((UiPlayerMenu.pPlayerCount != 0) ? UiPlayerMenu.pPlayerCount : 1);
		while (lLoading && (!WiiManager.pIsLoaded || !WiiManager.pLastSaveComplete))
		{
			yield return 0;
		}
		
		RsResourceManager.ProcessReset();
		StopCoroutine("ResetProc");
		yield return 1;
	}
}
