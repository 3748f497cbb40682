/*
 * Turns Wii input into dodge directions. Gesture recognition in the base class is switched off in
 * Awake. Each frame with a controller detected, the base processing runs, and then one DodgeEvent
 * (LEFT, RIGHT or CENTER) is sent to mGameInstance. CENTER is sent whenever no lean is found.
 */
using UnityEngine;

public class DodgeBallGameCM : WiiControllerManager
{
    private const float DODGE_TRIGGER_THRESHOLD = 2.0f;
    private const float ROTATION_THRESHOLD = .2f;
	
	
    /// <summary>
    /// AWAKE
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // This is set after base.Awake, so it is the value in effect once setup finishes.
        mbProcessGestures = false; // manual gesture identificaiton
    }
	
    /// <summary>
    /// Process And Send Events
    /// </summary>
    protected override void ProcessAndSendEvents()
    {
		
		WiiDevType type;
        WiiInput.Probe(mControllerNum, out type);
		
		// With no device at mControllerNum, the method returns before the base processing, so no
		// event is sent that frame.
		if (type == WiiDevType.NONE)
			return;
		
        base.ProcessAndSendEvents();
        if (mGameInstance.mInputStyle == InputStyle.REMOTE || mGameInstance.mInputStyle == InputStyle.NUNCHUK)
        {
            // using Wii remote
            WiiRemote state = WiiInput.GetControllerState(mControllerNum);
            Vector2 v = state.verticalOrientation;
            // Example: y = -0.3 gives LEFT, y = 0.3 gives RIGHT, and any y from -0.2 to 0.2
            // inclusive gives CENTER.
            if (v.y < -ROTATION_THRESHOLD)
            {
                mGameInstance.SendInputEvent(new DodgeBallGame.DodgeEvent(DodgeBallGame.DodgeDirection.LEFT));
            }
            else if (state.verticalOrientation.y > ROTATION_THRESHOLD)
            {
                mGameInstance.SendInputEvent(new DodgeBallGame.DodgeEvent(DodgeBallGame.DodgeDirection.RIGHT));
            }
            else
            {
                mGameInstance.SendInputEvent(new DodgeBallGame.DodgeEvent(DodgeBallGame.DodgeDirection.CENTER));
            }
        }
        else
        {
            // using Wii Balance arch
            WiiBalanceBoard state = WiiInput.GetWiiBalanceBoardState();
            // The left pads are tested first, so LEFT wins if both sides pass TGC_WEIGHT_RATIO
            // times mTgcWeight.
            if (state.GetWeight(WiiBalanceBoard.TOP_LEFT) + state.GetWeight(WiiBalanceBoard.BOTTOM_LEFT) > WiiBalanceBoardManager.TGC_WEIGHT_RATIO * mWiiBalanceBoardManager.mTgcWeight)
            {
                // left stepping
                mGameInstance.SendInputEvent(new DodgeBallGame.DodgeEvent(DodgeBallGame.DodgeDirection.LEFT));
            }
            else if (state.GetWeight(WiiBalanceBoard.TOP_RIGHT) + state.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT) > WiiBalanceBoardManager.TGC_WEIGHT_RATIO * mWiiBalanceBoardManager.mTgcWeight)
            {
                // right stepping
                mGameInstance.SendInputEvent(new DodgeBallGame.DodgeEvent(DodgeBallGame.DodgeDirection.RIGHT));
            }
            else
            {
                mGameInstance.SendInputEvent(new DodgeBallGame.DodgeEvent(DodgeBallGame.DodgeDirection.CENTER));
            }
        }
    }
	
}
