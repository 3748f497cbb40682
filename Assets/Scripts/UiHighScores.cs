/*
 * Shows high scores across two screens. The first screen chooses drills or routines; the second
 * shows five score rows for one entry. Drills use ids 0 to 17 directly. Routines use ids from 18
 * up, turned into a save id by indexing pRoutineSaveIds with id minus 18. Previous and next wrap
 * within mFirstId..mLastId and reset the rows to the top, while up and down scroll the rows. Back
 * leaves the table for the first screen, and from the first screen it goes to the main menu.
 */
using System;
using UnityEngine;
using RENTELIO.Social;

/**
 * @brief UI high scores. Also part of CUiInterface.
 */

public class UiHighScores : UiInterface
{
    #region Member Data

    /// <summary>
    /// True on the drills-or-routines choice screen; stepping and scrolling only act when it is
    /// false.
    /// </summary>
    private bool mIsMainScreen = true;
    private UiItem mDrillInterface = null;
    /// <summary>
    /// The position in the combined drill/routine id range, not necessarily the key passed to the
    /// score lookup.
    /// </summary>
    private int mDrillId = -1;

    private bool mIsRoutineSelected;
    /// <summary>
    /// Inclusive bounds used by the previous/next wrap-around.
    /// </summary>
    private int mLastId;
    private int mFirstId;
    /// <summary>
    /// Index of the score entry shown in the first row, clamped to 0..5 by the up and down buttons.
    /// </summary>
    private int mItemIndex;
    #endregion

    #region Start, Enable, and Disable

    /** @brief Monobehavior Start function. */
    public override void Start()
    {
        base.Start();
        ShowScreen(true);        
    }

    private void ShowScreen(bool firstScreen)
    {
        foreach (UiItem item in mItems)
        {
            String name = item.GetName();
            // With firstScreen true, the table background and Score rows are hidden and the choice
            // items are shown; false does the reverse. "Back" is left as it is in both cases.
            if (name == "BkgHighScores" || name.StartsWith("Score"))
            {
                item.SetVisibility(!firstScreen);
            }
            else if (name != "Back")
                item.SetVisibility(firstScreen);

        }
        // Focus is refreshed after the visibility changes.
        UpdateFocusItems();
    }

    #endregion

    /** @brief Iterates over game Ids to generate proper table */
    private void GenerateTable(int inGameID)
    {
        // A missing ProductData or score list logs an error and leaves the rows unchanged.
        ScoreList inScoreList = ProductData.pInstance != null ? ProductData.pInstance.GetHighScores(inGameID): null;
        
        if (inScoreList == null)
        {
            UtDebug.LogError(" *************** ProductData / score list not Initialize *****************");
            return;
        }

        ScoreListEntry[] scoreList = inScoreList.mEntries;

        // Five consecutive entries go into Score1..Score5. With mItemIndex 2, entries 2 to 6 fill
        // the rows; at the clamp value 5, entries 5 to 9 are read, so the entry array needs at
        // least ten items.
        int jIndex = mItemIndex + 5;
        
        for (int i = mItemIndex, j = 1; i < jIndex; i++, j++)
        {

            UiItem scoreItem = FindItem("Score" + j);
            if (scoreItem != null)
            {
                UiItem name = scoreItem.FindChildItemAt(0);
                UiItem score = scoreItem.FindChildItemAt(1);


                // A profile id of -1 marks an empty slot, shown as "NA" and "-". Other ids are
                // 1-based, so id 3 reads pDisplayNames[2].
                if (scoreList[i].mProfileID != -1)
                {
                    name.SetText(ProfileDisplayData.pInstance.pDisplayNames[scoreList[i].mProfileID - 1]);
                    score.SetText(scoreList[i].mScore.ToString());
                }
                else
                {
                    name.SetText("NA");
                    score.SetText("-");
                }
            }
        }
    }

    /** @brief Call this function when going to the high score menu, this will
     *  stuff the correct high scores into the table. */
    public  void InitTable()
    {                
        ShowScreen(false);
        if (mDrillInterface == null)
        {
            mDrillInterface = FindItem("TxtDrillName");
        }

        UtDebug.Assert(mDrillInterface != null, " Drill interface not found");

        int lHighScoreID = 0;
        if (mIsRoutineSelected)
        {
            // Routines always open on the first one: 18 minus 18 selects pRoutineSaveIds[0], and
            // that save id keys both the routine name and the scores.
            mDrillId = 18;

            lHighScoreID = RoutineData.pInstance.pRoutineSaveIds[mDrillId - 18];

            Routine lRoutine = RoutineData.pInstance.GetRoutine(lHighScoreID);
            mDrillInterface.SetText(lRoutine._Name);
        }
        else
        {
            // Drills open on the drill currently set in GameManager.
            mDrillId = (int)GameManager.mDrillId;

            lHighScoreID = mDrillId;
            mDrillInterface.SetText( DrillData.GetDrillName((DrillID)mDrillId) );
        }

        GenerateTable(lHighScoreID);
    }        

