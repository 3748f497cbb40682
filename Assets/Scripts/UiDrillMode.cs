using UnityEngine;

public class UiDrillMode : UiInterface
{
    // Start is called just before any of the
    // Update methods is called the first time.
	
    bool mWaitingState = false;
	
	public override void Start()
	{
		base.Start();
		UpdateFocusItems();
	}
	
	//Disable items that are not going to be seen in multiplayer.
	public void OnEnable()
	{
        DisableDrillsNotValidForMP(this);
	}	
        private void SetVisibility(UiItem item,bool isDisable) 
		{
            if (item != null)
            {
                item.SetVisibility(!isDisable);
                if (isDisable)
                {
                    item.SetInteractive(false);
                }
                else
                {
                    item.SetInteractive(true);
                }
            }
        }
     
	private void DisableDrillsNotValidForMP(UiInterface interfaceUi)
	{
		// The singleton will not be set on the ui highscore screens so ignore testing
        if(UiGameMenu.pInstance.pMenuState != MenuState.HIGHSCORES)
		{
            bool isDisable = false;
            if (PlayerManager.pInstance != null)
            {
                isDisable = PlayerManager.pInstance.pIsSinglePlayer == false ? true : false;
            }

	        string[] drillList = DrillData.pDisableDrillsForMP;
	        UiItem item = null;
	 
	        foreach(string drillMenu in drillList)
	        {
                if (interfaceUi.GetName() == "UiDrillSubMenu" && (drillMenu == "Pinball"))
                {
                    item = interfaceUi.FindItem("Anim" + drillMenu);

                    SetVisibility(item, isDisable);
                }

				item = interfaceUi.FindItem(drillMenu);
				
				SetVisibility(item, isDisable);	   	
			}       
	    }    
	}

    private void GoBack()
    {
	    // We have to mark input processed when changing off runner state, because those states skip the 
	    // end-of-frame input processed.
	    MarkInputProcessed();
		
		// Clear input axis cache, in case non-member inputs are cached.
		Input.ResetInputAxes();

        if (UiGameMenu.pInstance.pMenuState == MenuState.HIGHSCORES)
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.MAINMENU);
            
        }
        else
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.SELECTION);
        }

    }


    public override void Update()
    {
        base.Update();

        if (!_Visible)
        {
            return;
        }

        // Respond to inputs.
        if (mClickProcessedFrame != Time.frameCount && Input.GetButtonUp("WiiMappedB_TestOnly"))
        {
            if (UiClickTime.HasTimeElapsed())
            {
                ProcessClicked(FindItem("Back"));
            }
        }

        if ( mWaitingState &&
            WiiManager.pIsLoaded &&
            WiiManager.pWiiState != WiiState.RUNNING )
        {
            enabled = false;
            mWaitingState = false;
        }
    }

    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);

        string lName = inItem.GetName();

        if (lName == "Back")
        {
            GoBack();
        }
        else if (UiGameMenu.pInstance.pDrillSubMenu.ShowDrill(lName))
        {
			DisableDrillsNotValidForMP(UiGameMenu.pInstance.pDrillSubMenu);
            UiGameMenu.pInstance.GoToMenuState(MenuState.DRILLSUBMENU);
        }
        else if (UiGameMenu.pInstance.pIsHighScores)
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.HIGHSCORES);
        }
		else
        {
            SetGameId(ref lName);
            UiGameMenu.pInstance.GoToMenuState(MenuState.LOCATIONS);
		}
    }
	
	public static void SetGameId(ref string inLevel)
	{
		string[] lDrillLevels = DrillData.mDrillLevels;
		int i = 0;
		while ( i < lDrillLevels.Length )
		{
			if ( string.Compare(inLevel, lDrillLevels[i]) == 0 )
			{
               	GameManager.mDrillId = (DrillID)i;
                break;
			}
			
			++i;
		}
	}
}
