using System;
using System.Linq;
using UnityEngine;
using Xunit;

// DrillScene: what every drill level holds as GameManager expects it, and the player's way through a session.
//   var s = new DrillScene("BballLungePass", DrillID.BBLungPass, gi => { gi.AddComponent<MyGame>(); ... });
//     starts the first scene as the program does (SystemScene.Start), profile 1 "Ann" as player 1, and registers the
//     level; the hook adds the drill's GameInstance, controller manager, scoring, calories and scene children to
//     "PfGameInstance".
//   s.Start(GameManager.Difficulty.EASY) = Load() (quick play: RsResourceManager.LoadLevel, as UiLocationMenu does),
//     ChooseDifficulty() (a click on UiControlsSelection), FromHelp() = SkipHelp() (A), PressA() (remote A),
//     RunCountdown().
//   The test then drives the drill (EngineHost.SetRemote/SetBoard, Hit(...) for physics messages), reads Score/Meter
//   from the HUD, and RunToResults() runs until the timer ended and the results screen shows Score/Calories.
// Controls: set Player.pInputStyle (the profile's preferred controls) before Load; with a board style, Start(difficulty,
//   kg) adds Calibrate(kg) after ChooseDifficulty().
// Two players: AddSecondPlayer() before Load ("Bob", profile 2, on remote 1); PressA() then presses A on both remotes.
// Press(chan, button) / Press(name): a remote's button or a mapped button pressed for a frame.
public class DrillScene
{
	public readonly string Level;
	public PlayerData Player { get { return PlayerManager.pInstance.pPlayers[0]; } }
	public GameObject Instance { get { return GameObject.Find("PfGameInstance"); } }
	public GameInstance Game { get { return GameManager.pInstance.pGameInstances[0]; } }
	public UiGameInstance Hud { get { return Game.mUi; } }
	public UiDrillHighScore Results { get { return UiDrillHighScore.pInstance; } }

	// the items a drill adds to its HUD layouts (made afresh for each layout)
	public Func<UiItemInfo[]> HudItems = () => new UiItemInfo[0];

	readonly Texture2D Blank = new Texture2D(40, 40);
	readonly GUISkin Skin = new GUISkin();
	int mSlot;

	public DrillScene(string level, DrillID drill, Action<GameObject> buildInstance)
	{
		Level = level;
		GameManager.mDrillId = drill;
		GameManager.mGamePlayMode = GamePlayMode.QUICK_PLAY;
		EngineHost.RegisterLevel(level, () => BuildLevel(buildInstance));
		SystemScene.Start();
		ProfileDisplayData.pInstance.pDisplayNames[0] = "Ann";
		ProfileDisplayData.pInstance.pHeadDataAt[0] = AvatarData.CreateDefault();
		Player.mProfileID = 1;
	}

	//------------------------------------------------------------------ the session, as the player goes through it
	// (a board drill: with the board check, the player weighing kg)
	public void Start(GameManager.Difficulty difficulty, double kg = 0)
	{
		Load();
		ChooseDifficulty(difficulty);
		if (kg > 0)
			Calibrate(kg);
		FromHelp();
	}

	// from the help on: the help skipped, A, the countdown
	public void FromHelp()
	{
		SkipHelp();
		PressA();
		RunCountdown();
	}

	public void Load()
	{
		RsResourceManager.LoadLevel(Level);
		RunUntil(() => GameManager.mGameManagerState == GameManager.GameManagerState.ControlsSelection, "controls selection");
	}

	public void ChooseDifficulty(GameManager.Difficulty difficulty)
	{
		Click(GameManager.pInstance.GetComponent<UiControlsSelection>(), new[] { "Easy", "Medium", "Hard" }[(int)difficulty]);
		RunUntil(() => GameManager.mGameManagerState == GameManager.GameManagerState.HelpRunning
			|| GameManager.mGameManagerState == GameManager.GameManagerState.BalanceBoardSetup, "help or board setup");
	}

