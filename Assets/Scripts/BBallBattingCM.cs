/*
 * Turns controller motion into swings: on each poll, if a controller is connected, a rise in
 * z-acceleration past 3.0 sends one SWING event to the game instance.
 */
using System;

using UnityEngine;

public class BBallBattingCM : WiiControllerManager
{
	private const float ACC_SWING_TRIGGER_THRESHOLD = 3.0f;
	
	private float mPreviousAccZ = 0.0f;
	
	protected override void Awake()
	{
		base.Awake();
		mbProcessGestures = false;
	}
	
	protected override void ProcessAndSendEvents()
	{
		WiiDevType lDevType = new WiiDevType();
		WiiInput.Probe( mControllerNum , out lDevType );
		if ( lDevType == WiiDevType.NONE )
		{
			return;
		}
		
		base.ProcessAndSendEvents();
		
		WiiRemote controllerState = WiiInput.GetControllerState( mControllerNum );
		
		// Requiring the previous sample below the threshold fires once per swing rather than on
		// every frame the value stays high.
		if ( ( controllerState.acceleration.z > ACC_SWING_TRIGGER_THRESHOLD ) &&
			 ( mPreviousAccZ < ACC_SWING_TRIGGER_THRESHOLD ) )
		{
			mGameInstance.SendInputEvent( new BBallParent.ActionEvent( BBallParent.Action.SWING ) );
		}
		
		mPreviousAccZ = controllerState.acceleration.z;
	}
}
