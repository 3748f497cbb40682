/*
 * Turns Wii nunchuk stick pushes and motion gestures into FootballRunBackEvent input for the game
 * instance. Each poll sends a lane hop when the stick goes past 0.75 either way after coming back
 * near center, and starts gesture recognition whenever none is running. The recognizer then calls
 * CheckTypeOfGesture, which sends a run action for the hand that moved.
 */
using UnityEngine;

public class FootballRunBackGameCM : WiiControllerManager
{
  private const float SIDE_THRESHOLD = 1.2F;
  private const float RUN_THRESHOLD = 0.3F;
  private const int EDITOR_NO_DEVICE_TYPE = 253;
  protected WiiGestureRecManager mGestureManger;
  protected FootballRunBackGame mGameScript;
  /// <summary>
  /// Stick x that last sent a hop, or 0 once the stick has come back near center; a new hop needs
  /// it cleared.
  /// </summary>
  protected float mLastStickValue;


  protected void Start()
  {
    mGestureManger = new WiiGestureRecManager();
    mGameScript = gameObject.GetComponent(typeof(FootballRunBackGame)) as FootballRunBackGame;
    // Recognized gestures reach the game through this callback, with the base class's gesture
    // processing switched off.
    mGestureManger.CheckTypeOfGesture = CheckTypeOfGesture;
    mbProcessGestures = false;
  }
  


  protected override void ProcessAndSendEvents()
  {
    WiiDevType tmp = default(WiiDevType);
    if (Application.isEditor)
    {
      // In the editor, polling stops when channel 0 probes as EDITOR_NO_DEVICE_TYPE.
      WiiInput.Probe(0u, out tmp);
      if ((int)tmp == EDITOR_NO_DEVICE_TYPE)
        return;
    }
    WiiRemote rem = WiiInput.GetControllerState(mControllerNum);

    if (mGameInstance.mInputStyle == InputStyle.NUNCHUK)
    {
      // Pushing to 0.8 sends Right and stores 0.8, holding sends nothing, and returning below 0.1
      // clears it so the next push past 0.75 sends again.
      if (mLastStickValue > 0.75F && rem.nunchuk.stick.x < 0.1F)
      {
        mLastStickValue = 0.0F;
      }
      else if (mLastStickValue < -0.75F && rem.nunchuk.stick.x > -0.1F)
      {
        mLastStickValue = 0.0F;
      }
      if (mLastStickValue < 0.1F && rem.nunchuk.stick.x > 0.75F)
      {
        mGameInstance.SendInputEvent(new FootballRunBackGame.FootballRunBackEvent(FootballRunBackGame.TurnAction.Right, FootballRunBackGame.RunAction.None));
        mLastStickValue = rem.nunchuk.stick.x;
      }
      else if (mLastStickValue > -0.1F && rem.nunchuk.stick.x < -0.75F)
      {
        mGameInstance.SendInputEvent(new FootballRunBackGame.FootballRunBackEvent(FootballRunBackGame.TurnAction.Left, FootballRunBackGame.RunAction.None));
        mLastStickValue = rem.nunchuk.stick.x;
      }
    }
    if (!mGestureManger.mMoteGestureInProgress
        && !mGestureManger.mNunchukGestureInProgress)
    {
      StartCoroutine(mGestureManger.GestureRecognize(mControllerNum));
    } //if(!mGestureManger.mMoteGestureInProgress &&  
  } //void ProcessAndSendEvents

  
    
  
  void OnGUI()
  {

  }
  

  void CheckTypeOfGesture()
  {
    // Each recognized gesture is handled once; a remote vertical direction outside -0.3 to
    // RUN_THRESHOLD sends a right run, otherwise the nunchuk's sends a left one.
    if (mGestureManger.mGestureProcessed)
    {
      return;
    }
    mGestureManger.mGestureProcessed = true;
    if (!(mGestureManger.mWiiGestureDir.y >= -0.3F && mGestureManger.mWiiGestureDir.y <= RUN_THRESHOLD))
    {
      mGameInstance.SendInputEvent(new FootballRunBackGame.FootballRunBackEvent(FootballRunBackGame.TurnAction.None, FootballRunBackGame.RunAction.Right));
    }
    else if (!(mGestureManger.mNunGestureDir.y >= -0.3F && mGestureManger.mNunGestureDir.y <= RUN_THRESHOLD))
    {
      mGameInstance.SendInputEvent(new FootballRunBackGame.FootballRunBackEvent(FootballRunBackGame.TurnAction.None, FootballRunBackGame.RunAction.Left));
    }
  }


}
