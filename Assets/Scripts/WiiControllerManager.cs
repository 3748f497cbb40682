/*
 * Per-controller component that does nothing until Init runs. Init stores the controller number,
 * fetches the GameInstance on the same object and the WiiBalanceBoardManager on the object named
 * PfGameManager, and sets the active flag. From then on Update calls the overridable
 * ProcessAndSendEvents every frame. WiiGestureManager reads the two module arrays and reports
 * finished strokes through OnGestureCompleted.
 */
using UnityEngine;
using System;


public class WiiControllerManager : MonoBehaviour
{
	//Analysis Modules
	public WiiGesturManagerAnalysisModule[] _WiiMoteAnalysisModules;
	public WiiGesturManagerAnalysisModule[] _NunchukAnalysisModules;
	
	[NonSerialized]
	public uint mControllerNum;
	
	protected GameInstance mGameInstance;
	protected WiiBalanceBoardManager mWiiBalanceBoardManager;
	protected bool mbControllerActive;
	protected bool mbProcessGestures = true;

	protected virtual void Awake()
	{
		mbControllerActive = false;
	}
	
	public void Init (uint inControllerNum)
	{
		mControllerNum = inControllerNum;
		mGameInstance = (GameInstance)GetComponent(typeof(GameInstance));
		mWiiBalanceBoardManager = (WiiBalanceBoardManager)GameObject.Find("PfGameManager").GetComponent("WiiBalanceBoardManager");
		mbControllerActive = true;
	}
	
	private void Update() 
	{
		if(mbControllerActive)
		{
			ProcessAndSendEvents ();
		}
	}
	 
	protected virtual void ProcessAndSendEvents(){}
	
	protected struct GestureData
	{
		public bool bHandled;
		public string gestureName;
		public float timeReceived;
		
		public void SetData(bool inHandled, string inGestureName, float inTimeReceived)
		{
			bHandled = inHandled;
			gestureName = inGestureName;
			timeReceived = inTimeReceived;
		}
	}
	
	/// <summary>
	/// WiiGestureManager calls this with a module's result or NO_GESTURE_RECOGNIZED, and the body
	/// does nothing with either.
	/// </summary>
	public void OnGestureCompleted(WiiGestureManager.DeviceType device, string gestureName)
	{
	}
}
