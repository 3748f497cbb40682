/*
 * Turns Wii remote, nunchuk and balance board readings into catch and throw events for the
 * baseball catching game. Catches and throws fire on rising edges across the 1.0 threshold, so the
 * previous-frame Z values saved at the end of ProcessAndSendEvents are shared state for the
 * stepped-off checks.
 */
using UnityEngine;

public class BBallCatchingCM : WiiControllerManager
{
	private float mPreviousAccZ;
	private const float ACC_CATCH_TRIGGER_THRESHOLD			= 1.0f;

	/// <summary>
	/// SteppedOffLeft and SteppedOffRight read this, so it must still hold last frame's value while
	/// they run.
	/// </summary>
	private float mPrevNunchukAccZ;

	#region ProcessAndSendEvents
	protected override void ProcessAndSendEvents()
	{
		if (!WiiUtils.IsWiiMoteActive(mControllerNum)) return;

		base.ProcessAndSendEvents();
		
		WiiRemote wiiState						= WiiInput.GetControllerState(mControllerNum);
		
		// If stepped off to the left, register a left catch
		if (SteppedOffLeft(wiiState.nunchuk.acceleration.x, wiiState.nunchuk.acceleration.z))
		{
			mGameInstance.SendInputEvent(new BBallCatching.ActionEvent(BBallCatching.Action.CATCHLEFT));
		}
		// If stepped off to the right, register a right catch
		else if (SteppedOffRight(wiiState.nunchuk.acceleration.x, wiiState.nunchuk.acceleration.z))
		{
			mGameInstance.SendInputEvent(new BBallCatching.ActionEvent(BBallCatching.Action.CATCHRIGHT));
		}


		// The throw fires only on the frame Z rises above 1.0. A previous value of exactly 1.0
		// sends nothing, because the test is strict.
		if (wiiState.acceleration.z > ACC_CATCH_TRIGGER_THRESHOLD && mPreviousAccZ < ACC_CATCH_TRIGGER_THRESHOLD)
		{
			mGameInstance.SendInputEvent(new BBallCatching.ActionEvent(BBallCatching.Action.THROW));
		}
		
		// These are stored after the checks, so the checks compare against the last frame rather
		// than this one.
		mPrevNunchukAccZ						= wiiState.nunchuk.acceleration.z;
		mPreviousAccZ							= wiiState.acceleration.z;

	}
	#endregion

	public bool SteppedOffRight (float nunchuckAccX, float nunchuckAccZ)
	{
		if (mGameInstance.mInputStyle == InputStyle.NUNCHUK)
		{
			if (nunchuckAccZ > ACC_CATCH_TRIGGER_THRESHOLD && mPrevNunchukAccZ < ACC_CATCH_TRIGGER_THRESHOLD)
			{
				// The X value picks the side: above 0.2 here, below -0.2 in SteppedOffLeft.
				if (nunchuckAccX > 0.2)
				{
					return true;
				}
			}
		}
		else
		{
			WiiBalanceBoard		lWiiBoardState	= WiiInput.GetWiiBalanceBoardState();
			
			// With 80 stored in the manager, a reading between 1 and 52 passes.
			if ((1.0 < lWiiBoardState.tgcWeight) && (lWiiBoardState.tgcWeight < 0.65 * mWiiBalanceBoardManager.mTgcWeight))
			{
				// For example, top right 20 against top left 10 passes, since 20 > 15.
				if ((lWiiBoardState.GetWeight(WiiBalanceBoard.TOP_RIGHT) > 1.5 * lWiiBoardState.GetWeight(WiiBalanceBoard.TOP_LEFT)) &&
				    (lWiiBoardState.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT) > 1.5 * lWiiBoardState.GetWeight(WiiBalanceBoard.BOTTOM_LEFT)))
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool SteppedOffLeft (float nunchuckAccX, float nunchuckAccZ)
	{
		if (mGameInstance.mInputStyle == InputStyle.NUNCHUK)
		{
			if (nunchuckAccZ > ACC_CATCH_TRIGGER_THRESHOLD && mPrevNunchukAccZ < ACC_CATCH_TRIGGER_THRESHOLD)
			{
				if (nunchuckAccX < -0.2)
				{
					return true;
				}
			}
		}
		else
		{
			WiiBalanceBoard		lWiiBoardState	= WiiInput.GetWiiBalanceBoardState();
			
			if ((1.0 < lWiiBoardState.tgcWeight) && (lWiiBoardState.tgcWeight < 0.65 * mWiiBalanceBoardManager.mTgcWeight))
			{
				if ((lWiiBoardState.GetWeight(WiiBalanceBoard.TOP_LEFT) > 1.5 * lWiiBoardState.GetWeight(WiiBalanceBoard.TOP_RIGHT)) &&
				    (lWiiBoardState.GetWeight(WiiBalanceBoard.BOTTOM_LEFT) > 1.5 * lWiiBoardState.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT)))
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
