/*
 * An IMGUI keyboard window for editing a player name. Enabling it disables the UiAVCreator on the
 * same object and every UiAVPartMenu below it, and loads the name of the player in the selected
 * profile slot. Disabling re-enables them and stores the text as that slot's display name.
 * OnWindowGUI turns selection-grid clicks into typing, Shift, Lock and Delete. Enter either
 * disables the component, which triggers the save, or shows a duplicate-name message in the shared
 * generic dialog and clears the text.
 */
using System;
using System.Text;
using UnityEngine;

public class UiKeyboard : MonoBehaviour
{
    public GUISkin _Skin;
    private const int WINDOW_ID = 1234;
    /// <summary>
    /// Each table holds 44 entries, so the grid is four rows of 11, and entries are matched by
    /// index between the lowercase and capital tables.
    /// </summary>
    private const int KEYS_PER_ROW = 11;
    /// <summary>
    /// This caps only characters appended from the grid; text loaded on enable or set through pText
    /// is not limited by it.
    /// </summary>
    private const int MAX_CHARACTERS = 20;
    /// <summary>
    /// The empty entry before "Space" shows a blank key; clicking it appends nothing but still
    /// clears a one-shot Shift.
    /// </summary>
    private string[] mKeys = new string[] 
                                    {  "1",
                                       "2",
                                       "3",
                                       "4",
                                       "5",
                                       "6",
                                       "7",
                                       "8",
                                       "9",
                                       "0",
                                       "_",
                                       "q",
                                       "w",
                                       "e",
                                       "r",
                                       "t",
                                       "y",
                                       "u",
                                       "i",
                                       "o",
                                       "p",
                                       "a",
                                       "s",
                                       "d",
                                       "f",
                                       "g",
                                       "h",
                                       "j",
                                       "k",
                                       "l",
                                       "Shift",
                                       "z",
                                       "x",
                                       "c",
                                       "v",
                                       "b",
                                       "n",
                                       "m",
                                       "Lock",
                                       "[-]",
                                       "Del",
                                       "Enter",
                                       "",  // space
                                       "Space"           // space
                                     };

    /// <summary>
    /// Besides letter case, the capital table swaps "_" for "-".
    /// </summary>
    private string[] mKeysCaps = new string[] 
                                        {  "1",
                                           "2",
                                           "3",
                                           "4",
                                           "5",
                                           "6",
                                           "7",
                                           "8",
                                           "9",
                                           "0",
                                           "-",
                                           "Q",
                                           "W",
                                           "E",
                                           "R",
                                           "T",
                                           "Y",
                                           "U",
                                           "I",
                                           "O",
                                           "P",
                                           "A",
                                           "S",
                                           "D",
                                           "F",
                                           "G",
                                           "H",
                                           "J",
                                           "K",
                                           "L",
                                           "Shift",
                                           "Z",
                                           "X",
                                           "C",
                                           "V",
                                           "B",
                                           "N",
                                           "M",
                                           "Lock",
                                           "[-]",
                                           "Del",
                                           "Enter",
                                           "",  // space
                                           "Space" // space
                                         };

    private Rect mKeyboardWindowRect;
    private Rect mKeyboardRect;
    private Rect mInputRect;
    /// <summary>
    /// Lock stays on until "[-]" is pressed, while Shift is also cleared by the next appended key.
    /// </summary>
    private bool mLocked;
    private bool mShift;
    /// <summary>
    /// While true, both OnGUI and the window callback return early, so the keyboard window is not
    /// drawn until the dialog's OK reaches OnOkClicked.
    /// </summary>
    private bool mIsDialogActive = false;
    private StringBuilder mInputText = new StringBuilder(MAX_CHARACTERS);
    private UiGenericDB mGenericDB;

    public string pText
    {
        get
        {
            return mInputText.ToString();
        }
        set
        {
            mInputText.Length = 0;
            mInputText.Append(value);
        }
    }

    private bool pIsShifted
    {
        get 
        {
            return mShift || mLocked;
        }
    }

    private string[] pKeys
    {
        get 
        {
            return pIsShifted ? mKeysCaps : mKeys;
        } 
    }

    private void Start()
    {
        GameObject go = GameObject.Find("PfUiGenericDB");
        // The dialog object has to exist when this starts; it is looked up once and reused.
        mGenericDB = go.GetComponent(typeof(UiGenericDB)) as UiGenericDB;
    }

    private void OnGUI()
    {
        if(WiiManager.pIsGamePaused	|| mIsDialogActive == true)
            return;

        // GUI.Window returns the window rectangle after any drag, so storing it keeps the window's
        // position between frames.
        mKeyboardWindowRect = GUI.Window(WINDOW_ID, mKeyboardWindowRect, OnWindowGUI, "Keyboard");
    }
    
