using UnityEngine;

/// <summary>
/// This class checks the state of the wiimote and wiinunchuk every so often and determines if there are any relevant changes.
/// This will send these changes to the specified game instance.
/// </summary>
public class RunningTrackCM : WiiControllerManager
{
    private const float ACC_WIIMOTE_THRESHOLD = 1.0f;
    private const float ACC_NUNCHUK_THRESHOLD = 1.0f;
    private const float MINIMUM_WEIGHT_PERCENTAGE = 0.1f;
    private const float JUMP_THRESHOLD_PERCENTAGE = 0.4f;
  
    private float mPreviousWiiMoteAccY;
    private float mPreviousNunchukAccY;

    protected override void Awake()
    {
        base.Awake();
        mbProcessGestures = false;
    }

    protected override void ProcessAndSendEvents()
    {
        // Only process input if a controller is connected
        WiiDevType type;
        WiiInput.Probe(mControllerNum, out type);        
        if (type == WiiDevType.NONE)
        {
            // Nothing plugged in, don't do anything
            return;
        }

        // Process the events first (the nunchuk stuffs)
        base.ProcessAndSendEvents();
        
        WiiRemote state = WiiInput.GetControllerState(mControllerNum);

        // Upward motion of the wiimote or nunchuk moves right or left
        if (state.acceleration.y > ACC_WIIMOTE_THRESHOLD &&
            mPreviousWiiMoteAccY < ACC_WIIMOTE_THRESHOLD)
        {
            // Send the right event
            mGameInstance.SendInputEvent(new RunningTrack.GameEvent(RunningTrack.GameEventId.RIGHT));            
        }
        else if (state.nunchuk.acceleration.y > ACC_NUNCHUK_THRESHOLD &&
                 mPreviousNunchukAccY < ACC_NUNCHUK_THRESHOLD)
        {
            // Send the left event
            mGameInstance.SendInputEvent(new RunningTrack.GameEvent(RunningTrack.GameEventId.LEFT));
        }
        mPreviousWiiMoteAccY = state.acceleration.y;
        mPreviousNunchukAccY = state.nunchuk.acceleration.y;

         if (state.GetButtonDown(WiiButton.TOP))
            {
                // Send the jump event
                mGameInstance.SendInputEvent(new RunningTrack.GameEvent(RunningTrack.GameEventId.JUMP));}
        }
    }