    private void GoBack()
    {
        // From the table, the matching drill or routine background is hidden and the choice screen
        // returns. From the choice screen the menu goes to MAINMENU. Both paths leave the flags
        // ready for the choice screen.
        if (!mIsMainScreen)
        {
            if (mIsRoutineSelected)
            {
                FindItem("BkgHighScoresRoutines").SetVisibility(false);
            }
            else
            {
                FindItem("BkgHighScoresDrill").SetVisibility(false);
            }
            mIsMainScreen = true;
            mIsRoutineSelected = false;
            ShowScreen(true);
        }
        else
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.MAINMENU);
            mIsMainScreen = true;                
            mIsRoutineSelected = false;            
        }
    }

    /** @brief Monobehavior update function. */
    public override void Update()
    {
        base.Update();
        // Input is handled only while this screen is visible.
        if (!_Visible)
        {
            return;
        }

        WiiRemote wii = WiiInput.GetControllerState(0);               

        // Back is honoured at most once per frame and only after the post-click delay.
        if ((mClickProcessedFrame != Time.frameCount) && UiClickTime.HasTimeElapsed())
        {
            if (wii.GetButtonUp(WiiButton.B) || Application.isEditor && Input.GetKeyUp(KeyCode.B))
            {
                ProcessClicked(FindItem("Back"));
                return;
            }
        }

        // && binds tighter than ||, so the editor key test is one operand and the remote button
        // the other. X or the Z button steps forward and Z or the C button steps back, only on the
        // table screen.
        if (Application.isEditor && Input.GetKeyUp(KeyCode.X) || wii.GetButtonUp(WiiButton.NUNCHUK_BUTTON_Z))
        {
            if (!mIsMainScreen)
            { 
                ShowNextDrillScore();
            }                 
        }
        else if (Application.isEditor && Input.GetKeyUp(KeyCode.Z) || wii.GetButtonUp(WiiButton.NUNCHUK_BUTTON_C))
        {            
            if (!mIsMainScreen) { 
                ShowPrvDrillScore();
            }
        }            
    }

    /** @brief reimplemented CUiInterface.Process given item. */
    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);
        string name = inItem.GetName();
        if (name == "Drills")
        {
            mIsMainScreen = false;            
            mIsRoutineSelected = false;
            mFirstId = 0;
            // The drill range is 0 to 17 inclusive.
            mLastId = 17;
            InitTable();
            FindItem("BkgHighScoresDrill").SetVisibility(true);
            FindItem("BkgHighScoresRoutines").SetVisibility(false);
        }
        else if (name == "Routines")
        {
            mIsMainScreen = false;
            mIsRoutineSelected = true;
            if (RoutineData.pInstance.pRoutineSaveIds != null)
            {
                mFirstId = 18;
                // With three routine save ids, the range becomes 18 to 20.
                mLastId = 18 + RoutineData.pInstance.pRoutineSaveIds.Length - 1;
            }
            InitTable();
            FindItem("BkgHighScoresDrill").SetVisibility(false);
            FindItem("BkgHighScoresRoutines").SetVisibility(true);
        }
        else if (name == "TxtPrv")
        {
            ShowPrvDrillScore();
        }
        else if (name == "TxtNext")
        {
            ShowNextDrillScore();
        }
        else if (name == "TxtUp")
        {
            mItemIndex--;
            // The up button scrolls toward the first entry, stopping at 0.
            if (mItemIndex < 0) mItemIndex = 0;
            int id;
            if (mIsRoutineSelected)
            {
                int index = mDrillId - 18;
                // A routine position outside the save id array falls back to key 0.
                if (index >= 0 && index < RoutineData.pInstance.pRoutineSaveIds.Length)
                {
                    id = RoutineData.pInstance.pRoutineSaveIds[index];
                }
                else id = 0;
            }
            else
            {
                id = mDrillId;
            }
            GenerateTable(id);
        }
        else if (name == "TxtDown")
        {
            mItemIndex++;
            // The down button scrolls forward, stopping at 5.
            if (mItemIndex > 5) mItemIndex = 5;
            int id;
            if (mIsRoutineSelected)
            {
                int index = mDrillId - 18;
                if (index >= 0 && index < RoutineData.pInstance.pRoutineSaveIds.Length)
                {
                    id = RoutineData.pInstance.pRoutineSaveIds[index];
                }
                else id = 0;
            }
            else
            {
                id = mDrillId;
            }
            GenerateTable(id);
        }
        else if (name == "Back")
        {            
            GoBack();
        }
    }
    private void ShowPrvDrillScore()
    {
        // Stepping resets the rows to the top; at mFirstId, stepping back wraps to mLastId
        // (drills: 0 goes to 17).
        mItemIndex = 0;
        mDrillId--;
        if (mDrillId < mFirstId)
        {
            mDrillId = mLastId;
        }
        int id;
        if (mIsRoutineSelected)
        {
            int index = mDrillId - 18;
            if (index >= 0 && index < RoutineData.pInstance.pRoutineSaveIds.Length)
            {
                id = RoutineData.pInstance.pRoutineSaveIds[index];
            }
            else id = 0;

            Routine lRoutine = RoutineData.pInstance.GetRoutine(id);
            mDrillInterface.SetText(lRoutine._Name);
        }
        else
        {
            id = mDrillId;
            mDrillInterface.SetText(DrillData.GetDrillName((DrillID)mDrillId));
        }

        GenerateTable(id);
    }
    private void ShowNextDrillScore()
    {
        // At mLastId, stepping forward wraps to mFirstId (routines with three saves: 20 goes to
        // 18).
        mItemIndex = 0;
        mDrillId++;
        if (mDrillId > mLastId)
        {
            mDrillId = mFirstId;
        }

        int id;
        if (mIsRoutineSelected)
        {
            int index = mDrillId - 18;
            if (index >= 0 && index < RoutineData.pInstance.pRoutineSaveIds.Length)
            {
                id = RoutineData.pInstance.pRoutineSaveIds[index];
            }
            else id = 0;

            Routine lRoutine = RoutineData.pInstance.GetRoutine(id);
            mDrillInterface.SetText(lRoutine._Name);
        }
        else
        {
            id = mDrillId;
            mDrillInterface.SetText(DrillData.GetDrillName((DrillID)mDrillId));
        }
        GenerateTable(id);
    }
}
