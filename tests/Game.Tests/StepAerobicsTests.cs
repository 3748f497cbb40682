using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Step = Aerobics.StepAction;

public class StepAerobicsTests : GameTest
{
	Aerobics mGame;

	// the step aerobics scene: the instructor (the first avatar of the instance), the camera, the steps (left foot up
	// first, or right foot first) with an icon for each move, the routines on "PfDataInfo" (the drill takes one at random)
	void Build(GameObject gi)
	{
		Aerobics game = mGame = gi.AddComponent<Aerobics>();
		gi.AddComponent<AerobicsCM>();
		AerobicsScoring scoring = gi.AddComponent<AerobicsScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 30, _MeterValue = 2, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 1 };
		scoring._TertiaryAction = new GameScoring.ActionEntry { _ScoreValue = 10 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.25f, 6).ToArray());

		DrillScene.Child(gi, "PfBravilixBurke", typeof(AvAvatar), typeof(Animation));
		Texture2D icon = new Texture2D(40, 40);
		Aerobics.Action[] Moves(params Step[] moves) => moves.Select(m => new Aerobics.Action { _StepAction = m, _Image = icon }).ToArray();
		game._Steps = new[]
		{
			new Aerobics.Step { _Step = Aerobics.StepAnimations.STEP_LEFT, _Animation = "StepLeft",
				_StepActions = Moves(Step.LBOARD_RGROUND, Step.LBOARD_RBOARD, Step.LGROUND_RBOARD, Step.LGROUND_RGROUND) },
			new Aerobics.Step { _Step = Aerobics.StepAnimations.STEP_RIGHT, _Animation = "StepRight",
				_StepActions = Moves(Step.LGROUND_RBOARD, Step.LBOARD_RBOARD, Step.LBOARD_RGROUND, Step.LGROUND_RGROUND) },
		};
		Aerobics.StepRoutine routine = new Aerobics.StepRoutine { _Actions = new[] {
			new Aerobics.StepRoutineElement { _Step = Aerobics.StepAnimations.STEP_LEFT, _TimeLength = 2 },
			new Aerobics.StepRoutineElement { _Step = Aerobics.StepAnimations.STEP_RIGHT, _TimeLength = 2 } } };
		new GameObject("PfDataInfo").AddComponent<UtDataInfo>()._RoutineList = new[] { routine, routine };
		game._Cameras = new[] { DrillScene.Child(gi, "StepCamera", typeof(Camera)) };
		game._Spot = game._IdleTexture = icon;
		game._BottomDisplacement = 40;
		Aerobics.Difficulty easy = new Aerobics.Difficulty { _ScrollTime = 0.01f, _TimeOnSpot = 0.6f };
		game._Difficulties = new Aerobics.Difficulties { _Easy = easy, _Medium = easy, _Hard = easy };
		game._GameSounds = new Aerobics.GameSounds();
		game._WordTextures = new Aerobics.WordTextures();
		game._GameTime = 30;
	}

	// the weights on the board for each move (40 kg): off, one foot on, both on, standing on one foot
	static void Stand(Step move)
	{
		double[] w = new[] { new[] { 0, 0, 0, 0 }, new[] { 0, 0, 10, 10 }, new[] { 10, 10, 0, 0 }, new[] { 10, 10, 10, 10 },
			new[] { 2, 2, 18, 18 }, new[] { 18, 18, 2, 2 } }[(int)move].Select(x => (double)x).ToArray();
		EngineHost.SetBoard(w[0], w[1], w[2], w[3]);
	}

	// the move the icon on the spot shows, while one is there (read from the drill: the stand-in draws nothing)
	Step? OnSpot()
	{
		object focus = typeof(Aerobics).GetField("mStepFocus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mGame);
		if (focus == null)
			return null;
		return ((Aerobics.Action)focus.GetType().GetField("mStepAction").GetValue(focus))._StepAction;
	}

	// on the board (40 kg): a good run makes each move as its icon stops on the spot (perfect); a poor one makes it
	// late (the last third of the time on the spot); a poorer one makes another move (the next one in the list)
	[Theory]
	[InlineData(0, false, 790, 10, 6)]   // 26 perfect moves of 30, the full meter, 0.25 a move
	[InlineData(35, false, 260, 0, 6)]   // 26 late moves of 10
	[InlineData(0, true, 0, 0, 0)]
	public void MovesOnTheBeatScore(int late, bool wrong, int score, int meter, int calories)
	{
		DrillScene s = new DrillScene("StepAerobics", DrillID.StepAerobics, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);
		int lastMeter = 0;
		while (SportScene.Running)
		{
			Step? move = OnSpot();
			if (move != null)
			{
				EngineHost.RunFrames(late);
				Stand(wrong ? (Step)(((int)move.Value + 1) % 6) : move.Value);
			}
			EngineHost.Step();
			if (s.Hud.mTimer > 0f)
				lastMeter = s.Meter;
		}
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, lastMeter, s.ResultCalories));
	}

	// on the board with a bare remote, the controls the drill offers, it plays on: no message asks for a Nunchuk
	[Fact]
	public void OnTheBoardWithABareRemoteTheDrillPlaysWithoutAMessage()
	{
		DrillScene s = new DrillScene("StepAerobics", DrillID.StepAerobics, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);
		EngineHost.RunFrames(60);
		Assert.Equal(WiiMessageType.None, WiiManager.pWiiMessage);
		Assert.False(WiiManager.pIsGamePaused);
	}

	// the drill runs at its own slower pace, which a pause (Home) and the resume (Home again) keep
	[Fact]
	public void APauseKeepsTheDrillsPace()
	{
		DrillScene s = new DrillScene("StepAerobics", DrillID.StepAerobics, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);
		Assert.Equal(0.8f, Time.timeScale);
		DrillScene.Press(0, WiiButton.HOME);
		Assert.True(WiiManager.pIsGamePaused);
		EngineHost.RunFrames(60);
		DrillScene.Press(0, WiiButton.HOME);
		Assert.False(WiiManager.pIsGamePaused);
		Assert.Equal(0.8f, Time.timeScale);
	}
}
