/*
 * Lets the player choose single or multiplayer: both choices clear the profile slots, set the
 * controller count to 1 or 2 and move the game menu to PROFILES. Multiplayer without a second
 * controller (outside the editor) shows an A-button dialog instead. Update closes that dialog once
 * it has been up for a second and controller 1 reports a device. pPlayerCount is kept in a
 * PersistInt, and UpdatePlayerInfo reads it to choose the next menu state.
 */
using UnityEngine;

public class UiPlayerMenu : UiInterface
{
	private static PersistInt mPlayerCount = new PersistInt("Pm_mPlayerCount", 0);
	
	public static int pPlayerCount
	{
		get { return mPlayerCount.pValue; }
		set { mPlayerCount.pValue = value;}
	}
	
	public override void Start()
	{
		base.Start();
		if (UiGameMenu.pInstance != null)
		{
			UiGameMenu.pInstance.pCursorManager.SetPlayerInControl(0);
		}
		
		base.UpdateFocusItems();
	}
	
	private bool mIsDialogOn = false;
	/// <summary>
	/// Seconds the dialog has been open, capped at 1. Input is ignored until it reaches 1.
	/// </summary>
	private float mValidClick = 0.0f;
	public override void Update()
	{
		base.Update();
		if (mIsDialogOn)
		{
			mValidClick += Time.deltaTime;
			if (mValidClick > 1.0f){ mValidClick = 1.0f; }
			
			if (mValidClick >= 1.0f)
			{
				// Any status other than NODEVICE_ERR counts, so connecting controller 2 closes the
				// dialog. Multiplayer must then be clicked again to continue.
				bool lPadPressed = WiiInput.GetControllerState(1).error != WiiErrorStatus.NODEVICE_ERR;
				if (lPadPressed || Input.GetButtonUp("WiiMappedA_TestOnly"))
				{
					mIsDialogOn = false;
					mValidClick = 0.0f;
					UiPauseMenu.ShowDialogBox(false, this, null, "");
				}
			}
		}
		else if (Input.GetButtonUp("WiiMappedB_TestOnly"))
		{
			ProcessClicked(FindItem("Back"));
		}
	}
	
	void GoBack()
	{
		// Back is ignored until UiClickTime reports that enough time has passed.
		if (UiClickTime.HasTimeElapsed())
		{
			UiGameMenu.pInstance.GoToMenuState(MenuState.MAINMENU);
		}
	}
	
	/// <summary>
	/// Cursor control goes back to player 1 each time the menu is enabled. The controller count is
	/// kept while the game menu is in the PROFILES state.
	/// </summary>
	void OnEnable() 
	{
		if (UiGameMenu.pInstance != null)
		{
		    UiGameMenu.pInstance.pCursorManager.SetPlayerInControl(0);
		}
		
		// resetting nb controllers to 1 when entering the menu : cool since user could
		// have connected two controllers but hasn't selected multiplayer mode!
		if ((UiGameMenu.pInstance != null) && (UiGameMenu.pInstance.pMenuState != MenuState.PROFILES)
			)
		{
			WiiInputControl.pNbControllers = 1;
		}
		
	}
	
	public override void ProcessClicked(UiItem inItem)
	{
		base.ProcessClicked(inItem);
		
		string itemName = inItem.GetName();
		if (itemName == "Singleplayer")
		{
			ResetInfo();
			UiGameMenu.pInstance.GoToMenuState(MenuState.PROFILES);
			WiiInputControl.pNbControllers = 1;
			PlayerManager.pInstance.pIsSinglePlayer = true;
		}
		else if (itemName == "Multiplayer")
		{
			if (WiiInput.GetControllerState(1).error == WiiErrorStatus.NODEVICE_ERR && !Application.isEditor)
			{
				UiPauseMenu.ShowAButtonDialog(true, this, gameObject, "Connect Player 2 Wii Remote to continue");
				mIsDialogOn = true;
			}
			else
			{
				ResetInfo();
				UiGameMenu.pInstance.GoToMenuState(MenuState.PROFILES);
				WiiInputControl.pNbControllers = 2;
				PlayerManager.pInstance.pIsSinglePlayer = false;
			}
		}
		else if (itemName == "Back")
		{
			GoBack();
		}
	}
	
	public void ResetInfo()
	{
		for (int i = 0; i < PlayerManager.pInstance.pPlayers.Length; i++)
		{
			UiProfiles.ResetProfileSlot(i);
		}
		
		pPlayerCount = 0;
	}
	
	/// <summary>
	/// Single player, or a second chosen player, moves on to SELECTION. Otherwise player 2 gets the
	/// cursor and the menu stays on PROFILES to pick a second profile.
	/// </summary>
	public void UpdatePlayerInfo()
	{
		if (PlayerManager.pInstance.pIsSinglePlayer)
		{
			UiGameMenu.pInstance.pCursorManager.SetPlayerInControl(0);
			UiGameMenu.pInstance.GoToMenuState(MenuState.SELECTION);
		}
		else if (pPlayerCount == 2)
		{
			UiGameMenu.pInstance.pCursorManager.SetPlayerInControl(0);
			UiGameMenu.pInstance.GoToMenuState(MenuState.SELECTION);
		}
		else
		{
			UiGameMenu.pInstance.pCursorManager.SetPlayerInControl(1);
			UiGameMenu.pInstance.GoToMenuState(MenuState.PROFILES);
		}
	}
	
}
