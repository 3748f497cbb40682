/*
 * Shows medal achievements for the profile selected in UiProfiles.pSlotIdx. The main screen offers
 * Drills and Routines, and a detail screen pages through one entry at a time with left and right
 * scroll buttons. Stats are read from the profile on each enable. PopulateList maps the page index
 * to a stats key: below 18 it is the drill id, and from 18 on it indexes RoutineData's saved
 * routine ids. It then fills in the name and three medal icons using GetMedal. Back, or the B
 * button, leaves the detail screen for the main screen, or leaves the main screen for the profiles
 * menu.
 */
using UnityEngine;

public class UiAchievements : UiInterface 
{	
	// Start is called just before any of the
	// Update methods is called the first time.
	
	private UiItem mCoins;
	private UiItem mDrillName;
	private UiItem mRightScroll;
	private UiItem mLeftScroll;
	private AchievementData mAchievementData;
	/// <summary>
	/// The current page index; it runs from mMinIndex up to, but not including, mMaxIndex.
	/// </summary>
	private int mDrillRoutineIndex;
	
	private int mMinIndex;
	private int mMaxIndex;
	
	GameData[] mGameData;
	
	public override void Start()
	{
		base.Start();
		mCoins = FindItem("Coins");
		mDrillName = FindItem("TxtDrillName");
		mRightScroll = FindItem("RScroll");
		mLeftScroll = FindItem("LScroll");
		// Don't init if no player manager
		if (PlayerManager.pInstance == null) return;
		// Start returns early without a player manager, so this lookup and the first ShowScreen
		// happen only when one exists.
		mAchievementData = GameObject.Find("PfAchievementData").GetComponent(typeof(AchievementData)) as AchievementData;
		ShowScreen(true);
	}
	
	void OnEnable()
	{
		if (PlayerManager.pInstance == null) return;
		// Stats are refreshed on every enable, so switching profiles takes effect the next time
		// the screen shows.
		GetStats();
	}
		
	private void GetStats()
	{
		PlayerData playerData = PlayerManager.pInstance.GetPlayerDataFromSlot(UiProfiles.pSlotIdx);
		if(playerData != null)
		{
			ProfileData profile = playerData.pProfileData;
			if(profile != null)mGameData = profile.pGameStats;
		}
	}
	
	
	public override void ProcessClicked (UiItem inItem)
	{		
		base.ProcessClicked(inItem);
		
		string lName = inItem.GetName();
		
		if(lName == "Drills")
		{
			mMinIndex = 0;
			// Drills take pages 0 to 17; 18 is an exclusive limit and is never shown.
			mMaxIndex = 18;
			mDrillRoutineIndex = mMinIndex;
			FindItem("BkgAchievements").SetVisibility(false);
			ShowScreen(false);
			PopulateList();
			
		}
		else if(lName == "Routines")
		{
			// When there are no saved routine ids, mMinIndex and mMaxIndex keep whatever the last
			// list set.
			if(RoutineData.pInstance.pRoutineSaveIds != null)
			{
				mMinIndex = 18;
				// With 3 saved routines, the pages are 18, 19 and 20, and mMaxIndex is 21.
				mMaxIndex = 18 + RoutineData.pInstance.pRoutineSaveIds.Length;
			}
			mDrillRoutineIndex = mMinIndex;
			FindItem("BkgAchievements").SetVisibility(false);
			ShowScreen(false);
			PopulateList();
		}
		else if(lName == "LScroll")
		{
			// PopulateList clamps the index and leaves the display unchanged when it passes either
			// end.
			mDrillRoutineIndex--;
			PopulateList();
		}
		else if(lName == "RScroll")
		{
			mDrillRoutineIndex++;
			PopulateList();
		}
		else if (lName == "Back")
		{
			GoBack();
		}
	}
	
	private void ResetCoinInfo()
	{
		if(mCoins != null)
		{
			mCoins.FindChildItemAt(0).SetTexture(null);
			mCoins.FindChildItemAt(1).SetTexture(null);
			mCoins.FindChildItemAt(2).SetTexture(null);	
		}
	}
	
