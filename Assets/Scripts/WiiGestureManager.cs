/*
 * Captures one accelerometer stroke from a WiiMote or Nunchuk and turns it into a gesture name.
 * ProcessUpdate starts a stroke when the z reading exceeds ACC_TRIGGER_THRESHOLD, clamps and
 * stores up to 20 samples while z stays above it, and ends the stroke at the first reading at or
 * below it. A long enough stroke then runs ComputeGravity, FilterData, ProcessData and AnalyzeData
 * in that order, each reading the buffers and counts the previous step left. The result goes to
 * the owning WiiControllerManager. InitAccBuffer must reset the accumulators first, because
 * gravity and the weighted average are summed in place.
 */
using System;
using UnityEngine;

public class WiiGestureManager
{	
	/// <summary>
	/// Capacity of every per-stroke buffer; AddAccBuffer drops samples past 20.
	/// </summary>
	private const int ACC_BUFFER_SIZE = 20;
	
	/// <summary>
	/// With both filter settings at zero, FilterData keeps every sample, because a magnitude is
	/// never below 0 and an absolute difference is never below 0 times the average.
	/// </summary>
	public const float IDLE_FILTER_THRESHOLD = 0.0f;
	public const float DIRECTION_FILTER_THRESHOLD_MODIFIER = 0.0f;
	public const int   FILTER_START_OFFSET = 0;
	
	public const String INPUTTING_GESTURE 		= "INPUTTING_GESTURE";
	public const String NO_GESTURE_RECOGNIZED 	= "NO_GESTURE_RECOGNIZED";

	private WiiControllerManager 	mWiiControllerManager;
	
	public static int VALID_GESTURE_THRESHOLD;
	public static int VALID_FILTERED_GESTURE_THRESHOLD;
	
	[NonSerialized]
	public bool 		mbGestureRecognitionActive;
	[NonSerialized]
	public bool 		mbGestureInProgress;

	[NonSerialized]
	public Vector3[]	mAccBuffer = new Vector3[ACC_BUFFER_SIZE];
	[NonSerialized]
	public int 			mAccBufferValidCount;
	
	[NonSerialized]
	public Vector3[]	mAccWithoutGravityBuffer = new Vector3[ACC_BUFFER_SIZE];
	
	[NonSerialized]
	public Vector3[]	mFilteredAccBuffer = new Vector3[ACC_BUFFER_SIZE];
	[NonSerialized]
	public Vector3[]	mIdleFilterBuffer  = new Vector3[ACC_BUFFER_SIZE];
	
	[NonSerialized]
	public int 		    mFilteredAccBufferValidCount;
	[NonSerialized]
	public int			mIdleFilterValidCount;
	
	[NonSerialized]
	public static float ACC_TRIGGER_THRESHOLD = 0.5f;
	[NonSerialized]
	public static float ACC_CLAMP_THRESHOLD = 1.5f;
	
	[NonSerialized]
	public Vector3      mGravity = new Vector3(0.0f,0.0f,0.0f);
	[NonSerialized]
	public Vector3	    mLocalWeightedAverageAcc = new Vector3(0.0f,0.0f,0.0f);
	[NonSerialized]
	public Vector3 	    mWorldWeightedAverageAcc = new Vector3(0.0f,0.0f,0.0f);
	[NonSerialized]
	public Vector3 	    mAxisDotMotionDir = new Vector3(0.0f, 0.0f, 0.0f);
	
	[NonSerialized]
	public String  		mRecognizedGesture = NO_GESTURE_RECOGNIZED;
	
	
	[NonSerialized]
	private DeviceType  mDeviceType;
	
	[NonSerialized]
	public uint         mControllerNum;
	
	public WiiGestureManager(WiiControllerManager inWiiControllerManager, uint inControllerNum, DeviceType inDeviceType)
	{
		mWiiControllerManager = inWiiControllerManager;
		mControllerNum = inControllerNum;
		mDeviceType = inDeviceType;
	}
	


	private void InitAccBuffer()
	{
		mAccBufferValidCount = 0;
		mFilteredAccBufferValidCount = 0;
		mIdleFilterValidCount = 0;
		
		mGravity = Vector3.zero;
		mLocalWeightedAverageAcc = Vector3.zero;
		mWorldWeightedAverageAcc = Vector3.zero;
		mAxisDotMotionDir = Vector3.zero;
		
		// The name stays at this value until the stroke ends and ProcessUpdate replaces it.
		mRecognizedGesture = INPUTTING_GESTURE;
	}
	
