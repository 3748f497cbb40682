/*
 * Menu listing the controller styles a game supports. When a style other than Remote is chosen, it
 * checks that a nunchuk is actually attached. InitMenu rebuilds the list from a bit mask, and
 * ProcessSelected records the style, disabling the menu and starting a check for non-Remote
 * styles. Update repeats the device probe every frame until it succeeds, then clears the error and
 * re-enables the menu. In the editor no probe runs, and the pending style is accepted on the next
 * frame.
 */
using UnityEngine;

public class UiControlsSelectionMenu : UiMenu
{
    /// <summary>
    /// Fixed pool of the four possible entries, in index order REMOTE, NUNCHUK,
    /// REMOTE_WITH_BALANCE_BOARD, NUNCHUK_WITH_BALANCE_BOARD.
    /// </summary>
    private UiItem[] mMenuItems = new UiItem[4];

    public GameManager mGameManager;
    private UiItem remoteUiItem;
    private UiItem nunchukUiItem;
    private UiItem remoteBalanceBoardUiItem;
    private UiItem nunchukBalanceBoardUiItem;
    
    /// <summary>
    /// True while a chosen style still awaits a successful controller probe.
    /// </summary>
    private bool mErrorCheck = false;
    private InputStyle mInputStyle;
    
    public override void Initialize(UiInterface parentInt)
    {
        base.Initialize(parentInt);

        mMenuItems[0] = FindItem("Remote");
        mMenuItems[1] = FindItem("Nunchuk");
        mMenuItems[2] = FindItem("RemoteBalanceBoard");
        mMenuItems[3] = FindItem("NunchukBalanceBoard");
    }
    
    public void InitMenu(byte inputStylesSupported)
    {
        mInputStyle = InputStyle.NONE;

        mErrorCheck = false;
        
        // Every entry is removed before re-adding, so a later call with a smaller mask drops
        // options, and the listed order stays fixed.
        for (int lIdx = 0; lIdx < mMenuItems.Length; lIdx++)
        {
            RemoveItem(mMenuItems[lIdx]);
        }

        if ((inputStylesSupported & (int) (InputStyle.REMOTE)) != 0)      
        {
            AddItem(mMenuItems[0]);
        }

        if ((inputStylesSupported & (int) (InputStyle.NUNCHUK)) != 0)     
        {
            AddItem(mMenuItems[1]);
        }
        
        if ((inputStylesSupported & (int) (InputStyle.REMOTE_WITH_BALANCE_BOARD)) != 0)     
        {
            AddItem(mMenuItems[2]);
        }
        
        if ((inputStylesSupported & (int) (InputStyle.NUNCHUK_WITH_BALANCE_BOARD)) != 0)     
        {
            AddItem(mMenuItems[3]);
        }
    }   
    
	public override void ProcessSelected(UiItem item, int idx)
	{
        base.ProcessSelected(item, idx);
        
        string name = item.GetName();
        
        if (name == "Remote")
        {
            mErrorCheck = false;
            mInputStyle = InputStyle.REMOTE;
        }
        else if (name == "Nunchuk")
        {		
            // Nunchuk and balance-board styles need a device check, so the menu is locked until
            // Update clears it.
            mErrorCheck = true;
            _Disabled = true;
            mInputStyle = InputStyle.NUNCHUK;
        }
        else if (name == "RemoteBalanceBoard")
        {
            mErrorCheck = true;
            _Disabled = true;
            mInputStyle = InputStyle.REMOTE_WITH_BALANCE_BOARD;
        }
        else if (name == "NunchukBalanceBoard")
        {
            mErrorCheck = true;
            _Disabled = true;
            mInputStyle = InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
        }
    }
    
    public override void Update()
    {
        base.Update();

        // A failed probe leaves mErrorCheck true, so the next frame probes again. Success ends the
        // check, and the else branch then resets everything on the following frame.
        if (mErrorCheck && 
            !Application.isEditor)
        {   
            mErrorCheck = !CheckController();
        }
        else if (mInputStyle != InputStyle.NONE)
        {
            mGameManager.SetErrorMsg(false, "None");
            mErrorCheck = false;
            _Disabled = false;
            mInputStyle = InputStyle.NONE;
        }   
    }
    
    private bool CheckController()
    {
        // Only nunchuk styles can fail; REMOTE_WITH_BALANCE_BOARD passes whatever device is found.
        bool lErrFlag = (mInputStyle == InputStyle.NUNCHUK) ||
                        (mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD);
        // Check nunchuk connection
        WiiDevType   lWiiDevType = (WiiDevType) 0xFF;
        uint lDevIdx = (uint) WiiInput.mouseController;
        
        // Probes the device on the channel given by WiiInput.mouseController and compares the
        // result with NUNCHUK.
        WiiInput.Probe( lDevIdx, out lWiiDevType );
        if (lErrFlag && (lWiiDevType != WiiDevType.NUNCHUK)) 
        {   
            mGameManager.SetErrorMsg(true, "Nunchuk");                
            return false;
        }
        return true;
    }   
}
