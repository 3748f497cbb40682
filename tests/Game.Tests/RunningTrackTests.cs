using System.Linq;
using UnityEngine;
using Xunit;

public class RunningTrackTests : GameTest
{
	// the running track scene: the runner (with the camera that follows) on the marker, four straight pieces of track
	// each with its spline, a barrier halfway along the three that loop, a pool of barriers, the dust and speed lines
	internal void Build(GameObject gi)
	{
		RunningTrack game = gi.AddComponent<RunningTrack>();
		gi.AddComponent<RunningTrackCM>();
		RunningTrackScoring scoring = gi.AddComponent<RunningTrackScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 0, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 2, _NegativeMeterValue = 2 };
		scoring._DistanceAction = new GameScoring.ActionEntry { _ScoreValue = 1 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.1f, 4).ToArray());

		SportScene.Racer(gi);
		SportScene.Track(game, gi, new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 10f),
			name => DrillScene.Child(gi, name, typeof(BoxCollider), typeof(RunTrackBarrier)));
		game._DustParticle = EngineHost.Prefab(() => new GameObject("Dust", typeof(ParticleEmitter)));
		game._CameraSpeedLines = DrillScene.Child(gi, "CameraSpeedLines", typeof(ParticleEmitter));
		game._RunningSpeedLines = DrillScene.Child(gi, "RunningSpeedLines", typeof(ParticleEmitter));
		game._Coefficients = new RunningTrack.Coefficients();
		game._TotalGameTime = 30;
	}

	// an arm swung up: the remote (right) or the Nunchuk (left)
	static void Swing(bool right)
	{
		Vector3 up = new Vector3(0f, 2f, 0f);
		SportScene.Move(right ? up : Vector3.zero, right ? Vector3.zero : up);
	}

	DrillScene Start()
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		DrillScene s = new DrillScene("RunningTrack", DrillID.Running, Build);
		s.Start(GameManager.Difficulty.EASY);
		return s;
	}

	// the arms swung in turn, every given number of frames, while until holds; returns the meter shown last
	internal int Run(DrillScene s, int every, System.Func<bool> until)
	{
		int meter = 0;
		for (int i = 0; SportScene.Running && until(); i++)
		{
			Swing(i % 2 == 0);
			if (s.Hud.mTimer > 0f)
				meter = s.Meter;
			EngineHost.RunFrames(every - 2);
		}
		return meter;
	}

	// a good run swings the arms in turn four times a second, a poor one twice: it runs slower, and the distance is
	// the score; both jump the barriers on the way (20 each and two meter points)
	[Theory]
	[InlineData(15, 995, 10, 12)]
	[InlineData(30, 637, 10, 6)]
	public void ArmSwingsInTurnRunAndTheDistanceScores(int every, int score, int meter, int calories)
	{
		DrillScene s = Start();
		int lastMeter = Run(s, every, () => true);
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, lastMeter, s.ResultCalories));
	}

	// three swings of one arm running (after one in turn) lose a meter point
	[Fact]
	public void SwingsOfOneArmDrainTheMeter()
	{
		DrillScene s = Start();
		Run(s, 15, () => s.Meter == 0);
		Assert.Equal(2, s.Meter);   // the first barrier jumped
		Swing(false);
		Swing(true);
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(2, s.Meter);
			Swing(true);
			EngineHost.RunFrames(10);
		}
		Assert.Equal(1, s.Meter);
	}
}
