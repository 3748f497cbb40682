/*
 * Base analysis step. It normalizes the world-frame weighted acceleration for a WiiMote, or the
 * local one for a Nunchuk, into mMotionDir and reports NO_GESTURE_RECOGNIZED; overriding versions
 * can match on mMotionDir.
 */
using UnityEngine;

[RequireComponent(typeof(WiiControllerManager))]
public class WiiGesturManagerAnalysisModule : MonoBehaviour
{
	protected string mRecognizedGesture;
	protected Vector3 mMotionDir;
	
	public virtual string AnalyzeData(WiiGestureManager inWiiGestureManager)
	{
		mRecognizedGesture = "NO_GESTURE_RECOGNIZED";
		
		if (inWiiGestureManager.GetDeviceType () == WiiGestureManager.DeviceType.WiiMote)
		{
			mMotionDir = inWiiGestureManager.mWorldWeightedAverageAcc.normalized;
		}
		else
		{
			mMotionDir = inWiiGestureManager.mLocalWeightedAverageAcc.normalized;
		}
		
		return mRecognizedGesture;
	}
}
