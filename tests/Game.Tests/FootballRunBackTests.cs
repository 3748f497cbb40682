using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FootballRunBackTests : GameTest
{
	GameObject mInstance, mAvatar;
	float mAiDelay = 5f, mBlockerDelay = 0.2f;   // when the attackers and the blockers start to come

	// the run back field (placed at x 100, positions below are the field's own): the runner at its start facing +x up
	// the middle lane (the lanes are 8 apart: his left is +z), a yard line every 5 to the end zone at 50, the blockers
	// and the attackers who come down the field (-x) from the spawn markers at 40
	void Build(GameObject gi)
	{
		mInstance = gi;
		gi.transform.position = new Vector3(100f, 0f, 0f);
		FootballRunBackGame game = gi.AddComponent<FootballRunBackGame>();
		gi.AddComponent<FootballRunBackGameCM>();
		FootballRunBackScoring scoring = gi.AddComponent<FootballRunBackScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 2 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _NegativeMeterValue = 3 };
		scoring._PrimaryMeterUpdate = new GameScoring.ActionEntry { _MeterValue = 0 };
		DrillScene.Calories(gi, 1f, 1f);
		game._GameTime = 30;
		game._LaneShiftTime = game._HitBackTime = 10f;
		game._AiSpawnDelay = mAiDelay;
		game._BlockerSpawnDelay = mBlockerDelay;
		game._Camera = DrillScene.Child(gi, "RunCamera", typeof(Camera));
		game._ParticleTouchdown = DrillScene.Child(gi, "Touchdown", typeof(ParticleEmitter));

		mAvatar = DrillScene.Avatar(gi, "PfAvatarRunBack");
		mAvatar.AddComponent<BoxCollider>();
		mAvatar.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		mAvatar.transform.localPosition = Vector3.zero;
		GameObject attacker = DrillScene.Avatar(gi, "PfAttacker0");
		attacker.AddComponent<DefensiveController>();
		Away(attacker);
		GameObject blocker = DrillScene.Child(gi, "PfBlocker0", typeof(Obstacle), typeof(BoxCollider));
		TargetController target = blocker.AddComponent<TargetController>();
		target._LoopMovement = false;
		target._StartMove = TargetController.MovementDir.NONE;
		target._LeftEnd = target._RightEnd = blocker;
		Away(blocker);
		foreach (var lane in new[] { ("L", 8f), ("M", 0f), ("R", -8f) })
			Away(DrillScene.Child(gi, "SpawnMarker_" + lane.Item1)).transform.localPosition = new Vector3(40f, 0f, lane.Item2);
		for (int yard = 5; yard < 50; yard += 5)
			DrillScene.Child(gi, "Yard" + yard, typeof(Obstacle), typeof(BoxCollider)).transform.localPosition = new Vector3(yard, 0f, 0f);
		DrillScene.Child(gi, "PfTouchdownBack", typeof(Obstacle), typeof(BoxCollider)).transform.localPosition = new Vector3(50f, 0f, 0f);
	}

	// down the field (-x), out of sight
	static GameObject Away(GameObject go)
	{
		go.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
		go.transform.localPosition = new Vector3(0f, -1000f, 0f);
		return go;
	}

	// what the player and the physics engine do at each frame: the running arm swings, four a second (the remote, the
	// right arm, and the Nunchuk in turn: down, up through it, still), OnTriggerEnter to a yard line or the end zone
	// (across the field) as the runner reaches it and to a blocker that meets him in his lane
	bool mSwinging = true, mArms;
	int mFrame, mYards, mHits, mSwings;
	readonly HashSet<GameObject> mTouching = new HashSet<GameObject>();

	void Frame()
	{
		Vector3 rest = new Vector3(0f, 0f, 1f), arm = rest;
		int f = mFrame++ % 15;
		mArms = f == 0 ? mSwinging : mArms;   // a swing once started goes through
		if (mArms)
			arm = f == 0 ? rest - 2.2f * Vector3.up : f < 3 ? rest + 3f * Vector3.up : rest;
		mSwings += mArms && f == 0 ? 1 : 0;
		EngineHost.WiiRemotes[0].acceleration = mFrame % 30 < 15 ? arm : rest;
		EngineHost.WiiRemotes[0].nunchuk.acceleration = mFrame % 30 < 15 ? rest : arm;
		foreach (Obstacle o in mInstance.GetComponentsInChildren(typeof(Obstacle)))
		{
			Vector3 d = o.transform.position - mAvatar.transform.position;
			bool blocker = o.GetComponent<TargetController>() != null;
			bool touching = Mathf.Abs(d.x) < 0.5f && Mathf.Abs(d.y) < 3f && (!blocker || Mathf.Abs(d.z) < 1.5f);
			if (touching && mTouching.Add(o.gameObject))
			{
				mYards += o.name.StartsWith("Yard") ? 1 : 0;
				mHits += blocker ? 1 : 0;
				DrillScene.Enter(o.gameObject, mAvatar);
			}
			else if (!touching)
				mTouching.Remove(o.gameObject);
		}
	}

	void Run(DrillScene s, Func<bool> done, string what, int maxFrames = 60 * 60)
	{
		s.RunUntil(() => { Frame(); return done(); }, what, maxFrames);
	}

	DrillScene Start() { return SportScene.StartWithNunchuk(new DrillScene("FootballRunBack", DrillID.FBRunBackRun, Build)); }

	[Fact]
	public void RunningOverTheYardLinesScoresAndABlockerDrainsTheMeter()
	{
		mAiDelay = 1000f;   // no attackers here
		DrillScene s = Start();

		// running: the arms swing, the runner speeds up and crosses the first yard line
		Run(s, () => mYards == 1, "the first yard line");
		Assert.Equal(10, s.Score);
		Assert.Equal(2, s.Meter);

		// the player stops; the runner slows down until a blocker meets him in his lane: he is knocked back and the
		// meter drops
		mSwinging = false;
		Run(s, () => mHits == 1, "a blocker");
		Assert.Equal(10 * mYards, s.Score);
		Assert.Equal(Math.Max(0, Math.Min(10, 2 * mYards) - 3), s.Meter);
		Assert.True(mAvatar.transform.Find("Legs").animation.IsPlaying("RunBackTakeHit"));

		// the run goes on until the time is up; the meter left is the bonus
		int score = 0, meter = 0;
		Run(s, () =>
		{
			bool running = GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceRunning;
			if (running)
			{
				score = s.Score;
				meter = s.Meter;
			}
			return !running;
		}, "the time up", 60 * 60);
		s.RunToResults();
		Assert.Equal(score + meter, s.ResultScore);
		Assert.Equal(mSwings, s.ResultCalories);   // a calorie a swing
	}

	// the runner on the field (the drill's own coordinates)
	Vector3 At { get { return mAvatar.transform.localPosition; } }

	// a push of the Nunchuk stick to one side hops the runner into the next lane on that side, if there is one
	[Fact]
	public void TheStickHopsTheRunnerIntoTheNextLane()
	{
		mAiDelay = mBlockerDelay = 1000f;
		DrillScene s = Start();
		mSwinging = false;
		foreach (var push in new[] { (1f, -8f), (1f, -8f), (-1f, 0f), (-1f, 8f) })
		{
			EngineHost.WiiRemotes[0].nunchuk.stick = new Vector2(push.Item1, 0f);
			EngineHost.Step();
			EngineHost.WiiRemotes[0].nunchuk.stick = Vector2.zero;
			Run(s, () => Mathf.Abs(At.z - push.Item2) < 0.05f && mAvatar.transform.Find("Legs").animation.IsPlaying("RunBackIdle"), "the lane at " + push.Item2);
		}
		Assert.Equal(7, s.Game.pCalories);   // a calorie a push and one a hop
	}

	// an attacker who reaches the runner tackles him: the meter drops and the run starts again
	[Fact]
	public void AnAttackerTacklesTheRunner()
	{
		mBlockerDelay = 1000f;
		DrillScene s = Start();
		Run(s, () => mYards == 2, "two yard lines");
		mSwinging = false;
		Run(s, () => mAvatar.transform.Find("Legs").animation.IsPlaying("RunBackTackled01"), "a tackle");
		Assert.Equal(Math.Max(0, Math.Min(10, 2 * mYards) - 3), s.Meter);
		Run(s, () => At.x == 0f, "the runner back at the start");
	}

	// the end zone scores like a yard line; after the celebration the run starts again
	[Fact]
	public void ATouchdownScoresAndTheRunStartsAgain()
	{
		mAiDelay = mBlockerDelay = 1000f;
		DrillScene s = Start();
		Run(s, () => At.x > 49.5f, "the end zone");
		Assert.Equal(100, s.Score);   // nine yard lines and the end zone
		Run(s, () => At.x < 1f, "the runner back at the start");
	}
}
