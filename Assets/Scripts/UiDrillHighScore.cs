using UnityEngine;
using System.Collections;

// Manages the drill high scores user interface
public class UiDrillHighScore : UiInterface
{
	// Screens
	struct ScoreScreen
	{
		public UiItem	mBackground;
		public UiItem	mTopScore;
		public UiItem[]	mScores;
		public UiItem	mPersonalBest;

		public void Init(UiInterface outerInterface)
		{
			mBackground = outerInterface.FindItem("DrillHighScores");

			mTopScore = outerInterface.FindItem("TxtScoreTop");

			mScores = new UiItem[3];
			for(int i = 0; i < mScores.Length; i++)
				mScores[i] = outerInterface.FindItem("TxtScore" + (i + 1));

			mPersonalBest = outerInterface.FindItem("TxtScoreBottom");
		}

		public void SetVisible(bool isVisible)
		{
			if(isVisible)
				ClearData();

			mBackground.SetVisibility(isVisible);

			mTopScore.SetVisibility(isVisible);

			for(int i = 0; i < mScores.Length; i++)
				mScores[i].SetVisibility(isVisible);

			mPersonalBest.SetVisibility(isVisible);
		}

		void ClearScoreInfo(UiItem score)
		{
			score.FindChildItemAt(0).SetText("");
			score.FindChildItemAt(1).SetVisibility(false);
			score.FindChildItemAt(2).SetText("");
			score.FindChildItemAt(3).SetText("");
		}

		void ClearData()
		{
			mTopScore.FindChildItemAt(0).SetText("");

			for(int i = 0; i < mScores.Length; i++)
				ClearScoreInfo(mScores[i]);

			mPersonalBest.FindChildItemAt(0).SetVisibility(false);
			mPersonalBest.FindChildItemAt(1).SetText("");
			mPersonalBest.FindChildItemAt(2).SetText("");

		}
	}

	struct AchievementScreen
	{
		public UiItem mBackground;
		public UiItem mTopAchievement;
		public UiItem mCoins;

		public void Init(UiInterface outerInterface)
		{
			mBackground = outerInterface.FindItem("DrillAchievements");

			mTopAchievement = outerInterface.FindItem("TxtAchievementTop");

			mCoins		 = outerInterface.FindItem("Coins");
		}

		public void SetVisible(bool isVisible)
		{
			if(isVisible)
				ClearData();

			mBackground.SetVisibility(isVisible);

			mTopAchievement.SetVisibility(isVisible);

			mCoins.SetVisibility(isVisible);
		}

		void ClearData()
		{
			mTopAchievement.FindChildItemAt(0).SetVisibility(false);
			mTopAchievement.FindChildItemAt(1).SetText("");
			mTopAchievement.FindChildItemAt(2).SetText("");
			
			mCoins.FindChildItemAt(0).SetTexture(null);
			mCoins.FindChildItemAt(1).SetTexture(null);
			mCoins.FindChildItemAt(2).SetTexture(null);

		}
	}

	private ScoreScreen mScoreScreen;
	private AchievementScreen mAchScreen;

	// Singleton
	private static UiDrillHighScore mInstance = null;
	public static UiDrillHighScore pInstance
	{
		get { return mInstance; }
	}

	private AchievementData	mAchievementData;


	private UiItem mFinalScreen;
	private UiItem mAButton;

	private int mPlayerIndex;
	private uint mScreenIndex;

	private bool mGuiDraw;

	private bool mScoreSnapDone;

	public AudioClip _SndScoreAppear;

	public float _MaskAlpha = 0.6f;

	public override void Start()
	{
		if (mInstance == null)
				mInstance = this;

		enabled = false;

		if (PlayerManager.pInstance == null)
				return;

		mScoreScreen.Init(this);
		mAchScreen.Init(this);

		mFinalScreen = FindItem("FinalScreen");

		mAButton = FindItem("AButton");

		mAchievementData = GameObject.Find("PfAchievementData").GetComponent(typeof(AchievementData)) as AchievementData;
	}

	public override void Update()
	{
		if (WiiManager.pIsGamePaused)
			return;

		//Skip screens with Button A press
		if (enabled && ! mFinalScreen.IsVisible() && Input.GetButtonUp("WiiMappedA_TestOnly"))
			ShowScreen();

		base.Update();
	}

