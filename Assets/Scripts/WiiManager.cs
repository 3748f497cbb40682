/*
 * Runs every frame as a single persistent object. Update polls the remotes, then starts the
 * save-data coroutine whenever the startup read, a queued load or a flagged save is pending, then
 * works out the one system message to show. Only one ProcessNand runs at a time, because mBusy is
 * set on entry and cleared on exit. Within a pass, the startup reads come first, then the flagged
 * profile, product and icon writes, then queued slot loads in request order. Results come back
 * only through static state (pIsLoaded, pLastSaveComplete, pWiiState, pWiiMessage), which callers
 * poll.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

// The system layer: the NAND save data (high scores, display names and heads, one file per profile), the remote
// speaker and motor, the pause flags and the system messages drawn by the WiiErrorTest window on this object.
// Save requests are only flagged: the files are written by a coroutine that Update starts, so what callers change
// in the same frame is saved too. A file is a 4-byte length and the [Serializable] fields as XML.
public class WiiManager : MonoBehaviour
{
	public Texture2D _InterfaceMask;
	public int _BalanceBoardLowBattery = 1;

	public static bool mIsIntroMoviePlaying = false;
	/// <summary>
	/// At -1 this matches no controller index, so every controller is checked; set it to an index
	/// to leave that controller out.
	/// </summary>
	public static int mDisableWiiMessageController = -1;

	private WiiErrorTest mMessageWindow;

	const string PRODUCT_FILE = "product_file";
	const string USER_ICON_FILE = "usericon_file";
	const int NAND_PERM_OWNER_RW = 0x30;
	const uint BALANCE_BOARD_CHANNEL = 3;

	private static WiiManager mInstance = null;
	private static WiiState mWiiState;
	private static WiiMessageType mWiiMessage;
	private static int mControllerNum;
	private static bool mPauseSent, mNandError;
	/// <summary>
	/// One flag per channel, indexed by remote number or BALANCE_BOARD_CHANNEL; true means the low
	/// battery has been acknowledged while it is still low.
	/// </summary>
	private static bool[] mBatteryWarned = new bool[4];
	private static bool mStartComplete, mIsLoaded, mBusy, mResetChecked;
	/// <summary>
	/// Pending-work flags set by the static request methods and cleared by ProcessNand as it
	/// handles each one.
	/// </summary>
	private static bool mSaveProduct, mSaveUserIcons, mSaveProfiles, mLoadQuiet;
	private static List<int> mLoadSlots = new List<int>();
	/// <summary>
	/// Shared by ReadFile and FromData. Each read replaces it, so FromData has to run before the
	/// next ReadFile.
	/// </summary>
	private static byte[] mReadData;
	private static GameObject mPauseInstance;
	private static WiiSystemFlags mWiiSystemFlags;
	private static bool mInsideDrill;
	private static int mSlotIndex = -1;

	public static WiiManager pInstance { get { return mInstance; } }
	public Texture2D pInterfaceMask { get { return _InterfaceMask; } }
	public static GameObject pPauseInstance { get { return mPauseInstance; } set { mPauseInstance = value; } }
	public static WiiSystemFlags pWiiSystemFlags { get { return mWiiSystemFlags; } set { mWiiSystemFlags = value; } }
	public static bool pIsGamePaused { get { return (pWiiSystemFlags & WiiSystemFlags.Paused) != 0; } }
	public static bool pInsideDrill { get { return mInsideDrill; } set { mInsideDrill = value; } }
	public static WiiState pWiiState { get { return mWiiState; } }
	public static WiiMessageType pWiiMessage { get { return mWiiMessage; } }
	public static int pControllerNum { get { return mControllerNum; } }
	public static bool pStartComplete { get { return mStartComplete; } }
	public static bool pIsLoaded { get { return mIsLoaded; } }
	/// <summary>
	/// True only when no pass is running and no save is still flagged. A flag set during a running
	/// pass keeps it false until a later pass does the write.
	/// </summary>
	public static bool pLastSaveComplete { get { return !mBusy && !mSaveProduct && !mSaveUserIcons && !mSaveProfiles; } }
	public static int pSlotIndex { get { return mSlotIndex; } set { mSlotIndex = value; } }

	void Awake()
	{
		mInstance = this;
		// DontDestroyOnLoad keeps this object, its coroutines and the message window alive across
		// scene loads.
		DontDestroyOnLoad(gameObject);
		mMessageWindow = GetComponent(typeof(WiiErrorTest)) as WiiErrorTest;
		if (mMessageWindow != null)
		{
			// The window starts hidden, and UpdateMessage enables it only while a message is
			// shown.
			mMessageWindow.enabled = false;
		}
		// Empty defaults exist before the first read, and they remain if the files cannot be read.
		ProductData.pInstance = new ProductData();
		ProfileDisplayData.pInstance = new ProfileDisplayData();
	}

	void Update()
	{
		WiiInputControl.GetWiiRemoteInput();
		// The first pass always runs for the startup reads. After that, a pass starts only when
		// work is pending and none is running.
		if (!mBusy && (!mStartComplete || mLoadSlots.Count > 0 || !pLastSaveComplete))
		{
			StartCoroutine(ProcessNand());
		}
		// after an application reset the pause menu reloads the players and the level
		if (mStartComplete && !mResetChecked && pPauseInstance != null)
		{
			// Set first, so ProcessReset is sent only once: on the first frame after startup
			// finishes and a pause object exists.
			mResetChecked = true;
			pPauseInstance.SendMessage("ProcessReset");
		}
		UpdateMessage();
	}

	//----------------------------------------------------------------- system messages
	void UpdateMessage()
	{
		// the controls each player's drill runs with (chosen on its controls screen) are registered for the drill only
		WiiInputControl.ClearInputStyle();
		// Styles are re-registered each frame from GameManager's selections, but only while
		// pInsideDrill is set; otherwise the loop body never runs.
		for (int i = 0; pInsideDrill && GameManager.pInstance != null && i < WiiInputControl.mDefaultRemoteSupported; i++)
		{
			WiiInputControl.AddInputStyle(i, GameManager.pInstance.mInputStylesSelected[i]);
		}
		// RUNNING while a save-data pass is in progress; the checks below can override this state.
		WiiState lState = mBusy ? WiiState.RUNNING : WiiState.READY;
		WiiMessageType lMessage = WiiMessageType.None;
		int lController = 0;
		// The save-data error takes priority over controller messages. Releasing A on remote 0
		// dismisses it and marks the data loaded with the profile kept as it was.
		if (mNandError)
		{
			if (WiiInputControl.pRemote[0].GetButtonUp(WiiButton.A))
			{
				mNandError = false;
				mIsLoaded = true;
			}
			else
			{
				lState = WiiState.NANDERROR;
				lMessage = WiiMessageType.NO_SAVE_DATA_14;
			}
		}
		// Stops at the first controller with a message, so the lowest index wins. Nothing is
		// checked while the intro movie plays or a save-data error is shown.
		for (uint i = 0; i < WiiInputControl.pNbControllers && lMessage == WiiMessageType.None && !mIsIntroMoviePlaying; i++)
		{
			if (i != mDisableWiiMessageController)
			{
				lMessage = GetControllerMessage(i);
				if (lMessage != WiiMessageType.None)
				{
					lController = (int)i;
					lState = WiiState.WIIMOTEERROR;
				}
			}
		}
		mWiiState = lState;
		// The window is updated only when the message or its controller changes, not every frame.
		if (lMessage != mWiiMessage || lController != mControllerNum)
		{
			mWiiMessage = lMessage;
			mControllerNum = lController;
			if (mMessageWindow != null)
			{
				mMessageWindow.SetSystemMessage(lState, lMessage);
				mMessageWindow.enabled = (lMessage != WiiMessageType.None);
			}
		}
		// a message in a drill pauses it until the message goes
		if (!pInsideDrill)
		{
			// Leaving a drill resets the flag without sending an unpause.
			mPauseSent = false;
		}
		else if (pPauseInstance != null && (mWiiMessage != WiiMessageType.None) != mPauseSent)
		{
			// mPauseSent flips only on a change, so PauseGame and UnPauseGame alternate and each
			// is sent once, carrying the controller number of the message.
			mPauseSent = !mPauseSent;
			pPauseInstance.SendMessage(mPauseSent ? "PauseGame" : "UnPauseGame", mControllerNum);
		}
	}

	WiiMessageType GetControllerMessage(uint inIdx)
	{
		WiiMessage lStatus = WiiInputControl.GetWiiContollerStatus(inIdx);
		InputStyle lStyle = WiiInputControl.GetInputStyle((int)inIdx);
		// Checks run in priority order and the first match returns: disconnection, then the
		// extension checks, then the remote battery, then the balance board battery.
		if ((lStatus & (WiiMessage.CONT_10 | WiiMessage.CONT_05)) != 0)
		{
			return WiiMessageType.WiiMoteDisConnect;
		}
		// the extensions that the drill's controls need
		if ((lStatus & WiiMessage.CONT_02) != 0)
		{
			return WiiMessageType.WIIMOTE_UNMATCHED_1;
		}
		if ((lStyle & (InputStyle.NUNCHUK | InputStyle.NUNCHUK_WITH_BALANCE_BOARD)) != 0
			&& WiiInputControl.pRemote[inIdx].deviceType != WiiDevType.NUNCHUK)
		{
			return WiiMessageType.WIIMOTE_UNMATCHED_0;
		}
		// A pad info request goes out only on every 60th frame, about once a second at 60 frames a
		// second.
		if (Time.frameCount % 60 == 0)
		{
			WiiInput.RequestPadInfo(inIdx);
		}
		WiiMessageType lMessage = BatteryWarning(inIdx, (WiiInputControl.CheckPadInfo(inIdx) & WiiMessage.CONT_09) != 0,
			inIdx, WiiMessageType.WIIMOTE_UNMATCHED_8);
		// The balance board battery is checked only when the remote's own battery raised nothing
		// and the player's style uses the board.
		if (lMessage == WiiMessageType.None
			&& (lStyle & (InputStyle.REMOTE_WITH_BALANCE_BOARD | InputStyle.NUNCHUK_WITH_BALANCE_BOARD)) != 0)
		{
			// The board has its own channel and warned flag, but it is acknowledged with A on this
			// player's remote.
			lMessage = BatteryWarning(BALANCE_BOARD_CHANNEL,
				(WiiInputControl.CheckPadInfo(BALANCE_BOARD_CHANNEL, true) & WiiMessage.WBCM_02) != 0,
				inIdx, WiiMessageType.WIIMOTE_UNMATCHED_9);
		}
		return lMessage;
	}

	// a low battery is told once, until A on the player's remote
	WiiMessageType BatteryWarning(uint inChannel, bool inLow, uint inIdx, WiiMessageType inMessage)
	{
		// While the battery is not low, the flag is cleared. Once it is low and not yet
		// acknowledged, the message shows every frame until A is released, which sets the flag.
		// The warning then stays silent until a reading that is not low rearms it.
		if (!inLow || mBatteryWarned[inChannel])
		{
			mBatteryWarned[inChannel] = inLow;
			return WiiMessageType.None;
		}
		mBatteryWarned[inChannel] = WiiInputControl.pRemote[inIdx].GetButtonUp(WiiButton.A);
		return mBatteryWarned[inChannel] ? WiiMessageType.None : inMessage;
	}

	//----------------------------------------------------------------- remote speaker and motor
	public static void PlayWiiMote(AudioClip inClip, int inController)
	{
		WiiInput.PlayRemoteAudio(inController, inClip, 0);
	}

	// the motor pattern has one bit a frame
	public static void RumbleWiiMote(int inController, float inSeconds)
	{
		// For example, 0.5 s gives 30 bits in (30 + 7) / 8 = 4 bytes, all set, and lBits is passed
		// as the length. Anything shorter than one frame still rumbles for one frame.
		int lBits = Mathf.Max(1, (int)(inSeconds * 60.0f));
		byte[] lPattern = new byte[(lBits + 7) / 8];
		for (int i = 0; i < lPattern.Length; i++)
		{
			lPattern[i] = 0xFF;
		}
		WiiInput.PlayRumbleMotor(inController, lPattern, lBits);
	}

	public static void StopRumble()
	{
		for (int i = 0; i < WiiInputControl.mDefaultRemoteSupported; i++)
		{
			WiiInput.StopRumbleMotorPlayback(i);
		}
	}

	public static void StopWiiMoteAudio()
	{
		for (int i = 0; i < WiiInputControl.mDefaultRemoteSupported; i++)
		{
			WiiInput.StopRemoteAudio(i);
		}
	}

	//----------------------------------------------------------------- save data
	public static void SaveProductDataFile()
	{
		// This only flags the save; a later frame's pass writes it, and pLastSaveComplete turns
		// true when it is done.
		mSaveProduct = true;
	}

	public static void SaveUserIconFile()
	{
		mSaveUserIcons = true;
	}

	// writes the profiles marked by ProfileData.Save, with the files already asked for
	public static void ForcedSaveRecord()
	{
		mSaveProfiles = true;
	}

	public static void ForcedSaveRecord2()
	{
		ForcedSaveRecord();
	}

	public static void ForcedSaveRecord3()
	{
		ForcedSaveRecord();
	}

	public static void LoadUserDataBySlot(int inSlot)
	{
		LoadUserDataBySlot(inSlot, false);
	}

	// loads the slot's profile into the players of that slot marked mToBeLoaded; after a reset no message is shown
	public static void LoadUserDataBySlot(int inSlot, bool inReset)
	{
		// Loads are queued, but pSlotIndex and mLoadQuiet hold only the last call's values, so
		// every load queued together uses the later setting.
		pSlotIndex = inSlot;
		mLoadQuiet = inReset;
		// pIsLoaded stays false until the queue is empty and no error is pending.
		mIsLoaded = false;
		mLoadSlots.Add(inSlot);
	}

	static string GetProfileFile(int inSlot)
	{
		// For example, slot 2 reads "user2_file".
		return "user" + inSlot + "_file";
	}

	IEnumerator ProcessNand()
	{
		mBusy = true;
		// The startup reads finish before any save or slot load in the same pass.
		if (!mStartComplete)
		{
			yield return StartCoroutine(ReadFile(PRODUCT_FILE));
			ProductData lProduct = FromData(typeof(ProductData)) as ProductData;
			ProductData.pInstance = (lProduct != null) ? lProduct : ProductData.pInstance;
			yield return StartCoroutine(ReadFile(USER_ICON_FILE));
			ProfileDisplayData lUserIcons = FromData(typeof(ProfileDisplayData)) as ProfileDisplayData;
			ProfileDisplayData.pInstance = (lUserIcons != null) ? lUserIcons : ProfileDisplayData.pInstance;
			mStartComplete = true;
			// If slots were queued during the startup reads, pIsLoaded waits for them below.
			mIsLoaded = (mLoadSlots.Count == 0);
		}
		if (mSaveProfiles)
		{
			// Cleared before the writes, so a request made while they run triggers another pass
			// instead of being lost.
			mSaveProfiles = false;
			foreach (PlayerData lPlayer in PlayerManager.pInstance.pPlayers)
			{
				ProfileData lData = lPlayer.pProfileData;
				// Written only for registered players who are not guests, have a save pending and
				// have no load pending. A player still waiting on a load keeps mToBeSaved until
				// the next ForcedSaveRecord.
				if (lData.mToBeSaved && !lData.mToBeLoaded && !lPlayer.mIsGuest && lPlayer.mProfileID != -1)
				{
					lData.mToBeSaved = false;
					yield return StartCoroutine(WriteFile(GetProfileFile(lPlayer.mProfileID), lData));
				}
			}
		}
		if (mSaveProduct)
		{
			mSaveProduct = false;
			yield return StartCoroutine(WriteFile(PRODUCT_FILE, ProductData.pInstance));
		}
		if (mSaveUserIcons)
		{
			mSaveUserIcons = false;
			yield return StartCoroutine(WriteFile(USER_ICON_FILE, ProfileDisplayData.pInstance));
		}
		// Slots queued while this loop waits on a read are handled in the same pass.
		while (mLoadSlots.Count > 0)
		{
			int lSlot = mLoadSlots[0];
			mLoadSlots.RemoveAt(0);
			yield return StartCoroutine(ReadFile(GetProfileFile(lSlot)));
			foreach (PlayerData lPlayer in PlayerManager.pInstance.pPlayers)
			{
				if (lPlayer.mProfileID == lSlot && lPlayer.pProfileData.mToBeLoaded)
				{
					// Deserialized once per matching player, so two players on one slot get
					// separate objects.
					ProfileData lData = FromData(typeof(ProfileData)) as ProfileData;
					lPlayer.pProfileData.mToBeLoaded = false;
					// If the read failed, the current profile is kept. The error is raised only
					// for a load that is not quiet, on a slot whose display name (looked up at
					// index lSlot - 1) is set.
					lPlayer.pProfileData = (lData != null) ? lData : lPlayer.pProfileData;
					// a slot without a name has no save yet: its fresh profile stands
					mNandError |= (lData == null && !mLoadQuiet && !string.IsNullOrEmpty(ProfileDisplayData.pInstance.GetDisplayName(lSlot - 1)));
				}
			}
			// Recomputed after each slot, so it turns true only after the last queued slot, and
			// only if no error is pending.
			mIsLoaded = (mLoadSlots.Count == 0 && !mNandError);
		}
		mBusy = false;
	}

	IEnumerator WriteFile(string inName, object inData)
	{
		MemoryStream lStream = new MemoryStream();
		// Serialized before any file call, so the bytes show the data as it stands when this write
		// starts.
		new DataContractSerializer(inData.GetType()).WriteObject(lStream, inData);
		byte[] lData = lStream.ToArray();
		NVFile lFile = new NVFile();
		yield return lFile.Create(inName, NAND_PERM_OWNER_RW, 0);
		// Only the Open result decides whether the data below gets written.
		yield return lFile.Open(inName, Access.WRITE);
		if (lFile.success)
		{
			// The buffer holds the 4-byte length plus the data, rounded up to a multiple of 32:
			// 100 data bytes give (104 + 31) & ~31 = 128. ReadFile ignores the padding by trusting
			// the length header.
			AlignedBuffer lBuffer = new AlignedBuffer((lData.Length + 4 + 31) & ~31, AlignedBuffer.Memory.Mem2, 32);
			lBuffer.CopyFrom(BitConverter.GetBytes(lData.Length), 0, 0, 4);
			lBuffer.CopyFrom(lData, 0, 4, lData.Length);
			yield return lFile.Write(lBuffer, lBuffer.length);
			yield return lFile.Close();
		}
		// Dispose runs whether or not the open succeeded.
		lFile.Dispose();
	}

	IEnumerator ReadFile(string inName)
	{
		// Cleared first, so a missing or unreadable file leaves null for FromData instead of the
		// previous file's bytes.
		mReadData = null;
		NVFile lFile = new NVFile();
		yield return lFile.Open(inName, Access.READ);
		if (lFile.success)
		{
			yield return lFile.GetLength();
			int lLength = (int)lFile.length;
			// The file length is rounded up to 32 bytes: 128 stays 128, and 130 becomes 160.
			AlignedBuffer lBuffer = new AlignedBuffer((lLength + 31) & ~31, AlignedBuffer.Memory.Mem2, 32);
			yield return lFile.Read(lBuffer, lLength);
			int lSize = 0;
			if (lFile.success && lLength >= 4)
			{
				byte[] lHead = new byte[4];
				lBuffer.CopyTo(lHead, 0, 4);
				lSize = BitConverter.ToInt32(lHead, 0);
			}
			// A zero, negative or too-large length leaves mReadData null. For example, 200 in a
			// 128-byte file fails, since at most 124 bytes follow the header.
			if (lSize > 0 && lSize <= lLength - 4)
			{
				mReadData = new byte[lSize];
				lBuffer.CopyTo(mReadData, 4, lSize);
			}
			yield return lFile.Close();
		}
		lFile.Dispose();
	}

	// the data last read, or null if the file is missing or does not read back
	static object FromData(Type inType)
	{
		if (mReadData == null)
		{
			return null;
		}
		try
		{
			// Any deserialization error, such as truncated or malformed data, becomes null, so
			// callers keep their current objects.
			return new DataContractSerializer(inType).ReadObject(new MemoryStream(mReadData));
		}
		catch (Exception)
		{
			return null;
		}
	}
}