	private void PopulateList()
	{
		// Don't populate if no stats
		if(mGameData == null)return;
		
		if(mDrillRoutineIndex >= mMaxIndex)
		{
			mDrillRoutineIndex = mMaxIndex;
			return;
		}
		
		if(mDrillRoutineIndex <= mMinIndex - 1)
		{
			mDrillRoutineIndex = mMinIndex;
			return;
		}
		
		
		
		// Init to avoid error
		int drillKey = 0;
		// If now a routine
		if(mDrillRoutineIndex >= 18)
		{
			// Subtract 18 for routine index
			int routineIndex = mDrillRoutineIndex - 18;
			// For example, page 20 gives routineIndex 2, and drillKey becomes the third saved id;
			// an out-of-range index leaves drillKey at 0.
			if(routineIndex >= 0 && routineIndex < RoutineData.pInstance.pRoutineSaveIds.Length)
			{
				drillKey = RoutineData.pInstance.pRoutineSaveIds[routineIndex];
			}
		}
		else
		{
			drillKey = mDrillRoutineIndex;
		}
		
		
		mDrillName.SetText("");
		mLeftScroll.SetDisabled(false);
		mRightScroll.SetDisabled(false);
		
		
		// Stats are indexed by drillKey, which is the drill id for drills and the routine's save
		// id for routines.
		GameData data = mGameData[drillKey];
		AchievementData.GameInfo info = null;

		if(mAchievementData != null)
		{
			info = mAchievementData.GetGameInfo((DrillID)drillKey);
		}
		
		ResetCoinInfo();
		
		// Now enum the coin goals.
		if(info != null)
		{	
			// Calories
			GetMedal(info._Calories, data.mTotalCalories, mCoins.FindChildItemAt(0), AchievementData.GoalType.CALORIES);
			// Score
			GetMedal(info._Score, data.mBestScore, mCoins.FindChildItemAt(1), AchievementData.GoalType.SCORE);
			// PlayTime
			GetMedal(info._PlayTime, data.mPlayTime, mCoins.FindChildItemAt(2), AchievementData.GoalType.PLAYTIME);
		}
		
		if(mDrillRoutineIndex >= 18)
		{
			mDrillName.SetText(RoutineData.pInstance.GetRoutine((DrillID)drillKey)._Name);
		}
		else
		{
			mDrillName.SetText(DrillData.GetDrillName((DrillID)drillKey));
		}
		
		// On the last page the right arrow is disabled, and on the first the left one; a one-entry
		// list disables both.
		if(mDrillRoutineIndex == mMaxIndex - 1)
		{
			mRightScroll.SetDisabled(true);
		}
		
		if(mDrillRoutineIndex == mMinIndex)
		{
			mLeftScroll.SetDisabled(true);
		}
	}
	
	/// <summary>
	/// Picks the highest tier val reaches. With gold 100, silver 50 and bronze 20, a val of 60
	/// shows silver, 10 shows nothing, and a val of 0 or below always shows nothing.
	/// </summary>
	public void GetMedal(AchievementData.Goals goal, int val, UiItem childItem, AchievementData.GoalType goalType)
	{
		// Picking up no medals, so clear texture and return
		childItem.SetTexture(null);
		if(val <= 0)return;
		
		if(val >= goal._Gold)
		{
			childItem.SetTexture(mAchievementData._CoinTextures._Gold);
		}
		else if(val < goal._Gold && val >= goal._Silver)
		{
			childItem.SetTexture(mAchievementData._CoinTextures._Silver);
		}
		else if(val < goal._Silver && val >= goal._Bronze)
		{
			childItem.SetTexture(mAchievementData._CoinTextures._Bronze);
		}

	}
	
	private void GoBack()
	{
		// A visible drill name means the detail screen is open.
		if ( mDrillName.IsVisible() )
		{
			ResetCoinInfo();
			FindItem("BkgAchievements").SetVisibility(true);
			ShowScreen(true);
		}
		else
		{
			UiProfiles.ResetProfileSlotSelection();
			UiGameMenu.pInstance.GoToMenuState(MenuState.PROFILES);
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		if (!_Visible)
		{
			return;
		}
		
		
		// Respond to inputs.
		if (mClickProcessedFrame != Time.frameCount && Input.GetButtonUp("WiiMappedB_TestOnly"))
		{
			// The B button acts as Back only if no click was handled this frame and the click
			// delay has passed.
			if (UiClickTime.HasTimeElapsed())
			{
				ProcessClicked(FindItem("Back"));
			}
		}
	}
	
	private void ShowScreen(bool isMainScreen)
	{
		if(!isMainScreen)
		{
			FindItem("BkgAchievementsDrill").SetVisibility(true);
			mRightScroll.SetVisibility(true);
			mLeftScroll.SetVisibility(true);
			mDrillName.SetVisibility(true);
		}
		else
		{
			FindItem("BkgAchievementsDrill").SetVisibility(false);
			mRightScroll.SetVisibility(false);
			mLeftScroll.SetVisibility(false);
			mDrillName.SetVisibility(false);
		}
		// Call this method so ensure these items can't be focused.
		UpdateFocusItems();
	}
	
}