	public override void ProcessClicked(UiItem inItem)
	{
		base.ProcessClicked(inItem);

		if (! mFinalScreen.IsVisible())
				return;

		if (! UiClickTime.HasTimeElapsed())
				return;

		string name = inItem.GetName();

		if (name == "Retry")
		{
			// start drill again
			SetExclusive(null, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
			GameManager.pInstance.RestartGame();
			enabled = false;
		}

            else if (name == "Quit")
		{
			UiGameMenu.pQuitFromGameOrPause = true;

			UiFitnessTip fit = this.gameObject.GetComponent(typeof(UiFitnessTip)) as UiFitnessTip;

			//Back to GameMenu screen
			fit.enabled = true;

			enabled = false;
		}
	}

	// just a high score interface, no real game context
	public void ShowDrillScore()
	{
		if (enabled)
				return;

		// to fill in the timesup sound but not the bgm
		BackgroundAudio.pTimesUp = false;

		enabled = true;
	
		// hide other interfaces
		SetExclusive(this, WiiManager.pInstance.pInterfaceMask, _MaskAlpha);
		GameManager.EnableCursorManager(false);
		ShowScreen();
	}

	void ShowScreen()
	{
		mGuiDraw = false;

		// show score
		if (mScreenIndex == 0)
		{
			ShowScore();
			SnChannel.Play(_SndScoreAppear, "SFX_Pool", true);
		}

		//show achievement
		else if (mScreenIndex == 1)
		{
			ShowAchievement();
			SnChannel.Play(_SndScoreAppear, "SFX_Pool", true);
		}

		// show final options
		else
		{
			// if 1p then show final
			if (GameManager.pIsSinglePlayer)
			{
				ShowFinalScreen();
				return;
			}
			else // 2p
			{

				// if 2p and first player has score then show for second player
				if (mPlayerIndex == 0)
				{
					mScreenIndex = 0;
					mPlayerIndex = 1;
					ShowScore();
				}
				else
				{
					ShowFinalScreen();
					return;
				}
			}
		}

		++mScreenIndex; // show next screen next time player presses button
		
	}

	void ShowAchievement()
	{
		GameInstance inst = GameManager.pInstance.pGameInstances[mPlayerIndex];
		PlayerData player = PlayerManager.pInstance.pPlayers[inst.mControllerNum];

		mScoreScreen.SetVisible(false);
		mAchScreen.SetVisible(true);
		mFinalScreen.SetVisibility(false);
		mAButton.SetVisibility(true);

		// show player name, and stats
		mAchScreen.mTopAchievement.FindChildItemAt(0).SetVisibility(false);
		mAchScreen.mTopAchievement.FindChildItemAt(1).SetText(player.GetPlayerName());

		int score = 0, calories = 0, playtime = 0;

		DrillID drillID;

		//Get reserved gameStats for respective drill
		if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
		{
			calories = inst.pCalories;
			score = inst.pScore;
			playtime = inst.pPlayTime;
		}
		else
		{
			// Display values ZERO(incase) for cheaters
			Routine currentRoutine = RoutineData.pInstance.pCurrentRoutine;

			if (currentRoutine != null)
			{
				score	 = Mathf.Max(0,currentRoutine.GetScore(inst.name));
				calories = Mathf.Max(0,currentRoutine.GetCalorie(inst.name));
				playtime = Mathf.Max(0,currentRoutine.GetPlayTime(inst.name));
			}
		}

		mAchScreen.mTopAchievement.FindChildItemAt(2).SetText(((int)calories).ToString());
		
		//Display profile image
		if (player.mIsGuest)
			StartCoroutine(DisplayProfileTextureForItem(mAchScreen.mTopAchievement, 0, mPlayerIndex, true, player.mIsGuest));
		else
			StartCoroutine(DisplayProfileTextureForItem(mAchScreen.mTopAchievement, 0, player.mProfileID - 1, true, player.mIsGuest));

		//Get proper drill ID for retriving achievement data
		if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
			drillID = GameManager.mDrillId;
		else
			drillID = (DrillID)RoutineData.pInstance.GetRoutineSaveId(RoutineData.pInstance.pCurrentRoutine);

		//Get data from profile manager in order to show medal
		GameData gameStats = player.pProfileData.GetGameStats((int)drillID);

		if (gameStats != null)
		{
			playtime = gameStats.mPlayTime;
			calories = gameStats.mTotalCalories;
			score = gameStats.mBestScore;
		}

				

		AchievementData.GameInfo gInfo = mAchievementData.GetGameInfo(drillID);

		//Display medal based on max possible achievement limity
		GetMedal(gInfo._Calories, calories, mAchScreen.mCoins.FindChildItemAt(0), AchievementData.GoalType.CALORIES);
		GetMedal(gInfo._Score, score, mAchScreen.mCoins.FindChildItemAt(1), AchievementData.GoalType.SCORE);
		GetMedal(gInfo._PlayTime, playtime, mAchScreen.mCoins.FindChildItemAt(2), AchievementData.GoalType.PLAYTIME);
	}


	public void GetMedal(AchievementData.Goals goal, int val, UiItem childItem , AchievementData.GoalType goalType)
	{

		childItem.SetTexture(null);

		if(val <= 0) return;


		//Gold
		if(val >= goal._Gold) childItem.SetTexture(mAchievementData._CoinTextures._Gold);
		//Silver
		if(val < goal._Gold && val >= goal._Silver) childItem.SetTexture(mAchievementData._CoinTextures._Silver);
		//Bronze
		if(val < goal._Silver && val >= goal._Bronze) childItem.SetTexture(mAchievementData._CoinTextures._Bronze);
	}

	void ShowFinalScreen()
	{
		// only exit screen if time has passed (to prevent simultaneous 2P button press exits)
		UiClickTime.RecordClickTime();

		mGuiDraw = false;

		// reset calls to zero for next time
		mScreenIndex = 0;
		mPlayerIndex = 0;

		GameManager.EnableCursorManager(true);

		// show final options
		mAButton.SetVisibility(false);
		mAchScreen.SetVisible(false);

		if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
		{
			GameManager.OnGameQuit();

			// go to menu
			RsResourceManager.LoadLevel("GameMenu");
		}
		else
			mFinalScreen.SetVisibility(true);

		// update controller focus
		UpdateFocusItems();
	}

	void ShowScore()
	{
		mScoreSnapDone = false;


		GameInstance inst = GameManager.pInstance.pGameInstances[mPlayerIndex];
		PlayerData player = PlayerManager.pInstance.pPlayers[inst.mControllerNum];

		// grab top score for the drill
		// either from the quick play, or the routine
		int drillID;

		if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
			drillID = (int)GameManager.mDrillId;
		else // assume you're in a routine
			drillID = RoutineData.pInstance.GetRoutineSaveId(RoutineData.pInstance.pCurrentRoutine);

		ScoreList scoreList = ProductData.pInstance != null ? ProductData.pInstance.GetHighScores(drillID) : null;

		// put up the score	first
		mAchScreen.SetVisible(false);
		mFinalScreen.SetVisibility(false);
		mScoreScreen.SetVisible(true);
		mAButton.SetVisibility(true);

        ScoreListEntry personalBest = null;

		// show top score for the experience
		if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY)
			mScoreScreen.mTopScore.FindChildItemAt(0).SetText(inst.pScore.ToString());
		else
			mScoreScreen.mTopScore.FindChildItemAt(0).SetText(RoutineData.pInstance.pCurrentRoutine.GetScore(inst.name).ToString());

		// show player name, and stats
		mScoreScreen.mTopScore.FindChildItemAt(1).SetText(player.GetPlayerName());

		if (scoreList == null)
		{
			UtDebug.LogError(" *************** ProductData / score list not Initialize *****************");
			return;
		}

		// show current player's best score

		foreach(ScoreListEntry tScore in scoreList.mEntries)
			if (tScore.mProfileID == player.mProfileID && !player.mIsGuest)
			{
				SetScore(mScoreScreen.mPersonalBest, tScore, -1);
                 
				personalBest = tScore;
				break;
			}

		if (scoreList.mEntries != null)
		{
			StartCoroutine(ShowProfileScore(scoreList.mEntries, personalBest));
		}
	}

