using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UiProfiles : UiInterface
{
	private const int GUEST_PROFILE_ID = 6;
	private const int MAX_HIGH_SCORE_LISTS = 35;
	private const WiiMessageType LOAD_ERROR_MESSAGE = (WiiMessageType)27;

	private static PersistInt mSlotIdx = new PersistInt( "Fu_mSlotIdx", -1 );
	public static PersistInt[] mPlayerSlotIds = new PersistInt[ 2 ] { new PersistInt( "Fu_mPlayerSlotId1", -1 ), new PersistInt( "Fu_mPlayerSlotId2", -1 ) };
	public static PersistBool[] mPlayerIsGuest= new PersistBool[ 2 ] { new PersistBool( "Fu_mPlayerIsGuest1", false ), new PersistBool( "Fu_mPlayerIsGuest2", false ) };
	private static bool mValidProfile = false;
	
	// This shouldn't be persisted, but it modifies this to start off as a default.
	[System.NonSerialized]
	private static PersistInt pCurrentSelection = new PersistInt( "Fu_pCurrentSelection", 0 );
	public static MenuState mCurrentSelection
	{
		get { return (MenuState)pCurrentSelection.pValue; }
		set
		{
			pCurrentSelection.pValue = (int)value;
		}
	}

	public static bool pValidProfile {
		get{ return mValidProfile; }
	}
	
	public static int pSlotIdx {
		get{ return mSlotIdx.pValue; }
	}
	
	UiTexturePopup mPopup;
	
	public Texture _Player1Tex;
	public Texture _Player2Tex;
	
	public GUISkin _PlayerProfileSkin;
	public GUISkin _PlayerNoProfileSkin;
	
	public AudioClip _DeleteAudioClip;

    bool mCheckSaveData;	
	
	public void SetPlayerInfo()
	{
		// Move all current player icons off the screen.
		UiItem UiPlayerIcon = null;
		const int START_PLAYER_ICON_IDX = 3;
		const int MAX_PLAYER_ICON_IDX = 8;
	    for ( int mPlayerItem = START_PLAYER_ICON_IDX; mPlayerItem < MAX_PLAYER_ICON_IDX; ++mPlayerItem )
		{
			UiPlayerIcon = mItems[ mPlayerItem ].FindChildItemAt(1);
			UiPlayerIcon.SetVisibility( false );

			// Only re-enable the items if this isn't the achievements screen.
			if (mCurrentSelection != MenuState.ACHIEVEMENTS)
			{
				mItems[ mPlayerItem ].SetDisabled( false );
			}
		}
        // Prep the data on the screen

		if ( mCurrentSelection == MenuState.PLAYERSMENU )
		{
			// NOTE We don't need to have the names at this point, they're only useful
			// for the non-playersmenu.
			// Get all of the player info and display it.

			if ( PlayerManager.pInstance != null )
			{
				for ( int i = 0; i < 2; ++i )
				{
					PlayerData data = PlayerManager.pInstance.pPlayers[ i ];
					if ( data.mProfileID != -1 && data.mProfileID != GUEST_PROFILE_ID )
					{
						int playerItem = START_PLAYER_ICON_IDX + data.mProfileID - 1;
						
						UiPlayerIcon = mItems[ playerItem ].FindChildItemAt(1);
						
						UiPlayerIcon.SetVisibility( true );
						mPlayerSlotIds[ i ].pValue = data.mProfileID;

						UiPlayerIcon.SetTexture( ( i == 0 ) ? _Player1Tex : _Player2Tex );
						UiPlayerIcon.SetName( i.ToString() );

						mItems[ playerItem ].SetDisabled( true );
					}
				}
			}
		}
	}
	
	IEnumerator InitProfileInfo()
	{
		if ( !mProfileSnapUpdated )
		{
			ProfileSnap.ProfileSnapEnable( true );
	        int count = 0;
			foreach ( UiItem item in mItems )
			{
				string itemName = item.GetName();
				if ( itemName != "SaveSlot6" && itemName.Contains( "SaveSlot" )
					 && ProfileDisplayData.pInstance != null )
				{
					if ( ProfileDisplayData.pInstance.pDisplayNames != null
						 && ProfileDisplayData.pInstance.pDisplayNames[ count ] != null )
					{
						item.SetText( ProfileDisplayData.pInstance.pDisplayNames[ count ] );
						item.mItemInfo._Skin = _PlayerProfileSkin;
						UiItem useritem = item.FindChildItemAt(1);
						UiItem idlayer = item.FindChildItemAt(0);
						idlayer.SetVisibility( false );
						ProfileSnap.mInstance.TakeSnap( count, idlayer, true );
						if ( ProfileSnap.pCurrentAvatar == null )
						{
							count += 1;
							continue;
						}
		                while ( !ProfileSnap.pCurrentAvatar.pIsInitialized )
	                    {
	                        yield return 0;
	                    }
	                    yield return new WaitForEndOfFrame();
					}
					else
					{
						item.SetText( "" );
						item.mItemInfo._Skin = _PlayerNoProfileSkin;
						UiItem idlayer = item.FindChildItemAt(0);
						idlayer.SetVisibility( false );
					}
					count += 1;
				}
			}
		}
		ProfileSnap.ProfileSnapEnable( false );
		mProfileSnapUpdated = true;
        yield return 1;
	}
	
	private bool mProfileSnapUpdated = false;
	public override void Start()
	{
		base.Start();
        StartCoroutine( InitProfileInfo() );

		SetPlayerInfo();
		UpdateFocusItems();
	}
	public override void Awake()
	{
		base.Awake();
		mPopup = (UiTexturePopup)gameObject.GetComponent( typeof( UiTexturePopup ) );
        mCheckSaveData = false;
	}
	
	private void GoBack()
	{
		if ( mCurrentSelection == MenuState.PLAYERSMENU )
		{
			UiGameMenu.pInstance.GoToMenuState( MenuState.PLAYERSMENU );
		}
		else
		{
			UiGameMenu.pInstance.GoToMenuState( MenuState.MAINMENU );
		}
	}
	
	public override void Update()
	{
		base.Update();
		if ( _Disabled ) return;

		if ( Input.GetButtonUp( "WiiMappedB_TestOnly" ) && UiClickTime.HasTimeElapsed() )
		{
			ProcessClicked( FindItem( "Back" ) );
		}

        if ( Input.GetButtonUp( "WiiMappedMinus_TestOnly" )
			 && WiiManager.pLastSaveComplete
			 && mCurrentSelection == MenuState.PROFILES
			 && GetSlotIndex() && CheckValidProfile() )
		{
			SetInteractive( false );
			UiPauseMenu.ShowDialogBox( true, this , gameObject, "Delete this save?" );
		}

        if ( mCheckSaveData && WiiManager.pLastSaveComplete )
        {
            DeleteProfile();
            mCheckSaveData = false;
        }
	}

	public override void OnGUI()
	{
		base.OnGUI();
		if ( mProfileSnapUpdated )
		{
			for ( int i = 0; i < ProfileSnap.mInstance.mProfileTextures.Count; ++i )
			{
				Rect rec = ProfileSnap.mInstance.mProfileTextures[ i ].mItem.GetRenderRectOnScreen();
				GUI.DrawTexture( rec, ProfileSnap.mInstance.mProfileTextures[ i ].mTexture );
			}
		}
	}

	// Disable the items that don't have a profile, since we can't delete the
	// default profile slot.
	private void DisableItemsNotValid()
	{
		string[] displayNames = null;
		if ( ProfileDisplayData.pInstance != null )
		{
			displayNames = ProfileDisplayData.pInstance.pDisplayNames;
			if ( displayNames != null )
			{
				for ( int i = 0; i < 5; ++i )
				{
					if ( displayNames[ i ] != null )
					{
						if ( displayNames[ i ].Length <= 0 )
						{
							mItems[ i + 3 ].SetDisabled( true );
						}
					}
					else
					{
						mItems[ i + 3 ].SetDisabled( true );
					}
				}
			}
		}
	}
	
	public void OnEnable()
	{
        UiItem textDelete = FindItem( "TxtDeleteMsg" );
        if ( textDelete != null )
        {
			if ( mCurrentSelection == MenuState.PROFILES || mCurrentSelection == MenuState.ACHIEVEMENTS )
			{
				// Show the delete message only on the profiles menu.
				if ( mCurrentSelection == MenuState.PROFILES )
				{
					textDelete.SetVisibility( true );
				}
				else
				{
					textDelete.SetVisibility( false );
				}

				mItems[ 8 ].SetDisabled( true );
				mItems[ 2 ].SetVisibility( false );

				// Disable the non-profile slots.
				if ( mCurrentSelection == MenuState.ACHIEVEMENTS )
				{
					DisableItemsNotValid();
				}
			}
			else
			{
				textDelete.SetVisibility( false );
				mItems[ 8 ].SetDisabled( false );
				mItems[ 2 ].SetVisibility( true );
				
				ShowProfileText();
			}
		}
		

		if ( ProfileSnap.mInstance != null && ProfileSnap.pAvatar != null )
		{
			StartCoroutine( InitProfileInfo() );
		}			
		
		SetPlayerInfo();
	}
	
	public void OnDisable()
	{

	}
	
	private void ShowProfileText()
	{
		mItems[ 2 ].SetText( "Select Profile " + (UiPlayerMenu.pPlayerCount + 1) );
	}

	string mItemName = "";
	public override void ProcessClicked( UiItem inItem )
	{
		if ( !mProfileSnapUpdated ) return;
		base.ProcessClicked( inItem );
		
		mItemName = inItem.GetName();

		if ( mItemName == "Back" )
		{
			GoBack();
		}
		else if ( inItem.GetName() == "SaveSlot6" )
		{
			// Default profile isn't a real profile. We just want to load it.
			GetSlotIndex();
			ProcessDefaultSlotSelection();
			++UiPlayerMenu.pPlayerCount;

			UiGameMenu.pInstance.pPlayersMenu.UpdatePlayerInfo();

			// Update the player icons.
			SetPlayerInfo();
		}
		else if ( GetSlotIndex() )
		{
			// We need to do two things here. If we're in the player menu, we need
			// to use the settings made for the player menu. Here we don't need to
			// load any data, but we need to update the pPlayer[ 0 ] data.
			if ( CheckValidProfile() )
			{
				if ( mCurrentSelection == MenuState.ACHIEVEMENTS )
				{
					mIsLoaded = false;
					StartCoroutine( WaitForLoad() );
					ProcessProfileSlotSelection();
				}
				else if ( mCurrentSelection == MenuState.PROFILES )
				{
					mValidProfile = true;
				}
				else if ( mCurrentSelection == MenuState.PLAYERSMENU )
				{
					mIsLoaded = false;
					// This data will be used to set the
					// Data for the player menu.
					ProcessSlotSelection( true );
					StartCoroutine( WaitForLoad() );
				}
			}
			else
			{
				if ( mCurrentSelection == MenuState.PROFILES )
				{
					// So we know NOT to keep on going.
					mValidProfile = false;
				}

				// The slot selected has no profile yet.
				// This means we make their avatar now!
				if ( mCurrentSelection == MenuState.PLAYERSMENU )
				{
					// Make the player profile valid
					PlayerData data = PlayerManager.pInstance.pPlayers[ UiPlayerMenu.pPlayerCount ];
			        data.mProfileID = pSlotIdx;
                    
                    // Update the item data.
                    SetPlayerInfo();

					// Jump to the player menu.
					++UiPlayerMenu.pPlayerCount;

					RsResourceManager.LoadLevel( "AvatarCreator" );
				}

			}

			// Profile selection. We actually want to load default values
			// (or their prefs) here because these things are actually useful.
			if ( mCurrentSelection == MenuState.PROFILES )
			{
				mIsLoaded = false;
				StartCoroutine( WaitForLoad() );
				ProcessProfileSlotSelection();
			}
			
			if ( mCurrentSelection == MenuState.PLAYERSMENU )
			{
				ShowProfileText();
			}
		}
	}
	
	bool mIsLoaded = false;
	IEnumerator WaitForLoad()
	{	
		bool isFailed = false;
		// Check the state of the system before continuing this 
		while ( !mIsLoaded && WiiManager.pWiiMessage != LOAD_ERROR_MESSAGE )
		{
			yield return new WaitForSeconds( 0.2f );
			if ( WiiManager.pIsLoaded && WiiManager.pLastSaveComplete )
			{
				mIsLoaded = true;
				if ( mCurrentSelection == MenuState.PLAYERSMENU )
				{
					if ( pSlotIdx != GUEST_PROFILE_ID )
					{
						// for normal profiles
						++UiPlayerMenu.pPlayerCount;
						UiGameMenu.pInstance.pPlayersMenu.UpdatePlayerInfo();
					}
				}
				else if ( mCurrentSelection != MenuState.ACHIEVEMENTS )
				{
					// We're in the profiles menu and selected an existing profile.
					// Update the player data and load the avatar creator.
					RsResourceManager.LoadLevel( "AvatarCreator" );
				}
				else
				{
					UiGameMenu.pInstance.GoToMenuState( MenuState.ACHIEVEMENTS );
				}
			}
		}

		isFailed = WiiManager.pWiiMessage == LOAD_ERROR_MESSAGE;
		while ( isFailed && WiiManager.pWiiMessage == LOAD_ERROR_MESSAGE )
		{
			yield return 0;
		}
		if ( isFailed )
		{
			SetDefaultProfileTexture();
		}

		while ( !WiiManager.pLastSaveComplete )
		{
			yield return 0;
		}
		if ( !isFailed && mCurrentSelection == MenuState.PLAYERSMENU )
		{
			SetPlayerInfo();
		}
	}

    public static void ProcessProfileSlotSelection()
    {
        PlayerData data = PlayerManager.pInstance.pPlayers[ 0 ];
        data.mProfileID = pSlotIdx;
        
        data.pProfileData.mToBeLoaded = true;
        WiiManager.LoadUserDataBySlot( pSlotIdx );

        // Update the currently selected profile.
        mPlayerSlotIds[ 0 ].pValue = data.mProfileID;
        return;
    }

	
	// Delete the profile in the selected slot.
	private void DeleteProfile()
	{
		bool isValid = PlayerManager.pInstance != null;
		if ( isValid )
		{
			mPlayerSlotIds[ 0 ].pValue = -1;
			PlayerData data = PlayerManager.pInstance.pPlayers[ 0 ];
	        data.mProfileID = pSlotIdx;
			data.ResetData();
            data.pProfileData.Save();
            WiiManager.ForcedSaveRecord3();

            ProfileDisplayData.Save();
			ProductData.pInstance.Save();
    		ProfileDisplayData.pInstance.SetDisplayName( pSlotIdx - 1, null );
    		ProfileDisplayData.pInstance.SetAvatarDataAtIdx( pSlotIdx - 1, null );
    		ProfileSnap.DeleteSnap( pSlotIdx - 1 );
    		
            // Reset the profile text on the menu.
    		UiItem item = FindItem( "SaveSlot" + pSlotIdx );
    		// Take the text off and the icon.
    		item.SetText( "" );
    		item.mItemInfo._Skin = _PlayerNoProfileSkin;
    		UiItem idlayer = item.FindChildItemAt( 0 );
    		idlayer.SetVisibility( false );
    		
    		SetPlayerInfo();

			if ( _DeleteAudioClip != null )
			{
				SnChannel.Play( _DeleteAudioClip, "SFX_Pool", true );
			}
		}
	}
   // Clear the slot's display when loading its profile failed.
    private void SetDefaultProfileTexture()
    {
        UiItem item = FindItem( "SaveSlot" + pSlotIdx );
        item.SetText( "" );
        item.mItemInfo._Skin = _PlayerNoProfileSkin;
        UiItem idlayer = item.FindChildItemAt( 0 );
        idlayer.SetVisibility( false );

        ProfileDisplayData.pInstance.SetDisplayName( pSlotIdx - 1, null );
        ProfileDisplayData.pInstance.SetAvatarDataAtIdx( pSlotIdx - 1, null );
        ProfileSnap.DeleteSnap( pSlotIdx - 1 );
    }
	// Reset everything. Don't change the scene.
	public static void ResetAll()
	{
		ResetProfileSlot( 0 );
		ResetProfileSlot( 1 );
	}
	
	// Reset the profile at this specific player slot.
	public static void ResetProfileSlot( int playerIndex )
	{
		// Force the profile select screen to show, we should not be able to make changes
		// to a profile until it's selected.
		WiiManager.pSlotIndex = -1;
		PlayerData data = PlayerManager.pInstance.pPlayers[ playerIndex ];
        data.mProfileID = -1;
		data.ResetData();
	}
	
	public static void ResetProfileSlotSelection()
	{
		// Force the profile select screen to show, we should not be able to make changes
		// to a profile until it's selected.
		
		WiiManager.pSlotIndex = -1;
		
		PlayerData data = null;
		
		data = PlayerManager.pInstance.pPlayers[ 0 ];
        data.mProfileID = -1;
		data.ResetData();
	}
	
	void ProcessDefaultSlotSelection()
	{
		if ( mCurrentSelection == MenuState.PLAYERSMENU )
		{
			int current = UiPlayerMenu.pPlayerCount;
			PlayerData data = PlayerManager.pInstance.pPlayers[ current ];
						// We are now a guest.
			data.mProfileID = mSlotIdx.pValue;
			data.mIsGuest = true;
			mPlayerIsGuest[ current ].pValue = true;
			mPlayerSlotIds[ current ].pValue = mSlotIdx.pValue;
			AvatarData.MakeDefault( data.pProfileData.pAvatarParts );
		}
	}
	
	// Assuming device selection...
	public static void ProcessSlotSelection( bool isLoad )
	{
		if ( mCurrentSelection == MenuState.PLAYERSMENU )
		{
			if ( isLoad )
			{
				int current = UiPlayerMenu.pPlayerCount;
				PlayerData data = PlayerManager.pInstance.pPlayers[ current ];
							// We are no longer a guest.
				data.mProfileID = mSlotIdx.pValue;
				data.mIsGuest = false;
				mPlayerIsGuest[ current ].pValue = false;
				data.pProfileData.mToBeLoaded = true;
				WiiManager.LoadUserDataBySlot( mSlotIdx.pValue );
			}
			else
			{
				// Update the player info.
				UiGameMenu.pInstance.pPlayersMenu.UpdatePlayerInfo();
			}
			
		 }
	}

	public override void ProcessHoverExit( UiItem inItem )
	{
		base.ProcessHoverExit( inItem );
		mItemName = "";
	}

	public override void ProcessHoverEnter( UiItem inItem )
	{
		base.ProcessHoverEnter( inItem );
		mItemName = inItem.GetName();
	}

	public override void ProcessDPadFocus( UiItem inItem )
	{
		base.ProcessDPadFocus( inItem );
		if ( inItem != null )
		{
			mItemName = inItem.GetName();
		}
		else
		{
			mItemName = "";
		}
	}

	// A slot holds a valid profile when it has a non-empty display name.
	public bool CheckValidProfile()
	{
		bool isValid = false;
		string[] displayNames = null;
		if ( ProfileDisplayData.pInstance != null )
		{
			displayNames = ProfileDisplayData.pInstance.pDisplayNames;
			if ( displayNames != null && pSlotIdx <= displayNames.Length && displayNames[ pSlotIdx - 1 ] != null )
			{
				isValid = displayNames[ pSlotIdx - 1 ].Length > 0;
			}
		}
		return isValid;
	}

	// Read the slot number from the name of the current item.
	private bool GetSlotIndex()
	{
		string slotPrefix = "SaveSlot";
		bool isParsed = false;
		if ( mItemName.StartsWith( slotPrefix, StringComparison.CurrentCultureIgnoreCase ) )
		{
			string slotText = mItemName.Substring( slotPrefix.Length );
			int slot = 0;
			isParsed = int.TryParse( slotText, out slot );
			mSlotIdx.pValue = slot;
			if ( !isParsed )
			{
				Debug.LogError( "Conversion to INT failed!!" );
			}
		}
		return isParsed;
	}

	public void ProfileSetupDone()
	{
		SetDisabled( false );
		mPopup.SetVisibility( false );
		( (UiInterface)mPopup ).SetDisabled( true );
		UiGameMenu.pInstance.GoToMenuState( MenuState.MAINMENU );
		WiiManager.SaveUserIconFile();
	}

	public void OnYesButton()
	{
		// Remove the profile from every high score list before deleting it.
		for ( int i = 0; i < MAX_HIGH_SCORE_LISTS; ++i )
		{
			ScoreList scores = ( ProductData.pInstance != null ) ? ProductData.pInstance.GetHighScores( i ) : null;
			if ( scores != null )
			{
				scores.RemoveProfile( pSlotIdx );
			}
		}
		mCheckSaveData = true;
		SetInteractive( true );
		UiPauseMenu.ShowDialogBox( false, this, null, "???" );
	}

	public void OnNoButton()
	{
		SetInteractive( true );
		UiPauseMenu.ShowDialogBox( false, this, null, "???" );
	}
}
