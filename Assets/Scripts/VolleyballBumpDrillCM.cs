/*
 * Turns Wii Remote motion into volleyball bump events. ProcessAndSendEvents returns early when no
 * controller is detected, and otherwise sends one VBEventDup each time forward acceleration
 * crosses the threshold. The direction comes from the nunchuk stick or the balance board,
 * depending on the game's input style.
 */
using UnityEngine;

public class VolleyballBumpDrillCM : WiiControllerManager
{
	private const float ACC_BUMP_TRIGGER_THRESHOLD = 1.0f;
		
	private float mPreviousAccZ;

	public float _BalanceWeightThreshold = 0.6f;
	
	protected override void Awake ()
	{
		base.Awake ();
		mbProcessGestures = false;
	}
		
	protected override void ProcessAndSendEvents ()
	{
		WiiDevType wiiDevType;
		
		WiiInput.Probe(mControllerNum, out wiiDevType);
		if (wiiDevType == WiiDevType.NONE)
			return;
			
		base.ProcessAndSendEvents ();

		WiiRemote wiiState = WiiInput.GetControllerState(mControllerNum);
		Vector3 currentAcc = wiiState.acceleration;
		
		// Fires only when z rises past 1.0 from below, because mPreviousAccZ holds the last
		// frame's value. Readings of 0.8 then 1.2 send one event; 1.2 then 1.3 send none. Right is
		// checked before left, and anything else counts as middle.
		if(currentAcc.z > ACC_BUMP_TRIGGER_THRESHOLD && mPreviousAccZ < ACC_BUMP_TRIGGER_THRESHOLD)
		{
			if (IsGestureRight())
			{
				mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup (GestureDirectionDup.RIGHT));
			}
			else if (IsGestureLeft())
			{
				mGameInstance.SendInputEvent (new VBVolleyball.VBEventDup (GestureDirectionDup.LEFT));
			}
			else {
				mGameInstance.SendInputEvent (new VBVolleyball.VBEventDup (GestureDirectionDup.MIDDLE));
			}
		}
		
		mPreviousAccZ = wiiState.acceleration.z;
	}

	public bool IsGestureRight()
	{
		WiiRemote wiiState = WiiInput.GetControllerState (mControllerNum);
		
		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK)
		{
			if(wiiState.nunchuk.stick.x > 0) 
				return true;
		}

		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
		{
			WiiBalanceBoard wiiBBState = WiiInput.GetWiiBalanceBoardState();

			// Sensors 0 and 1 count as right, and IsGestureLeft uses 2 and 3. With a threshold of
			// 0.6 and mTgcWeight of 50, the pair must exceed 30.
			if(wiiBBState.GetWeight (0) + wiiBBState.GetWeight (1) > _BalanceWeightThreshold * mWiiBalanceBoardManager.mTgcWeight)
				return true;
			else return false;
		}

		return false;		
	}
	
	public bool IsGestureLeft()
	{
		WiiRemote wiiState = WiiInput.GetControllerState (mControllerNum);
		
		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK)
		{
			if(wiiState.nunchuk.stick.x < 0) 
				return true;
		}

		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
		{
			WiiBalanceBoard wiiBBState = WiiInput.GetWiiBalanceBoardState();
			
			if(wiiBBState.GetWeight (2) + wiiBBState.GetWeight (3) > _BalanceWeightThreshold * mWiiBalanceBoardManager.mTgcWeight)
				return true;

			else return false;
		}
		
		return false;		
	}	
}
