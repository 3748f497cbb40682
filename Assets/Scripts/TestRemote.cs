/*
 * Reads controller 0 every frame and acts only while it reports no error. The plus and minus pads
 * change a sampling-rate cap, and Home clears the latched swing flag and the peak. DetectGesture
 * samples acceleration at the capped rate into a rolling average, a peak and a trigger flag.
 * UpdateStatus prints those values with the raw sensor fields for OnGUI to draw, and OnDrawGizmos
 * draws the averaged and triggering vectors.
 */
using UnityEngine;

public class TestRemote : MonoBehaviour
{
	bool	mTrigger = false;
	Vector3	mTriggerAcceleration = Vector3.zero;
	float	mPeakAcc = 0;
	
	// Directional Check
	float	mDirectionAngle = 0;
	Vector3	mDirectionCheck = Vector3.zero;
	
	// Averaging
	Vector3[] mAverage = new Vector3[10];
	int	mIdx = 0;
	Vector3	mAverageValue = Vector3.zero;
	Vector3	mLastAcceleration = Vector3.zero;
	
	// Frame Rate
	int mIdx2 = 0;
	/// <summary>
	/// Samples per second allowed for DetectGesture; the pads move it in steps of 5 within 1 to
	/// 120, so twelve plus presses from 60 reach 120.
	/// </summary>
	float	mFrameRateLimit = 60;
	float	mNextFrameTime = 0;
	float mFramesPerSec = 0;
	float mLastFrameTime = 0;
	float mFrameTimeAccum = 0;
	
	//String
	string mStatus = "NONE";
	
	void Update()
	{		
		WiiRemote	status = WiiInput.GetControllerState(0);
		
		if(status.error == WiiErrorStatus.NO_ERROR)
		{
			if(status.GetButtonUp(WiiButton.PLUS))
			{
				mFrameRateLimit += 5;
				
				if(mFrameRateLimit > 120)
				{
					mFrameRateLimit = 120;
				}
			}
			
			if(status.GetButtonUp(WiiButton.MINUS))
			{
				mFrameRateLimit -= 5;
				
				if(mFrameRateLimit < 1)
				{
					mFrameRateLimit = 1;
				}
			}
			
			if(status.GetButtonUp(WiiButton.HOME))
			{
				mTrigger = false;
				mTriggerAcceleration = Vector3.zero;
				mPeakAcc = 0;
			}
			
			DetectGesture(status);
			
			UpdateStatus(status);

		
		}
	}
	
	void UpdateFPS()
	{
		// Times the gaps between sampled calls, so this shows the sampling rate and not the render
		// rate; ten gaps summing 0.2 give 50, and the first gap runs from time zero.
		mFrameTimeAccum += Time.time - mLastFrameTime;
		mLastFrameTime = Time.time;
		mIdx2++;
		if(mIdx2 >= 10)
		{
			float averageTime = mFrameTimeAccum/10;
			if(averageTime > 0)
			{
				mFramesPerSec = 1/averageTime;
			}
			else
			{
				mFramesPerSec = float.PositiveInfinity;
			}
			mIdx2 = 0;
			mFrameTimeAccum = 0;
		}
	}
	
	void DetectGesture(WiiRemote inRemoteStatus)
	{
		// Frame Rate Check
		if(Time.time < mNextFrameTime)
		{
			return;
		}
		
		float frameTime = 1/mFrameRateLimit;
		
		float	timeOver = Time.time - mNextFrameTime;
		if(timeOver > frameTime)
		{
			mNextFrameTime = Time.time;
		}
		else
		{
			mNextFrameTime = Time.time + (frameTime - timeOver);
		}
		
		UpdateFPS();
		
		// Stores previous minus current acceleration in a 10-slot ring; until every slot is
		// written the zero slots shrink the mean, and the first delta is taken against zero.
		mAverage[mIdx++] = mLastAcceleration - inRemoteStatus.acceleration;
		if(mIdx >= mAverage.Length)
		{
			mIdx = 0;
		}
		mLastAcceleration = inRemoteStatus.acceleration; 
		
		mAverageValue = Vector3.zero;
		foreach(Vector3 i in mAverage)
		{
			mAverageValue += i;
		}
		mAverageValue /= mAverage.Length;
		
		if(inRemoteStatus.accelerationMagnitude > mPeakAcc)
		{
			mPeakAcc = inRemoteStatus.accelerationMagnitude;
		}
		
		mDirectionAngle = Vector3.Angle(mAverageValue, mDirectionCheck);
		// Latches once magnitude exceeds 3 with the averaged delta within 20 degrees of
		// mDirectionCheck; only Home clears it.
		if(inRemoteStatus.accelerationMagnitude > 3 && 
			mDirectionAngle < 20)
		{
			mTrigger = true;
			mTriggerAcceleration = mAverageValue;
		}
	}
	
	void UpdateStatus(WiiRemote inRemoteStatus)
	{
		// Rebuilt on each error-free Update; on an error the previous text stays on screen.
		mStatus = "FramesPerSec: " + mFramesPerSec + "\n";
		mStatus += "FrameRateLimit: " + mFrameRateLimit + "\n";
		mStatus += "Triggered: " + mTrigger + "\n";
		mStatus += "DirAng: " + mDirectionAngle + "\n";
		mStatus += "Average: " + mAverageValue + "\n";
		mStatus += "Peak: " + mPeakAcc + "\n\n";
		
		mStatus += "Accel: " + inRemoteStatus.acceleration + "\n";
		mStatus += "AccMg: " + inRemoteStatus.accelerationMagnitude + "\n";
		mStatus += "AccSp: " + inRemoteStatus.accelerationSpeed + "\n";
		mStatus += "PosPt: " + inRemoteStatus.position + "\n";
		mStatus += "PosDf: " + inRemoteStatus.positionDiff + "\n";
		mStatus += "PosSp: " + inRemoteStatus.positionSpeed + "\n";
		mStatus += "Horiz: " + inRemoteStatus.horizon + "\n";
		mStatus += "HorDf: " + inRemoteStatus.horizonDiff + "\n";
		mStatus += "HorSp: " + inRemoteStatus.horizonSpeed + "\n";
		mStatus += "DstVa: " + inRemoteStatus.distance + "\n";
		mStatus += "DstDf: " + inRemoteStatus.distanceDiff + "\n";
		mStatus += "DstSp: " + inRemoteStatus.distanceSpeed + "\n";
		mStatus += "VerOr: " + inRemoteStatus.verticalOrientation + "\n";
		
		// Nunchuk readings are added only when that device type is reported.
		if(inRemoteStatus.deviceType == WiiDevType.NUNCHUK)
		{
			mStatus += "NunAccel: " + inRemoteStatus.nunchuk.acceleration + "\n";
			mStatus += "NunAccMg: " + inRemoteStatus.nunchuk.accelerationValue + "\n";
			mStatus += "NunAccSp: " + inRemoteStatus.nunchuk.accelerationSpeed + "\n";
			
		}
		
		
		
	}
	
	void OnGUI()
	{
		Rect drawRect = new Rect(20,20,300,500);
		GUI.Label(drawRect, mStatus);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Rays start at the origin and are scaled by 10 so small vectors stay visible.
		Gizmos.DrawRay(Vector3.zero, mAverageValue * 10);
		
		Gizmos.color = Color.blue;
		Gizmos.DrawRay(Vector3.zero, mTriggerAcceleration * 10);
		
		Gizmos.color = Color.white;
		Gizmos.DrawRay(Vector3.zero, mDirectionCheck * 10);
	}
}
