/*
 * Drives the avatar-maker screen's controls. Start configures the shared AvPartAssets loader and
 * loads the slot's PlayerData. It mirrors the player's name, handedness and input style into
 * paired toggle buttons, opening the name keyboard when there is no name yet. ProcessClicked
 * handles OK, help, the keyboard and the two toggle pairs; OK saves the name and profile, then
 * ends the scene through AvAvatarCreator. ProcessMouseDown spins the avatar while the arrow
 * buttons are held. SelectMenu switches between part menus and style or face menus, remembering
 * the last part menu so a style menu has a part to act on.
 */
using UnityEngine;
using System;

public class UiAVCreator : UiInterface
{
	public GUISkin _DefaultStyleButtonSkin = null;

	public SnSettings _DlgSettings = null;
	public AudioClip[] _PositiveFeedbackDlgs = null;
	public AudioClip[] _HelpDlgs = null;
	
	public string[] _FormTutorialNames = null;
	public AudioClip _LockedVO = null;
	public Texture2D _LockTexture = null;
	
	public int[] _StoreIDs;
	public bool _UnlockAll = false;
	
	public CoIdleManager mIdleManager = null;
	
	protected UiAVPartMenu mCurrentPartMenu = null;
	
	protected UiItem mSelectedPartItem = null;
	
	/// <summary>
	/// Selections since the last praise clip; see ProcessPositiveFeedback.
	/// </summary>
	int mPositiveFeedbackCount = 0;
	int mCurrentPositiveFeedbackIdx = 0;
	int mCurrentHelpIdx = 0;
	
	public TextAsset _AvatarPartsTable = null;
	public float _RotationSpeed = 40.0f;
	
	public int _PositiveFeedbackLimit = 5;
	
	public bool _UseDB = true;
	
	// ID DISPLAY SETTINGS
	public GUISkin _IDSkin = null;
	public static GUISkin _IDSkinStatic = null;
	
	// use the first unlocked item instead of the first item
	public bool _UseFirstUnlockedIcon = true;
	
	public UiItem mLoadingItem = null;
	
	UiKbKeyboard mUiKeyboard = null;
	
	UiItem mBtnOk = null;
	
	const string DISPLAY_LEFT = "Handedness: Left";
	const string DISPLAY_RIGHT = "Handedness: Right";
	
	UiItem mHandedness = null;
	
	PlayerData mPlayerData;
	bool mIsLeftHanded = false;
	
