/*
 * Second-level drill menu. ShowDrill shows only the items whose names contain a given drill name,
 * records that name, and shows its background. A click on a drill item sets the game's drill id
 * from the item name and moves to locations, or moves to high scores when the menu is in
 * high-score mode. Back, or the B button, returns to the drills menu.
 */
using UnityEngine;

public class UiDrillSubMenu : UiInterface
{
    /// <summary>
    /// Set by each ShowDrill call to whether any item matched.
    /// </summary>
    private bool mIsInSubMenu = false;
    public bool pIsSubMenu
    {
        get
        {
            return mIsInSubMenu;
        }
    }

    /// <summary>
    /// Keeps the last drill name that matched; an unmatched call leaves it unchanged.
    /// </summary>
    private string mDrillName = "";
    public string pDrillName
    {
        get
        {
            return mDrillName;
        }
    }

    public bool ShowDrill(string drillName)
    {
        bool lFound = false;

        // Enable proper buttons
        foreach (UiItem item in mItems)
        {
            string name = item.GetName();
            // A substring match, so every item whose name contains drillName is shown; an empty
            // drillName matches all items.
            if (name.Contains(drillName))
            {
                lFound = true;
                item.SetVisibility(true);
            }
            else if (name != "Back")
            {
                item.SetVisibility(false);
            }
        }

        mIsInSubMenu = lFound;
        if (lFound)
        {
            mDrillName = drillName;
            // The background is looked up by the lower-cased drill name.
            UiGameMenu.pInstance.ShowBackgroundMenu(drillName.ToLower());
        }

        return lFound;
    }

    void OnEnable()
    {
        UpdateFocusItems();
    }

    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);
        string lName = inItem.GetName();

        if (lName == "Back")
        {
            GoBack();
        }
        else if (UiGameMenu.pInstance.pIsHighScores)
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.HIGHSCORES);
        }
        else //drills
        {
            // The item name must equal a drill level name for the drill id to change; otherwise
            // the previous id stays.
            UiDrillMode.SetGameId(ref lName);
            UiGameMenu.pInstance.GoToMenuState(MenuState.LOCATIONS);
        }
    }

    public override void ProcessHoverExit(UiItem inItem)
    {
        base.ProcessHoverExit(inItem);
    }

    public override void ProcessHoverEnter(UiItem inItem)
    {
        base.ProcessHoverEnter(inItem);
    }

    private void GoBack()
    {
        UiGameMenu.pInstance.GoToMenuState(MenuState.DRILLS);
    }

    public override void Update()
    {
        base.Update();

        // The B button works as Back once the click delay has passed.
        if (Input.GetButtonUp("WiiMappedB_TestOnly") && UiClickTime.HasTimeElapsed())
        {
            ProcessClicked(FindItem("Back"));
        }
    }

}
