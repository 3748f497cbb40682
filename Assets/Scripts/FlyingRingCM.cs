/*
 * Turns Wii remote and nunchuk motion, or balance board weight, into flying-ring events on each
 * poll. A sharp shake of both devices sends FLAP. Otherwise tilt or weight shift sends LEFT or
 * RIGHT, with steering skipped in any poll that flapped.
 */
using UnityEngine;

public class FlyingRingCM : WiiControllerManager
{
	
	bool isFlap;
	
	protected override void ProcessAndSendEvents()
	{
		base.ProcessAndSendEvents();
		WiiRemote remote = WiiInput.GetControllerState(mControllerNum);
		
		// Both devices must move faster than 0.2 at the same time.
		if(remote.accelerationSpeed >0.2 && remote.nunchuk.accelerationSpeed > 0.2)
		{
			mGameInstance.SendInputEvent(new FlyingRing.FlyingEvent(FlyingRing.FlyAction.FLAP));
			isFlap = true;
		}
		else
		{
			isFlap = false;
		}		
		
		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK)
		{
			// Steering needs both devices nearly still, below 0.15, so speeds between 0.15 and 0.2
			// send nothing.
			if(remote.accelerationSpeed < 0.15 && remote.nunchuk.accelerationSpeed < 0.15 && isFlap == false)
			{
				if(remote.acceleration.x < -0.15 && remote.nunchuk.acceleration.x < -0.15)
				{
					mGameInstance.SendInputEvent(new FlyingRing.FlyingEvent(FlyingRing.FlyAction.RIGHT));
				}
				else if(remote.acceleration.x > 0.15 )
				{
					if(remote.nunchuk.acceleration.x > 0.15)
					{
						mGameInstance.SendInputEvent(new FlyingRing.FlyingEvent(FlyingRing.FlyAction.LEFT));
					}
				}
			}
		}
		else
		{
			WiiBalanceBoard bb = WiiInput.GetWiiBalanceBoardState();
			if(isFlap == false)
			{
				// Weight on sensors 2 and 3 above 70 percent of mTgcWeight steers left. For
				// example, with mTgcWeight 60 the threshold is 42.
				if ((bb.GetWeight (2) + bb.GetWeight (3)) > 0.7f * mWiiBalanceBoardManager.mTgcWeight)
				{
					mGameInstance.SendInputEvent (new FlyingRing.FlyingEvent (FlyingRing.FlyAction.LEFT));
				}
				else if ((bb.GetWeight (0) + bb.GetWeight (1)) > 0.7f * mWiiBalanceBoardManager.mTgcWeight)
				{
					mGameInstance.SendInputEvent (new FlyingRing.FlyingEvent (FlyingRing.FlyAction.RIGHT));
				}
			}
		}
	}
}
