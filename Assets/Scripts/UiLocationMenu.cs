using System;
using UnityEngine;

/**
 * @brief UI Location Menu.
  */
public class UiLocationMenu : UiInterface
{

    #region Start, Enable, and Disable

    /** @brief Monobehavior Start function. */
    public override void Start()
    {
        base.UpdateFocusItems();
    }

    #endregion

    /** @brief reimplemented CUiInterface.Process given item. */
    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);
        string lName = inItem.GetName();
        if (lName == "Random")
        {
            int index = UnityEngine.Random.Range(3, 13);
            lName = mItems[index].GetName();
        }
        else if (lName == "Back")
        {
            GoBack();
            return;
        }

        bool lSkyboxValue = false;
        if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
        {
            lSkyboxValue = DrillData.ValidateSkyBoxLocations(GameManager.mDrillId);
        }
        else
        {
            Routine lRoutine = RoutineData.pInstance.GetRoutine(UiRoutines.pSelectedRoutineId);

            if(lRoutine != null)
                lSkyboxValue = DrillData.ValidateSkyBoxLocations(lRoutine._Drills[0]._DrillID);
        }
        
        if (lSkyboxValue)
            GameManager.mIsSkybox = true;
        else
            GameManager.mIsSkybox = false;

        //Set the location
        GameManager.mLocation = lName;

        if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.ROUTINEDIFFICULTY);
            return;
        }

        //Load the level
        string lDrillLevel = DrillData.mDrillLevels[(int)GameManager.mDrillId];
        RsResourceManager.LoadLevel(lDrillLevel);
    }

    /** @brief This is called when going back, this will determine how to
     *   display the drills.
     *  
     *   If the game is being played from the main menu, this will return
     *   to the drill menu.
     *  
     *   If the game is being played from the drill sub menu, this will
     *   return to the drill sub menu and show its background.
     *  
     *   In routine mode this returns to the routines menu.*/
    private void GoBack()
    {
        if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
        {
            if (UiGameMenu.pInstance.pDrillSubMenu.pIsSubMenu)
            {
                UiGameMenu.pInstance.GoToMenuState(MenuState.DRILLSUBMENU);
                UiGameMenu.pInstance.ShowBackgroundMenu(UiGameMenu.pInstance.pDrillSubMenu.pDrillName.ToLower());
            }
            else
            {
                UiGameMenu.pInstance.GoToMenuState(MenuState.DRILLS);
            }
        }
        else
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.ROUTINES);
        }
    }

    /** @brief Monobehavior update function. */
    public override void Update()
    {
        base.Update();
        if (UiInterface.mClickProcessedFrame != Time.frameCount)
        {
            if (Input.GetButtonUp("WiiMappedB_TestOnly") && UiClickTime.HasTimeElapsed())
            {
                ProcessClicked(FindItem("Back"));
            }
        }
    }
}
