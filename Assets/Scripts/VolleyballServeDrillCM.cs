/*
 * Turns Wii remote, nunchuk and balance board readings into serve events for the game instance on
 * each ProcessAndSendEvents call. _TestInputOption chooses one of three paths: raw remote
 * acceleration, nunchuk stick direction, or the coroutine gesture recognizer. The recognizer
 * reports back through CheckTypeOfGesture. A jump, seen as a weight shift on the board or a sharp
 * remote movement, sends SETUP_SERVE, and a swing sends LEFT, RIGHT or MIDDLE. The last
 * acceleration z is stored after each pass, and the last board weight after each jump check, so
 * swings and jumps are detected as changes between calls.
 */
using UnityEngine;

public class VolleyballServeDrillCM : WiiControllerManager
{
    public enum UseGestureMgr
    {
            UseGestureMgrWithoutNunchuk,
            UseNunchukWithoutGestureMgr,
            NoNunchukNoGestureMgr
    }
    /// <summary>
    /// A swing fires when acceleration z rises past 1.0. Normalized x beyond ±0.5 picks a side, and
    /// y above 0.5 picks middle. A board jump needs the bottom weight above 65% of mTgcWeight.
    /// </summary>
    private const float ACC_SERVE_TRIGGER_THRESHOLD = 1.0f;
    private const float CENTER_SERVE_ZONE = 0.5f;
    private const float MIDDLE_SERVE_TRIGGER_THRESHOLD = 0.5f;
    private const float JUMP_THRESHOLD_PERCENTAGE = 0.65f;

    public VolleyballServeDrillCM.UseGestureMgr _TestInputOption;

    /// <summary>
    /// Sum of the two bottom board sensors from the previous check; a jump needs the current sum to
    /// be lower. Both Jump and the gesture-manager path write it.
    /// </summary>
    private double mPrevWeight;
    /// <summary>
    /// Acceleration z from the previous pass, used for rising-edge detection so that one swing
    /// sends one event rather than one per frame.
    /// </summary>
    private float mPreviousAccZ;
    protected WiiGestureRecManager mGestureManger;

    protected void Start()
    {
        mGestureManger = new WiiGestureRecManager();
        mGestureManger.CheckTypeOfGesture = new WiiGestureRecManager.GestureTypeCallBack(this.CheckTypeOfGesture);
        mbProcessGestures = false;
    }