	public override void Start()
	{
		base.Start();
		
		mBtnOk = FindItem("BtnOK");
		mLoadingItem = FindItem("Loading"); 
		
		mIdleManager = (CoIdleManager)GetComponent(typeof(CoIdleManager));
		if (mIdleManager != null && enabled == true)
		{
			mIdleManager.StartIdles();
		}
		
		// These statics configure the shared part loader before any part menu loads; Update keeps
		// UiAVMenu._UnlockAll in step every frame.
		AvPartAssets.mUseDB = _UseDB;
		AvPartAssets.mStoreIDs = _StoreIDs;
		AvPartAssets._AvatarPartsTable = _AvatarPartsTable;
		AvPart.Variation._UseFirstUnlockedIcon = _UseFirstUnlockedIcon;
		
		mPlayerData = PlayerManager.pInstance.GetPlayerDataFromSlot(UiProfiles.pSlotIdx);
		
		// lookup the ui keyboard
		GameObject keyboard = GameObject.Find("PfUiKbKeyboard");
		if (keyboard != null)
		{
			mUiKeyboard = (UiKbKeyboard)keyboard.GetComponent(typeof(UiKbKeyboard));
		}
		
		UiItem keyboardItem = FindItem("Keyboard");
		if (keyboardItem != null)
		{
			UiItem nameItem = keyboardItem.FindChildItem("Name");
			string playerName = mPlayerData.GetPlayerName();
			// A null name means the profile was never named, so a default label is shown and the
			// keyboard opened, which also disables the rest of the screen.
			if(playerName == null)
			{
				nameItem.SetText("Profile " + UiProfiles.pSlotIdx);
				EnableKeyboard(true);
			}
			else
			{
				nameItem.SetText(playerName);
			}
		}
		
		mHandedness = FindItem("Handedness");
		// Right is the default label, replaced when the profile is left-handed.
		mHandedness.SetText(DISPLAY_RIGHT);
		
		if(mPlayerData != null)
		{
			if (mPlayerData.pProfileData.pLeftHanded)
			{
				mHandedness.SetText(DISPLAY_LEFT);
			}	
		}
		
		mIsLeftHanded = mPlayerData.pProfileData.pLeftHanded;
		if (mIsLeftHanded)
		{
			UiItem left = FindItem("LeftHanded");
			((UiToggleButton)left).SetStateUp(false);
			ActivateItem(left, "RightHanded");
		}
		else
		{
			UiItem right = FindItem("RightHanded");
			((UiToggleButton)right).SetStateUp(false);
			ActivateItem(right, "LeftHanded");
		}
		
		// Nunchuk, remote and unset styles all become NUNCHUK and anything else becomes
		// NUNCHUK_WITH_BALANCE_BOARD, so the stored style always matches one of the two toggles.
		if(mPlayerData.pInputStyle == InputStyle.NUNCHUK ||
		   mPlayerData.pInputStyle == InputStyle.REMOTE ||
		   mPlayerData.pInputStyle == InputStyle.NONE )
		{
			mPlayerData.pInputStyle = InputStyle.NUNCHUK;
			UiItem nunchuk = FindItem("Nunchuk");
			((UiToggleButton)nunchuk).SetStateUp(false);
			ActivateItem(nunchuk, "Balanceboard");
		}
		else
		{
			mPlayerData.pInputStyle = InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
			UiItem balanceboard = FindItem("Balanceboard");
			((UiToggleButton)balanceboard).SetStateUp(false);
			ActivateItem(balanceboard, "Nunchuk");
		}
		
	}
	
	public override void Update()
	{
		mBtnOk.SetDisabled(!AvAvatarCreator.mAvatarData.pIsInitialized);
			
		base.Update();
		
		mLoadingItem.SetVisibility(AvPartAssets.mIsLoading);
		
		UiAVMenu._UnlockAll = _UnlockAll;
	}
	
	/// <summary>
	/// Makes a toggle pair exclusive: the named partner is re-enabled and raised, while item, the
	/// one just chosen, stops responding so it cannot be clicked off.
	/// </summary>
	void ActivateItem(UiItem item, string itemName)
	{
		UiToggleButton it = (UiToggleButton)FindItem(itemName);
		it.SetInteractive(true);
		it.SetStateUp(true);
		
		item.SetInteractive(false); 
	}
	
