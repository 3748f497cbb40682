/*
 * Runs a two-page routine menu: a scrollable list of five routine buttons, and a drill panel that
 * shows the chosen routine's name and up to five of its drills. Clicking a routine button looks
 * the routine up by the button's text and stores its id in persistent state. It then fills the
 * drill panel and, after the slide duration, a coroutine swaps the list for the panel; Back or the
 * B button reverses this. The selected id and the list's scroll offset live in PersistInt statics,
 * so they survive re-enabling, and OnEnable reopens the panel directly when the menu was reached
 * from the locations state.
 */
using UnityEngine;
using System.Collections;

public class UiRoutines : UiInterface
{
    /// <summary>
    /// Prefix shared by the list buttons BtnRoutine1 to BtnRoutine5; ProcessClicked recognises a
    /// routine click by the name containing this prefix.
    /// </summary>
    private const string RoutineBtnName = "BtnRoutine";
    private static Routine mSelectedRoutine = null;

    /// <summary>
    /// Id of the routine whose drills were last shown; get and set go straight through to the
    /// persisted value, which starts at -1.
    /// </summary>
    public static int pSelectedRoutineId
    {
        get { return mSelectedRoutineId.pValue; }
        set { mSelectedRoutineId.pValue = value; }
    }

    /// <summary>
    /// Index in the routine array of the routine on the first list button; UpdateRoutineList clamps
    /// it after every change.
    /// </summary>
    public static int pRoutineStartIndex
    {
        get { return mRoutineStartIndex.pValue; }
        set { mRoutineStartIndex.pValue = value; }
    }

    private static PersistInt mSelectedRoutineId = new PersistInt("Fu_mSelectedRoutineId", -1);
    private static PersistInt mRoutineStartIndex = new PersistInt("Fu_mRoutineStartIndex", 0);


    /// <summary>
    /// Drill panel found in Awake; while it is visible, clicks other than Back are ignored.
    /// </summary>
    UiItem mUiDrillList;

