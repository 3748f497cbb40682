using System.Linq;
using UnityEngine;
using Xunit;

public class BicycleTrackTests : GameTest
{
	BicycleRaceGame mGame;

	// the bicycle track scene: the rider and the bike (its wheels and pedals) on a track that runs along -z (where the
	// drill looks for the hurdles it passed), a hurdle in the middle lane halfway along the looping pieces
	void Build(GameObject gi)
	{
		BicycleRaceGame game = mGame = gi.AddComponent<BicycleRaceGame>();
		gi.AddComponent<BicycleRaceGameCM>();
		BicycleRaceGameScore scoring = gi.AddComponent<BicycleRaceGameScore>();
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 2, _NegativeMeterValue = 2 };
		scoring._DistanceMeterAction = new GameScoring.ActionEntry { _ScoreValue = 1 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.25f, 4).ToArray());

		SportScene.Bone(SportScene.Racer(gi), "Top").AddComponent<Animation>();   // the upper body leans on its own
		SportScene.Track(game, gi, new Vector3(0f, 0f, -40f), new Vector3(0f, 0f, -20f),
			name => DrillScene.Child(gi, "Jump" + name, typeof(BoxCollider), typeof(Obstacle)));
		game._Bike = DrillScene.Child(gi, "Bike", typeof(Animation));
		GameObject frame = DrillScene.Child(DrillScene.Child(game._Bike, "MainRoot"), "Bike_J");
		DrillScene.Child(DrillScene.Child(frame, "Handle_J"), "F_Wheel_J").transform.localPosition = new Vector3(0f, 0.3f, 0.6f);
		DrillScene.Child(frame, "B_Wheel_J").transform.localPosition = new Vector3(0f, 0.3f, -0.6f);
		GameObject pedals = DrillScene.Child(frame, "Pedals_J");
		DrillScene.Child(pedals, "L_Pedal_J");
		DrillScene.Child(pedals, "R_Pedal_J");
		game._BikeParticle = DrillScene.Child(gi, "BikeParticle", typeof(ParticleEmitter));
		game._SpeedTrailParticle = DrillScene.Child(gi, "SpeedTrail", typeof(ParticleEmitter));
		game._CameraSpeedLines = DrillScene.Child(gi, "CameraSpeedLines", typeof(ParticleEmitter));
		BicycleRaceGame.DifficultyOptions options = new BicycleRaceGame.DifficultyOptions { _Drag = 2f };
		game._DifficultyConfig = new BicycleRaceGame.DifficultyConfig { _Easy = options, _Medium = options, _Hard = options };
		game._EnduranceInfo = new BicycleRaceGame.EnduranceStats();
		game._GameSounds = new BicycleRaceGame.GameSounds();
		game._SpeedPerfectIncrement = 2f;
		game._MinDistanceForScore = 10;
		game._TotalGameTime = 30;
	}

	DrillScene Scene()
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		DrillScene s = new DrillScene("BicycleTrack", DrillID.BicycleTrack, Build);
		// a ray down from a wheel over a hurdle meets it
		EngineHost.Raycast = (ray, length) => mGame._Obstacles.Where(o => o.activeSelf && ray.direction.y < -0.9f
			&& new Vector3(o.transform.position.x - ray.origin.x, 0f, o.transform.position.z - ray.origin.z).magnitude < 0.5f).Select(o => o.collider).FirstOrDefault();
		return s;
	}

	// the rider at work until the timer ends: a pedal stroke (pedal(i)) every given number of frames, and with steer a
	// push of the stick into the next lane when a hurdle is ahead in this one; returns the meter shown last
	int Ride(DrillScene s, int every, bool steer, System.Action<int> pedal)
	{
		int meter = 0;
		for (int i = 0; SportScene.Running; i++)
		{
			Vector3 at = mGame.GetPlayer().transform.position;
			if (steer && mGame._Obstacles.Any(o => o.activeSelf && Mathf.Abs(o.transform.position.x - at.x) < 1f && at.z - o.transform.position.z is > 0f and < 15f))
			{
				EngineHost.WiiRemotes[0].nunchuk.stick = new Vector2(1f, 0f);
				EngineHost.Step();
				EngineHost.WiiRemotes[0].nunchuk.stick = Vector2.zero;
			}
			pedal(i);
			EngineHost.RunFrames(every - 4);
			if (s.Hud.mTimer > 0f)
				meter = s.Meter;
		}
		return meter;
	}

	// a good run pedals (the remote and the Nunchuk swung in turn) six times a second and steers past the hurdles; a
	// poor one rides into them (a stop and a stumble); a poorer one pedals twice a second
	[Theory]
	[InlineData(10, true, 326, 10, 45)]   // 20 a hurdle passed, 1 each 10 m, 0.25 a pedal stroke or a steer
	[InlineData(10, false, 17, 0, 21)]
	[InlineData(30, true, 279, 10, 15)]
	public void PedalsRideOnAndASteerPastTheHurdleClearsIt(int every, bool steer, int score, int meter, int calories)
	{
		DrillScene s = Scene();
		s.Start(GameManager.Difficulty.EASY);
		int lastMeter = Ride(s, every, steer, i => SportScene.Swing(i % 2 == 1, Vector3.up));
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, lastMeter, s.ResultCalories));
	}

	// on the board a pedal stroke is a rock onto the back, then onto the front, of the board
	[Fact]
	public void OnTheBoardRockingPedals()
	{
		DrillScene s = Scene();
		SportScene.StartOnBoard(s, InputStyle.NUNCHUK_WITH_BALANCE_BOARD);
		Ride(s, 10, true, i =>
		{
			// onto the heels (or the toes), and the weight going off them again
			foreach (double heavy in new[] { 16.0, 15.0 })
			{
				double light = 20 - heavy;
				if (i % 2 == 0)
					EngineHost.SetBoard(light, heavy, light, heavy);
				else
					EngineHost.SetBoard(heavy, light, heavy, light);
				EngineHost.Step();
			}
			EngineHost.SetBoard(10, 10, 10, 10);
			EngineHost.Step();
			EngineHost.Step();
		});
		s.RunToResults();
		Assert.Equal(346, s.ResultScore);   // the good run, pedalled on the board
	}
}
