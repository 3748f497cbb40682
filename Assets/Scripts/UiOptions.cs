/*
 * Runs the options screen, which leads either to a balance-board check or to the credits. The
 * check hides this screen's buttons and hands control to the board manager on the same object.
 * Credits disables this screen and enables the credits components. Whether the check button is
 * visible tells which state is active: if it is visible, close goes to the main menu; if not,
 * close cancels the check and restores the buttons.
 */
using UnityEngine;

/**
 * @brief UI option menu. Also part of CUiInterface.
 */
public class UiOptions : UiInterface
{
    #region Member Data
    private UiGetMovingCredits mCredits;
    private UiCreditsScroll mCreditScroll;
    private WiiBalanceBoardManager mBBManager = null;
    private UiItem mBBCheckButton = null;
    #endregion

    /** @brief Monobehavior start function. */
    private void Start()
    {
        mCredits = this.GetComponent(typeof(UiGetMovingCredits)) as UiGetMovingCredits;

        // A child named "PfUiCreditsScroll" must exist, or t is null and the next line throws.
        Transform t = this.transform.FindChild("PfUiCreditsScroll");
        mCreditScroll = t.GetComponent(typeof(UiCreditsScroll)) as UiCreditsScroll;

        mBBManager = this.GetComponent(typeof(WiiBalanceBoardManager)) as WiiBalanceBoardManager;

        mBBCheckButton = FindItem("BBCheck");
        UpdateFocusItems();
        
    }

    /** @brief Hide/Show Buttons based on visibility of balance board screens
     */
    public void ShowButtons(bool isShow)
    {
        // Each button is disabled whenever it is hidden, so a hidden button cannot take focus or
        // clicks.
        mBBCheckButton.SetVisibility(isShow);
        mBBCheckButton.SetDisabled(!isShow);

        UiItem lItem = FindItem("Credits");
        lItem.SetVisibility(isShow);
        lItem.SetDisabled(!isShow);
    }

    /** @brief reimplemented CUiInterface.Process given item. */
    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);
        string name = inItem.GetName();

        if (name == "BBCheck")
        {
            ShowButtons(false);
            mBBManager.Init(0, this);
        }
        else if (name == "Credits")
        {
            this.enabled = false;
            mCredits.enabled = true;
            mCreditScroll.enabled = true;
        }
        else if (name == "CloseBtn")
        {
            // A visible check button means the plain options screen is up; otherwise the board
            // check is running and gets cancelled.
            if (mBBCheckButton.IsVisible())
            {
                UiGameMenu.pInstance.GoToMenuState("MainMenu");
            }
            else
            {
                mBBManager.InitializationDone(false);
                mBBManager.enabled = false;
                ShowButtons(true);
            }
        }
    }

    /** @brief Monobehavior update function. */
    public void Update()
    {
        // The B button closes only from the plain options screen; during the board check it does
        // nothing here.
        if ( UiClickTime.HasTimeElapsed() && Input.GetButtonUp("WiiMappedB_TestOnly"))
        {
            if (mBBCheckButton.IsVisible())
            {
                ProcessClicked(FindItem("CloseBtn"));
            }
        }
        base.Update();
    }
}
