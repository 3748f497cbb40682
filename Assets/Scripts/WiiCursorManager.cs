/*
 * Draws a cursor for each connected Wii remote and switches the mouse controller's cursor between
 * pointer mode and d-pad mode. Update converts each remote's pointer reading to screen pixels,
 * then runs CheckForDPad. Releasing a d-pad direction turns on d-pad mode and UiInterface.mSnap,
 * and moving the pointer far enough turns both off again. OnGUI draws the cursors and places the
 * d-pad cursor on the focused UI item. SetPlayerInControl picks the highlighted cursor and the
 * mouse controller together.
 */
using System;
using UnityEngine;

public class WiiCursorManager : MonoBehaviour 
{
	/// <summary>
	/// OnGUI indexes both texture arrays by controller number, so each needs at least
	/// WiiInputControl.mDefaultRemoteSupported entries.
	/// </summary>
	public Texture[] _MultiplayerCursorTextures;
	public Texture[] _MultiplayerCursorDisabledTextures;
	public float _DistanceForCursorVisiblity; 
	public int   _ItemXOffset;
	public int 	 _ItemYOffset;
	
	private Vector2[] mCursorPos = new Vector2[WiiInputControl.mDefaultRemoteSupported];
	private Vector2   mSensitivity = new Vector2(1f, 1f);
	
	public bool        pDPadActive { set { mDPadActive = value; }}
	[NonSerialized]
	private int        mCurPlayerInControl;
	
	private bool 	   mDPadActive;
	private Vector2    mMousePosWhenActive;

	
	void Update()
	{
		for(uint i=0; i<WiiInputControl.mDefaultRemoteSupported; ++i)
		{
            UnityEngine.WiiRemote State = WiiInput.GetControllerState(i);

			// A missing controller keeps its last computed position.
			if(State.error == WiiErrorStatus.NODEVICE_ERR)
			{
				continue;
			}
			
			// With unit sensitivity, position.x 0 maps to mid-screen and 1 maps to 0.875 of the
			// width (0.5*0.75+0.5). For y, position -1, 0 and 1 map to the top, middle and bottom.
			mCursorPos[i].x = (( .5f * State.position.x * mSensitivity.x * 768 / 1024) + .5f) * (float)Screen.width;
			mCursorPos[i].y = Screen.height - ((-.5f * State.position.y * mSensitivity.y + .5f) * (float)Screen.height);
		}
		
		CheckForDPad();
	}
	
	private void CheckForDPad()
	{
		int dpadControllerIndex = 0;
		
		dpadControllerIndex = WiiInput.mouseController;

        // Only controllers 0 and 1 can drive d-pad mode; any other value falls back to 0.
        if (dpadControllerIndex < 0 || dpadControllerIndex > 1)
		{
			dpadControllerIndex = 0;
		}
		
		if( mDPadActive == false )
		{		
            UnityEngine.WiiRemote dpadControllerState = WiiInput.GetControllerState ((uint)dpadControllerIndex);

            if (dpadControllerState.GetButtonUp(UnityEngine.WiiButton.TOP))
			{
				mDPadActive = true;
			}
            else if (dpadControllerState.GetButtonUp(UnityEngine.WiiButton.BOTTOM))
			{
				mDPadActive = true;
			}
            else if (dpadControllerState.GetButtonUp(UnityEngine.WiiButton.RIGHT))
			{
				mDPadActive = true;
			}
            else if (dpadControllerState.GetButtonUp(UnityEngine.WiiButton.LEFT))
			{
				mDPadActive = true;
			}
			
			if( mDPadActive == true )
			{
				// The activation position is the reference for leaving d-pad mode. The test
				// compares squared distance, so a _DistanceForCursorVisiblity of 100 means the
				// pointer must move more than 10 pixels.
				mMousePosWhenActive = mCursorPos [dpadControllerIndex];
				UiInterface.mSnap = true;
			}
		}
		//see if we've moved mouse, cancel dpad use
		else if( (mMousePosWhenActive - mCursorPos [dpadControllerIndex]).sqrMagnitude > _DistanceForCursorVisiblity )
		{
			mDPadActive = false;
			UiInterface.mSnap = false;
		}
	}
	
	public void ResetInfo()
	{
		mDPadActive = false;
    	UiInterface.mSnap = false;
	}
	
	public void OnLevelWasLoaded(int inIdx)
	{
		ResetInfo();
	}

	private void OnGUI()
	{
		// During a drill, cursors are drawn only while the game is paused.
		if( WiiManager.pInsideDrill && !WiiManager.pIsGamePaused )
		{
			return;
		}
		
		int curPlayerInControl  = 0;
		
		// In the AvatarCreator level outside the profiles menu, the newest player (count minus
		// one) is highlighted instead.
		if( RsResourceManager.pCurrentLevel == "AvatarCreator" && UiProfiles.mCurrentSelection != MenuState.PROFILES )
		{
			curPlayerInControl = UiPlayerMenu.pPlayerCount - 1;
		}
		else
		{
			curPlayerInControl = mCurPlayerInControl;
		}

			
		// Lower depth draws in front, so the cursors sit over GUI drawn at depth 0 or above.
		GUI.depth=-1;
		
		for(uint i=0; i<WiiInputControl.mDefaultRemoteSupported; ++i)
		{
            UnityEngine.WiiRemote State = WiiInput.GetControllerState(i);

			if(State.error == WiiErrorStatus.NODEVICE_ERR)
			{
				continue;
			}
			
			Vector2 cursorPos = Vector3.zero;
			
			//if it's the players mouse controller and they are using DPADs then use UiItem position.
			if( mDPadActive && (long)i == WiiInput.mouseController && UiInterface.mFocusItem != null )
			{
				cursorPos      = UiInterface.mFocusItem.GetScreenPosition();
                cursorPos.x   += (float)_ItemXOffset;
                cursorPos.y   += (float)_ItemYOffset;
			}
			else
			{
				cursorPos = mCursorPos[i];
			}
				
			Texture tex;
			
			if( curPlayerInControl == (long)i )
			{
				tex = _MultiplayerCursorTextures[i];
			}
			else
			{
				tex = _MultiplayerCursorDisabledTextures[i];
			}
			
			// Each cursor is a 55 by 55 texture whose top-left corner sits at the cursor position.
			Rect rect = new Rect( cursorPos.x, cursorPos.y, 55f, 55f);
			
			GUI.DrawTexture(rect, tex);
		}
	}
	
	public void SetPlayerInControl(int playerNum)
	{
		// The highlighted player also becomes the mouse controller, so d-pad checks follow that
		// player.
		mCurPlayerInControl = playerNum;
		WiiInput.mouseController = playerNum;
	}
}
