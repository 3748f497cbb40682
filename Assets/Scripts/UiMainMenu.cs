using UnityEngine;

/**
 * @brief UI main menu. Also part of CUiInterface.
  */
public class UiMainMenu : UiInterface
{
    private bool mWaitingState = false;

    /** @brief reimplemented CUiInterface.Process given item. */
    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);
        string name = inItem.GetName();
        switch (name)
        {
            case "Play":
                GameManager.mGamePlayMode = GamePlayMode.QUICK_PLAY;
                UiGameMenu.pInstance.GoToMenuState(name);
                break;
            case "Routines":
                UiRoutines.pRoutineStartIndex = 0;   //reset the routine start indexes on going to menu
                GameManager.mGamePlayMode = GamePlayMode.ROUTINE;
                UiGameMenu.pInstance.GoToMenuState("Play");
                break;
            case "Profiles":
            case "HighScores":
            case "Achievements":
            case "Options":
            case "Credits":
                UiGameMenu.pInstance.GoToMenuState(name);
                break;
        }
    }

    #region Start, Enable, and Disable

    /** @brief Monobehavior Start function. */
    public override void Start()
    {
        base.UpdateFocusItems();
    }

    #endregion

    /** @brief Monobehavior update function. */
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

}
