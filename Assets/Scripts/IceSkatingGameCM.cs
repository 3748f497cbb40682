using UnityEngine;

/// <summary>
/// Ice skating controller manager.
/// </summary>
public class IceSkatingGameCM : WiiControllerManager
{
	/// <summary>
	/// The acceleration skate trigger threshold. If this value is small then its too
	/// sensitive to detect skating and results in arm fatigue
	/// </summary>
	const float ACC_SKATE_TRIGGER_THRESHOLD = 1.5f;
	/// <summary>
	/// The minimum weight percentage required for the side to be considered stepping in.
	/// </summary>
	const float MINIMUM_WEIGHT_PERCENTAGE = 0.1f;
	/// <summary>
	/// Kid will duck if the weight on each side is 40% of TGC
	/// </summary>
	const float JUMP_THRESHOLD_PERCENTAGE = 0.4f;
	
	/// <summary>
	/// Cache the previous Wiimote acc Z state to be compared with the current value to detect for shake
	/// </summary>
	float 	mPreviousWiiMoteAccZ = 0;
	
	/// <summary>
	/// Cache the previous nunchuk acc Z state to be compared with the current value to detect for shake
	/// </summary>	
	float 	mPreviousNunchukAccZ = 0;
	
	/// <summary>
	/// The previous left weight.
	/// </summary>
	double mPrevLeftWeight = 0;
	
	/// <summary>
	/// The previous right weight.
	/// </summary>	
	double mPrevRightWeight = 0;
	
	/// <summary>
	/// The weight threshold. Must be set to part(0.7) of the kids weight to enable the step detection sensitivity.
	/// Lower values will cause too many false positives while higher values will cause too many misses 
	/// </summary>	
	float mWeightThreshold	= 0.70f;
	
	protected override  void Awake ()
	{
		base.Awake();
		mbProcessGestures = false;
	}

	/// <summary>
	/// Processes the and send events based on input type
	/// </summary>
	protected override	void ProcessAndSendEvents()
	{
		WiiDevType devType;
		WiiInput.Probe(mControllerNum, out devType);
		if(devType == WiiDevType.NONE)
			return;
		
		IceSkatingGame game = (IceSkatingGame)mGameInstance;
		
		//Dont process events until game is ready
		if(game.GetCurrentGameState() != RaceSimulator.GameState.RACING)
			return;
		
		
		base.ProcessAndSendEvents();

		
		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK)
		{
		  WiiRemote wiiState =  WiiInput.GetControllerState(mControllerNum);
		  
		  if(wiiState.acceleration.y > 1 && wiiState.nunchuk.acceleration.y > 1 )	
		  {
			 mGameInstance.SendInputEvent(new IceSkatingGame.GameEvent(IceSkatingGame.GameEventId.DUCK));
		  }
		  else if(wiiState.acceleration.z > ACC_SKATE_TRIGGER_THRESHOLD && mPreviousWiiMoteAccZ < ACC_SKATE_TRIGGER_THRESHOLD)	// Check for shake to skate in the right
		  {
			 mGameInstance.SendInputEvent(new IceSkatingGame.GameEvent(IceSkatingGame.GameEventId.RIGHT));
		  }
		  else if(wiiState.nunchuk.acceleration.z> ACC_SKATE_TRIGGER_THRESHOLD && mPreviousNunchukAccZ < ACC_SKATE_TRIGGER_THRESHOLD)	// Check for shake to skate in the left
		  {
			 mGameInstance.SendInputEvent(new IceSkatingGame.GameEvent(IceSkatingGame.GameEventId.LEFT));
		  }
		  
		 
		   mPreviousWiiMoteAccZ = wiiState.acceleration.z;
		   mPreviousNunchukAccZ = wiiState.nunchuk.acceleration.z;
		}
		else if(mGameInstance.mInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD || mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
		{
			WiiBalanceBoard wiiState =  WiiInput.GetWiiBalanceBoardState();
			
		
			double leftWeight = wiiState.GetWeight(WiiBalanceBoard.TOP_LEFT) + wiiState.GetWeight(WiiBalanceBoard.BOTTOM_LEFT);
			double rightWeight = wiiState.GetWeight(WiiBalanceBoard.TOP_RIGHT) + wiiState.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT);
			
			if(leftWeight > (mWeightThreshold * mWiiBalanceBoardManager.mTgcWeight))
			{
				if(game.pCurGameEvent == IceSkatingGame.GameEventId.LEFT)
				{
					mGameInstance.SendInputEvent(new IceSkatingGame.GameEvent(IceSkatingGame.GameEventId.LEFT));
				}
			}
			else if(rightWeight > (mWeightThreshold * mWiiBalanceBoardManager.mTgcWeight))
			{
				if(game.pCurGameEvent == IceSkatingGame.GameEventId.RIGHT)
				{
					mGameInstance.SendInputEvent(new IceSkatingGame.GameEvent(IceSkatingGame.GameEventId.RIGHT));
				}
			}
			else if(wiiState.tgcWeight > (1.15f * mWiiBalanceBoardManager.mTgcWeight) && leftWeight > (JUMP_THRESHOLD_PERCENTAGE * mWiiBalanceBoardManager.mTgcWeight) && rightWeight > (JUMP_THRESHOLD_PERCENTAGE * mWiiBalanceBoardManager.mTgcWeight))
	        {
				mGameInstance.SendInputEvent(new IceSkatingGame.GameEvent(IceSkatingGame.GameEventId.DUCK));
			}
	
			mPrevLeftWeight = leftWeight;
			mPrevRightWeight = rightWeight;
		}
	}
}
