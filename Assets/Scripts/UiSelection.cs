/*
 * Shows the chosen players before play and sends the OK, Change and Back buttons to the next menu.
 * On enable it writes one or two player names into the Player1 and Player2 items and sets the
 * controller count to match. It also starts a coroutine that takes a profile snapshot per player
 * into ProfileSnap's shared texture list and points each texture at that player's avatar slot.
 * OnGUI draws those textures only after the coroutine sets mDrawPlayerIcons. Each button press
 * calls TogglePlayerIcons(false), which gives every texture its earlier item back and removes this
 * screen's temporary snapshots from the shared list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UiSelection : UiInterface
{
    UiItem mPlayer1;
    UiItem mPlayer2;
    /// <summary>
    /// Gates drawing in OnGUI; it stays false while snapshots are being prepared.
    /// </summary>
    bool mDrawPlayerIcons = false;

    public bool pDrawPlayerIcons
    {
        get { return mDrawPlayerIcons; }
        set { mDrawPlayerIcons = value; }
    }

    public override void Start()
    {
        base.Start();

        UpdateFocusItems();

    }

    void OnEnable()
    {
        // The player items are looked up on the first enable and then reused.
        if (mPlayer1 == null)
        {
            mPlayer1 = FindItem("Player1");
        }

        if (mPlayer2 == null)
        {
            mPlayer2 = FindItem("Player2");
        }


        if (PlayerManager.pInstance != null )
        {
            if (PlayerManager.pInstance.pIsSinglePlayer)
            {

                // Single player uses slot 0, hides the second name and sets one controller.
                PlayerData player1 = PlayerManager.pInstance.pPlayers[0];

                mPlayer1.SetText(player1.GetPlayerName(0));

                mPlayer2.SetVisibility(false);
                mPlayer2.SetText("");

                WiiInputControl.pNbControllers = 1;
            }
            else
            {
                // Player i's name comes from pPlayers[i], with the same index passed to
                // GetPlayerName.
                for (int i = 0; i < 2; i++)
                {
                    PlayerData data = PlayerManager.pInstance.pPlayers[i];

                    if (i == 0)
                    {
                        mPlayer1.SetText(data.GetPlayerName(0));
                    }
                    else
                    {
                        mPlayer2.SetVisibility(true);
                        mPlayer2.SetText(data.GetPlayerName(1));
                    }
                }

                WiiInputControl.pNbControllers = 2;
            }
        }

        TogglePlayerIcons(true);


    }

    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);

        string name = inItem.GetName();

        if (name == "OK")
        {
            // OK goes to drills in quick play and to routines in routine mode; in any other mode
            // it stays, but icons are switched off either way.
            if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
            {
                UiGameMenu.pInstance.GoToMenuState(MenuState.DRILLS);
            }
            else if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
            {
                UiGameMenu.pInstance.GoToMenuState("Routines");
            }

            TogglePlayerIcons(false);
        }

        else if (name == "Change")
        {
            // Change and Back both reset the players menu, return to profiles and switch the icons
            // off.
            UiGameMenu.pInstance.pPlayersMenu.ResetInfo();
            UiGameMenu.pInstance.GoToMenuState(MenuState.PROFILES);
            TogglePlayerIcons(false);
        }
        else if (name == "Back")
        {
            UiGameMenu.pInstance.pPlayersMenu.ResetInfo();
            UiGameMenu.pInstance.GoToMenuState(MenuState.PROFILES);
            TogglePlayerIcons(false);
        }
    }


    public override void Update()
    {
        base.Update();

        if (Input.GetButtonUp("WiiMappedB_TestOnly") && UiClickTime.HasTimeElapsed())
        {
            ProcessClicked(FindItem("Back"));
        }
    }

    /// <summary>
    /// Maps each drawn texture to the item it pointed at before this screen, so TogglePlayerIcons
    /// can restore it.
    /// </summary>
    Dictionary<ProfileTexture, UiItem> mPlayerIcons = new Dictionary<ProfileTexture, UiItem>();
    /// <summary>
    /// Snapshots taken only for this screen, for guests and for profiles with no stored snap; they
    /// are removed from ProfileSnap's list when the icons are switched off.
    /// </summary>
    List<ProfileTexture> mPTJunkList = new List<ProfileTexture>();

    
    #region ProfileTexture

    public void TogglePlayerIcons(bool enable)
    {
        if (!enable)
        {
            mDrawPlayerIcons = false;
            // Items are restored before the map is cleared, because the map holds the only copy.
            foreach (KeyValuePair<ProfileTexture, UiItem> icon in mPlayerIcons)
            {
                icon.Key.mItem = icon.Value;
            }

            for (int i = 0; i < mPTJunkList.Count; i++)
            {
                ProfileSnap.mInstance.mProfileTextures.Remove(mPTJunkList[i]);
            }

            mPTJunkList.Clear();
            mPlayerIcons.Clear();
        }
        else
        {
            if (ProfileSnap.mInstance != null)
            {
                StartCoroutine(DisplayProfileTextureForItem());
            }
        }
    }

    public IEnumerator DisplayProfileTextureForItem()
    {
		int numPlayers = PlayerManager.pInstance.pIsSinglePlayer ? 1 : 2;
	
        
        mDrawPlayerIcons = false;

        // Set to 6 after a guest, so a following guest reuses the snapshot in slot 5 instead of
        // taking another one.
        int snapIDX = -1;
        bool profileSnapEnabled = false;
        bool isJunkSnap = false;

        for(int i = 0; i < numPlayers; i++)
        {
            PlayerData currentPlayer = PlayerManager.pInstance.pPlayers[i];

            UiItem avatar_holder = FindItem("Player" + (i + 1));
            avatar_holder = avatar_holder.FindChildItemAt(0);

            ProfileTexture profileTex;

            // For a second guest, a fresh ProfileTexture copies the first guest's texture from
            // slot 5; it is not added to the junk list.
            if(snapIDX == 6 && currentPlayer.mIsGuest)
            {
                profileTex = new ProfileTexture();
                profileTex.mTexture = ProfileSnap.mInstance.mProfileTextures[ProfileSnap.IsProfileSnapTaken(5)].mTexture;
                snapIDX = -1;    
            }
            else
            {                
                int tmpSnapIdx = -1;
                // Snapshot slots are profile id - 1; guests always use snapIDX 6, and so slot 5.
                snapIDX = (currentPlayer.mProfileID);

                
                if(currentPlayer.mIsGuest)
                {
                    isJunkSnap = true;
                    snapIDX = 6;
                    if(!profileSnapEnabled)
                    {
                        ProfileSnap.ProfileSnapEnable(true);
                        profileSnapEnabled = true;
                    }
                }                
                else
                {
                    // A profile with no stored snapshot gets a temporary one; snapshot capture is
                    // enabled at most once for the whole loop.
                    tmpSnapIdx = ProfileSnap.IsProfileSnapTaken(snapIDX - 1);
                    if (tmpSnapIdx == -1)
                    {
                        isJunkSnap = true;
                        if (!profileSnapEnabled)
                        {
							ProfileSnap.ProfileSnapEnable(true);
                            profileSnapEnabled = true;
                        }
                    }
                }

				ProfileSnap.mInstance.TakeSnap (
				    (snapIDX - 1), 
				    avatar_holder, 
				    !currentPlayer.mIsGuest,
				    currentPlayer.mIsGuest);   

                // After TakeSnap, the slot is looked up again to find where its texture sits in
                // mProfileTextures.
                tmpSnapIdx = ProfileSnap.IsProfileSnapTaken(snapIDX - 1);
                profileTex = ProfileSnap.mInstance.mProfileTextures[tmpSnapIdx];
                
                if (isJunkSnap)
                {
                    mPTJunkList.Add(profileTex);
                    isJunkSnap = false;
                }
            }

            //store the item, so that we can put it back after
            mPlayerIcons.Add(profileTex, profileTex.mItem);
            

            profileTex.mItem = avatar_holder;

            // Yields each frame until the current avatar is initialized, then waits for the end of
            // the frame, so each player's snapshot completes before the next one starts.
            while(ProfileSnap.pCurrentAvatar != null && !ProfileSnap.pCurrentAvatar.pIsInitialized)
            {
                yield return 0;
            }
			
			yield return new WaitForEndOfFrame();
            
        }
        
        yield return new WaitForEndOfFrame();
   
        // Drawing begins only after every player is done, and capture is switched off if this
        // coroutine switched it on.
        mDrawPlayerIcons = true;

        if(profileSnapEnabled)
        {
            ProfileSnap.ProfileSnapEnable(false);
        }
        
    }

    
    public override void OnGUI()
    {
        base.OnGUI();

        if (ProfileSnap.mInstance == null || !mDrawPlayerIcons)
            return;

        foreach (KeyValuePair<ProfileTexture, UiItem> j in mPlayerIcons)
        {
            // Each texture is drawn over the on-screen rect of the item it now points at.
            Rect avPos = j.Key.mItem.GetRenderRectOnScreen();
            GUI.DrawTexture(avPos, j.Key.mTexture);
        } 
    }
    #endregion
}