	// the board check before a board drill: off the board, A, on it with kg spread evenly, A when it reports fine
	public void Calibrate(double kg)
	{
		UiBalanceBoardCalibration ui = GameManager.pInstance.GetComponent<UiBalanceBoardCalibration>();
		Func<string, bool> shows = text => ui.FindItem("TextDisplay").GetText().StartsWith(text);
		EngineHost.SetBoard(0, 0, 0, 0);
		RunUntil(() => shows("Please step off"), "board: step off");
		Press(0, WiiButton.A);
		RunUntil(() => shows("Please step on"), "board: step on");
		EngineHost.SetBoard(kg / 4, kg / 4, kg / 4, kg / 4);
		RunUntil(() => shows("The Wii Balance Board is operating correctly") && ui.FindItem("AButton").IsVisible(), "board: weighed");
		Press(0, WiiButton.A);
		RunUntil(() => GameManager.mGameManagerState == GameManager.GameManagerState.HelpRunning, "help");
	}

	public void SkipHelp()
	{
		SystemScene.Press("WiiMappedA_TestOnly", 0);
		RunUntil(() => GameManager.mGameManagerState == GameManager.GameManagerState.PressA, "press A");
	}

	public void PressA()
	{
		int players = GameManager.pIsSinglePlayer ? 1 : 2;   // each player presses A on his remote
		for (int i = 0; i < players; i++)
			EngineHost.PressWii(i, WiiButton.A);
		EngineHost.Step();
		for (int i = 0; i < players; i++)
			EngineHost.ReleaseWii(i, WiiButton.A);
		EngineHost.Step();
		RunUntil(() => GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceInitsCalled, "countdown");
	}

	public void RunCountdown()
	{
		RunUntil(() => GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceRunning, "drill timer");
	}

	// runs until the timer ends and the results screen shows its first page
	public void RunToResults()
	{
		RunUntil(() => Results.enabled && Results.FindItem("TxtScoreTop").IsVisible(), "results", 60 * 600);
	}

	// a second player, "Bob" (profile 2) on remote 1: a session for two players (before Load)
	public void AddSecondPlayer()
	{
		PlayerManager.pInstance.pIsSinglePlayer = false;
		WiiInputControl.pNbControllers = 2;
		EngineHost.ConnectRemote(1, WiiDevType.CORE);
		ProfileDisplayData.pInstance.pDisplayNames[1] = "Bob";
		ProfileDisplayData.pInstance.pHeadDataAt[1] = AvatarData.CreateDefault();
		PlayerManager.pInstance.pPlayers[1].mProfileID = 2;
	}

	// a button of remote chan pressed for a frame, then released
	public static void Press(int chan, WiiButton button) { SystemScene.PressWii(chan, button, 1); }

	// a mapped button ("WiiMappedA_TestOnly"...) pressed for a frame, then released
	public static void Press(string button) { SystemScene.Press(button, 1); }

