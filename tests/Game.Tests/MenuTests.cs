/*
 * Tests the game menu that MenuTest builds, using the player's hand: pointer clicks, D-pad steps
 * and button presses. Each test calls StartMenu with any saved profiles, then moves through the
 * menus and checks pMenuState, which interfaces are enabled, the texts of items and what reached
 * the NAND. The flows covered are navigation and back, choosing players and profiles, creating and
 * deleting profiles, drills and routines with their multiplayer limits, high scores, achievements,
 * the balance board check, the credits, returning from a game and a restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : MenuTest
{
	[Fact]
	public void MainMenuLeadsToEachMenuByPointerAndDPad()
	{
		StartMenu();
		Assert.Equal(MenuState.MAINMENU, Menu.pMenuState);
		Assert.True(Main.enabled);

		Click(Main, "HighScores");
		Assert.Equal(MenuState.HIGHSCORES, Menu.pMenuState);
		Assert.True(Scores.enabled && !Main.enabled);
		// B on remote 0 leaves high scores for the main menu
		PressWii(0, WiiButton.B);
		Assert.Equal(MenuState.MAINMENU, Menu.pMenuState);

		// the pointer is moved to the origin before the D-pad steps; the test expects three
		// two-frame BOTTOM presses and then A to open Profiles
		EngineHost.SetMouse(Vector3.zero, false);
		PressWii(0, WiiButton.BOTTOM, 2);
		PressWii(0, WiiButton.BOTTOM, 2);
		PressWii(0, WiiButton.BOTTOM, 2);
		Press("WiiMappedA_TestOnly");
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		// the profiles menu records the state it was opened for in mCurrentSelection
		Assert.Equal(MenuState.PROFILES, UiProfiles.mCurrentSelection);
		AssertNoExceptions();
	}

	[Fact]
	public void TheAmbiencePlaysWhenTheGameMenuOpens()
	{
		StartMenu();
		Assert.True(Menu._Ambience.audio.isPlaying);
		AssertNoExceptions();
	}

	[Fact]
	public void OnePlayerPicksAProfileAndConfirms()
	{
		StartMenu((2, "Bob"));
		Click(Main, "Play");
		Assert.Equal(MenuState.PLAYERSMENU, Menu.pMenuState);
		Click(Players, "Singleplayer");
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		Assert.True(PlayerManager.pInstance.pIsSinglePlayer);
		// choosing single player also limits the input to one controller
		Assert.Equal(1u, WiiInputControl.pNbControllers);
		Assert.Equal("Select Profile 1", Profiles.FindItem("TxtTitle").GetText());

		Click(Profiles, "SaveSlot2");
		Assert.Equal(MenuState.SELECTION, Menu.pMenuState);
		// the profile ID holds the 1-based slot number, here 2, while display names are indexed
		// from 0, so this profile's name sits at index 1
		Assert.Equal(2, PlayerManager.pInstance.pPlayers[0].mProfileID);
		Assert.Equal("Bob", Selection.FindItem("Player1").GetText());
		Assert.False(Selection.FindItem("Player2").IsVisible());

		Click(Selection, "OK");
		Assert.Equal(MenuState.DRILLS, Menu.pMenuState);
		AssertNoExceptions();
	}

	// a profile named but not yet given a head (the keyboard names it first) leaves the later slots' names in place
	[Fact]
	public void AProfileWithoutAHeadKeepsTheLaterSlotsNames()
	{
		// the before action runs after the profiles are saved and before the menu loads, so only
		// slot 1 loses its head
		StartMenu(() => ProfileDisplayData.pInstance.SetAvatarDataAtIdx(0, null), (1, "Ann"), (2, "Bob"));
		Click(Main, "Play");
		Click(Players, "Singleplayer");
		Assert.Equal("Bob", Profiles.FindItem("SaveSlot2").GetText());
	}

	[Fact]
	public void TwoPlayersPickAProfileEach()
	{
		StartMenu((1, "Ann"));
		// the second remote must be connected before Multiplayer is clicked, or the menu stops at
		// the connect dialog
		EngineHost.ConnectRemote(1, WiiDevType.CORE);
		Click(Main, "Play");
		Click(Players, "Multiplayer");
		Assert.False(PlayerManager.pInstance.pIsSinglePlayer);
		Assert.Equal(2u, WiiInputControl.pNbControllers);

		Click(Profiles, "SaveSlot1");
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		Assert.Equal("Select Profile 2", Profiles.FindItem("TxtTitle").GetText());
		// the profiles menu runs a second time for player 2, and the slot player 1 took is
		// disabled
		Assert.True(Profiles.FindItem("SaveSlot1").IsDisabled());
		// slot 6 holds no profile; picking it for player 2 makes a guest named "Guest A" instead
		// of opening the creator
		Click(Profiles, "SaveSlot6");
		Assert.Equal(MenuState.SELECTION, Menu.pMenuState);
		Assert.Equal("Ann", Selection.FindItem("Player1").GetText());
		Assert.Equal("Guest A", Selection.FindItem("Player2").GetText());
		Assert.True(PlayerManager.pInstance.pPlayers[1].mIsGuest);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData("Play", MenuState.MAINMENU)]
	[InlineData("Play,Singleplayer", MenuState.PLAYERSMENU)]
	[InlineData("Profiles", MenuState.MAINMENU)]
	[InlineData("Play,Singleplayer,SaveSlot1", MenuState.PROFILES)]
	[InlineData("Play,Singleplayer,SaveSlot1,OK", MenuState.SELECTION)]
	[InlineData("Play,Singleplayer,SaveSlot1,OK,Boxing", MenuState.DRILLS)]
	[InlineData("Play,Singleplayer,SaveSlot1,OK,Bball", MenuState.DRILLS)]
	[InlineData("Play,Singleplayer,SaveSlot1,OK,Bball,BballShooting", MenuState.DRILLSUBMENU)]
	[InlineData("Routines,Singleplayer,SaveSlot1,OK", MenuState.SELECTION)]
	[InlineData("Routines,Singleplayer,SaveSlot1,OK,BtnRoutine1,A,Moon", MenuState.LOCATIONS)]
	[InlineData("Achievements,SaveSlot1", MenuState.PROFILES)]
	[InlineData("Options", MenuState.MAINMENU)]
	public void BackReturnsToThePreviousMenu(string path, MenuState back)
	{
		StartMenu((1, "Ann"));
		// Current is read again on every step because each click changes the shown menu; "A"
		// presses the mapped A button instead, as routines are confirmed by A
		foreach (string step in path.Split(','))
		{
			if (step == "A")
				Press("WiiMappedA_TestOnly");
			else
				Click(Current, step);
		}
		// one B press from the end of the path must land on the expected state: for example, from
		// a location list back goes to the drills, and from the routine difficulty it goes to the
		// locations
		Press("WiiMappedB_TestOnly");
		Assert.Equal(back, Menu.pMenuState);
		AssertNoExceptions();
	}

	[Fact]
	public void BackRightAfterAMenuChangeWaitsHalfASecond()
	{
		StartMenu();
		FrameworkScene.Click(Point(Main, "Play"));
		// 19 frames after the click the state has already changed to the players menu, yet a
		// two-frame B press is ignored because UiClickTime reports that too little time has passed
		EngineHost.RunFrames(19);
		Assert.Equal(MenuState.PLAYERSMENU, Menu.pMenuState);
		SystemScene.Press("WiiMappedB_TestOnly", 2);
		Assert.False(UiClickTime.HasTimeElapsed());
		Settle();
		Assert.Equal(MenuState.PLAYERSMENU, Menu.pMenuState);
		// after Settle's 60 frames a full B press is accepted
		Press("WiiMappedB_TestOnly");
		Assert.Equal(MenuState.MAINMENU, Menu.pMenuState);
	}

	[Fact]
	public void TwoPlayersWaitForTheSecondRemote()
	{
		StartMenu();
		Click(Main, "Play");
		Click(Players, "Multiplayer");
		Assert.Equal(MenuState.PLAYERSMENU, Menu.pMenuState);
		// with one remote, Multiplayer opens the generic dialog and disables the players menu
		// instead of moving on
		Assert.True(UiGenericDB.pIsEnabled && Players._Disabled);
		Assert.Equal("Connect Player 2 Wii Remote to continue", UiPauseMenu.mGenericDB.FindItem("TxtDialog").GetText());

		// connecting remote 1 closes the dialog by itself after the menu settles
		EngineHost.ConnectRemote(1, WiiDevType.CORE);
		Settle();
		Assert.False(UiGenericDB.pIsEnabled || Players._Disabled);
		Click(Players, "Multiplayer");
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(3, true)]
	[InlineData(4, false)]
	public void ProfilesMenuOpensOrCreatesAProfileInTheAvatarCreator(int slot, bool named)
	{
		StartMenu((3, "Cy"));
		Click(Main, "Profiles");
		Click(Profiles, "SaveSlot" + slot);
		Assert.Equal("AvatarCreator", Application.loadedLevelName);
		// slot 3 holds a saved profile and counts as valid; slot 4 is empty, and the creator opens
		// on it to make a new one
		Assert.Equal(named, UiProfiles.pValidProfile);
		// the player's profile ID is set to the slot before the creator loads, and returning to
		// the menu resets it to -1
		Assert.Equal(slot, PlayerManager.pInstance.pPlayers[0].mProfileID);

		ToMenu();
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		Assert.Equal(-1, PlayerManager.pInstance.pPlayers[0].mProfileID);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData("YesBtn", null)]
	[InlineData("NoBtn", "Bob")]
	public void DeletingAProfileAsksFirst(string answer, string left)
	{
		StartMenu((2, "Bob"), (3, "Cy"));
		// a high score of 150 is recorded for drill 0 and profile 2, so the test can check what
		// deleting that profile does to the table
		ProductData.pInstance.CheckScoreAndUpdateHighScores(0, 2, 150);
		Click(Main, "Profiles");
		Point(Profiles, "SaveSlot2");
		// the Minus button on the slot under the pointer asks before deleting
		Press("WiiMappedMinus_TestOnly");
		Assert.True(UiGenericDB.pIsEnabled && Profiles._Disabled);
		Assert.Equal("Delete this save?", UiPauseMenu.mGenericDB.FindItem("TxtDialog").GetText());

		Click(UiPauseMenu.mGenericDB, answer);
		SaveDone();
		Assert.False(UiGenericDB.pIsEnabled || Profiles._Disabled);
		// Yes clears the name at index 1, resets the high score entry's profile to -1 and removes
		// the name from usericon_file; No keeps all three, and slot 3 is untouched in either case
		Assert.Equal(left, ProfileDisplayData.pInstance.GetDisplayName(1));
		Assert.Equal(left ?? "", Profiles.FindItem("SaveSlot2").GetText());
		Assert.Equal(left == null ? -1 : 2, ProductData.pInstance.GetHighScores(0).mEntries[0].mProfileID);
		Assert.Equal(left != null, System.IO.File.ReadAllText(System.IO.Path.Combine(EngineHost.NandFolder, "usericon_file")).Contains("Bob"));
		Assert.Equal("Cy", ProfileDisplayData.pInstance.GetDisplayName(2));
		AssertNoExceptions();
	}

	[Fact]
	public void SaveIconPopupClosesToTheMainMenuAndSavesTheIcons()
	{
		StartMenu((1, "Ann"));
		Click(Main, "Profiles");
		Click(Profiles, "BtnIcon");
		Assert.Equal("BtnTexture_0", Popup.GetSelectedItem().GetName());
		Assert.True(PopupBack._Visible && !PopupBack._Disabled);
		Click(Popup, "BtnTexture_1");
		Assert.Equal("BtnTexture_1", Popup.GetSelectedItem().GetName());
		// the icon file is deleted first, so its presence afterwards proves that OK wrote it again
		System.IO.File.Delete(System.IO.Path.Combine(EngineHost.NandFolder, "usericon_file"));

		Click(PopupBack, "BtnOK");
		SaveDone();
		Assert.Equal(MenuState.MAINMENU, Menu.pMenuState);
		Assert.False(PopupBack._Visible);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(EngineHost.NandFolder, "usericon_file")));
		AssertNoExceptions();
	}

	// "Play" or "Routines", then Ann alone or with a guest, confirmed
	void ChoosePlayers(string mode, bool single)
	{
		StartMenu((1, "Ann"));
		// remote 1 is connected even for one player, so the multiplayer path never stops at the
		// connect dialog; that path adds slot 6 as a guest
		EngineHost.ConnectRemote(1, WiiDevType.CORE);
		Click(Main, mode);
		Click(Players, single ? "Singleplayer" : "Multiplayer");
		Click(Profiles, "SaveSlot1");
		if (!single)
			Click(Profiles, "SaveSlot6");
		Click(Selection, "OK");
		Assert.Equal(mode == "Play" ? MenuState.DRILLS : MenuState.ROUTINES, Menu.pMenuState);
	}

	[Fact]
	public void QuickPlayPicksADrillAndALocationAndLoadsTheDrill()
	{
		ChoosePlayers("Play", true);
		Click(Drills, "Bball");
		Assert.Equal(MenuState.DRILLSUBMENU, Menu.pMenuState);
		Assert.True(SubMenu.FindItem("BballShooting").IsVisible());
		Click(SubMenu, "BballShooting");
		Assert.Equal(MenuState.LOCATIONS, Menu.pMenuState);
		// the drill ID is set when the sub-menu item is clicked, before any location is picked
		Assert.Equal(DrillID.BBShoot, GameManager.mDrillId);

		Click(Locations, "Moon");
		Assert.Equal("Moon", GameManager.mLocation);
		Assert.False(GameManager.mIsSkybox);
		Assert.Equal(GamePlayMode.QUICK_PLAY, GameManager.mGamePlayMode);
		// picking a location starts quick play and loads the level named after the sub-menu item
		Assert.Equal("BballShooting", Application.loadedLevelName);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DrillsHiddenInMultiplayerAreOfferedToOnePlayerOnly(bool single)
	{
		ChoosePlayers("Play", single);
		// StepAerobics and Pinball are shown only to one player, while Boxing is shown in both
		// modes
		Assert.Equal(single, Drills.FindItem("StepAerobics").IsVisible());
		Assert.Equal(single, Drills.FindItem("Pinball").IsVisible());
		Assert.True(Drills.FindItem("Boxing").IsVisible());
		AssertNoExceptions();
	}

	[Fact]
	public void RoutinePicksARoutineALocationAndADifficultyAndStartsIt()
	{
		ChoosePlayers("Routines", true);
		Assert.Equal("Basketball Workout", Routines.FindItem("BtnRoutine2").GetText());

		// a click on a routine shows its name and its drills; A then confirms it
		Click(Routines, "BtnRoutine2");
		Assert.Equal("Basketball Workout", Routines.FindItem("TxtRoutineName").GetText());
		Assert.Equal("3 Point Shot", Routines.FindItem("TxtRoutineDrill2").GetText());
		Press("WiiMappedA_TestOnly");
		Assert.Equal(MenuState.LOCATIONS, Menu.pMenuState);
		Click(Locations, "Beach");
		Assert.Equal(MenuState.ROUTINEDIFFICULTY, Menu.pMenuState);
		Click(Difficulty, "Medium");
		Assert.Equal("Beach", GameManager.mLocation);
		Assert.Equal("Basketball Workout", RoutineData.pInstance.pCurrentRoutine._Name);
		Assert.Equal(GameManager.Difficulty.MEDIUM, RoutineData.pInstance.pCurrentRoutine.pDifficulty);
		// the routine's difficulty is stored on the current routine, and the level loaded is
		// BballLungePass
		Assert.Equal("BballLungePass", Application.loadedLevelName);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(true, "Balance Challenge")]
	[InlineData(false, "Sky and Wheels")]
	public void RoutinesHoldingADrillHiddenInMultiplayerAreOfferedToOnePlayerOnly(bool single, string fifth)
	{
		ChoosePlayers("Routines", single);
		// after five scroll-down clicks the first row is the same in both modes, but the fifth
		// differs because the test expects routines holding a drill that is hidden in multiplayer
		// to be left out
		for (int i = 0; i < 5; i++)
			Click(Routines, "BtnWfRoutinesDown");
		Assert.Equal("Track Day", Routines.FindItem("BtnRoutine1").GetText());
		Assert.Equal(fifth, Routines.FindItem("BtnRoutine5").GetText());
		AssertNoExceptions();
	}

	[Fact]
	public void HighScoresShowEachDrillsTable()
	{
		StartMenu((1, "Ann"), (2, "Bob"));
		// drill 0 gets 120 for profile 1 and 300 for profile 2, and the table lists them highest
		// first
		ProductData.pInstance.CheckScoreAndUpdateHighScores(0, 1, 120);
		ProductData.pInstance.CheckScoreAndUpdateHighScores(0, 2, 300);
		Click(Main, "HighScores");
		Assert.Equal(new[] { false, true, true }, Shown("BkgHighScores", "Drills", "Routines"));
		Click(Scores, "Drills");
		Assert.Equal(new[] { true, false, false, true, true }, Shown("BkgHighScores", "Drills", "Routines", "Score1", "BkgHighScoresDrill"));
		Assert.Equal("Lunge Pass", Scores.FindItem("TxtDrillName").GetText());
		// rows with no entry read "NA" and "-"
		Assert.Equal(new[] { "Bob", "300", "Ann", "120", "NA", "-" }, Row(1).Concat(Row(2)).Concat(Row(3)));

		Click(Scores, "TxtNext");
		Assert.Equal("3 Point Shot", Scores.FindItem("TxtDrillName").GetText());
		// the next drill has no scores, so even its first row is empty
		Assert.Equal(new[] { "NA", "-" }, Row(1));
		// B goes from the drill table back to the choice between drills and routines, not out of
		// high scores
		PressWii(0, WiiButton.B);
		Assert.Equal(new[] { false, true, true, false, false, false }, Shown("BkgHighScores", "Drills", "Routines", "Score1", "BkgHighScoresDrill", "BkgHighScoresRoutines"));
		Click(Scores, "Routines");
		Assert.Equal("Warm Up", Scores.FindItem("TxtDrillName").GetText());
		Assert.True(Scores.FindItem("BkgHighScoresRoutines").IsVisible());
		AssertNoExceptions();
	}

	bool[] Shown(params string[] names) { return names.Select(n => Scores.FindItem(n).IsVisible()).ToArray(); }

	/// <summary>
	/// i is 1-based and matches the "Score" items; child 0 is the name and child 1 the score
	/// </summary>
	string[] Row(int i)
	{
		UiItem row = Scores.FindItem("Score" + i);
		return new[] { row.FindChildItemAt(0).GetText(), row.FindChildItemAt(1).GetText() };
	}

	[Fact]
	public void AchievementsShowAProfilesMedals()
	{
		StartMenu();
		// profile 1 is saved with stats for drill 0: 35 calories, a best score of 250 and a play
		// time of 100
		SaveProfile(1, "Ann", p => { GameData d = p.pGameStats[0]; d.mTotalCalories = 35; d.mBestScore = 250; d.mPlayTime = 100; });
		Click(Main, "Achievements");
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		// achievements first ask for a profile, and slots with no profile are disabled
		Assert.True(Profiles.FindItem("SaveSlot2").IsDisabled());
		Click(Profiles, "SaveSlot1");
		Assert.Equal(MenuState.ACHIEVEMENTS, Menu.pMenuState);

		Click(Medals, "Drills");
		AchievementData.CoinTextures coins = GameObject.Find("PfAchievementData").GetComponent<AchievementData>()._CoinTextures;
		UiItem medals = Medals.FindItem("Coins");
		Assert.Equal("Lunge Pass", Medals.FindItem("TxtDrillName").GetText());
		// the three Coins children, in the order calories, score and play time, show gold, silver
		// and bronze for these stats
		Assert.Same(coins._Gold, medals.FindChildItemAt(0).GetTexture());
		Assert.Same(coins._Silver, medals.FindChildItemAt(1).GetTexture());
		Assert.Same(coins._Bronze, medals.FindChildItemAt(2).GetTexture());
		Click(Medals, "RScroll");
		Assert.Equal("3 Point Shot", Medals.FindItem("TxtDrillName").GetText());
		// the next drill has no stats, so its score child has no texture
		Assert.Null(medals.FindChildItemAt(1).GetTexture());
		// B returns to the choice between drills and routines, where Routines then opens on the
		// first routine
		Press("WiiMappedB_TestOnly");
		Click(Medals, "Routines");
		Assert.Equal("Warm Up", Medals.FindItem("TxtDrillName").GetText());
		AssertNoExceptions();
	}

	// the balance board check, with the board empty until the player is asked to step on
	string CheckBoard(double topRight, double bottomRight, double topLeft, double bottomLeft)
	{
		StartMenu();
		// the board reads no weight at first, so the check can pass its step-off stage
		EngineHost.SetBoard(0, 0, 0, 0);
		Click(Main, "Options");
		Click(Options, "BBCheck");
		Assert.False(Options.FindItem("BBCheck").IsVisible());
		// 150 frames let the check reach the step-off prompt, and A is held for 200 frames to pass
		// it
		EngineHost.RunFrames(150);
		Assert.Equal("Please step off the Wii Balance Board. \n\n Press the A button to continue.", BoardUi.FindItem("TextDisplay").GetText());
		PressWii(0, WiiButton.A, 200);
		Assert.StartsWith("Please step on", BoardUi.FindItem("TextDisplay").GetText());
		// the four corner weights are applied only once the step-on prompt shows, and 300 frames
		// leave time for the verdict
		EngineHost.SetBoard(topRight, bottomRight, topLeft, bottomLeft);
		EngineHost.RunFrames(300);
		return BoardUi.FindItem("TextDisplay").GetText();
	}

	[Theory]
	[InlineData(15, 15, 15, 15, "The Wii Balance Board is operating correctly.")]
	[InlineData(40, 40, 40, 40, "A load has been applied that exceeds the allowable range.")]
	[InlineData(20, 20, 20, 0, "The Wii Balance Board is not operating correctly")]
	public void OptionsChecksTheBalanceBoard(double tr, double br, double tl, double bl, string verdict)
	{
		Assert.Equal(verdict, CheckBoard(tr, br, tl, bl));
		// the first close ends the check and shows BBCheck again, and the second leaves Options
		// for the main menu
		Click(Options, "CloseBtn");
		Assert.True(Options.FindItem("BBCheck").IsVisible());
		Assert.False(BoardUi.enabled);
		Click(Options, "CloseBtn");
		Assert.Equal(MenuState.MAINMENU, Menu.pMenuState);
		AssertNoExceptions();
	}

	[Fact]
	public void CreditsScrollUntilClosedThenOptionsReturn()
	{
		StartMenu();
		Click(Main, "Options");
		Click(Options, "Credits");
		UiCreditsScroll scroll = GameObject.Find("PfUiCreditsScroll").GetComponent<UiCreditsScroll>();
		Assert.True(Credits.enabled && scroll.enabled && !Options.enabled);
		float y = scroll._Pos.y;
		EngineHost.RunFrames(30);
		// the credits move up the screen, so their y value falls over 30 frames
		Assert.True(scroll._Pos.y < y);

		// B closes the credits and their scroll together and returns to Options
		Press("WiiMappedB_TestOnly");
		Assert.False(Credits.enabled || scroll.enabled);
		Assert.Equal(MenuState.OPTIONS, Menu.pMenuState);
		Assert.True(Options.enabled);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(GamePlayMode.QUICK_PLAY, true, false, MenuState.DRILLS)]
	[InlineData(GamePlayMode.QUICK_PLAY, false, true, MenuState.MAINMENU)]
	[InlineData(GamePlayMode.QUICK_PLAY, false, false, MenuState.LOCATIONS)]
	[InlineData(GamePlayMode.ROUTINE, true, false, MenuState.ROUTINES)]
	[InlineData(GamePlayMode.ROUTINE, false, true, MenuState.MAINMENU)]
	public void BackFromAGameTheMenuOpensWhereThePlayerLeft(GamePlayMode mode, bool quitGame, bool quitToMain, MenuState shown)
	{
		// the before action sets the flags that a game leaves when it returns to the menu
		StartMenu(() =>
		{
			GameManager.mGamePlayMode = mode;
			UiGameMenu.pQuitFromGameOrPause = quitGame;
			UiGameMenu.pQuitToMainMenu = quitToMain;
		});
		// quitting a quick-play game reopens the drills and a routine reopens the routines;
		// quitting to the main menu wins in both modes, and with neither flag set a quick-play
		// game reopens the locations
		Assert.Equal(shown, Menu.pMenuState);
		// both flags are cleared once the menu has read them
		Assert.False(UiGameMenu.pQuitFromGameOrPause || UiGameMenu.pQuitToMainMenu);
		AssertNoExceptions();
	}

	[Fact]
	public void ProfilesSavedBeforeARestartAreOfferedAfterIt()
	{
		StartMenu((2, "Bob"));
		// Application.Execute("") restarts the program, so after three frames the menu is loaded
		// again and the profiles come back from the NAND
		Application.Execute("");
		EngineHost.RunFrames(3);
		ToMenu();
		Click(Main, "Play");
		Click(Players, "Singleplayer");
		Assert.Equal("Bob", Profiles.FindItem("SaveSlot2").GetText());
		// only saved slots come back; slot 3 was never saved and stays empty
		Assert.Equal("", Profiles.FindItem("SaveSlot3").GetText());
		Click(Profiles, "SaveSlot2");
		Assert.Equal(MenuState.SELECTION, Menu.pMenuState);
		Assert.Equal("Bob", Selection.FindItem("Player1").GetText());
		AssertNoExceptions();
	}

	[Fact]
	public void ANamedProfileWhoseSaveIsLostIsClearedAfterTheMessage()
	{
		// a name is set at index 4 (slot 5) but no save data is written for it
		StartMenu(() => ProfileDisplayData.pInstance.SetDisplayName(4, "Eve"));
		Click(Main, "Play");
		Click(Players, "Singleplayer");
		Click(Profiles, "SaveSlot5");
		// picking that slot raises the no-save-data message, and A dismisses it
		Assert.Equal(WiiMessageType.NO_SAVE_DATA_14, WiiManager.pWiiMessage);
		PressWii(0, WiiButton.A);
		Assert.Equal(WiiMessageType.None, WiiManager.pWiiMessage);
		Assert.Null(ProfileDisplayData.pInstance.GetDisplayName(4));
		Assert.Equal("", Profiles.FindItem("SaveSlot5").GetText());
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		// the name is cleared, the menu stays on Profiles and no player is counted as chosen
		Assert.Equal(0, UiPlayerMenu.pPlayerCount);
		AssertNoExceptions();
	}

	[Fact]
	public void APlayerPickingAnEmptySlotMakesTheProfileThenConfirms()
	{
		StartMenu();
		Click(Main, "Play");
		Click(Players, "Singleplayer");
		// in the play flow an empty slot opens the creator, with the player's profile ID set to 4
		Click(Profiles, "SaveSlot4");
		Assert.Equal("AvatarCreator", Application.loadedLevelName);
		Assert.Equal(4, PlayerManager.pInstance.pPlayers[0].mProfileID);

		// stands in for the creator by setting a name and a head at index 3 before going back to
		// the menu, which then opens on the selection showing that name
		ProfileDisplayData.pInstance.SetDisplayName(3, "Dee");
		ProfileDisplayData.pInstance.SetAvatarDataAtIdx(3, AvatarData.CreateDefault());
		ToMenu();
		Assert.Equal(MenuState.SELECTION, Menu.pMenuState);
		Assert.Equal("Dee", Selection.FindItem("Player1").GetText());
		AssertNoExceptions();
	}
}