	private void AddAccBuffer(Vector3 inAcc)
	{
		if(mAccBufferValidCount >= ACC_BUFFER_SIZE)
		{
			return;
		}
		// Each axis is clamped to plus or minus ACC_CLAMP_THRESHOLD + 0.2. With the default 1.5, a
		// reading of 2.3 becomes 1.7 and -2.0 becomes -1.7.
		if( inAcc.x > ACC_CLAMP_THRESHOLD+0.2f)
		{
			inAcc.x = ACC_CLAMP_THRESHOLD+0.2f;
		}
		else if ( inAcc.x < -ACC_CLAMP_THRESHOLD-0.2f)
		{
			inAcc.x = -ACC_CLAMP_THRESHOLD-0.2f;
		}
		if( inAcc.y > ACC_CLAMP_THRESHOLD+0.2f)
		{
			inAcc.y = ACC_CLAMP_THRESHOLD+0.2f;
		}
		else if ( inAcc.y < -ACC_CLAMP_THRESHOLD-0.2f)
		{
			inAcc.y = -ACC_CLAMP_THRESHOLD-0.2f;
		}
		if( inAcc.z > ACC_CLAMP_THRESHOLD+0.2f)
		{
			inAcc.z = ACC_CLAMP_THRESHOLD+0.2f;
		}
		else if ( inAcc.z < -ACC_CLAMP_THRESHOLD-0.2f)
		{
			inAcc.z = -ACC_CLAMP_THRESHOLD-0.2f;
		}
		
		mAccBuffer[mAccBufferValidCount++] = inAcc;
	}
	
	private void ComputeGravity() 
	{	
		// Gravity is the mean of all samples except the last. With 3 samples it averages samples 0
		// and 1, and only those two get a gravity-free copy.
		for(int i = 0; i < mAccBufferValidCount-1; ++i)
		{
			mGravity += mAccBuffer[i];
		}
		// A single sample leaves a count of zero, so the division is skipped and gravity stays
		// zero.
		if(mAccBufferValidCount-1!=0)
		{
			mGravity/=(mAccBufferValidCount-1);
		}
		
		for(int i = 0; i < mAccBufferValidCount-1; ++i)
		{
			mAccWithoutGravityBuffer[i] = (mAccBuffer[i] - mGravity);
		}
	}
	
	private void FilterData()
	{
		mIdleFilterValidCount = 0;
		
		for(int i = 0; i < mAccBufferValidCount-1; ++i)
		{
			if(mAccWithoutGravityBuffer[i].magnitude >= IDLE_FILTER_THRESHOLD)
			{
				mIdleFilterBuffer[mIdleFilterValidCount++] = mAccWithoutGravityBuffer[i];
			}
		}
		
		Vector3[] difference   = new Vector3[mIdleFilterValidCount];
		Vector3   AvgDiff	   = new Vector3(0.0f,0.0f,0.0f);

		// difference[0] stays zero, yet the average below divides by the full count. For example,
		// diffs 0, 0.2 and 0.4 over 3 samples give an average of 0.2.
		for(int i = 1; i < mIdleFilterValidCount; ++i)
		{
			difference[i].x = Mathf.Abs(mIdleFilterBuffer[i].x - mIdleFilterBuffer[i-1].x);
			difference[i].y = Mathf.Abs(mIdleFilterBuffer[i].y - mIdleFilterBuffer[i-1].y);
			difference[i].z = Mathf.Abs(mIdleFilterBuffer[i].z - mIdleFilterBuffer[i-1].z);
			
			AvgDiff += difference[i];
		}
		
		Vector3 AvgThreshold = AvgDiff / mIdleFilterValidCount;
		
		mFilteredAccBufferValidCount = 1;
		// The first sample is always kept, so the filtered count starts at 1.
		mFilteredAccBuffer[0] = mIdleFilterBuffer[0];
		
		for(int i = 1; i < mIdleFilterValidCount; ++i)
		{
			if( difference[i].x < DIRECTION_FILTER_THRESHOLD_MODIFIER * AvgThreshold.x && 
			    difference[i].y < DIRECTION_FILTER_THRESHOLD_MODIFIER * AvgThreshold.y &&
			    difference[i].z < DIRECTION_FILTER_THRESHOLD_MODIFIER * AvgThreshold.z )
			{
				continue;
			}
			
			mFilteredAccBuffer[mFilteredAccBufferValidCount++] = mIdleFilterBuffer[i];
		}
	}
	
