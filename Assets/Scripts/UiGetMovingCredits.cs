/*
 * Runs the credits screen on top of UiCredits. The end of the scroll and the OK button both send
 * the game menu to the "Options" screen. The mapped B button clicks the close button that Start
 * looked up.
 */
using System;
using UnityEngine;

public class UiGetMovingCredits : UiCredits
{
    [System.NonSerialized]
    public static MenuState mCurrentSelection;
    private UiItem mCloseButton = null;

    private void GoBack()
    {
        if (mCurrentSelection == MenuState.CREDITS)
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.CREDITS);
        }
        else
        {
            UiGameMenu.pInstance.GoToMenuState(MenuState.MAINMENU);
        }
    }


    public override void Update()
    {
        base.Update();

        if (_Disabled)
        {
            return;
        }


        // Does nothing until Start has found CloseBtn.
        if (Input.GetButtonUp("WiiMappedB_TestOnly") && mCloseButton != null)
        {
            base.ProcessClicked(mCloseButton);
        }
    }    

    public override void EndScroll()
    {
        base.EndScroll();
        GotoMenu();
    }

    public void OnOKButton()
    {
        GotoMenu();
    }
    public void GotoMenu()
    {
        // The menu is located by the GameObject name "PfUiGameMenu", so an object with that name
        // and component must exist.
        UiGameMenu ui = (UiGameMenu)GameObject.Find("PfUiGameMenu").GetComponent("UiGameMenu");

        ui.GoToMenuState("Options");
    }

    private void Start()
    {
        base.Start();
        mCloseButton  = FindItem( "CloseBtn" );
    }
}
