using UnityEngine;

// What the drill-session tests share: the lunge pass drill, whose scene BballLungePassTests builds, and a
// good pass in it; the tire run drill built as far as its controls (a Nunchuk drill that takes the location's blocker);
// the pause menu; whether the game menu level is loaded (it has no content here).
public abstract class SessionScene : GameTest
{
	// the lunge pass scene's builder (made before this test's own engine reset, which follows it)
	protected readonly BballLungePassTests Lunge = new BballLungePassTests();

	protected DrillScene LungePass() { return new DrillScene("BballLungePass", DrillID.BBLungPass, Lunge.Build); }

	protected static GameManager.GameManagerState State { get { return GameManager.mGameManagerState; } }
	protected static bool InMenu { get { return Application.loadedLevelName == "GameMenu"; } }
	protected static UiPauseMenu Pause { get { return GameObject.Find("PfUiPauseMenu").GetComponent<UiPauseMenu>(); } }

	// a good pass: the mate who asks for the ball gets it (25 points, the meter up 5)
	protected void Pass(DrillScene s)
	{
		s.RunUntil(() => Lunge.Asking() != null, "a mate asking");
		var ask = Lunge.Asking().Value;
		Lunge.Lunge(s, ask.right, ask.high);
		Lunge.Reach(s, Lunge.mTrigger, 0.3f);
		DrillScene.Enter(Lunge.Ball, Lunge.mTrigger);
	}

	// Home, then a click on the pause menu's item
	protected static void PauseAndClick(string item)
	{
		DrillScene.Press(0, WiiButton.HOME);
		DrillScene.Click(Pause, item);
	}

	protected static void TireRun(GameObject gi)
	{
		TireRunGame game = gi.AddComponent<TireRunGame>();
		gi.AddComponent<TireRunScoring>();
		gi.AddComponent<GameCalorie>();
		DrillScene.Avatar(gi, "PfAvatarTire");
		game._Obstacle = DrillScene.Child(gi, "Obstacle", typeof(Obstacle));
		game._Tires = new[] { DrillScene.Child(gi, "Tire") };
		game._TotalObstacle = 2;
		game._IdleAnim = "Idle";
	}
}
