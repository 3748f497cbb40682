using UnityEngine;

/// <summary>
/// This is the controller mapper of the
/// TireRunGame.  It is part of the Wii Controller Framework.  
/// It takes input from Wii Remotes and converts it into
/// GameInstance.InputEvents.  It then sends them to the
/// TireRunGame.
/// <example>
/// It takes SideLeft and SideRight events and converts
/// them to TireRun.TireRunGameEvent (Action.SideLeft,
/// Action.SideRight) for the TireRunGame to recognize.
/// It also checks for gestures.
/// </example>
/// </summary>
/// <see cref="WiiControllerManager"/>
public class TireRunGameCM : WiiControllerManager
{
	/// <summary>
	/// The threshold for checking if the sidestep has been made.
	/// </summary>
	private const float SIDE_THRESHOLD = 0.8f;

	/// <summary>
	/// The run threshold.
	/// </summary>
	private const float RUN_THRESHOLD = 0.2f;

	/// <summary>
	/// The gesture mananger.  Used for checking for sideways
	/// gestures as opposed to only up-down gestures.
	/// </summary>
	protected WiiGestureRecManager mGestureManger;

	/// <summary>
	/// The game script.
	/// </summary>
	protected TireRunGame mGameScript;

	/// <summary>
	/// The last stick value during nunchuck input 
	/// event processing
	/// </summary>
	protected float mLastStickValue;
	
	protected void Start()
	{
		mGestureManger = new WiiGestureRecManager();
		mGestureManger.CheckTypeOfGesture = new WiiGestureRecManager.GestureTypeCallBack(CheckTypeOfGesture);
		mGameScript = GetComponent(typeof(TireRunGame)) as TireRunGame;
		mbProcessGestures = false;
	}
	
	/// <summary>
	/// Processes and sends events.
	/// </summary>
	protected override void ProcessAndSendEvents()
	{
		WiiDevType lDevType =  WiiDevType.MOTION_PLUS;
		if( Application.isEditor )
		{
			WiiInput.Probe( 0, out lDevType );
			if( lDevType == WiiDevType.UNKNOWN )
			{
				return;
			}
		}

		//Get the Wii remote and check for side shift
		WiiRemote lRemote = WiiInput.GetControllerState(mControllerNum);
		if( lRemote.deviceType == WiiDevType.NUNCHUK )
		{
			if( mLastStickValue > 0.75f &&
				lRemote.nunchuk.stick.x < 0.1f )
			{
				mLastStickValue = 0;
			}
			else if ( mLastStickValue < -0.75f &&
					  lRemote.nunchuk.stick.x > -0.1f )
			{
				mLastStickValue = 0;
			}
			if( mLastStickValue < 0.1f &&
				lRemote.nunchuk.stick.x > 0.75f )
			{
				mGameInstance.SendInputEvent(new TireRunGame.TireRunGameEvent(TireRunGame.Action.SideRight));
				mLastStickValue = lRemote.nunchuk.stick.x;
			}
			if ( mLastStickValue > -0.1f &&
				 lRemote.nunchuk.stick.x < -0.75f )
			{
				mGameInstance.SendInputEvent(new TireRunGame.TireRunGameEvent(TireRunGame.Action.SideLeft));
				mLastStickValue = lRemote.nunchuk.stick.x;
			}
		}

		if (!mGestureManger.mMoteGestureInProgress && !mGestureManger.mNunchukGestureInProgress)
		{
			StartCoroutine(mGestureManger.GestureRecognize(mControllerNum));
		}
	}

	/// <summary>
	/// Checks the type of the gesture.
	/// </summary>
	private void CheckTypeOfGesture()
	{
		if(mGestureManger.mGestureProcessed)
		{
			return;
		}
		mGestureManger.mGestureProcessed = true;

		if (!(mGestureManger.mWiiGestureDir.y >= -0.2f) || (mGestureManger.mWiiGestureDir.y > RUN_THRESHOLD))
		{
			mGameInstance.SendInputEvent(new TireRunGame.TireRunGameEvent(TireRunGame.Action.MoveRight));
		}
		else if (!(mGestureManger.mNunGestureDir.y >= -0.2f) || (mGestureManger.mNunGestureDir.y > RUN_THRESHOLD))
		{
			mGameInstance.SendInputEvent(new TireRunGame.TireRunGameEvent(TireRunGame.Action.MoveLeft));
		}
	}
}