    /// <summary>
    /// True while the pointer is over Back, so the A button in Update does not also leave for
    /// locations.
    /// </summary>
    bool mOnBButton;


    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);
        if (inItem.GetName() == "Back")
        {
            GoBack();
            return;
        }
        // Scrolling and routine picks only react while the drill panel is hidden.
        if (!mUiDrillList.IsVisible())
        {
            if (inItem.GetName() == "BtnWfRoutinesDown")
            {
                // Moves the window by one; UpdateRoutineList then clamps the new offset and
                // redraws the buttons.
                ++pRoutineStartIndex;
                UpdateRoutineList();
            }
            else if (inItem.GetName() == "BtnWfRoutinesUp")
            {
                --pRoutineStartIndex;
                UpdateRoutineList();
            }
            else if (inItem.GetName().Contains(RoutineBtnName))
            {
                // The routine is matched by the label text and the current player mode, so a
                // button's text must equal a routine name.
                Routine route = RoutineData.pInstance.GetRoutine(inItem.GetText (), PlayerManager.pInstance.pIsSinglePlayer);
                if (route != null)
                {
                    pSelectedRoutineId = (int)route.pRoutineId;
                    UpdateUIDrillList(pSelectedRoutineId);
                    enabled = true;
                    UiGameMenu.pInstance.GoToMenuState(MenuState.ROUTINES);
                    // The panel appears only once the slide duration has passed, and the list
                    // buttons are hidden at the same moment.
                    StartCoroutine(MakeDrillListVisible(true));
                }
            }
        }
    }

    public override void ProcessHoverExit(UiItem item)
    {
        base.ProcessHoverExit(item);
        if (mOnBButton)
            mOnBButton = false;
    }

    public override void ProcessHoverEnter(UiItem item)
    {
        base.ProcessHoverEnter(item);
        if (item.GetName() == "Back")
            mOnBButton = true;
    }

    public override void Start()
    {
        base.Start();
    }
    
    private void UpdateUIDrillList(DrillID iRoutineId)
    {
        // A DrillID is cast to its integer value and handled like any routine id.
        UpdateUIDrillList((int)iRoutineId);
    }

    private void UpdateUIDrillList(int iRoutineId)
    {
        Routine routine = RoutineData.pInstance.GetRoutine(iRoutineId);

        RoutineDrill[] drills = routine._Drills;

        // Clears all five slots first, so a routine with fewer drills leaves no names from the
        // routine shown before.
        for (int i = 0; i < 5; ++i)
        {

            string dName = "TxtRoutineDrill" + (i +1);
            UiItem text = mUiDrillList.FindChildItem(dName);
            if (text != null)
            {
                
                text.SetText(string.Empty);
                text.SetDisabled(false);
               
            }
        }

        // Drill i goes into slot i + 1; for example, three drills fill TxtRoutineDrill1 to 3, and
        // slots 4 and 5 stay empty from the clearing pass.
        for (int i = 0; i < drills.Length; ++i)
        {
            string dName = "TxtRoutineDrill" + (i + 1);
            UiItem text = mUiDrillList.FindChildItem(dName);
            if (text != null)
            {
                text.SetText(DrillData.GetDrillName(drills[i]._DrillID));
                text.SetDisabled(false);
                
            }
        }

        UiItem routineName = mUiDrillList.FindChildItem("TxtRoutineName");

        routineName.SetText(routine._Name);

    }

    /// <summary>
    /// Waits _SlideDuration, then shows or hides the panel and sets the routine list to the
    /// opposite visibility.
    /// </summary>
    IEnumerator MakeDrillListVisible(bool iVisibility)
    {       
        yield return new WaitForSeconds(_SlideDuration);

        mUiDrillList.SetVisibility(iVisibility);

        MakeRoutineListVisible(!iVisibility);
    }
    
    /// <summary>
    /// The up and down arrows and all five routine buttons are shown or hidden together.
    /// </summary>
    private void MakeRoutineListVisible(bool iVisibility)
    {

        UiItem gotoUp = FindItem("BtnWfRoutinesUp");
        gotoUp.SetVisibility(iVisibility);


        gotoUp = FindItem("BtnWfRoutinesDown");
        gotoUp.SetVisibility(iVisibility);  

        for (int i = 1; i <= 5; ++i)
        {
            gotoUp = FindItem(RoutineBtnName + i);
            gotoUp.SetVisibility(iVisibility);
        }
    }

    //index from 1
    private UiItem GetButton(int iIndex)
    {
        // Negative indices return null without a lookup.
        if (iIndex < 0)
            return null;

        string btnName = RoutineBtnName + iIndex;

        UiItem button = FindItem(btnName);

        return button;
    }

    private void UpdateRoutineList()
    {
        if(RoutineData.pInstance == null)
        {
            return;
        }
        Routine[] routines = RoutineData.pInstance.GetRoutines(PlayerManager.pInstance.pIsSinglePlayer);

        // Clamps the offset: below zero it becomes 0, and when five or fewer routines remain it is
        // pinned to show the last five. For example, with 8 routines an offset of 4 leaves 4, so
        // it becomes 3 and the buttons show routines 3 to 7.
        if(pRoutineStartIndex < 0)
        {
            pRoutineStartIndex = 0;
        }

        if(routines.Length - pRoutineStartIndex <= 5)
        {
            pRoutineStartIndex = routines.Length - 5;
        }

        if (routines != null)
        {
            // Button k (1 to 5) shows routine pRoutineStartIndex + k - 1 and is enabled.
            for (int i = pRoutineStartIndex; i < pRoutineStartIndex + 5; ++i)
            {

                UiItem button = GetButton(i - pRoutineStartIndex  + 1);

                if (button == null)
                    continue;


                button.SetText(routines[i]._Name);
                button.SetDisabled(false);
            }
        }
    }

    public override void SlideInEnd()
    {
        base.SlideInEnd();
        UpdateFocusItems();
    }

    void OnEnable()
    {
        

        // Counts up from button 1 until GetButton finds none, disabling each; UpdateRoutineList
        // then re-enables the five it fills.
        for (int i = 0; ; ++i)
        {
            UiItem button = GetButton(i + 1);
            if (button == null)
                break;
            button.SetDisabled(true);
        }
        
        UpdateRoutineList();

        if(UiGameMenu.pInstance == null)
        {
            return;
        }
        
        // Returning from locations reopens the drill panel at once. It shows RoutineData's current
        // routine if there is one, else the last selected id.
        if (UiGameMenu.pInstance.pLastMenuState == MenuState.LOCATIONS)
        {
            if(RoutineData.pInstance.pCurrentRoutine != null)
            {
                UpdateUIDrillList(RoutineData.pInstance.pCurrentRoutine.pRoutineId);
            }
            else
            {
                UpdateUIDrillList(pSelectedRoutineId);
            }
            MakeRoutineListVisible(false);
            mUiDrillList.SetVisibility(true);
        }

        UpdateFocusItems();
    }

    void Awake()
    {
        base.Awake();
 
        // Every other method reads this field, so Awake must run before them.
        mUiDrillList = FindItem("BkgRoutinesSubMenu");

    }

    void GoBack()
    {
        // With the panel open, Back stays in the routines state; from the list it goes to
        // selection unless the last state was locations.
        if (mUiDrillList.IsVisible())
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.ROUTINES);
        }
        else if (UiGameMenu.pInstance.pLastMenuState == MenuState.LOCATIONS)
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.ROUTINES);
        }
        else
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.SELECTION);
        }

        if (mUiDrillList.IsVisible())
        {
            StartCoroutine(MakeDrillListVisible(false));
        }
    }

    public override void Update()
    {
        base.Update();

        // B acts as Back, but only once UiClickTime reports that enough time has passed since the
        // last click.
        if (Input.GetButtonUp("WiiMappedB_TestOnly") && UiClickTime.HasTimeElapsed())
        {
            ProcessClicked(FindItem("Back"));
        }
        else if(Input.GetButtonUp ("WiiMappedA_TestOnly") && mUiDrillList.IsVisible () && Application.isEditor && !mOnBButton)
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.LOCATIONS);
        }

        // A on the open panel, with Back not hovered, slides the panel away and moves to
        // locations; in the editor this runs in the same frame as the branch above.
        if (mUiDrillList.IsVisible() && Input.GetButtonUp("WiiMappedA_TestOnly") && !mOnBButton)
        {
            StartCoroutine(MakeDrillListVisible(false));            
            UiGameMenu.pInstance.GoToMenuState(MenuState.LOCATIONS);
        }
    }
}