	public override void ProcessClicked(UiItem inItem)
	{
		// Clicks are ignored while the loading screen covers the UI.
		if (WiiLoadingScreen.pActive) return;
		
		// Set by the handedness and input toggles so they stay out of the part-selection
		// bookkeeping at the end.
		bool localOnly = false;
		
		base.ProcessClicked(inItem);
		if(inItem.GetName() == "BtnOK")
		{
			if(mHandedness == null)
				UnityEngine.Debug.LogError("NULL");
			
			bool isLeftHanded = mIsLeftHanded ? true : false;
			
			// The name is rewritten when the profile is new, a name was typed, or handedness
			// changed. With nothing typed, a valid profile keeps its stored name and a new one
			// gets the default; for slot 2 that stores "Profile 2" at index 1.
			if( UiProfiles.pValidProfile == false	||
				mUiKeyboard.pText != ""				||
				isLeftHanded != mPlayerData.pProfileData.pLeftHanded)
			{
				string defaultName = "Profile " + UiProfiles.pSlotIdx;
				string name = mUiKeyboard.pText != "" ? mUiKeyboard.pText : defaultName;
				
				int slotIdx = UiProfiles.pSlotIdx;
				
				if(mUiKeyboard.pText == "" && UiProfiles.pValidProfile == true)
				{
					name = ProfileDisplayData.pInstance.GetDisplayName(slotIdx - 1);
				}
				
				ProfileDisplayData.pInstance.SetDisplayName(slotIdx - 1, name);
			}

			// The third argument is 0 from the profiles menu, otherwise the player count minus
			// one.
			if(UiProfiles.mCurrentSelection == MenuState.PROFILES)
			{
				PlayerManager.SaveProfileData(UiProfiles.pSlotIdx, isLeftHanded, 0);
			}
			else
			{
				PlayerManager.SaveProfileData(UiProfiles.pSlotIdx, isLeftHanded, UiPlayerMenu.pPlayerCount - 1);
			}
						
			// EndScene saves the avatar data and loads the next level, so it runs after the
			// profile save.
			AvAvatarCreator.EndScene();
			
		}
		else if(inItem.GetName() == "BtnAmHelp")
		{
			PlayHelpDlg();
		}
		else if(inItem.GetName() == "Keyboard" || inItem.GetName() == "Name")
		{
			EnableKeyboard(true);
		}
		else if(inItem.GetName() == "RightHanded")
		{
			mIsLeftHanded = false;
			localOnly = true;
			
			UiItem left = FindItem("RightHanded");
			ActivateItem(left, "LeftHanded");	
			
			((UiToggleButton)left).SetStateUp(false);
		}
		else if(inItem.GetName() == "LeftHanded")
		{
			mIsLeftHanded = true;
			localOnly = true;
			
			UiItem right = FindItem("LeftHanded");
			ActivateItem(right, "RightHanded");	
			
			((UiToggleButton)right).SetStateUp(false);
		}
		else if(inItem.GetName() == "Nunchuk")
		{
			localOnly = true;
			mPlayerData.pInputStyle = InputStyle.NUNCHUK;
			
			UiItem nunchuk = FindItem("Nunchuk");
			ActivateItem(nunchuk, "Balanceboard");	
			
			((UiToggleButton)nunchuk).SetStateUp(false);
		}
		else if(inItem.GetName() == "Balanceboard")
		{
			localOnly = true;
			mPlayerData.pInputStyle = InputStyle.NUNCHUK_WITH_BALANCE_BOARD;
			
			UiItem balanceboard = FindItem("Balanceboard");
			ActivateItem(balanceboard, "Nunchuk");	
			
			((UiToggleButton)balanceboard).SetStateUp(false);
		}
		
		// Other toggle clicks are part selections: the previously selected part button is raised
		// again so only one stays pressed.
		if (inItem is UiToggleButton && localOnly == false)
		{
			if (mSelectedPartItem != null && mSelectedPartItem is UiToggleButton)
			{
				UiToggleButton button = (UiToggleButton)mSelectedPartItem;
				button.SetStateUp(true);
			}
			
			mSelectedPartItem = inItem;			
		}
	}
	
	public override void ProcessMouseDown(UiItem inItem)
	{
		base.ProcessMouseDown(inItem);
		
		float rotation = 0.0f;
		
		if (inItem.GetName() == "BtnAmAvatarScrollLt")
		{
			// Scaling by Time.deltaTime makes a held button turn _RotationSpeed degrees per second
			// about Y; at 40 and 0.02 s per frame that is 0.8 degrees a frame.
			rotation = _RotationSpeed * Time.deltaTime;
		}
		else if (inItem.GetName() == "BtnAmAvatarScrollRt")
		{
			rotation = -_RotationSpeed * Time.deltaTime;
		}

		// check for mouse held rotation clicks:
		if (rotation != 0.0f)
		{
			if (AvAvatarCreator.mInstance != null)
			{
				AvAvatarCreator.mInstance.transform.Rotate(0, rotation, 0);	
			}
		}	
	}
	
