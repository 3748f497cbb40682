using System.Linq;
using UnityEngine;
using Xunit;

public class IceSkatingTests : GameTest
{
	IceSkatingGame mGame;

	// the skating scene: the skater on the rink's track, a bar to duck under halfway along the looping pieces, the
	// music channel, the trails and speed lines; the HUD's slider with its pointer and the two controller icons
	void Build(GameObject gi)
	{
		IceSkatingGame game = mGame = gi.AddComponent<IceSkatingGame>();
		gi.AddComponent<IceSkatingGameCM>();
		IceSkatingGameScore scoring = gi.AddComponent<IceSkatingGameScore>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 5, _MeterValue = 1, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 1 };
		scoring._TertiaryAction = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 2, _NegativeMeterValue = 2 };
		scoring._DistanceMeterAction = new GameScoring.ActionEntry { _ScoreValue = 1 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.5f, 7).ToArray());

		SportScene.Racer(gi);
		SportScene.Track(game, gi, new Vector3(0f, 0f, 30f), new Vector3(0f, 1.5f, 15f),
			name => DrillScene.Child(gi, name, typeof(BoxCollider), typeof(Obstacle)));
		DrillScene.Child(new GameObject("PfSoundChannels"), "MusicChannel");
		foreach (string name in new[] { "_SpeedTrailParticleLeft", "_SpeedTrailParticleRight", "_ParticleGlideLeft", "_ParticleGlideRight",
			"_ImpactParticle", "_CameraSpeedLines", "_RunningSpeedLines" })
			typeof(IceSkatingGame).GetField(name).SetValue(game, DrillScene.Child(gi, name, typeof(ParticleEmitter)));
		game._GameSounds = new IceSkatingGame.GameSounds { _SndSkatePush = new AudioClip[0] };
		game._DifficultyOptions = new[] { new IceSkatingGame.DifficultyOptions { _OptimalZone = 0.2f, _SliderSpeed = 100f } };
		game._MinDistanceForScore = 10;
		game._TotalGameTime = 30;
	}

	UiItemInfo[] Slider(DrillScene s)
	{
		UiAnimInfo[] anim = { new UiAnimInfo { _Name = "Pulse", _Bitmaps = new Texture[] { new Texture2D(8, 8) }, _Length = 0.5f } };
		UiItemInfo slider = s.Item("SkateSliderBkg", UiItemType.BITMAP);
		slider._ChildItems = new[] { new UiItemInfoC { _Name = "SkatePointer", _Type = UiItemType.ANIM2D, _AnimInfo = anim } };
		UiItemInfo nunchuk = s.Item("SkateSliderNunchuk", UiItemType.BITMAP), remote = s.Item("SkateSliderWiimote", UiItemType.BITMAP);
		nunchuk._Type = remote._Type = UiItemType.ANIM2D;
		nunchuk._AnimInfo = remote._AnimInfo = anim;
		return new[] { slider, nunchuk, remote };
	}

	// the bar the skater is coming up to, within reach
	GameObject BarAhead(float reach)
	{
		float z = mGame.GetPlayer().transform.position.z;
		return mGame._Obstacles.FirstOrDefault(o => o.activeSelf && o.transform.position.z > z && o.transform.position.z - z < reach);
	}

	DrillScene Scene()
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		DrillScene s = new DrillScene("IceSkating", DrillID.IceSkating, Build);
		s.HudItems = () => Slider(s);
		// a ray straight up from under a bar meets it
		EngineHost.Raycast = (ray, length) => mGame._Obstacles.Where(o => o.activeSelf && ray.direction.y > 0.9f
			&& Mathf.Abs(o.transform.position.z - ray.origin.z) < 0.5f && o.transform.position.y > ray.origin.y).Select(o => o.collider).FirstOrDefault();
		return s;
	}

	// the skater at work while until holds: a push of each foot (stroke(left)) as the pointer reaches its end (left at
	// the top, right at the bottom), unless oneFoot (the right only), and a duck under each bar (or a skate into it);
	// returns the meter shown last
	int Skate(DrillScene s, bool oneFoot, bool duck, System.Action<bool> stroke, System.Action ducking, System.Func<bool> until)
	{
		int meter = 0;
		bool leftNext = true;
		GameObject passed = null;
		while (SportScene.Running && until())
		{
			float angle = s.Hud.FindItem("SkateSliderBkg").FindChildItem("SkatePointer").mItemInfo._RotateAngle;
			GameObject bar = BarAhead(duck ? 3f : 0.3f);
			if (bar != null && bar != passed)
			{
				passed = bar;
				if (duck)
					ducking();
				else
					DrillScene.Enter(bar, mGame.GetPlayer());
			}
			else if (leftNext && angle >= 22f)
			{
				if (!oneFoot)
					stroke(true);
				leftNext = false;
			}
			else if (!leftNext && angle <= -102f)
			{
				stroke(false);
				leftNext = true;
			}
			else
				EngineHost.Step();
			if (s.Hud.mTimer > 0f)
				meter = s.Meter;
		}
		return meter;
	}

	// a good run pushes with the Nunchuk (left) and the remote (right) and ducks (both up) under each bar; a poorer
	// one skates into the bars; a poor one pushes one foot only
	[Theory]
	[InlineData(false, true, 1353, 10, 40)]   // 15 a perfect stroke, 20 a bar ducked, 1 each 10 m, the full meter
	[InlineData(false, false, 290, 10, 9)]   // a bar hit slows and stops the skater
	[InlineData(true, true, 179, 10, 6)]     // each stroke missed slows: the bars are never reached
	public void StrokesInTimeWithThePointerSkateFaster(bool oneFoot, bool duck, int score, int meter, int calories)
	{
		DrillScene s = Scene();
		s.Start(GameManager.Difficulty.EASY);
		Vector3 push = new Vector3(0f, 0f, 2f), up = new Vector3(0f, 2f, 0f);
		int lastMeter = Skate(s, oneFoot, duck, left => SportScene.Move(left ? Vector3.zero : push, left ? push : Vector3.zero),
			() => SportScene.Move(up, up), () => true);
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, lastMeter, s.ResultCalories));
	}

	// on the board a stroke is a lean onto that foot, a duck a dip that loads both
	[Fact]
	public void OnTheBoardLeansSkateAndADipDucks()
	{
		DrillScene s = Scene();
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);
		System.Action<double, double, double, double> weigh = (tr, br, tl, bl) =>
		{
			EngineHost.SetBoard(tr, br, tl, bl);
			EngineHost.Step();
			EngineHost.SetBoard(10, 10, 10, 10);
			EngineHost.Step();
		};
		Skate(s, false, true, left => weigh(left ? 5 : 15, left ? 5 : 15, left ? 15 : 5, left ? 15 : 5), () => weigh(12, 12, 12, 12),
			() => true);
		s.RunToResults();
		Assert.Equal(1353, s.ResultScore);   // as the good run with the controllers
	}
}