	public void RunUntil(Func<bool> done, string what, int maxFrames = 60 * 60)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
			EngineHost.Step();
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
		Assert.True(done(), "never reached: " + what + " (GameManager state " + GameManager.mGameManagerState + ")");
	}

	// a pointer click on a UiInterface's item (the pointer over its rect, the button down then up)
	public static void Click(UiInterface ui, string item) { FrameworkScene.Click(ui.FindItem(item)); }

	// what the physics engine sends when body touches other (OnCollisionEnter), or enters other's trigger
	public static void Hit(GameObject body, GameObject other)
	{
		body.SendMessage("OnCollisionEnter", EngineHost.NewCollision(other), SendMessageOptions.DontRequireReceiver);
	}

	public static void Enter(GameObject body, GameObject trigger)
	{
		body.SendMessage("OnTriggerEnter", trigger.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
	}

	//------------------------------------------------------------------ what the HUD and the results show
	public int Score { get { return int.Parse(Hud.FindItem("Score").GetText()); } }
	// the meter pointer rises 108 pixels from 128 when full (UiGameInstance.SetMeter)
	public int Meter
	{
		get
		{
			GameScoring scoring = Instance.GetComponent<GameScoring>();
			return Mathf.RoundToInt((128f - Hud.FindItem("MeterPointer").GetPosition().y) * scoring._MaxMeter / 108f);
		}
	}
	public int ResultScore { get { return int.Parse(Results.FindItem("TxtScoreTop").FindChildItemAt(0).GetText()); } }
	// the second results page (one A press on)
	public int ResultCalories
	{
		get
		{
			Press("WiiMappedA_TestOnly");
			return int.Parse(Results.FindItem("TxtAchievementTop").FindChildItemAt(2).GetText());
		}
	}

	//------------------------------------------------------------------ scene building
	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// the drill's calories: what each of its events burns
	public static void Calories(GameObject gi, params float[] events)
	{
		gi.AddComponent<GameCalorie>()._EventCalories = events.Select(c => new GameCalorie.EventCalories { _Calories = c }).ToArray();
	}

	// a drill avatar: AvAvatar, "Legs" with its Animation and AvAvatarAnim, the bones the drills look up, the head's renderer
	public static GameObject Avatar(GameObject parent, string name)
	{
		GameObject avatar = Child(parent, name, typeof(AvAvatar));
		GameObject legs = Child(avatar, "Legs", typeof(Animation));
		legs.AddComponent<AvAvatarAnim>()._Events = new AvAvatarAnimEvent[0];
		GameObject spine = Chain(legs, "Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J");
		Chain(spine, "L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J");
		Chain(spine, "R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J");
		Chain(spine, "Neck_J/Head_Con/Head").AddComponent<SkinnedMeshRenderer>();
		GameObject hip = Chain(legs.transform.Find("Root_J").gameObject, "Hip_J");
		Chain(hip, "L_Thigh_J/L_Knee_J/L_Ank_Con");
		Chain(hip, "R_Thigh_J/R_Knee_J/R_Ank_Con");
		return avatar;
	}

	static GameObject Chain(GameObject parent, string path)
	{
		foreach (string name in path.Split('/'))
			parent = Child(parent, name);
		return parent;
	}

	// an item of a UiInterface layout; buttons get a place of their own on the screen so that a click finds them
	public UiItemInfo Item(string name, UiItemType type = UiItemType.BUTTON, int children = 0)
	{
		UiItemInfo info = new UiItemInfo { _Name = name, _Type = type, _Bitmap = Blank, _Skin = type == UiItemType.TEXT ? Skin : null, _TextRect = new Rect(0f, 0f, 40f, 40f), _Pos = new Vector3(-1000f, -1000f, 0f) };
		if (type == UiItemType.BUTTON || type == UiItemType.TOGGLE)
		{
			info._Pos = new Vector3(50 * (mSlot % 12), 50 * (mSlot / 12 % 9), 0f);
			mSlot++;
		}
		info._ChildItems = Enumerable.Range(0, children)
			.Select(i => new UiItemInfoC { _Name = name + "Child" + i, _Type = UiItemType.TEXT, _Bitmap = Blank, _Skin = Skin }).ToArray();
		return info;
	}

	// the HUD's own countdown (used when the level has no 3D countdown): a three-second animation
	UiItemInfo Countdown()
	{
		UiItemInfo info = Hidden(Item("Countdown", UiItemType.ANIM2D));
		info._AnimInfo = new[] { new UiAnimInfo { _Name = "Countdown", _Bitmaps = new Texture[] { Blank }, _Length = 3f } };
		return info;
	}

	static UiItemInfo Hidden(UiItemInfo info)
	{
		info._Invisible = true;
		return info;
	}

	UiItemInfo[] Texts(params string[] names) { return names.Select(n => Item(n, UiItemType.TEXT)).ToArray(); }

	void BuildLevel(Action<GameObject> buildInstance)
	{
		mSlot = 0;
		new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)).tag = "MainCamera";

		GameObject gm = new GameObject("PfGameManager");
		GameManager manager = gm.AddComponent<GameManager>();
		gm.AddComponent<UiClickTime>();   // the click delay runs while some scene holds one
		manager._CountdownPrefab = EngineHost.Prefab(() =>
		{
			GameObject cd = new GameObject("PfCountdown3D", typeof(Camera));
			Countdown countdown = cd.AddComponent<Countdown>();
			countdown._CountdownAnim = new Countdown.Animation { _AnimTimePerElement = 0.5f, _IdleTimePerElement = 0.5f,
				_Elements = new[] { "3", "2", "1" }.Select(n => new GameObject(n)).ToArray() };
			countdown._TimesUpAnim = new Countdown.Animation { _AnimTimePerElement = 0.5f, _IdleTimePerElement = 0.5f,
				_Elements = new[] { new GameObject("TimesUp") } };
			return cd;
		});
		manager._ControlBackground3dPrefab = EngineHost.Prefab(() => new GameObject("PfBackground3D"));
		UiControlsSelection controls = FrameworkScene.Ui<UiControlsSelection>(gm, Item("ErrorDlg", UiItemType.BITMAP, 1),
			Item("GameDescription", UiItemType.TEXT), Item("MessageBox", UiItemType.BITMAP, 1), Item("DiffLabel", UiItemType.TEXT),
			Item("BtnStart"), Item("Easy"), Item("Medium"), Item("Hard"), Item("Controls1", UiItemType.TOGGLE),
			Item("Controls2", UiItemType.TOGGLE), Item("Back"), Item("LScroll"), Item("RScroll"));
		controls._DifficultyTexts = new[] { "Easy", "Medium", "Hard" };
		gm.AddComponent<WiiBalanceBoardManager>();
		FrameworkScene.Ui<UiBalanceBoardCalibration>(gm, Item("TextDisplay", UiItemType.TEXT), Item("AButton", UiItemType.BITMAP),
			Item("BButton", UiItemType.BITMAP)).enabled = false;
		WiiCursorManager cursors = gm.AddComponent<WiiCursorManager>();
		cursors._MultiplayerCursorTextures = cursors._MultiplayerCursorDisabledTextures = new Texture[] { Blank, Blank };
		FrameworkScene.Ui<UiHelp>(gm, Item("HelpText", UiItemType.TEXT));

		GameObject instance = new GameObject("PfGameInstance");
		Child(instance, "Camera", typeof(Camera), typeof(AudioListener));
		new GameObject("PfGameInstanceShared");
		buildInstance(instance);

		GameObject hud = new GameObject("PfUiGameInstance");
		FrameworkScene.Ui<FeedbackText>(hud);
		foreach (string name in new[] { "PfUiSinglePlayer", "PfUiMultiplayer", "PfUiMultiSplit1", "PfUiMultiSplit2", "PfUiMultiVSplit1", "PfUiMultiVSplit2" })
		{
			UiItemInfo[] items = Texts("Score", "Timer", "PlayerName", "Meter", "Multiplier")
				.Concat(new[] { Hidden(Item("Results", UiItemType.BITMAP)), Item("MeterPointer", UiItemType.BITMAP), Item("ScoreBoard", UiItemType.BITMAP, 3),
					Item("PressAPlayer1", UiItemType.BITMAP), Item("PressAPlayer2", UiItemType.BITMAP),
					Hidden(Item("YouWinPlayer1", UiItemType.BITMAP)), Hidden(Item("YouWinPlayer2", UiItemType.BITMAP)), Countdown() }).Concat(HudItems()).ToArray();
			FrameworkScene.Ui<UiGameInstance>(Child(hud, name), items).enabled = false;
		}

		GameObject results = new GameObject("PfUiDrillHighScore");
		FrameworkScene.Ui<UiDrillHighScore>(results, Item("DrillHighScores", UiItemType.BITMAP), Item("TxtScoreTop", UiItemType.BITMAP, 3),
			Item("TxtScore1", UiItemType.BITMAP, 4), Item("TxtScore2", UiItemType.BITMAP, 4), Item("TxtScore3", UiItemType.BITMAP, 4),
			Item("TxtScoreBottom", UiItemType.BITMAP, 3), Item("DrillAchievements", UiItemType.BITMAP),
			Item("TxtAchievementTop", UiItemType.BITMAP, 3), Item("Coins", UiItemType.BITMAP, 3), Item("FinalScreen", UiItemType.BITMAP),
			Item("AButton", UiItemType.BITMAP), Item("Retry"), Item("Quit"));
		UiFitnessTip tip = FrameworkScene.Ui<UiFitnessTip>(results, Item("Background", UiItemType.BITMAP), Item("FitnessText", UiItemType.TEXT));
		tip._BackgroundTextures = new[] { Blank };
		tip._FitnessTips = new[] { "Drink water." };
		tip.enabled = false;
	}
}
