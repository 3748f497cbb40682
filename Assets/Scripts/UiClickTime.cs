/*
 * Gates clicks behind a short delay. RecordClickTime restarts a shared static timer, an instance's
 * Update advances it until it passes 0.5 s, and HasTimeElapsed is true only after that point and
 * while no loading screen is active.
 */
using UnityEngine;

public class UiClickTime : MonoBehaviour {
	
	
	//Constants
	private const float TIME_FOR_VALID_CLICK	= 0.5f;	
	
	//Private declarations
	private static float mTimeForClick;
	private static bool mRecordClickTime;
	
	
	public static void RecordClickTime()
	{
		mTimeForClick = 0;
		mRecordClickTime = true;
	}


	public static bool HasTimeElapsed()
	{
		if(mTimeForClick > TIME_FOR_VALID_CLICK && WiiLoadingScreen.pActive == false)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	void Update()
	{
		if(mRecordClickTime)
		{
			mTimeForClick += Time.deltaTime;	
			if(mTimeForClick > TIME_FOR_VALID_CLICK)
			{
				mRecordClickTime = false;
			}
		}
		
	}
	
}
