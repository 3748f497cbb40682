using UnityEngine;

public class BballShootingGameCM : WiiControllerManager
{
	#region Constants
	private const float ACC_SERVE_TRIGGER_THRESHOLD = 1f;
	private const float ACC_JUMP_TRIGGER_THRESHOLD = 3f;
	//========================================================
	private const float JUMP_THRESHOLD_PERCENTAGE = 0.65f;
	#endregion Constants
	
	#region Members
	private float mPreviousAccZ;
	private double mPrevWeight;
	#endregion Members

    #region MonoBehaviour Functions
    //========================================================
    protected override void Awake()
    {
        base.Awake();

        // No need to process gestures.
        mbProcessGestures = false;
    }
    #endregion MonoBehaviour Functions
	
	#region wiiControllerManager Functions
	//========================================================
	protected override void ProcessAndSendEvents()
	{
		// If no wiimote connected, return immediately.
		WiiDevType wiiDeviceType;
		WiiInput.Probe(mControllerNum, out wiiDeviceType);
		if (wiiDeviceType == WiiDevType.NONE)
			return;

		// Get events from GestureRecognizer and send them to mini game.
		base.ProcessAndSendEvents();
		
		// Get controller state.
		WiiRemote controllerState = WiiInput.GetControllerState(mControllerNum);
		
		// If we find a jump event, send jump event to the mini game.
		if (Jump())
			mGameInstance.SendInputEvent(new BballShootingGame.BballShootingEvent(BballShootingGame.Action.JUMP));

        if (controllerState.acceleration.z > ACC_SERVE_TRIGGER_THRESHOLD &&
            mPreviousAccZ < ACC_SERVE_TRIGGER_THRESHOLD)
        {
            if (controllerState.acceleration.y > .3)
                mGameInstance.SendInputEvent(new BballShootingGame.BballShootingEvent(BballShootingGame.Action.SHOOT));
        }

		// save the prev acceleration z to detect trigger
		mPreviousAccZ = controllerState.acceleration.z;
	}

    protected bool Jump()
    {
        bool jumped = false;

        if (mGameInstance.mInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD)
        {
            // Get Wii balance board state.
            WiiBalanceBoard boardState = WiiInput.GetWiiBalanceBoardState();

            double weight = boardState.GetWeight(WiiBalanceBoard.TOP_LEFT) + boardState.GetWeight(WiiBalanceBoard.BOTTOM_LEFT);

            double EPSILON = mWiiBalanceBoardManager.mTgcWeight * 0.15;

            if (weight > JUMP_THRESHOLD_PERCENTAGE * mWiiBalanceBoardManager.mTgcWeight && weight < mPrevWeight &&
                boardState.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT) > EPSILON && boardState.GetWeight(WiiBalanceBoard.TOP_RIGHT) > EPSILON)
                jumped = true;

            // update prevWeight
            mPrevWeight = weight;
        }
        else
        {
            // Get controller state.
            WiiRemote controllerState = WiiInput.GetControllerState(mControllerNum);

            // if the acceleration is > 1f
            if (controllerState.acceleration.z > ACC_SERVE_TRIGGER_THRESHOLD &&
                mPreviousAccZ < ACC_SERVE_TRIGGER_THRESHOLD)
            {
                // if the previous acceleration is < 1, we just start 
                // swinging the arm
                if (controllerState.acceleration.y < .5)
                    jumped = true;
            }
        }
        return jumped;
    }
	#endregion wiiControllerManager Functions
}
