/*
 * Keeps static Wii controller state and turns it into status codes, using the WiiInput platform
 * API. GetWiiRemoteInput caches a snapshot for each supported remote in mRemote, and the query and
 * status methods read those snapshots, so they reflect the last time it ran. Status methods turn
 * pad info and remote error codes into either packed uint codes or WiiMessage flags. A list of
 * level names makes remote lookups redirect to the mouse controller while one of those levels is
 * loaded. The balance board low-battery flag is shared state: CheckPadInfo sets it and
 * GetWiiContollerStatus can clear it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class WiiInputControl
{
	public struct InputStyleInfo
	{
		public InputStyle	mInputStyle;
		public bool mError;
	}

	/// <summary>
	/// Bounds the loops in StopWiiContollersFunctions and GetWiiContollersStatus and the assert in
	/// GetWiiRemoteDataFormat, while other methods iterate mDefaultRemoteSupported instead.
	/// </summary>
	private	static uint	mNbControllers = 1;
	public	static byte	mDefaultRemoteSupported = 2;
	/// <summary>
	/// Sized once at type initialization from mDefaultRemoteSupported (2 by default), so indices
	/// into it must stay below that size even if the field changes later.
	/// </summary>
	public static InputStyleInfo[] mInputStylesInfo = new InputStyleInfo[mDefaultRemoteSupported];
    public	static uint pNbControllers
    {
    	get { return mNbControllers; }
		set
		{
			mNbControllers = value;
        }
    }
	/// <summary>
	/// Four slots exist, but GetWiiRemoteInput fills only the first mDefaultRemoteSupported of
	/// them.
	/// </summary>
	private	static WiiRemote[] mRemote = new WiiRemote[4];
    public static WiiRemote[] pRemote
    {
        get { return mRemote; }
    }
	private	static WiiPadInfo[] mPadInfo = new WiiPadInfo[4];
    public static WiiPadInfo[] pPadInfoAt
    {
        get { return mPadInfo; }
    }
	private static bool mWBCMLowBattery = false;

	// check if HOME button was pressed if so open the home menu
	public static bool WiiRemoteCheckForHomeButton()
	{
		bool hhome = false;

		// Stops at the first remote whose HOME button went down this frame.
		for(byte i = 0; i < WiiInputControl.mDefaultRemoteSupported; ++i)
		{
			if( WiiInputControl.mRemote[i].GetButtonDown(WiiButton.HOME) )
			{
				hhome = true;
				break;
			}
		}

		return hhome;
	}

	// read the state of each supported remote
	public static void GetWiiRemoteInput()
	{
		for(int i = 0; i < mDefaultRemoteSupported; ++i)
			mRemote[i] = WiiInput.GetControllerState((uint)i);
	}

	// get wii remote controller values functions
	public static WiiRemote GetWiiRemoteValues(int nbcontroller)
	{
		// The assert bounds the index by mDefaultRemoteSupported, the number of slots
		// GetWiiRemoteInput fills.
		UtDebug.Assert(nbcontroller < mDefaultRemoteSupported, 
					" Index is not correct : " + nbcontroller + " num of controller : " + WiiInputControl.mNbControllers);

		// In an exclusive level every index maps to the mouse controller's snapshot, so asking for
		// controller 1 returns controller WiiInput.mouseController's data.
		if(IsExclusiveLevel() == true) 
		{
			return WiiInputControl.mRemote[WiiInput.mouseController];
		}
		else
		{
			return WiiInputControl.mRemote[nbcontroller];
		}
	}

	// get wii remote controller values functions
	public static WiiDataFormat GetWiiRemoteDataFormat(int nbcontroller)
	{
		UtDebug.Assert(nbcontroller < WiiInputControl.mNbControllers, " Index is not correct : " + nbcontroller + 
					" num of controller : " + WiiInputControl.mNbControllers);

		return WiiInputControl.mRemote[nbcontroller].dataFormat;
	}

	// set the wii controller mouse buttons
	public static void SetWiiMouseButtons(WiiButton butleft, WiiButton butright)
	{
		// Mapping slot 0 takes the left button and slot 1 the right.
		WiiInput.SetMouseButtonMapping(0, butleft);
		WiiInput.SetMouseButtonMapping(1, butright);
	}

	// Stops rumble and speaker playback on the wii remotes
	public static void StopWiiContollersFunctions()
	{
		// stop the wii remote functions
		for(int i = 0; i < WiiInputControl.mNbControllers; i++)
		{
			WiiInput.StopRumbleMotorPlayback(i);
			WiiInput.StopRemoteAudio(i);
		}
	}

	// getting the wii remote status
	public static uint GetWiiContollersStatus()
	{
		// Each controller's code sits in the low byte with its index times 0x100 added, and all
		// are OR'd together; controller 1 with a comm failure gives 0x104, and controller 0 low
		// battery plus that gives 0x105.
		uint retval = 0;

		for(uint i = 0; i < mNbControllers; i++)
		{
			uint code = 0;
			// Pad info adds code 1 for low battery, or 2 for a nearly empty sound buffer only when
			// the battery is fine; nothing is added when the info isn't ready.
			if(WiiInput.IsPadInfoReady(i))
			{
				mPadInfo[i] = WiiInput.GetPadInfo(i);

				if(mPadInfo[i].asyncResult == WiiErrorStatus.NO_ERROR)
				{
					if(mPadInfo[i].lowBattery == true)
					{
						code = 1;
					}

					if(mPadInfo[i].soundBufferNearEmpty == true && code == 0)
					{
						code = 2;
					}
				}
			}

			// Remote error checks run after the pad info checks and overwrite their code: 3 for no
			// device, 4 for comm failure, 5 for internal error.
			if(mRemote[i].error != WiiErrorStatus.NO_ERROR)
			{
				if(mRemote[i].error == WiiErrorStatus.NODEVICE_ERR)
				{
					code = 3;
				}
				if(mRemote[i].error == WiiErrorStatus.COMM_FAILED)
				{
					code = 4;
				}
				if(mRemote[i].error == WiiErrorStatus.INTERNAL_ERR)
				{
					code = 5;
				}
			}

			if(code != 0)
				retval |= (i*0x100) + code;
		}

		return retval;
	}

	/// <summary>
	/// Treats the pad as a remote, not a balance board.
	/// </summary>
	public static WiiMessage CheckPadInfo(uint inIdx)
	{
		return CheckPadInfo(inIdx, false);
	}

	/// <summary>
	/// Reads pad info unconditionally; if the async read failed it returns NO_ERROR, otherwise it
	/// ORs battery and sound-buffer flags into the result.
	/// </summary>
	public static WiiMessage CheckPadInfo(uint inIdx, bool inBalanceBoard)
	{
		WiiMessage retVal = WiiMessage.NO_ERROR;

		mPadInfo[inIdx] = WiiInput.GetPadInfo(inIdx);

		if(mPadInfo[inIdx].asyncResult == WiiErrorStatus.NO_ERROR)
		{
			// In the editor only a battery level of 0 counts as low, and the method returns early,
			// skipping the sound buffer check and the balance board threshold.
			if(Application.isEditor == true)
			{
				if(mPadInfo[inIdx].batteryLevel == 0)
				{
					if (inBalanceBoard == false)
						retVal |= WiiMessage.CONT_09;
					else
						retVal |= WiiMessage.WBCM_02;
				}

				return retVal;
			}

			// mWBCMLowBattery is only updated in the else branch, so when lowBattery is set it
			// keeps its earlier value.
			if(mPadInfo[inIdx].lowBattery == true)
			{
				if (inBalanceBoard == false)
					retVal |= WiiMessage.CONT_09;
				else
					retVal |= WiiMessage.WBCM_02;
			}
			else
			{
				if (inBalanceBoard == true)
				{
					// The balance board also counts as low at or below WiiManager's configured
					// threshold, even if the hardware flag is clear.
					if (mPadInfo[inIdx].batteryLevel <= WiiManager.pInstance._BalanceBoardLowBattery)
					{
						mWBCMLowBattery = true;
						retVal |= WiiMessage.WBCM_02;
					}
					else
						mWBCMLowBattery = false;
				}
			}

			if(mPadInfo[inIdx].soundBufferNearEmpty == true)
			{
				retVal |= WiiMessage.CONT_05;
			}
		}

		return retVal;
	}

	public static WiiMessage GetWiiContollerStatus(uint inIdx)
	{
		WiiMessage retval = WiiMessage.NO_ERROR;

		bool hisExclLevel = IsExclusiveLevel();
		if(hisExclLevel == true)
		{
			// Other controllers report nothing while an exclusive level is loaded.
			if (WiiInput.mouseController != inIdx) 
				return retval;

			inIdx = (uint)WiiInput.mouseController;
		}

		// NODEVICE maps to CONT_10; both COMM_FAILED and INTERNAL_ERR map to CONT_05.
		if(mRemote[inIdx].error != WiiErrorStatus.NO_ERROR)
		{
			if(mRemote[inIdx].error == WiiErrorStatus.NODEVICE_ERR)
			{
				retval |= WiiMessage.CONT_10;
			}

			if(mRemote[inIdx].error == WiiErrorStatus.COMM_FAILED)
			{
				retval |= WiiMessage.CONT_05;
			}

			if(mRemote[inIdx].error == WiiErrorStatus.INTERNAL_ERR)
			{
				retval |= WiiMessage.CONT_05;
			}
		}

		// disconnect
		WiiDevType hdevType = WiiDevType.INVALID;
		// On every call, probes slots from mDefaultRemoteSupported up to 3 and disconnects any
		// classic controller or nunchuk found there.
		for (byte i = WiiInputControl.mDefaultRemoteSupported; i < 4; i++) 
		{
			WiiInput.Probe (i, out hdevType);
			if (hdevType == WiiDevType.CLASSIC_CONTROLLER || hdevType == WiiDevType.NUNCHUK) 
			{
				WiiInput.Disconnect (i);
			}
		}

		// The error flag is reset on each call and set again only if the style needs a balance
		// board that isn't found.
		mInputStylesInfo[inIdx].mError = false;
		bool hcondition = (mInputStylesInfo [inIdx].mInputStyle & InputStyle.NUNCHUK_WITH_BALANCE_BOARD) != 0		
						|| (mInputStylesInfo [inIdx].mInputStyle & InputStyle.REMOTE_WITH_BALANCE_BOARD) != 0;
		if (hcondition) 
		{
			hdevType = WiiDevType.INVALID;
			// The balance board is expected at slot 3; if it's absent, CONT_02 is returned and the
			// low-battery flag is cleared.
			WiiInput.Probe (3, out hdevType);
			if (hdevType != WiiDevType.BALANCE) 
			{
				mInputStylesInfo [inIdx].mError = true;

				retval |= WiiMessage.CONT_02;

				mWBCMLowBattery = false;	// we dont care about battery for this
			}
		}

		return retval;
	}

	public static void AddInputStyle(int inIdx, InputStyle inInput)
	{
		// Replaces the stored style rather than combining with it.
		mInputStylesInfo[inIdx].mInputStyle = inInput;
	}

	public static bool GetInputError(int inControllerNum)
	{
		return mInputStylesInfo[inControllerNum].mError;
	}

	public static bool IsBalanceBoadBatteryLow()
	{
		return (mWBCMLowBattery == true);
	}

	public static InputStyle GetInputStyle(int inControllerNum)
	{
		return mInputStylesInfo[inControllerNum].mInputStyle;
	}

	public static void ClearInputStyle()
	{
		// Resets each entry to a zero style with mError false.
		Array.Clear(mInputStylesInfo,0, mInputStylesInfo.Length);
	}

	/// <summary>
	/// Level names in which input is restricted to the mouse controller.
	/// </summary>
	private static List<string> mControllerSpecificLevel = new List<string>();
	//==================================================================
	public static void AddExclusiveLevel(string inName)
	{
        bool hisnew = true;
        // Linear duplicate scan using exact string equality.
        for (int i = 0; i < mControllerSpecificLevel.Count; i++)
        {
            if ( mControllerSpecificLevel[i] == inName )
            {
                hisnew = false;
            }
        }

		if(hisnew == true)	
			mControllerSpecificLevel.Add(inName);
	}

	//==================================================================
	public static bool IsExclusiveLevel()
	{
		bool hisCurGame = false;

		for(int i = 0; i < mControllerSpecificLevel.Count; i++)
		{
			// Compared against the currently loaded level on every call, so the result changes as
			// levels load.
			if(Application.loadedLevelName == mControllerSpecificLevel[i])
			{
				hisCurGame = true;
				break;
			}
		}

		return hisCurGame;
	}
}