	void SetScore(UiItem item, ScoreListEntry scr, int index )
	{
		int tempIndex = 0;

		if (scr.mProfileID != -1)
		{
			if (index != -1)
				item.FindChildItemAt(0+tempIndex).SetText(index.ToString());
			else tempIndex = -1;	// shift things up for personal best item, which has no text field

			item.FindChildItemAt(2+tempIndex).SetText(ProfileDisplayData.pInstance.pDisplayNames[scr.mProfileID - 1]);

			item.FindChildItemAt(3+tempIndex).SetText(scr.mScore.ToString());
		}
	}

   
	IEnumerator ShowProfileScore(ScoreListEntry[] inEntries, ScoreListEntry inBestEntry)
	{
		mGuiDraw = false;

		// clear old snaps
		ProfileSnap.mInstance.mProfileTextures.Clear();


		ProfileSnap.ProfileSnapEnable(true);

		// only display five, since top three are featured, fourth and fifth are our current players
		for (int iScore = 0; iScore < 5; iScore++)
		{
			PlayerData player = null;

			ScoreListEntry curEntry = inEntries[iScore];
			player = null;

			int profileId = -1;	// to handle case where we may have a profile ID that is uninitialized
			UiItem scoreItem;	// the item we'll change the text on
			int scoreChildIndex;

			// grab data from the personal best interface item is not in the top three scores
			if (iScore >= 3)
			{
				scoreChildIndex = (iScore == 3 ? 0 : 2); // player's best is index 0 and top is index 2
				scoreItem = (iScore == 3 ? mScoreScreen.mPersonalBest : mScoreScreen.mTopScore);

				if (inBestEntry != null)
				{
					profileId = inBestEntry.mProfileID;
				}
				else // current instance is the one to highlight
				{
					GameInstance inst = GameManager.pInstance.pGameInstances[mPlayerIndex];
					player = PlayerManager.pInstance.pPlayers[inst.mControllerNum];
					profileId = player.mProfileID; // as opposed to their max fitness score
				}
			}
			// if in the top three, put in player score
			else
			{
				profileId = curEntry.mProfileID;
				scoreItem = mScoreScreen.mScores[iScore];

				scoreChildIndex = 1; // profile icon of this item
			}

			// score item is the item to change the text on -- 0 is the rank #, 1 is the profile icon, 2 is the name and 3 is the score
			scoreItem.FindChildItemAt(scoreChildIndex).SetVisibility(false);

			UiItem profileItem = scoreItem.FindChildItemAt(scoreChildIndex);
			profileItem.SetName(" player : " + iScore);

			// grab a physical profile snap for the player
			if (player != null && scoreChildIndex == 2)
			{
				// if the guest flag is set, then display a default avatar
				if (player.mIsGuest == true)
				{
					 ProfileSnap.mInstance.TakeSnap(5, profileItem, false, true);
				}
				else
				{
					ProfileSnap.mInstance.TakeSnap(profileId - 1, profileItem, false);
				}
			}
			else
			{
				ProfileSnap.mInstance.TakeSnap(profileId - 1, profileItem, false);
			}

			// wait until snapping has completed

			if (ProfileSnap.pCurrentAvatar != null)
			{
				while(!ProfileSnap.pCurrentAvatar.pIsInitialized)
					yield return null;

				yield return new WaitForEndOfFrame();
					
				// set score texts
				if (iScore < 3)
					SetScore(scoreItem, curEntry, iScore + 1);
			}

		}

		ProfileSnap.ProfileSnapEnable(false);
		StopCoroutine("ShowProfileScore");

		// draw the GUI textures now
		mGuiDraw = true;

		yield return 1;
		// snaps are all done
		mScoreSnapDone = true;
	}