	public override void ProcessHoverEnter(UiItem item)
	{
		base.ProcessHoverEnter(item);
	}
	
		
	public override void SelectMenu(UiMenu inMenu)
	{
		Type t = inMenu.GetType();
		if (t.Equals(typeof(UiAVMenuStyle)))
		{
			// The style menu opens only when a part menu is current and has both part data and a
			// variation; otherwise the request is dropped and the menu does not change.
			if (mCurrentPartMenu != null && mCurrentPartMenu.GetPartData() != null && mCurrentPartMenu.GetCurrentVariation() != null)
			{
				base.SelectMenu(inMenu);
				UiAVStyleMenu styleMenu = (UiAVStyleMenu)inMenu;
				styleMenu.OnSelect(mCurrentPartMenu);
			} 
		}
		else if (t.Equals(typeof(UiAVMenuEyes)) || t.Equals(typeof(UiAVMenuMouths)) || t.Equals(typeof(UiAVMenuSkin)))
		{
			// Eyes, mouths and skin are not part menus, so the remembered part menu is cleared and
			// OnSelect receives null.
			mCurrentPartMenu = null;
			
			base.SelectMenu(inMenu);
			
			UiAVStyleMenu styleMenu = (UiAVStyleMenu)inMenu;
			styleMenu.OnSelect(mCurrentPartMenu);

			if (styleMenu._TutTableName.Length > 0)
			{
				TutorialManager.StartTutorial(AvAvatarCreator.GetTutorialTable(), styleMenu._TutTableName, true, 12, null);
			}
			
					
			// With no part menu current the style button has nothing to act on, so it stops
			// flashing, gets the default skin and is disabled.
			UiButton button = (UiButton)FindItem("BtnAmStyle");
			if (button != null)
			{
				if (button.IsFlashing() == true)
				{
					button.StopFlashing();
				}
				
				if (_DefaultStyleButtonSkin != null)
				{
					button.SetSkin(_DefaultStyleButtonSkin);
				}
				
				button.SetDisabled(true);
			}
			

		}
		else
		{
			base.SelectMenu(inMenu);
			
			// Any other menu is treated as a part menu and becomes the one a later style selection
			// works on.
			UiAVPartMenu asMenu = (UiAVPartMenu)inMenu;	
			asMenu.OnSelect();
			
			mCurrentPartMenu = asMenu;
		}
	}
	
	public void ProcessLockedFeedback()
	{
		SnChannel.Play(_LockedVO, "VO_Pool", true, null);
	}
	
	public void ProcessPositiveFeedback()
	{
		mPositiveFeedbackCount++;
		// Praise plays only after more than _PositiveFeedbackLimit selections; with the limit at
		// 5, the sixth plays a clip and resets the count.
		if (mPositiveFeedbackCount > _PositiveFeedbackLimit)
		{
			mPositiveFeedbackCount = 0;
			if (_PositiveFeedbackDlgs != null && _PositiveFeedbackDlgs.Length > 0)
			{
				// The index wraps before use, so clips play in order and restart after the last.
				if (mCurrentPositiveFeedbackIdx >= _PositiveFeedbackDlgs.Length)
				{
					mCurrentPositiveFeedbackIdx = 0;
				}
				
				SnChannel.Play(_PositiveFeedbackDlgs[mCurrentPositiveFeedbackIdx], _DlgSettings, null, true);
				mCurrentPositiveFeedbackIdx++;
			}
		}
	}
	
	public void PlayHelpDlg()
	{
		if (_HelpDlgs != null && _HelpDlgs.Length > 0)
		{
			// Help clips cycle the same way, wrapping to the first after the last.
			if (mCurrentHelpIdx >= _HelpDlgs.Length)
			{
				mCurrentHelpIdx = 0;
			}
			
			SnChannel.Play(_HelpDlgs[mCurrentHelpIdx], _DlgSettings, true);
	
			mCurrentHelpIdx++;
		}
	}
	
	public void EnableKeyboard(bool enable)
	{
		// don't want people breaking out of the menu so no
		// selecting parts before entering a good name
		if(enable)
			SetDisabled(enable);
		
		mUiKeyboard.Show(enable);
			
		if(enable)
		{
			UiItem UiKeyboard = FindItem("Keyboard");
			if(UiKeyboard != null)
			{
				UiItem NameField = UiKeyboard.FindChildItem("Name");
				// The keyboard starts from the name currently shown, so editing continues from it.
				mUiKeyboard.pText = NameField.GetText();
			}
		}
		
		// The current part menu is not interactive while the keyboard is open.
		if(mCurrentPartMenu != null)
			mCurrentPartMenu.SetInteractive(!enable);
	}
}
