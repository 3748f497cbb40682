/*
 * Turns Wii remote and nunchuk acceleration, plus balance board weights, into boxing events on
 * each call. A punch fires only when z acceleration rises through its threshold, so the previous
 * frame's values are kept and updated at the end. Both punch checks are skipped while the game's
 * current action is a kick. Duck and kick checks run only in the balance board input style.
 */
using UnityEngine;

using VeldaLin.Common;
using VeldaLin.Wii;

public class BoxingGameCM : WiiControllerManager 
{
	/// <summary>
	/// The remote's z acceleration must rise past this to count as a right punch. Because the
	/// previous frame must be below it, holding the remote above it fires only once.
	/// </summary>
	private const float ACC_BOX_TRIGGER_THRESHOLD 	= 2f;
	private const float ACC_NUNCHUK_THRESHOLD		= 2f;
	private const float PUNCH_THRESHOLD				= -0.75f;
	private const float DUCK_THRESHOLD				= 0.3f;
	
	/// <summary>
	/// Z acceleration from the last call that got past the device probe, used for the rising-edge
	/// test.
	/// </summary>
	private float mPreviousAccZ;
	private float mPreviousNunchukAccZ;
	
    protected override void ProcessAndSendEvents()
    {
		WiiDevType type;
		WiiInput.Probe(mControllerNum, out type);
		if(type == WiiDevType.NONE)
			return;
		
		base.ProcessAndSendEvents();

		WiiRemote remote = WiiInput.GetControllerState(mControllerNum);
		// If the game's current action is a kick, both punch checks below are skipped.
		BoxingGame.PunchAction currentAction = ((BoxingGame)mGameInstance).pCurrentAction;
        bool isKickEvent =  currentAction == BoxingGame.PunchAction.KickLeft || 
                            currentAction == BoxingGame.PunchAction.KickRight;
        if (isKickEvent == false) 
        {
			// Check for Right Punch 
			if(remote.acceleration.z > ACC_BOX_TRIGGER_THRESHOLD && mPreviousAccZ < ACC_BOX_TRIGGER_THRESHOLD)
			{
				// If both nunchuk and remote y camera pointing upward, then duck and punch, otherwise punch.
				if(remote.nunchuk.acceleration.y > BoxingGameCM.DUCK_THRESHOLD && remote.acceleration.y > BoxingGameCM.DUCK_THRESHOLD)
				{
					// Raised arms during a remote thrust give a duck only in the balance board
					// style. In other styles nothing is sent, not even a right punch.
					if(mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
            			mGameInstance.SendInputEvent(new BoxingGame.BoxingEvent(BoxingGame.PunchAction.Duck));
				}
				else
				{
				    mGameInstance.SendInputEvent(new BoxingGame.BoxingEvent(BoxingGame.PunchAction.Right));
				}
			}
        }

		// Check for Left Punch
		if(isKickEvent == false)
		{
			if(remote.nunchuk.acceleration.z > ACC_NUNCHUK_THRESHOLD && mPreviousNunchukAccZ < ACC_NUNCHUK_THRESHOLD)
			{
			    mGameInstance.SendInputEvent(new BoxingGame.BoxingEvent(BoxingGame.PunchAction.Left));
			}
		}

        // At most one of duck, left kick or right kick is sent per call, in that order of
        // priority.
        if (mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
        {
			// Check for Duck
			if(Duck() == true)
			{
				mGameInstance.SendInputEvent(new BoxingGame.BoxingEvent(BoxingGame.PunchAction.Duck));
			}

			// Check for Left Kick
			else if(LeftKick() == true)
			{
				mGameInstance.SendInputEvent(new BoxingGame.BoxingEvent(BoxingGame.PunchAction.KickLeft));
			}

			// Check for Right Kick
			else if(RightKick() == true)
			{
				mGameInstance.SendInputEvent(new BoxingGame.BoxingEvent(BoxingGame.PunchAction.KickRight));
			}
        }
		
		// These are stored after all checks, so the next call compares against this frame. A call
		// that returns early at the probe leaves them unchanged.
		mPreviousAccZ = remote.acceleration.z;
		mPreviousNunchukAccZ = remote.nunchuk.acceleration.z;
	}



    private bool Duck()
    {                      
        WiiBalanceBoard wiiBalanceBoardState = WiiInput.GetWiiBalanceBoardState();
		bool isDuck = false;
        // The board reports a duck when its tgcWeight exceeds 115% of the stored mTgcWeight. With
        // 60 stored, readings above 69 qualify.
        if (wiiBalanceBoardState.tgcWeight > 1.15f * mWiiBalanceBoardManager.mTgcWeight)
        {
            isDuck = true;
        }
        return isDuck;
    }

    private bool LeftKick()
    {
        WiiBalanceBoard wiiBalanceBoardState = WiiInput.GetWiiBalanceBoardState();
        // A left kick needs the right-side sensors to carry over 80% of the stored mTgcWeight (48
        // of 60), with less weight on top than on bottom.
        if (wiiBalanceBoardState.GetWeight(WiiBalanceBoard.TOP_RIGHT) + wiiBalanceBoardState.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT) > 0.8 * mWiiBalanceBoardManager.mTgcWeight)
        {
            if (wiiBalanceBoardState.GetWeight(WiiBalanceBoard.TOP_RIGHT) < wiiBalanceBoardState.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT))
            {
                return true;
            }
        }
        return false;
    }

    private bool RightKick()
    {
        WiiBalanceBoard wiiBalanceBoardState = WiiInput.GetWiiBalanceBoardState();
        // Mirrors LeftKick using the left-side sensors.
        if (wiiBalanceBoardState.GetWeight(WiiBalanceBoard.TOP_LEFT) + wiiBalanceBoardState.GetWeight(WiiBalanceBoard.BOTTOM_LEFT) > 0.8 * mWiiBalanceBoardManager.mTgcWeight)
        {
            if (wiiBalanceBoardState.GetWeight(WiiBalanceBoard.TOP_LEFT) < wiiBalanceBoardState.GetWeight(WiiBalanceBoard.BOTTOM_LEFT))
            {
                return true;
            }
        }
        return false;
    }
}