	private void ProcessData()
	{
		// ProcessUpdate still calls AnalyzeData after this early return, so the modules then see
		// zero averages.
		if(mFilteredAccBufferValidCount < VALID_FILTERED_GESTURE_THRESHOLD)
		{
			Debug.LogWarning("### Not enough Valid filtered data");
			mRecognizedGesture = NO_GESTURE_RECOGNIZED; 
			return;
		}
		
		Vector3 diff = new Vector3(0.0f,0.0f,0.0f);
		
		for( int i = 0; i < mFilteredAccBufferValidCount-1; ++i )
		{
			diff = mFilteredAccBuffer[i + 1] - mFilteredAccBuffer[i];
		
			// Each step between consecutive samples is weighted by its own length, so longer steps
			// dominate. A step of (0.3,0.4,0) has length 0.5 and adds (0.15,0.2,0).
			mLocalWeightedAverageAcc += diff.magnitude * diff;
		}
		
		Vector3 gravityNormalized = mGravity;
		gravityNormalized.Normalize();
		
		// Rotates the local x/y sum into a frame set by gravity's x/y direction, and z stays zero.
		// With gravity along -y, world x and y equal the local ones.
		mWorldWeightedAverageAcc.x = -gravityNormalized.y * mLocalWeightedAverageAcc.x + gravityNormalized.x * mLocalWeightedAverageAcc.y;
		mWorldWeightedAverageAcc.y = -gravityNormalized.x * mLocalWeightedAverageAcc.x - gravityNormalized.y * mLocalWeightedAverageAcc.y;
	}
	
	private string AnalyzeData()
	{
		WiiGesturManagerAnalysisModule[] analysisList;

		// Modules are tried in array order, and the first result other than NO_GESTURE_RECOGNIZED
		// wins. An empty array yields NO_GESTURE_RECOGNIZED.
		if( mDeviceType == DeviceType.WiiMote )
		{
			analysisList = mWiiControllerManager._WiiMoteAnalysisModules;
		}
		else
		{
			analysisList = mWiiControllerManager._NunchukAnalysisModules;
		}
		
		//try to find a recorded gesture that matches this one
		foreach(WiiGesturManagerAnalysisModule analysisModule in analysisList)
		{
			string hitChkResult = analysisModule.AnalyzeData( this );
		
			if( hitChkResult != NO_GESTURE_RECOGNIZED )
			{
				return hitChkResult;
			}
		}
		
		return NO_GESTURE_RECOGNIZED;
	}
	
	public void ProcessUpdate()
	{
		// Nothing is sampled while this flag is false, which is its default.
		if(!mbGestureRecognitionActive)
		{
			return;
		}
		
		Vector3 newAcceleration;
		
        // The controller is read once per call, so the call rate sets the sampling rate. Start and
        // end are decided by the z axis alone.
        UnityEngine.WiiRemote controllerState = WiiInput.GetControllerState(mControllerNum);
		
		if(mDeviceType == DeviceType.WiiMote)
		{
            newAcceleration = controllerState.acceleration;
		}
		else if (mDeviceType == DeviceType.Nunchuk)
		{
            newAcceleration = controllerState.nunchuk.acceleration;
		}
		else
		{
			Debug.LogError("No GestureManager DeviceType Set");
			newAcceleration = Vector3.zero;
		}
		
		//determine if we are currently using a gesture
		if(!mbGestureInProgress)
		{
			//do a check with low bar because to catch a gesture in the process
			if(newAcceleration.z > ACC_TRIGGER_THRESHOLD)
			{
				mbGestureInProgress = true;
				InitAccBuffer();
				AddAccBuffer(newAcceleration);
			}
		}
		else
		{
			bool gestureCompleted = false;
			
			//gesture ended
			if(newAcceleration.z <= ACC_TRIGGER_THRESHOLD)
			{
				// The reading that ends the stroke is not stored.
				gestureCompleted = true;
			}
			else
			{
				AddAccBuffer(newAcceleration);
			}
			
			
			//gesture complete
			if(gestureCompleted)
			{
				// A stroke needs more than VALID_GESTURE_THRESHOLD samples to be analyzed. Shorter
				// ones still report NO_GESTURE_RECOGNIZED to the controller manager.
				if (mAccBufferValidCount > VALID_GESTURE_THRESHOLD)
				{
					ComputeGravity();
					FilterData();
					ProcessData();
					
					mRecognizedGesture = AnalyzeData();
					
					mWiiControllerManager.OnGestureCompleted(mDeviceType, mRecognizedGesture);
	
				}
				else
				{
					mRecognizedGesture = NO_GESTURE_RECOGNIZED;
					mWiiControllerManager.OnGestureCompleted(mDeviceType, mRecognizedGesture);
				}
				
				mbGestureInProgress = false;
			}
		}
		

	}
	
	public DeviceType GetDeviceType()
	{
		return mDeviceType;
	}
	
	public enum DeviceType
	{
		WiiMote,
		Nunchuk
	}
}
