/*
 * Turns balance board weight readings into Aerobics.StepEvents whenever the game uses a balance
 * board input style.
 */
using UnityEngine;

public class AerobicsCM : WiiControllerManager 
{
	private const float MINIMUM_REGISTERED_WEIGHT = 1.0f;

    Aerobics.StepAction actionIs;
	protected override void Awake()
	{
		base.Awake();

		// Gesture processing is switched off; steps come only from the board weights below.
		mbProcessGestures = false;
	}

    protected override void ProcessAndSendEvents()
	{
        WiiDevType lDevType;
        uint nunchuckSlot = 0;
        WiiInput.Probe(nunchuckSlot, out lDevType);
        // When slot 0 reports no device, nothing is sent, not even the base controller events.
        if (lDevType == WiiDevType.NONE)
			return;

		base.ProcessAndSendEvents();

        if (mGameInstance.mInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD || mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
		{
            WiiBalanceBoard bbd = WiiInput.GetWiiBalanceBoardState();
            Aerobics.StepAction action = Aerobics.StepAction.LGROUND_RGROUND;
            // Thresholds are fractions of the manager's mTgcWeight. Above 70% of it, a side over
            // 65% is that foot on the board with the other in the air, otherwise both feet are on
            // the board. Below that, a side over 35% is one foot on the board. With mTgcWeight 60,
            // a reading of 50 with 45 on the left gives LBOARD_RAIR, and 25 with 22 on the left
            // gives LBOARD_RGROUND.
            if (bbd.tgcWeight < MINIMUM_REGISTERED_WEIGHT)
                action = Aerobics.StepAction.LGROUND_RGROUND;
            else if (bbd.tgcWeight > 0.7f * mWiiBalanceBoardManager.mTgcWeight)
			{
                if ((bbd.GetWeight(WiiBalanceBoard.TOP_LEFT) + bbd.GetWeight(WiiBalanceBoard.BOTTOM_LEFT)) > (0.65 * mWiiBalanceBoardManager.mTgcWeight))
                    action = Aerobics.StepAction.LBOARD_RAIR;
                else if ((bbd.GetWeight(WiiBalanceBoard.TOP_RIGHT) + bbd.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT)) > (0.65 * mWiiBalanceBoardManager.mTgcWeight))
                    action = Aerobics.StepAction.LAIR_RBOARD;
				else
                    action = Aerobics.StepAction.LBOARD_RBOARD;
			}
            else if ((bbd.GetWeight(WiiBalanceBoard.TOP_LEFT) + bbd.GetWeight(WiiBalanceBoard.BOTTOM_LEFT)) > (0.35 * mWiiBalanceBoardManager.mTgcWeight))
			{
                action = Aerobics.StepAction.LBOARD_RGROUND;
			}
            else if ((bbd.GetWeight(WiiBalanceBoard.TOP_RIGHT) + bbd.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT)) > (0.35 * mWiiBalanceBoardManager.mTgcWeight))
			{
                action = Aerobics.StepAction.LGROUND_RBOARD;
			}
            // An event is sent on every call, even when the pose is unchanged; OnInputEvent
            // filters out repeats.
            actionIs = action;
            mGameInstance.SendInputEvent(new Aerobics.StepEvent(action));
		}
	}
}