	// coroutine that allows you to do an actively updated texture on an item for a period of time

	IEnumerator DisplayProfileTextureForItem(UiItem inItem, int inChildIdx, int inProfileID, bool inClear, bool inUseDefaultAvatar)

	{
		while (!mScoreSnapDone)
			yield return null;

		mGuiDraw = false;

		if (inClear)
			ProfileSnap.mInstance.mProfileTextures.Clear();

		ProfileSnap.ProfileSnapEnable(true);

		UiItem profileItem = inItem;
		if (inChildIdx != -1)
			profileItem = inItem.FindChildItemAt(inChildIdx);

		ProfileSnap.mInstance.TakeSnap(inProfileID, profileItem, false, inUseDefaultAvatar);

		// wait until snapping has completed
		if (ProfileSnap.pCurrentAvatar != null)
		{
			while (!ProfileSnap.pCurrentAvatar.pIsInitialized)
				yield return null;
		}

		yield return new WaitForEndOfFrame();

		mGuiDraw = true;

		StopCoroutine("DisplayProfileTextureForItem");

		// turn off the profile snap when done
		ProfileSnap.ProfileSnapEnable(false);
	}

	public bool IsHighScoreUIEnabled()
	{
		return enabled;
	}

	// draw frame graphics		
	public override void OnGUI()
	{
		base.OnGUI();

		for (int i = 0; i < ProfileSnap.mInstance.mProfileTextures.Count; i++)
		{
			if (mGuiDraw)
			{
				Rect r = ProfileSnap.mInstance.mProfileTextures[i].mItem.GetRenderRectOnScreen();
				GUI.DrawTexture(r, ProfileSnap.mInstance.mProfileTextures[i].mTexture);
			}
		}
	}
}
