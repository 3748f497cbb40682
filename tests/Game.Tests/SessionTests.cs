using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs every drill level shares (the controller messages among them), played on the lunge pass drill (the tire
// run drill where the job needs a Nunchuk drill or a location's blocker).
public class SessionTests : SessionScene
{
	const string A = "WiiMappedA_TestOnly";

	// the controls screen shows the drill's description; the arrows step through the difficulties, stopping at the
	// ends; a click on one starts the drill at it
	[Fact]
	public void TheDifficultyClickedIsTheOnePlayed()
	{
		DrillScene s = new DrillScene("BballLungePass", DrillID.BBLungPass, gi =>
		{
			Lunge.Build(gi);
			gi.GetComponent<GameInstance>()._GameDescription = "Lunge and pass to the mate who asks.";
		});
		s.Load();
		UiControlsSelection ui = GameManager.pInstance.GetComponent<UiControlsSelection>();
		Assert.Equal("Lunge and pass to the mate who asks.", ui.FindItem("GameDescription").GetText());
		foreach (string arrow in new[] { "RScroll", "RScroll", "RScroll", "LScroll" })
			DrillScene.Click(ui, arrow);
		Assert.Equal("Medium", ui.FindItem("DiffLabel").GetText());
		Assert.Equal(GameManager.Difficulty.MEDIUM, GameManager.mDifficulty);
		s.ChooseDifficulty(GameManager.Difficulty.HARD);
		Assert.Equal(GameManager.Difficulty.HARD, GameManager.mDifficulty);
		Assert.False(ui.enabled);
	}

	// B on the controls screen leaves the drill for the game menu
	[Fact]
	public void BLeavesForTheGameMenu()
	{
		DrillScene s = LungePass();
		s.Load();
		s.RunUntil(UiClickTime.HasTimeElapsed, "the click delay");
		DrillScene.Press("WiiMappedB_TestOnly");
		s.RunUntil(() => InMenu, "the game menu");
	}

	// a Nunchuk drill waits at its controls screen, telling that the Nunchuk is needed, until one is connected
	[Fact]
	public void ANunchukDrillWaitsForTheNunchuk()
	{
		DrillScene s = new DrillScene("TireDrillRun", DrillID.TireDrillRun, TireRun);
		s.Load();
		UiControlsSelection ui = GameManager.pInstance.GetComponent<UiControlsSelection>();
		DrillScene.Click(ui, "Easy");
		EngineHost.RunFrames(30);
		Assert.Equal(GameManager.GameManagerState.ControllerCheck, State);
		Assert.True(ui.FindItem("ErrorDlg").IsVisible());
		Assert.Equal("Nunchuk for player 1 is required.", ui.FindItem("ErrorDlg").FindChildItemAt(0).GetText());
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		s.RunUntil(() => State == GameManager.GameManagerState.HelpRunning, "the help");
	}

	// the profile's preferred controls give way to what the drill supports (the lunge pass: the remote, or the
	// remote and the board, which is checked first)
	[Theory]
	[InlineData(InputStyle.NONE, InputStyle.REMOTE)]
	[InlineData(InputStyle.NUNCHUK, InputStyle.REMOTE)]
	[InlineData(InputStyle.NUNCHUK_WITH_BALANCE_BOARD, InputStyle.REMOTE_WITH_BALANCE_BOARD)]
	public void TheProfilesControlsGiveWayToTheDrills(InputStyle preferred, InputStyle played)
	{
		DrillScene s = LungePass();
		s.Player.pInputStyle = preferred;
		s.Load();
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		Assert.Equal(played, GameManager.pInstance.mInputStylesSelected[0]);
		Assert.Equal(played == InputStyle.REMOTE_WITH_BALANCE_BOARD, State == GameManager.GameManagerState.BalanceBoardSetup);
	}

	// the board check will not zero the board while the player stands on it; it zeroes the empty board (which reads
	// a little), then weighs the player on it
	[Fact]
	public void TheBoardCheckZeroesTheBoardThenWeighsThePlayer()
	{
		DrillScene s = LungePass();
		s.Player.pInputStyle = InputStyle.REMOTE_WITH_BALANCE_BOARD;
		s.Load();
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		UiBalanceBoardCalibration ui = GameManager.pInstance.GetComponent<UiBalanceBoardCalibration>();
		Func<string, bool> shows = text => ui.FindItem("TextDisplay").GetText().StartsWith(text);
		EngineHost.SetBoard(15, 15, 15, 15);
		s.RunUntil(() => shows("Please step off"), "step off");
		DrillScene.Press(0, WiiButton.A);
		s.RunUntil(() => shows("It appears you are standing"), "the warning");
		EngineHost.SetBoard(1, 1, 1, 1);
		DrillScene.Press(0, WiiButton.A);
		s.RunUntil(() => shows("Please step on"), "step on");
		EngineHost.SetBoard(11, 21, 11, 21);
		s.RunUntil(() => shows("The Wii Balance Board is operating correctly"), "the weight");
		WiiBalanceBoardManager board = GameManager.pInstance.GetComponent<WiiBalanceBoardManager>();
		Assert.Equal(60, board.mTgcWeight, 6);
		Assert.Equal(new double[] { 10, 20, 10, 20 }, Array.ConvertAll(board.mWeight, w => Math.Round(w, 6)));
	}

	// a board that fails its check (too heavy a load, a dead sensor, flat batteries): A gives up on it, and the drill
	// is played with the remote alone, as a message says for a while
	[Theory]
	[InlineData(40, 40, 40, 40, 4, "A load has been applied that exceeds the allowable range.")]
	[InlineData(20, 20, 20, 0, 4, "The Wii Balance Board is not operating correctly")]
	[InlineData(15, 15, 15, 15, 0, "Replace the batteries for the Wii Balance Board.")]
	public void ABoardThatFailsItsCheckLeavesTheRemote(double a, double b, double c, double d, int battery, string error)
	{
		DrillScene s = LungePass();
		s.Player.pInputStyle = InputStyle.REMOTE_WITH_BALANCE_BOARD;
		EngineHost.SetBattery(3, battery);
		s.Load();
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		UiBalanceBoardCalibration ui = GameManager.pInstance.GetComponent<UiBalanceBoardCalibration>();
		Func<string, bool> shows = text => ui.FindItem("TextDisplay").GetText().StartsWith(text);
		EngineHost.SetBoard(0, 0, 0, 0);
		s.RunUntil(() => shows("Please step off") || shows(error), "step off");
		if (shows("Please step off"))
		{
			DrillScene.Press(0, WiiButton.A);
			s.RunUntil(() => shows("Please step on"), "step on");
			EngineHost.SetBoard(a, b, c, d);
		}
		s.RunUntil(() => shows(error) && ui.FindItem("AButton").IsVisible(), error);
		DrillScene.Press(0, WiiButton.A);
		Assert.Equal(InputStyle.REMOTE, GameManager.pInstance.mInputStylesSelected[0]);
		Assert.Equal("Using Wii Remote controls", UiPauseMenu.mGenericMsgBox.FindItem("TxtDialog").GetText());
		EngineHost.RunFrames(170);
		Assert.True(UiPauseMenu.mGenericMsgBox.enabled);
		s.RunUntil(() => State == GameManager.GameManagerState.HelpRunning, "the help");
		Assert.False(UiPauseMenu.mGenericMsgBox.enabled);
	}

	// the help plays the movie and shows the text of the controls chosen; A ends it and the drill goes on
	[Fact]
	public void TheHelpShowsTheControlsChosen()
	{
		DrillScene s = LungePass();
		List<string> log = new List<string>();
		EngineHost.LogHandler = log.Add;
		s.Load();
		UiHelp help = GameManager.pInstance.GetComponent<UiHelp>();
		help._NunchuckSchemeMovieURL = "movies/LungeRemote.thp";
		help._NunchukSchemeText = "Thrust the remote to the mate who asks.";
		help._BalanceboardSchemeText = "Lean to the mate who asks.";
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		Assert.Equal("Thrust the remote to the mate who asks.", help.FindItem("HelpText").GetText());
		Assert.Contains(log, line => line.StartsWith("WiiMoviePlayer: movies/LungeRemote.thp"));
		s.SkipHelp();
		Assert.False(help.enabled);
	}

	// "Press A" waits for the player's A; the countdown runs three seconds; then the drill's timer counts down on the
	// HUD, which shows the player's name
	[Fact]
	public void PressAStartsTheCountdownThenTheTimer()
	{
		DrillScene s = LungePass();
		s.Load();
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		s.SkipHelp();
		Assert.True(s.Hud.FindItem("PressAPlayer1").IsVisible());
		EngineHost.RunFrames(60);
		s.PressA();
		Assert.False(s.Hud.FindItem("PressAPlayer1").IsVisible());
		EngineHost.RunFrames(170);
		Assert.Equal(GameManager.GameManagerState.GameInstanceInitsCalled, State);
		s.RunCountdown();
		Assert.Equal("30", s.Hud.FindItem("Timer").GetText());
		Assert.Equal("Ann", s.Hud.FindItem("PlayerName").GetText());
		EngineHost.RunFrames(630);
		Assert.Equal("20", s.Hud.FindItem("Timer").GetText());
		Assert.True(WiiManager.pInsideDrill);
	}

	// a level without the 3D countdown counts down with the HUD's own animation
	[Fact]
	public void WithoutThe3DCountdownTheHudCountsDown()
	{
		DrillScene s = LungePass();
		s.Load();
		GameManager.pInstance._CountdownPrefab = null;
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		s.SkipHelp();
		s.PressA();
		Assert.True(s.Hud.FindItem("Countdown").IsVisible());
		EngineHost.RunFrames(170);
		Assert.Equal(GameManager.GameManagerState.GameInstanceInitsCalled, State);
		s.RunCountdown();
		Assert.False(s.Hud.FindItem("Countdown").IsVisible());
		Assert.Equal("30", s.Hud.FindItem("Timer").GetText());
	}

	// two players split the screen: the drill is cloned for player 2, aside, with his camera's half and HUD; the one
	// who scored more is shown the winner; the results show each player's score
	[Fact]
	public void TwoPlayersSplitTheScreenAndTheWinnerIsShown()
	{
		DrillScene s = LungePass();
		s.AddSecondPlayer();
		s.Start(GameManager.Difficulty.EASY);
		GameInstance second = GameManager.pInstance.pGameInstances[1];
		Assert.Equal(new Rect(0f, 0f, 0.5f, 1f), s.Instance.transform.Find("Camera").camera.rect);
		Assert.Equal(new Rect(0.5f, 0f, 1f, 1f), second.transform.Find("Camera").camera.rect);
		Assert.Equal(10000f, second.transform.position.x - s.Instance.transform.position.x, 3);
		Assert.Equal("PfUiMultiVSplit2", second.mUi.name);
		Pass(s);
		s.RunUntil(() => s.Hud.FindItem("YouWinPlayer1").IsVisible(), "player 1 shown the winner", 60 * 60);
		s.RunToResults();
		Assert.Equal(30, s.ResultScore);
		DrillScene.Press(A);
		DrillScene.Press(A);
		Assert.Equal("Bob", s.Results.FindItem("TxtScoreTop").FindChildItemAt(1).GetText());
		Assert.Equal(0, s.ResultScore);
	}

	// a lost remote raises its message, naming its player, and in the drill (not at its controls screen) pauses
	// it through the pause menu; reconnecting clears it
	[Theory]
	[InlineData(true, 0)]
	[InlineData(false, 0)]
	[InlineData(true, 1)]
	public void ADisconnectedRemoteShowsItsMessageAndPausesTheDrill(bool inDrill, int remote)
	{
		DrillScene s = LungePass();
		if (remote == 1)
			s.AddSecondPlayer();
		if (inDrill)
			s.Start(GameManager.Difficulty.EASY);
		else
			s.Load();

		EngineHost.DisconnectRemote(remote);
		EngineHost.RunFrames(2);

		WiiErrorTest window = GameObject.Find("PfWiiManager").GetComponent<WiiErrorTest>();
		Func<string, object> shown = field => typeof(WiiErrorTest).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
		Assert.Equal(WiiMessageType.WiiMoteDisConnect, WiiManager.pWiiMessage);
		Assert.True(window.enabled);
		Assert.Equal((remote, inDrill), ((int)shown("mControllerNum"), (bool)shown("mInsideDrill")));   // the stand-in draws nothing
		Assert.Equal(inDrill, WiiManager.pIsGamePaused);
		Assert.Equal(inDrill ? 0f : 1f, Time.timeScale);

		EngineHost.ConnectRemote(remote, WiiDevType.CORE);
		EngineHost.RunFrames(2);

		Assert.Equal(WiiMessageType.None, WiiManager.pWiiMessage);
		Assert.False(window.enabled);
		Assert.False(WiiManager.pIsGamePaused);
		Assert.Equal(1f, Time.timeScale);
		AssertNoExceptions();
	}

	// Home pauses the drill (the timer stops, the pause menu shows); Home again resumes it. With two players,
	// player 2's Home works too.
	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void HomePausesTheDrillAndHomeAgainResumesIt(int players)
	{
		DrillScene s = LungePass();
		if (players == 2)
			s.AddSecondPlayer();
		s.Start(GameManager.Difficulty.EASY);
		DrillScene.Press(players - 1, WiiButton.HOME);
		Assert.True(WiiManager.pIsGamePaused);
		Assert.True(Pause._Visible);
		string timer = s.Hud.FindItem("Timer").GetText();
		EngineHost.RunFrames(120);
		Assert.Equal(timer, s.Hud.FindItem("Timer").GetText());
		DrillScene.Press(players - 1, WiiButton.HOME);
		Assert.False(WiiManager.pIsGamePaused);
		Assert.False(Pause._Visible);
		EngineHost.RunFrames(60);
		Assert.NotEqual(timer, s.Hud.FindItem("Timer").GetText());
	}

	// Retry on the pause menu plays the drill again from its countdown, the score reset
	[Fact]
	public void RetryOnThePauseMenuPlaysTheDrillAgain()
	{
		DrillScene s = LungePass();
		s.Start(GameManager.Difficulty.EASY);
		Pass(s);
		Assert.Equal(25, s.Score);
		PauseAndClick("Retry");
		Assert.False(WiiManager.pIsGamePaused);
		Assert.Equal(0, s.Score);
		s.RunUntil(() => s.Hud.FindItem("Timer").GetText() == "30", "the timer again");
	}

	// Quit on the pause menu leaves the drill, unpaused, for the game menu's main menu
	[Fact]
	public void QuitOnThePauseMenuLeavesForTheGameMenu()
	{
		DrillScene s = LungePass();
		s.Start(GameManager.Difficulty.EASY);
		PauseAndClick("Quit");
		s.RunUntil(() => InMenu, "the game menu");
		Assert.False(WiiManager.pIsGamePaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(UiGameMenu.pQuitToMainMenu);
	}

	// Help on the pause menu plays the help over the paused drill; A brings the pause menu back
	[Fact]
	public void HelpOnThePauseMenuReturnsToIt()
	{
		DrillScene s = LungePass();
		s.Start(GameManager.Difficulty.EASY);
		PauseAndClick("Help");
		UiHelp help = GameManager.pInstance.GetComponent<UiHelp>();
		Assert.True(help.enabled);
		Assert.False(Pause._Visible);
		DrillScene.Press(A);
		Assert.False(help.enabled);
		Assert.True(Pause._Visible);
		Assert.True(WiiManager.pIsGamePaused);
		Assert.Equal(GameManager.GameManagerState.GameInstanceRunning, State);
	}

	// the results show the score and save it as the high score; then the medals that the player's stats earned;
	// on the last screen Quit shows a fitness tip, and A leaves for the game menu
	[Fact]
	public void TheResultsShowTheMedalsAndQuitGoesThroughAFitnessTip()
	{
		DrillScene s = LungePass();
		AchievementData medals = GameObject.Find("PfAchievementData").GetComponent<AchievementData>();
		medals._CoinTextures = new AchievementData.CoinTextures { _Gold = new Texture2D(1, 1), _Silver = new Texture2D(1, 1), _Bronze = new Texture2D(1, 1) };
		medals._GameInfo[0]._Score = new AchievementData.Goals { _Gold = 30, _Silver = 20, _Bronze = 10 };
		medals._GameInfo[0]._Calories = new AchievementData.Goals { _Gold = 10, _Silver = 5, _Bronze = 2 };
		medals._GameInfo[0]._PlayTime = new AchievementData.Goals { _Gold = 60, _Silver = 30, _Bronze = 10 };
		s.Start(GameManager.Difficulty.EASY);
		Pass(s);
		s.RunToResults();
		Assert.Equal(30, s.ResultScore);
		ScoreListEntry best = ProductData.pInstance.GetHighScores(0).mEntries[0];
		Assert.Equal((1, 30), (best.mProfileID, best.mScore));
		DrillScene.Press(A);
		UiItem coins = s.Results.FindItem("Coins");
		Assert.Same(medals._CoinTextures._Bronze, coins.FindChildItemAt(0).GetTexture());   // 2 calories
		Assert.Same(medals._CoinTextures._Gold, coins.FindChildItemAt(1).GetTexture());     // 30 points
		Assert.Same(medals._CoinTextures._Silver, coins.FindChildItemAt(2).GetTexture());   // 30 seconds
		DrillScene.Press(A);
		s.RunUntil(UiClickTime.HasTimeElapsed, "the click delay");
		DrillScene.Click(s.Results, "Quit");
		UiFitnessTip tip = s.Results.GetComponent<UiFitnessTip>();
		Assert.True(tip.enabled);
		Assert.Equal("Drink water.", tip.FindItem("FitnessText").GetText());
		DrillScene.Press(A);
		s.RunUntil(() => InMenu, "the game menu");
	}

	// Retry on the last results screen plays the drill again
	[Fact]
	public void RetryOnTheResultsPlaysTheDrillAgain()
	{
		DrillScene s = LungePass();
		s.Start(GameManager.Difficulty.EASY);
		s.RunToResults();
		DrillScene.Press(A);
		DrillScene.Press(A);
		s.RunUntil(UiClickTime.HasTimeElapsed, "the click delay");
		DrillScene.Click(s.Results, "Retry");
		Assert.False(s.Results.enabled);
		s.RunUntil(() => State == GameManager.GameManagerState.GameInstanceRunning && s.Hud.FindItem("Timer").GetText() == "30", "the drill again");
		Assert.True(s.Hud.enabled);
	}

	// the location's level (or its skybox version) comes with the drill: its LocationConfig places and lights the
	// drill; the blocker level's prop is put under the drill and handed to it
	[Theory]
	[InlineData(false, "Beach")]
	[InlineData(true, "SkyboxBeach")]
	public void TheLocationPlacesTheDrillAndHandsItTheBlocker(bool skybox, string location)
	{
		DrillScene s = new DrillScene("TireDrillRun", DrillID.TireDrillRun, TireRun);
		GameManager.mLocation = "Beach";
		GameManager.mIsSkybox = skybox;
		EngineHost.RegisterLevel(location, () =>
		{
			LocationConfig.Settings place = new GameObject("PfBeachDrawTotal").AddComponent<LocationConfig>()._Settings._Items[(int)DrillID.TireDrillRun];
			place._ApplyToGameInstance = true;
			place._Position = new Vector3(5f, 0f, 0f);
			place._AmbientLight = Color.red;
		});
		GameObject blocker = null;
		EngineHost.RegisterLevel("BlockerBeach", () => blocker = new GameObject("PfBlockerBeach"));
		s.Load();
		Assert.Equal(new Vector3(5f, 0f, 0f), s.Instance.transform.position);
		Assert.Equal(Color.red, RenderSettings.ambientLight);
		Assert.Same(s.Instance.transform, blocker.transform.parent);
		Assert.Same(blocker.transform, s.Game.mBlocker);
	}

	// a D-pad press on the remote in control hands the menus to the D-pad (pointer clicks do nothing) until the
	// remote points elsewhere
	[Fact]
	public void TheDPadTakesOverFromThePointerUntilItMoves()
	{
		DrillScene s = LungePass();
		s.Load();
		UiControlsSelection ui = GameManager.pInstance.GetComponent<UiControlsSelection>();
		DrillScene.Press(0, WiiButton.TOP);
		DrillScene.Click(ui, "Easy");
		EngineHost.RunFrames(10);
		Assert.Equal(GameManager.GameManagerState.ControlsSelection, State);
		EngineHost.WiiRemotes[0].position = new Vector2(0.5f, 0.5f);
		EngineHost.Step();
		DrillScene.Click(ui, "Easy");
		s.RunUntil(() => State == GameManager.GameManagerState.HelpRunning, "the help");
	}

	// a routine plays its drills in turn, each at its own difficulty and time, adds up the scores they report
	// (without the end bonus), calories and times, saves the totals under the routine's id, shows them and ends in the
	// game menu
	[Fact]
	public void ARoutinePlaysItsDrillsInTurnAndSavesTheTotals()
	{
		DrillScene s = LungePass();
		Routine routine = Passes(s);
		Assert.False(GameManager.pInstance.GetComponent<UiControlsSelection>().FindItem("Easy").IsVisible());
		Assert.Equal(GameManager.Difficulty.EASY, GameManager.mDifficulty);
		s.FromHelp();
		Assert.Equal("20", s.Hud.FindItem("Timer").GetText());
		Pass(s);
		s.RunUntil(() => routine.pCurrentDrillIndex == 1 && State == GameManager.GameManagerState.HelpRunning, "the second drill's help", 60 * 60);
		Assert.Equal(GameManager.Difficulty.MEDIUM, GameManager.mDifficulty);
		s.FromHelp();
		Assert.Equal("10", s.Hud.FindItem("Timer").GetText());
		Pass(s);
		s.RunToResults();
		Assert.Equal(50, s.ResultScore);
		Assert.Equal(60, routine.GetPlayTime("PfGameInstance"));   // the times the drills report
		Assert.Equal(4, s.ResultCalories);
		ScoreListEntry best = ProductData.pInstance.GetHighScores((int)DrillID.Routine1).mEntries[0];
		Assert.Equal((1, 50), (best.mProfileID, best.mScore));
		DrillScene.Press(A);
		s.RunUntil(() => InMenu, "the game menu");
	}

	// a routine's medals come from its own totals, saved under its id: its drills' 60 s earn the routine's
	// bronze (the sum of its drills' goals)
	[Fact]
	public void ARoutinesTotalsEarnItsMedals()
	{
		DrillScene s = LungePass();
		AchievementData medals = GameObject.Find("PfAchievementData").GetComponent<AchievementData>();
		foreach (RoutineDrill drill in RoutineData.pInstance.GetRoutine(DrillID.Routine1)._Drills)
			medals.GetGameInfo(drill._DrillID)._PlayTime._Bronze = 20;
		Routine routine = Passes(s);
		s.FromHelp();
		s.RunUntil(() => routine.pCurrentDrillIndex == 1 && State == GameManager.GameManagerState.HelpRunning, "the second drill's help", 60 * 60);
		s.FromHelp();
		s.RunToResults();
		DrillScene.Press(A);
		Assert.Same(medals._CoinTextures._Bronze, s.Results.FindItem("Coins").FindChildItemAt(2).GetTexture());
	}

	// Retry on the pause menu in a routine starts the routine again from its first drill, its totals cleared
	[Fact]
	public void RetryInARoutineStartsItAgain()
	{
		DrillScene s = LungePass();
		Routine routine = Passes(s);
		s.FromHelp();
		Pass(s);
		s.RunUntil(() => routine.pCurrentDrillIndex == 1 && State == GameManager.GameManagerState.HelpRunning, "the second drill", 60 * 60);
		Assert.Equal(25, routine.GetScore("PfGameInstance"));
		s.FromHelp();
		PauseAndClick("Retry");
		s.RunUntil(() => State == GameManager.GameManagerState.HelpRunning && routine.pCurrentDrillIndex == 0, "the first drill again");
		Assert.Equal(GameManager.Difficulty.EASY, GameManager.mDifficulty);
		Assert.Equal(0, routine.GetScore("PfGameInstance"));
	}

	// two lunge pass drills: 20 s at the routine's difficulty, then 10 s one step harder; the routine started at easy,
	// run to the first drill's help
	static Routine Passes(DrillScene s)
	{
		GameManager.mGamePlayMode = GamePlayMode.ROUTINE;
		Routine routine = new Routine { _Name = "Passes", _Drills = new[]
		{
			new RoutineDrill { _DrillID = DrillID.BBLungPass, _Times = new float[] { 20, 30, 40 } },
			new RoutineDrill { _DrillID = DrillID.BBLungPass, _DifficultyShift = 1, _Times = new float[] { 10, 20, 30 } },
		} };
		routine.pRoutineId = DrillID.Routine1;
		RoutineData.pInstance.StartGame(routine, GameManager.Difficulty.EASY);
		s.RunUntil(() => State == GameManager.GameManagerState.HelpRunning, "the first drill's help");
		return routine;
	}
}