    protected override void ProcessAndSendEvents()
    {
        WiiDevType lDevType = default(WiiDevType);
        // When the device in slot 0 is a balance board, nothing is processed, and mPreviousAccZ is
        // not updated either.
        WiiInput.Probe(0, out lDevType);
        if (lDevType == WiiDevType.BALANCE)
            return;
        
        base.ProcessAndSendEvents();
        
        WiiRemote lController = WiiInput.GetControllerState(mControllerNum);
        
        switch (_TestInputOption) {
        case UseGestureMgr.NoNunchukNoGestureMgr:
            {
                if (Jump() == true) {
                    mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.SETUP_SERVE));
                }
                
                // Example: the previous z is 0.8 and the current z is 1.3, so the swing fires. On
                // the next pass, 1.4 after 1.3 does not fire.
                if (lController.acceleration.z > ACC_SERVE_TRIGGER_THRESHOLD && mPreviousAccZ < ACC_SERVE_TRIGGER_THRESHOLD) {
                    Vector3 dir = lController.acceleration.normalized;
                    
                    // Example: acceleration (0.6, 0.2, 1.2) normalizes to about (0.44, 0.15,
                    // 0.88). Neither x nor y clears 0.5, so no direction event is sent.
                    if (dir.x > CENTER_SERVE_ZONE) {
                         mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.RIGHT));
                    }
                    else if (dir.x < -CENTER_SERVE_ZONE) {
                         mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.LEFT));
                    }
                    else if (dir.y > MIDDLE_SERVE_TRIGGER_THRESHOLD) {
                         mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.MIDDLE));
                    }
                }
            }
            break;
        case UseGestureMgr.UseGestureMgrWithoutNunchuk:
            {
                if (mGameInstance.mInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD) {
                    WiiBalanceBoard lBalanceBoard = WiiInput.GetWiiBalanceBoardState();
                    double curWeight = lBalanceBoard.GetWeight(WiiBalanceBoard.BOTTOM_LEFT) + lBalanceBoard.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT);
                    double threshold = mWiiBalanceBoardManager.mTgcWeight * 0.15;
                     // Example with mTgcWeight 60: the bottom sensors must total more than 39 and
                     // be falling, and each top sensor must read more than 9.
                     if ((curWeight > (mWiiBalanceBoardManager.mTgcWeight * (double) JUMP_THRESHOLD_PERCENTAGE) &&  curWeight < mPrevWeight &&
                         (lBalanceBoard.GetWeight(WiiBalanceBoard.TOP_LEFT) > threshold) && (lBalanceBoard.GetWeight(WiiBalanceBoard.TOP_RIGHT) > threshold))) {
                            mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.SETUP_SERVE));
                        }
                    mPrevWeight = curWeight;
                }
                // Starts the recognizer only when none is running; its result arrives later
                // through the CheckTypeOfGesture callback.
                if (mGestureManger.mMoteGestureInProgress == false) {
                    StartCoroutine(mGestureManger.GestureRecognizeWiiMote(mControllerNum));
                } 
            }
            break;
        case UseGestureMgr.UseNunchukWithoutGestureMgr:
            {
                if (Jump() == true) {
                    mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.SETUP_SERVE));
                }
                
                if (lController.acceleration.z > ACC_SERVE_TRIGGER_THRESHOLD && mPreviousAccZ < ACC_SERVE_TRIGGER_THRESHOLD) {
                    WiiNunchuk lNunchuk = lController.nunchuk;
                    // Only the sign of the stick x matters; a stick at exactly zero sends MIDDLE.
                    if (lNunchuk.stick.x > 0f) {
                         mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.RIGHT));
                    }
                    else if (lController.nunchuk.stick.x < 0f) {
                         mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.LEFT));
                    }
                    else {
                         mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.MIDDLE));
                    }
                }  
            }
            break;
        }
     
        // Recorded after every branch, so the next pass can see a rising edge.
        mPreviousAccZ = lController.acceleration.z;
    }

    /// <summary>
    /// Detects a jump with the board, using the same weight test as the gesture-manager path.
    /// Without the board, it uses a rising z edge on the remote together with acceleration y below
    /// -1.
    /// </summary>
    protected bool Jump()
    {
        bool jump = false;
        if (mGameInstance.mInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD) {    
            WiiBalanceBoard lBalanceBoard = WiiInput.GetWiiBalanceBoardState();
            double threshold = mWiiBalanceBoardManager.mTgcWeight * 0.15;
            double curWeight = lBalanceBoard.GetWeight(WiiBalanceBoard.BOTTOM_LEFT) + lBalanceBoard.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT);
            
             if (curWeight > (mWiiBalanceBoardManager.mTgcWeight * (double)JUMP_THRESHOLD_PERCENTAGE) &&  curWeight < mPrevWeight &&
                 (lBalanceBoard.GetWeight(WiiBalanceBoard.TOP_LEFT) > threshold) && (lBalanceBoard.GetWeight(WiiBalanceBoard.TOP_RIGHT) > threshold)) {
                     jump = true;
                }
            mPrevWeight = curWeight;
        } else {
            WiiRemote lController = WiiInput.GetControllerState(mControllerNum);
            if (lController.acceleration.z > ACC_SERVE_TRIGGER_THRESHOLD && mPreviousAccZ < ACC_SERVE_TRIGGER_THRESHOLD) {
                if (lController.acceleration.y < -1f) {
                    jump = true;
                }
            }
        }
        return jump;
    }

    private void CheckTypeOfGesture() 
    {
        // The flag makes each recognized gesture produce events once. It is set even when the
        // direction is zero, so a zero result is consumed without sending anything.
        if (mGestureManger.mGestureProcessed) {
            return;
        }
        
        mGestureManger.mGestureProcessed = true;
        
        if (mGestureManger.mWiiGestureDir != Vector3.zero) {
        
        // Without a balance board, a downward gesture also sends SETUP_SERVE, and then a direction
        // event is sent as well, so one gesture can produce two events.
        if ((mGestureManger.mWiiGestureDir.y < -0.1f) && (mGameInstance.mInputStyle != InputStyle.REMOTE_WITH_BALANCE_BOARD)) {
            mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.SETUP_SERVE));
        }
        
        // The sign and size of x beyond ±0.5 choose LEFT or RIGHT; anything in between sends
        // MIDDLE.
        if (mGestureManger.mWiiGestureDir.x < -CENTER_SERVE_ZONE) {
              mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.LEFT));
        } else if (mGestureManger.mWiiGestureDir.x > CENTER_SERVE_ZONE) {
              mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.RIGHT));
        } else {
              mGameInstance.SendInputEvent(new VBVolleyball.VBEventDup(GestureDirectionDup.MIDDLE));
        }
        }
    }
}
