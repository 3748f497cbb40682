using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Config = DodgeBallGame.Byte;

public class DodgeBallTests : GameTest
{
	DodgeBallGame mGame;
	GameObject mAvatar, mTerrain;
	readonly List<GameObject> mThrown = new List<GameObject>();

	// the dodge ball scene: the player on the marker facing the kicker 8 m away, the kicker's hands, a pail and an
	// octopus to dodge, a beach ball to head back, their shadows, the ground; the throws of each level
	void Build(GameObject gi)
	{
		DodgeBallGame game = mGame = gi.AddComponent<DodgeBallGame>();
		gi.AddComponent<DodgeBallGameCM>();
		DodgeBallScoring scoring = gi.AddComponent<DodgeBallScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 1, _NegativeMeterValue = 2 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 2 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.5f, 3).ToArray());

		mAvatar = DrillScene.Avatar(gi, "PfAvatarDodgeBall");
		mAvatar.AddComponent<CharacterController>();
		mAvatar.AddComponent<AvAvatarController>()._StateData = new AvAvatarStateData[0];
		game._PlayerMarker = DrillScene.Child(gi, "PlayerMarker").transform;
		game._Npc = DrillScene.Child(gi, "PfKicker", typeof(Animation), typeof(NpcKicker));
		game._Npc.AddComponent<AvAvatarAnim>()._Events = new AvAvatarAnimEvent[0];
		GameObject spine = new[] { "MainRoot", "Root_J", "Spine01_J", "Spine02_J", "Spine03_J" }.Aggregate(game._Npc, (p, n) => DrillScene.Child(p, n));
		foreach (string side in new[] { "L", "R" })
			new[] { "_Clav_J", "_Bic_J", "_Elb_J", "_ForArm_J", "_Wrst_J" }.Aggregate(spine, (p, n) => DrillScene.Child(p, side + n));
		game._Npc.transform.position = new Vector3(0f, 0f, 8f);
		game._Npc.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		game._ThrowableMarker = DrillScene.Child(gi, "ThrowableMarker").transform;
		game._ThrowableMarker.position = new Vector3(0f, 1f, 7f);
		game._ThrowableMarker.rotation = game._Npc.transform.rotation;
		game._ThrowableObjects = new[] { "Pail", "Octopus" }
			.Select(n => DrillScene.Child(gi, n, typeof(Rigidbody), typeof(SphereCollider), typeof(ThrowableObject))).ToArray();
		game._Ball = DrillScene.Child(gi, "BeachBall", typeof(Rigidbody), typeof(SphereCollider), typeof(ThrowableObject));
		game._ThrowableShadowObjects = Enumerable.Range(0, 3).Select(i => DrillScene.Child(gi, "Shadow" + i, typeof(BlobToObject))).ToArray();
		game._NpcShadowObject = DrillScene.Child(gi, "KickerShadow", typeof(BlobToObject));
		game._ImpactParticle = DrillScene.Child(gi, "Impact", typeof(ParticleEmitter));
		mTerrain = DrillScene.Child(gi, "Terrain", typeof(BoxCollider));
		Config[] throws = { new Config { _HitCenter = true }, new Config { _CatchLeft = true }, new Config { _HitRight = true },
			new Config { _HitLeft = true, _CatchCenter = true } };
		DodgeBallGame.LevelConfig level = new DodgeBallGame.LevelConfig { _Level1 = throws, _Level2 = throws, _Level3 = throws,
			_ThrowTimeLevel1 = 1.5f, _ThrowTimeLevel2 = 1.5f, _ThrowTimeLevel3 = 1.5f };
		game._DifficultyConfig = new DodgeBallGame.DifficultyConfig { _Easy = level, _Medium = level, _Hard = level };
		game._GameSounds = new DodgeBallGame.GameSounds();
		game._SpeedFactor = 1f;
		game._TotalGameTime = 30;
	}

	// the physics: a thrown object at the player's front meets the player's collider (where the dodge put it) if it is
	// within half a metre of it, else it flies on to the ground
	void Collide()
	{
		foreach (GameObject thrown in Throwables)
		{
			Vector3 local = mAvatar.transform.InverseTransformPoint(thrown.transform.position);
			bool flying = thrown.rigidbody.velocity.sqrMagnitude > 0f && thrown.rigidbody.useGravity;
			if (flying && local.z < 0.2f && !mThrown.Contains(thrown))
			{
				mThrown.Add(thrown);
				float body = mAvatar.GetComponent<CharacterController>().center.x;
				DrillScene.Hit(thrown, Mathf.Abs(local.x - body) < 0.5f ? mAvatar : mTerrain);
			}
			else if (!flying)
				mThrown.Remove(thrown);
		}
	}

	IEnumerable<GameObject> Throwables
	{
		get { return mAvatar.transform.parent.GetComponentsInChildren(typeof(ThrowableObject)).Cast<ThrowableObject>().Select(t => t.gameObject); }
	}

	// the player's dodge: where each flying object will meet the player's front (across), the dodge that keeps the
	// body (at +0.6 for a dodge left, -0.6 for a dodge right) clear of the pails and octopuses and in line with the balls
	void Dodge(System.Action<float> move)
	{
		float best = 0f, bestValue = float.MinValue;
		foreach (float body in new[] { 0f, 0.6f, -0.6f })
		{
			float value = 0f;
			foreach (GameObject thrown in Throwables.Where(t => t.rigidbody.useGravity && !mThrown.Contains(t)))
			{
				Vector3 at = mAvatar.transform.InverseTransformPoint(thrown.transform.position);
				Vector3 v = mAvatar.transform.InverseTransformDirection(thrown.rigidbody.velocity);
				if (v.z < 0f && Mathf.Abs(at.x + v.x * at.z / -v.z - body) < 0.5f)
					value += thrown.name.Contains("BeachBall") ? 1f : -2f;
			}
			if (value > bestValue)
			{
				best = body;
				bestValue = value;
			}
		}
		move(best);
	}

	// the drill until the timer ends, the player dodging with move (or standing); returns the meter shown last
	int Play(DrillScene s, System.Action<float> move)
	{
		int meter = 0;
		while (SportScene.Running)
		{
			if (move != null)
				Dodge(move);
			EngineHost.Step();
			Collide();
			if (s.Hud.mTimer > 0f)
				meter = s.Meter;
		}
		return meter;
	}

	// a good run dodges (the remote turned) clear of the pails and octopuses and into the balls' way; a poor one stands
	[Theory]
	[InlineData(true, 180, 10, 5)]   // 10 a throw of pails and octopuses dodged, 20 a ball headed, 0.5 a dodge
	[InlineData(false, 84, 4, 0)]    // the throws that miss on their own
	public void DodgesClearOfThePailsAndInLineWithTheBallsScore(bool dodge, int score, int meter, int calories)
	{
		DrillScene s = new DrillScene("BallDodge", DrillID.BalBallDodge, Build);
		s.Start(GameManager.Difficulty.EASY);
		System.Action<float> turn = body => EngineHost.WiiRemotes[0].verticalOrientation = new Vector2(0f, body > 0f ? -1f : body < 0f ? 1f : 0f);
		int lastMeter = Play(s, dodge ? turn : null);
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, lastMeter, s.ResultCalories));
	}

	// on the board a dodge is a lean to that side
	[Fact]
	public void OnTheBoardALeanDodges()
	{
		DrillScene s = new DrillScene("BallDodge", DrillID.BalBallDodge, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);
		Play(s, body => EngineHost.SetBoard(body < 0f ? 15 : 5, body < 0f ? 15 : 5, body > 0f ? 15 : 5, body > 0f ? 15 : 5));
		s.RunToResults();
		Assert.Equal(180, s.ResultScore);   // as the good run with the remote
	}

	// the drill played again with the remote alone, the board put away: the board drill's controls are gone with
	// it, so no message asks for the board
	[Fact]
	public void WithTheRemoteAfterTheBoardNoMessageAsksForTheBoard()
	{
		DrillScene s = new DrillScene("BallDodge", DrillID.BalBallDodge, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);
		s.Player.pInputStyle = InputStyle.REMOTE;
		s.Load();
		EngineHost.DisconnectRemote(3);
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		s.FromHelp();
		EngineHost.RunFrames(2);
		Assert.Equal(WiiMessageType.None, WiiManager.pWiiMessage);
	}
}
