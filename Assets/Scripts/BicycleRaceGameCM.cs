/*
 * Turns nunchuk stick, balance board and motion gestures into bicycle race events, but only while
 * the race is in the RACING state. Each call to ProcessAndSendEvents probes controller slot 0 and
 * runs the base processing. It then sends LEFT or RIGHT on stick pushes and CYCLE on weight
 * shifts, and starts gesture recognition when none is running. The gesture manager calls
 * CheckTypeOfGesture back, which sends CYCLE for vertical swings. Start must run first, since it
 * creates that manager.
 */
using UnityEngine;

public class BicycleRaceGameCM : WiiControllerManager
{
    //--------------------------------------------------------------------------
    // Constants
    //--------------------------------------------------------------------------

    private const float ACC_THRESHOLD_Z = 1.5f;
    private const float ACC_THRESHOLD_X = 1.0f;
    private const float SIDE_THRESHOLD = 1.6f;
    private const float RUN_THRESHOLD = 0.5f;


    //--------------------------------------------------------------------------
    //	Variables
    //--------------------------------------------------------------------------

    private double mPrevLeftWeight;
    private double mPrevRightWeight;

    protected WiiGestureRecManager mGestureManger;

    /// <summary>
    /// Latch for the stick: holds the x value that last sent a direction, and 0 once the stick has
    /// come back near centre.
    /// </summary>
    protected float mLastStickValue;


    //--------------------------------------------------------------------------
    //	Functions
    //--------------------------------------------------------------------------

    protected void Start()
    {
        mGestureManger = new WiiGestureRecManager();

        // Registers the callback the gesture manager invokes once it has recognized a gesture.
        mGestureManger.CheckTypeOfGesture = new WiiGestureRecManager.GestureTypeCallBack(CheckTypeOfGesture);

        mbProcessGestures = false;
    }

    protected override void ProcessAndSendEvents()
    {	
        WiiDevType currentType; 
        // If slot 0 reports FAILURE, the method returns before the base processing runs.
        WiiInput.Probe(0, out currentType);
        if (currentType == WiiDevType.FAILURE)
        {
            return;
        }

        base.ProcessAndSendEvents();

        // retrieve target game
        BicycleRaceGame game = (BicycleRaceGame)mGameInstance;

        // exit if game is not running
        if (game.IsGameEnded() || 
            game.GetCurrentGameState()!= RaceSimulator.GameState.RACING)
        {
            return;
        }

        // check wiiremote events
        WiiRemote wiiremote = WiiInput.GetControllerState(mControllerNum);
        if (wiiremote.deviceType == WiiDevType.NUNCHUK)
        {
            // direction sending:
            // if stick back to 0, clear remmebered state
            if (mLastStickValue > 0.75f)
            {
                if (wiiremote.nunchuk.stick.x < 0.1f)
                {
                    mLastStickValue = 0.0f;
                }
            }
            else if (mLastStickValue < -0.75f)
            {
                if (wiiremote.nunchuk.stick.x > -0.1f)
                {
                    mLastStickValue = 0.0f;
                }
            }

            // send direction if horizontal threshold is achieved
            if (mLastStickValue < 0.1f &&                
                wiiremote.nunchuk.stick.x > 0.75f )
            {	
                mGameInstance.SendInputEvent(
                    new BicycleRaceGame.GameEvent(BicycleRaceGame.GameEventId.RIGHT)); 
                mLastStickValue = wiiremote.nunchuk.stick.x;
                
            }
            if (mLastStickValue > -0.1f &&                
                wiiremote.nunchuk.stick.x < -0.75f )
            {	
                mGameInstance.SendInputEvent(
                    new BicycleRaceGame.GameEvent(BicycleRaceGame.GameEventId.LEFT)); 
                mLastStickValue = wiiremote.nunchuk.stick.x;
            }
        }

        // check weight boards
        if(mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
        {
            // Back corners feed the left sum and front corners the right sum, so the board is
            // meant to be stood on sideways.
            WiiBalanceBoard wiiBalanceBoard = WiiInput.GetWiiBalanceBoardState();
            // Weight for the left side: right and left back corners
            double ltWeight = wiiBalanceBoard.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT) +
                wiiBalanceBoard.GetWeight(WiiBalanceBoard.BOTTOM_LEFT);
            // weight for the right side: right and left front corners
            double rtWeight = wiiBalanceBoard.GetWeight(WiiBalanceBoard.TOP_RIGHT) +
                wiiBalanceBoard.GetWeight(WiiBalanceBoard.TOP_LEFT);
            
            // pedal left
            if(ltWeight > 0.7*mWiiBalanceBoardManager.mTgcWeight && 
               ltWeight < mPrevLeftWeight && !game.IsPedalingLeft())
            {
                mGameInstance.SendInputEvent(new BicycleRaceGame.GameEvent 
                                             (BicycleRaceGame.GameEventId.CYCLE));
            }
            // pedal right
            else if(rtWeight > 0.7*mWiiBalanceBoardManager.mTgcWeight && 
               rtWeight < mPrevRightWeight && game.IsPedalingLeft())
            {
                mGameInstance.SendInputEvent(new BicycleRaceGame.GameEvent 
                                             (BicycleRaceGame.GameEventId.CYCLE));
            }

            // remember previous weight state
            mPrevLeftWeight = ltWeight;
            mPrevRightWeight = rtWeight;
        }

        // gestures
        if(!mGestureManger.mMoteGestureInProgress && !mGestureManger.mNunchukGestureInProgress)
        {
            StartCoroutine(mGestureManger.GestureRecognize(mControllerNum));
        }
    }

    private void CheckTypeOfGesture()
    {
        // Acts on each recognized gesture only once.
        if(mGestureManger.mGestureProcessed)
        {
            return;
        }

        // retrieve target game
        BicycleRaceGame game = (BicycleRaceGame)mGameInstance;

        // exit if game is not running
        if (game.IsGameEnded() || 
            game.GetCurrentGameState()!= RaceSimulator.GameState.RACING)
        {
            return;
        }

        // Marked as handled before the input style is checked, so the gesture is used up even in
        // other input styles.
        mGestureManger.mGestureProcessed = true;

        if(mGameInstance.mInputStyle == InputStyle.NUNCHUK)
        {
            // A vertical direction component beyond ±0.5 counts as a stroke; if both devices
            // swing, two CYCLE events are sent.
            if(mGestureManger.mNunGestureDir.y < -0.5f || 
               mGestureManger.mNunGestureDir.y > 0.5f)
            {
                mGameInstance.SendInputEvent(new BicycleRaceGame.GameEvent 
                                             (BicycleRaceGame.GameEventId.CYCLE));
            }
            if(mGestureManger.mWiiGestureDir.y < -0.5f || 
               mGestureManger.mWiiGestureDir.y > 0.5f)
            {
                mGameInstance.SendInputEvent(new BicycleRaceGame.GameEvent 
                                             (BicycleRaceGame.GameEventId.CYCLE));
            }
        }
    }

}
