using UnityEngine;

public partial class QBPassGameCM : WiiControllerManager
{
	private const int BUFFER_CNT = 15;
	 //Value used to filter throws from other forces
	private float ACC_THROW_TRIGGER_THRESHOLD = 2.0f;
	public float _ShortThrowAccln = 1.9f;
	public float _MediumThrowAccl = 2.7f;
	//Cache the remove acceleration to detect throws
	private float mPreviousRemoteAcc = 0;
	//Holds the gesture captured
	private int mGestureIdx = 0;
	//Buffer continuous accelerations for processing
	private Vector3[] mAccBuff = new Vector3[BUFFER_CNT];
	//Holds the center computed in 3D
	private Vector3 mCenteroid = new Vector3();
	//Holds the direction averaged over several accelerometer values
	private Vector3 mDirAvg = new Vector3();
	//Holds if gesture recoginization is in progress
	private bool mGestureProgress = false;

	//Start by inactivating the gesture processing
	protected void Start()
	{
		mbProcessGestures = false;
	}

	protected override void ProcessAndSendEvents()
	{
		WiiDevType probeDevice;

		if (Application.isEditor)
		{
			WiiInput.Probe(0, out probeDevice);

			//No device available, let the other devices operate
			if (probeDevice == WiiDevType.NONE)	
				return ;
		}

		WiiRemote? remState = WiiInput.GetControllerState(mControllerNum);
		
		if (null == remState)
			return ;

		//Move right or left, when analog is operated
		if (remState.Value.nunchuk.stick.x > 0.3f)
		{
			mGameInstance.SendInputEvent(new QBPassGame.QBPassEvent(0.0f, QBPassGame.Movement.Right));
		}
		else if (remState.Value.nunchuk.stick.x < -0.3f)
		{
			mGameInstance.SendInputEvent(new QBPassGame.QBPassEvent(0.0f, QBPassGame.Movement.Left));
		}

		float acc = remState.Value.acceleration.magnitude;
		//Initiate the gesture recoginization process
		if (acc > ACC_THROW_TRIGGER_THRESHOLD && mPreviousRemoteAcc < ACC_THROW_TRIGGER_THRESHOLD && !mGestureProgress)
		{
			//Gestrue recoginize co-routine
			StartCoroutine(GestureRecognize());
		}
		//Cache the current acceleration
		mPreviousRemoteAcc = acc;	
	}

	void OnGUI()
	{
	}

	//Buffers the accelerations of the throw, then sends a short, medium or long throw by their average strength
	private System.Collections.IEnumerator GestureRecognize()
	{
		mGestureProgress = true;
		float lSum = 0.0f;
		for (mGestureIdx = 0; mGestureIdx < BUFFER_CNT; mGestureIdx++)
		{
			mAccBuff[mGestureIdx] = WiiInput.GetControllerState(mControllerNum).acceleration;
			lSum += mAccBuff[mGestureIdx].magnitude;
			yield return null;
		}
		float lAvg = lSum / BUFFER_CNT;
		float lSpeed = (lAvg < _ShortThrowAccln) ? QBPassGame.THROW_SHORT_SPEED : ((lAvg < _MediumThrowAccl) ? QBPassGame.THROW_MED_SPEED : QBPassGame.THROW_LONG_SPEED);
		mGameInstance.SendInputEvent(new QBPassGame.QBPassEvent(lSpeed, QBPassGame.Movement.None));
		mGestureProgress = false;
	}
}
