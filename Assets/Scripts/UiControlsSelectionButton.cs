/*
 * Fills two reusable buttons with the controller styles allowed by an InputStyle bit mask and
 * reports the chosen style to sibling components through OnControlsSelected. ShowInputptions hides
 * both buttons, then walks the styles in a fixed order: remote, nunchuk, remote with balance
 * board, nunchuk with balance board. Each set flag goes to the next free button, which is renamed
 * after the style and labelled from _ControllerText. The first button filled is clicked at once,
 * so a default selection is announced, and later clicks are decoded by the names given here.
 * Initialize must run first to create the two slots.
 */
using UnityEngine;
using System;

public class UiControlsSelectionButton : UiInterface
{
    [Serializable]
    public class StringInfo
    {
        public string _ControlText;
        public InputStyle _ControlId;
    }

    public StringInfo[] _ControllerText;
    
    private UiItem[] mItems;

    public override void Initialize()
    {
        base.Initialize();

        mItems = new UiItem[2];
        
        mItems[0] = FindItem("Control01");
        mItems[1] = FindItem("Control02");
    }

    public void ShowInputptions(byte inControlOptions)
    {
        // Index of the next free button; it also serves as the test for the first style found.
        int lIdx = 0;
        mItems[0].SetVisibility(false);
        mItems[1].SetVisibility(false);
        
        if ((inControlOptions & (int) InputStyle.REMOTE) != 0)
        {
            mItems[lIdx].SetVisibility(true);
            mItems[lIdx].SetName("REMOTE");
            mItems[lIdx].SetText(GetMessage(InputStyle.REMOTE));
            if (lIdx == 0)
            {
                ProcessClicked(mItems[lIdx]);
            }
            
            lIdx++;
        }
        
        if ((inControlOptions & (int) InputStyle.NUNCHUK) != 0)
        {
            mItems[lIdx].SetVisibility(true);
            mItems[lIdx].SetName("NUNCHUK");
            mItems[lIdx].SetText(GetMessage(InputStyle.NUNCHUK));
            if (lIdx == 0)
            {
                ProcessClicked(mItems[lIdx]);
            }
            
            lIdx++;
        }
        
        if ((inControlOptions & (int) InputStyle.REMOTE_WITH_BALANCE_BOARD) != 0)
        {
            mItems[lIdx].SetVisibility(true);
            mItems[lIdx].SetName("REMOTE_WITH_BALANCE_BOARD");
            mItems[lIdx].SetText(GetMessage(InputStyle.REMOTE_WITH_BALANCE_BOARD));
            if (lIdx == 0)
            {
                ProcessClicked(mItems[lIdx]);
            }
            
            lIdx++;
        }
        
        if ((inControlOptions & (int) InputStyle.NUNCHUK_WITH_BALANCE_BOARD) != 0)
        {
            mItems[lIdx].SetVisibility(true);
            mItems[lIdx].SetName("NUNCHUK_WITH_BALANCE_BOARD");
            mItems[lIdx].SetText(GetMessage(InputStyle.NUNCHUK_WITH_BALANCE_BOARD));
            if (lIdx == 0)
            {
                ProcessClicked(mItems[lIdx]);
            }
            
            lIdx++;
        }

        // Passes when at most two styles were placed, matching the two buttons.
        UtDebug.Assert(lIdx < mItems.Length+1, " more than 2 options are set for control selection : " + lIdx + " attay cnt: " + mItems.Length + " !!");
    }
    
    /// <summary>
    /// Linear search of _ControllerText for the entry whose _ControlId equals inStyle; when ids
    /// repeat, the first match wins.
    /// </summary>
    private string GetMessage(InputStyle inStyle)
    {
        int lIdx = 0;

        for (lIdx = 0; lIdx < _ControllerText.Length; lIdx++)
        {
            if (_ControllerText[lIdx]._ControlId == inStyle)
            {
                break;
            }
        }
        
        return _ControllerText[lIdx]._ControlText;
    }

    /// <summary>
    /// Decodes the names assigned in ShowInputptions; any other item name sends nothing.
    /// </summary>
    public override void ProcessClicked(UiItem inItem)
    {
        string lName = inItem.GetName();
        if (lName == "REMOTE")
        {
            SendMessage("OnControlsSelected", InputStyle.REMOTE);
        }
        else if (lName == "REMOTE_WITH_BALANCE_BOARD")
        {
            SendMessage("OnControlsSelected", InputStyle.REMOTE_WITH_BALANCE_BOARD);
        }
        else if (lName == "NUNCHUK")
        {
            SendMessage("OnControlsSelected", InputStyle.NUNCHUK);
        }
        else if (lName == "NUNCHUK_WITH_BALANCE_BOARD")
        {
            SendMessage("OnControlsSelected", InputStyle.NUNCHUK_WITH_BALANCE_BOARD);
        }
    }
}