    private void OnEnable()
    {
        UiAVCreator avCreatorMenu = (UiAVCreator)GetComponent("UiAVCreator");
        // The cast and field write need a UiAVCreator on this same object; while typing, the
        // creator and its part menus are marked disabled.
        avCreatorMenu._Disabled = true;

        // Passing true includes inactive children, so part menus that are currently hidden are
        // disabled too.
        Component[] comp = this.gameObject.GetComponentsInChildren(typeof(UiAVPartMenu), true);
        foreach (Component co in comp)
        {
            UiAVPartMenu partsMenu = (UiAVPartMenu)co;
            partsMenu._Disabled = true;
        }

        // If no player is in the selected slot, the previous buffer text is kept.
        PlayerData player = PlayerManager.pInstance.GetPlayerDataFromSlot(UiProfiles.pSlotIdx);
        if (player != null)
        {
            pText = player.GetPlayerName();
        }
    }

    private void OnDisable()
    {
        UiAVCreator avCreatorMenu = (UiAVCreator)GetComponent("UiAVCreator");
        avCreatorMenu._Disabled = false;

        Component[] comp = this.gameObject.GetComponentsInChildren(typeof(UiAVPartMenu), true);
        foreach (Component co in comp)
        {
            UiAVPartMenu partsMenu = (UiAVPartMenu)co;
            partsMenu._Disabled = false;
        }

        int profileSelected = UiProfiles.pSlotIdx;
        // Slot numbers start at 1 while display names are indexed from 0, hence the minus one.
        // This runs on every disable, so the buffer is saved even when the keyboard is turned off
        // from outside.
        ProfileDisplayData.pInstance.SetDisplayName((profileSelected - 1), pText);
    }

    private void OnOkClicked()
    {
        if (mGenericDB != null)
        {
            mGenericDB.enabled = false;
            mIsDialogActive = false;
        }
    }

    private void ShowDialogBox()
    {
        if (mGenericDB != null)
        {
            mGenericDB.enabled = true;
            // Passing false makes the dialog text non-interactive; OnOkClicked, reached through
            // SendMessage, closes it and clears mIsDialogActive.
            mGenericDB.SetText("Name already exists", false);
            mGenericDB.SetButtonVisibility(false, false, true, false);
            mGenericDB._MessageObject = gameObject;
            mGenericDB._OKMessage = "OnOkClicked";
            mGenericDB.SetPriority(0);
            mIsDialogActive = true;
        }
    }

    private bool IsValidEntry()
    {
        bool valid = true;
        if (ProfileDisplayData.pInstance != null)
        {
            string[] displayNames = ProfileDisplayData.pInstance.pDisplayNames;

            if (displayNames != null
            && displayNames.Length > 0)
            {
                int num = displayNames.Length;
                for (int i = 0; i < num; i++)
                {
                    // Slot i+1 is skipped when it is the one being edited, and names compare
                    // case-insensitively but untrimmed, so "Bob " does not match "Bob".
                    if (displayNames[i] != null
                    && (i + 1) != UiProfiles.pSlotIdx && displayNames[i].ToLower() == pText.ToLower())
                    {
                        valid = false;
                        break;
                    }
                }
            }
        }

        return valid;
    }

    private void OnWindowGUI(int inWindowID)
    {
        if(WiiManager.pIsGamePaused
        || mIsDialogActive == true)
            return;

        GUI.skin = _Skin;
        GUI.Box(mInputRect, mInputText.ToString());

        // With -1 as the current selection, SelectionGrid returns -1 unless a key was clicked this
        // frame, so each click is handled once.
        int selected = GUI.SelectionGrid(mKeyboardRect, -1, pKeys, KEYS_PER_ROW);
        if(selected != -1)
        {
            // pKeys returns the same table the grid was drawn from, because the shift state has
            // not changed yet in this call.
            string s = pKeys[selected];
            if(s == "Shift")
            {
                // Shift only turns on here; it is turned off by "[-]" or by the next appended
                // character.
                mShift = true;
            }
            else if(s == "Lock")
            {
                mLocked = true;
            }
            else if(s == "[-]")
            {
                mLocked = false;
                mShift = false;
            }
            else if(s == "Del")
            {
                if(mInputText.Length > 0) 
                {
                    mInputText.Remove(mInputText.Length-1, 1);
                }
            }
            else if(s == "Enter")
            {
                if (IsValidEntry() == true)
                {
                    // Disabling runs OnDisable, which saves the name and re-enables the creator
                    // menus.
                    enabled = false;
                }
                else
                {
                    ShowDialogBox();
                    // The text is cleared after opening the dialog, so typing starts over once it
                    // closes.
                    pText = "";
                }
            }
            else
            {
                if(s == "Space")
                {
                    s = " ";
                }

                // Characters beyond MAX_CHARACTERS are dropped silently, and Shift stays on in
                // that case.
                if(mInputText.Length < MAX_CHARACTERS)
                {
                    mInputText.Append(s);
                    mShift = false;
                }
            }
        }
    }
}
