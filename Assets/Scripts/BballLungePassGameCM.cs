/*
 * Turns Wii remote motion, and optionally balance-board lean, into pass events for the lunge-pass
 * game. Each processing call returns early if no controller is attached, then runs the base
 * processing, then picks a detection path by the game's input style. With a balance board, a burst
 * of remote acceleration beyond ±2 on any axis sends one pass, sideways toward whichever board
 * side bears more than 70% of mTgcWeight. Without a board, a rising z acceleration sends a pass
 * sideways by the sign of x. Holding B makes each pass go up.
 */
using UnityEngine;

public class BballLungePassGameCM : WiiControllerManager 
{
	float mPreviousAccZ;
	/// <summary>
	/// Set when a board pass is sent and cleared only once every axis settles back within ±2, so
	/// one swing sends at most one pass.
	/// </summary>
	bool mBoardPassSent;
	public float ACC_THROW_TRIGGER_THRESHOLD = 1.5f;
	public float ACC_THROW_THRESHOLD_X = 1.0f;
	
	protected override void Awake() 
	{
		base.Awake();		// here to do initialization stuff
        mbProcessGestures = false;
    }
	
	protected override void ProcessAndSendEvents ()
	{
		WiiDevType devType;
		// With no device attached, no state is read and mPreviousAccZ keeps its old value.
		WiiInput.Probe(mControllerNum, out devType);
		if(devType == WiiDevType.NONE) {
			return;
		}
			
		base.ProcessAndSendEvents();		// don't remove this!  (although you can do some pre-processing/etc before calling base)
		
		
		WiiRemote wiiRemote = WiiInput.GetControllerState(mControllerNum);
		bool passBtnDown = wiiRemote.GetButton(WiiButton.B);
        BballLungePassGame.PassDirection throwingDir;
		
		if(mGameInstance.mInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD)
		{
			
            if ((wiiRemote.acceleration.x <= 2.0f && wiiRemote.acceleration.x >= -2.0f)
            && (wiiRemote.acceleration.y <= 2.0f && wiiRemote.acceleration.y >= -2.0f)
            && (wiiRemote.acceleration.z <= 2.0f && wiiRemote.acceleration.z >= -2.0f))
            {
                //−2 < x < 2 and 
                //−2 < y < 2 and 
                //−2 < z < 2
                mBoardPassSent = false;
            }
            else
            {
                //  if the wii remote has some excessive acceleration 
                //  and the player leans to the specific direction
                //  then send the PassEvent to the game
                if (!mBoardPassSent && LeanRight())
                {
                    mBoardPassSent = true;
                    // Holding B picks the upward pass, and releasing it picks the downward one.
                    // Right is tested before left, so right wins if both leans hold.
                    throwingDir = passBtnDown 
						? BballLungePassGame.PassDirection.RIGHT_UP
						: BballLungePassGame.PassDirection.RIGHT_DOWN;
                    mGameInstance.SendInputEvent(new BballLungePassGame.PassEvent(throwingDir));
                }
                else if(!mBoardPassSent && LeanLeft())
                {
                    mBoardPassSent = true;
                    throwingDir = passBtnDown  
						? BballLungePassGame.PassDirection.LEFT_UP
						: BballLungePassGame.PassDirection.LEFT_DOWN;
                    mGameInstance.SendInputEvent(new BballLungePassGame.PassEvent(throwingDir));
                }
            }	
		}
		else
		{
			// Fires only on a rising edge. With the threshold at 1.5, z going from 1.2 to 1.8
			// sends a pass. Staying at 1.8 on the next frame sends nothing, because the previous
			// value is no longer below 1.5.
			if ((wiiRemote.acceleration.z > ACC_THROW_TRIGGER_THRESHOLD) && (mPreviousAccZ < ACC_THROW_TRIGGER_THRESHOLD)) {	
                UtDebug.Log("wiiRemote.acceleration: " + wiiRemote.acceleration.ToString());

                // Sideways acceleration within ±ACC_THROW_THRESHOLD_X sends no pass, even when the
                // z trigger fires.
                if (wiiRemote.acceleration.x > ACC_THROW_THRESHOLD_X)
                {
                    throwingDir = passBtnDown    
						? BballLungePassGame.PassDirection.RIGHT_UP
						: BballLungePassGame.PassDirection.RIGHT_DOWN;
                    mGameInstance.SendInputEvent(new BballLungePassGame.PassEvent(throwingDir));
                }
                else if (wiiRemote.acceleration.x < -1.0f * ACC_THROW_THRESHOLD_X)
                {
                    throwingDir = passBtnDown
						? BballLungePassGame.PassDirection.LEFT_UP
						: BballLungePassGame.PassDirection.LEFT_DOWN;
                    mGameInstance.SendInputEvent(new BballLungePassGame.PassEvent(throwingDir));
                }
            }
		}
		
		// This is stored on both paths, so the edge test always compares against the last
		// processed frame.
		mPreviousAccZ = wiiRemote.acceleration.z;
	}
	
    protected bool LeanRight()
    {
        if (mGameInstance.mInputStyle != InputStyle.REMOTE_WITH_BALANCE_BOARD)
            return false;

        WiiBalanceBoard boardState = WiiInput.GetWiiBalanceBoardState();
        // For example, with mTgcWeight 60 the two right sensors must total more than 42 to count
        // as a lean.
        if ((boardState.GetWeight(WiiBalanceBoard.TOP_RIGHT) + boardState.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT)) > 0.7 * mWiiBalanceBoardManager.mTgcWeight)
        {
            return true;
        }
        return false;
    }

    protected bool LeanLeft()
    {
        if (mGameInstance.mInputStyle != InputStyle.REMOTE_WITH_BALANCE_BOARD)
            return false;

        WiiBalanceBoard boardState = WiiInput.GetWiiBalanceBoardState();
        if ((boardState.GetWeight(WiiBalanceBoard.TOP_LEFT) + boardState.GetWeight(WiiBalanceBoard.BOTTOM_LEFT)) > 0.7 * mWiiBalanceBoardManager.mTgcWeight)
        {
            return true;
        }
        return false;
    }
}
