using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class FootballQBPassTests : GameTest
{
	QBPassGame mGame;
	GameObject mAvatar, mField;
	GameObject[] mReceivers;
	float mAttackersAfter = 1000f;   // when the first attackers come

	// the passing field: the quarterback at the origin facing downfield (+x; his left is +z) between his left and right
	// ends (z 8 and -8; a side step stops 1.4 short of the end), the receivers standing at 5 yards on his left (x 8,
	// z 6.6), at 10 yards in front (x 17) and at 15 yards on his right (x 26, z -6.6), the attackers' spawn spots (their
	// left, -z, and right), the field
	void Build(GameObject gi)
	{
		QBPassGame game = mGame = gi.AddComponent<QBPassGame>();
		gi.AddComponent<QBPassGameCM>();
		QBPassGameScore scoring = gi.AddComponent<QBPassGameScore>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 5, _MeterValue = 1, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 2 };
		scoring._TertiaryAction = new GameScoring.ActionEntry { _ScoreValue = 15, _MeterValue = 3 };
		gi.AddComponent<QBPassGameCalories>()._EventCalories = new[] { 1f, 2f, 3f }.Select(c => new GameCalorie.EventCalories { _Calories = c }).ToArray();
		game._GameTime = 30;
		game._IdleOri = new Vector3(0f, 90f, 0f);
		game._AttackerInitSpawnDelay = mAttackersAfter;
		game._Camera = DrillScene.Child(gi, "QBCamera", typeof(Camera));
		game._ExplosionParticle = DrillScene.Child(gi, "Explosion", typeof(ParticleEmitter));
		game._ScoreParticles = new GameObject[0];
		game._FootBallShadow = DrillScene.Child(gi, "FootballShadow", typeof(BlobToObject)).GetComponent<BlobToObject>();
		game._LeftEnd = Spot(gi, "LeftEnd", new Vector3(0f, 0f, 8f));
		game._RightEnd = Spot(gi, "RightEnd", new Vector3(0f, 0f, -8f));
		game._LeftSpawn = Spot(gi, "LeftSpawn", new Vector3(8f, 0f, -10f));
		game._RightSpawn = Spot(gi, "RightSpawn", new Vector3(8f, 0f, 10f));
		game._Balls = Enumerable.Range(0, 3).Select(i =>
		{
			GameObject ball = DrillScene.Child(gi, "Football" + i, typeof(Rigidbody), typeof(SphereCollider), typeof(Bball));
			DrillScene.Child(ball, "Mesh");
			DrillScene.Child(ball, "Trail", typeof(ParticleEmitter));
			return ball;
		}).ToArray();

		mAvatar = DrillScene.Avatar(gi, "PfAvatarQBPass");
		Transform hand = mAvatar.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J");
		DrillScene.Child(hand.gameObject, "R_Ball_Marker").transform.localPosition = new Vector3(0f, 1.8f, 0f);
		mAvatar.transform.Find("Legs").GetComponent<AvAvatarAnim>()._Events = new[] { "Short", "Med", "Long" }
			.Select(t => new AvAvatarAnimEvent { _Animation = "QBThrow" + t + "R", _Function = "OnAnimationEvent", _Target = gi, _Times = new[] { new AnimData { _Time = 1f } } }).ToArray();
		DrillScene.Avatar(gi, "PfAttacker0").AddComponent<DefensiveController>();
		mReceivers = new[] { new Vector3(8f, 0f, 6.6f), new Vector3(17f, 0f, 0f), new Vector3(26f, 0f, -6.6f) }.Select((at, i) =>
		{
			GameObject receiver = Spot(gi, "PfRecv" + i, at);
			receiver.AddComponent<BoxCollider>();
			receiver.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
			TargetController target = receiver.AddComponent<TargetController>();
			target._YardLine = (TargetController.YardDist)i;
			target._StartMove = TargetController.MovementDir.NONE;
			target._LeftEnd = target._RightEnd = receiver;
			return receiver;
		}).ToArray();
		mField = DrillScene.Child(gi, "FootballField", typeof(BoxCollider));
	}

	static GameObject Spot(GameObject gi, string name, Vector3 at)
	{
		GameObject spot = DrillScene.Child(gi, name);
		spot.transform.position = at;
		return spot;
	}

	DrillScene Start() { return SportScene.StartWithNunchuk(new DrillScene("FootballQBPass", DrillID.FBQBPassing, Build)); }

	// a throw of the remote: a quarter of a second at a strength (a short pass under 1.9 on average, a medium one
	// under 2.7, a long one above)
	static void Throw(float strength)
	{
		EngineHost.SetRemote(0, new Vector3(0f, 0f, Math.Max(strength, 2.1f)));
		EngineHost.Step();
		EngineHost.SetRemote(0, new Vector3(0f, 0f, strength));
		EngineHost.RunFrames(14);
		EngineHost.SetRemote(0, new Vector3(0f, 0f, 1f));
	}

	// a push of the Nunchuk stick (x) for a frame as the quarterback stands ready, the side step to the end
	void SideStep(DrillScene s, float stick)
	{
		s.RunUntil(() => mGame.pGameState == QBPassGame.GameState.Idle, "the quarterback ready");
		EngineHost.WiiRemotes[0].nunchuk.stick = new Vector2(stick, 0f);
		EngineHost.Step();
		EngineHost.WiiRemotes[0].nunchuk.stick = Vector2.zero;
		s.RunUntil(() => mGame.pGameState == QBPassGame.GameState.Idle, "the side step");
	}

	// the ball in the quarterback's hand
	GameObject InHand { get { return mGame.pBalls.FirstOrDefault(b => b.transform.parent != mGame.transform); } }

	// a pass thrown with the ball in hand, and where it comes down: in a receiver's hands (the physics engine reports
	// the ball in his trigger, 3.5 wide and 0.75 to 4.25 high, as it reaches him) or on the field
	void Pass(DrillScene s, float strength)
	{
		GameObject ball = null;
		s.RunUntil(() => mGame.pGameState == QBPassGame.GameState.Idle && (ball = InHand) != null, "the ball in hand");
		Throw(strength);
		s.RunUntil(() => ball.rigidbody.velocity.x > 0f, "the pass");
		foreach (GameObject r in mReceivers)
		{
			s.RunUntil(() => ball.transform.position.x > r.transform.position.x || ball.transform.position.y < 0f, "the ball downfield");
			Vector3 d = ball.transform.position - r.transform.position;
			if (Mathf.Abs(d.z) < 1.75f && d.y > 0.75f && d.y < 4.25f)
			{
				DrillScene.Enter(ball, r);
				return;
			}
		}
		s.RunUntil(() => ball.transform.position.y < 0f, "the ball on the field");
		DrillScene.Hit(ball, mField);
	}

	[Fact]
	public void APassToTheReceiverScoresAndAPassToTheGroundDoesNot()
	{
		DrillScene s = Start();

		// a medium pass to the receiver at 10 yards
		Pass(s, 2.3f);
		Assert.Equal(10, s.Score);
		Assert.Equal(2, s.Meter);

		// a short pass straight ahead, where no one stands at 5 yards, falls on the field
		Pass(s, 1.8f);
		Assert.Equal(10, s.Score);
		Assert.Equal(1, s.Meter);

		s.RunToResults();
		Assert.Equal(11, s.ResultScore);
		Assert.Equal(3, s.ResultCalories);   // a medium pass (2) and a short one (1)
	}

	// a push of the Nunchuk stick side-steps the quarterback to his left or right end, in line with the receiver at
	// 5 yards (a short pass) or at 15 yards (a long pass)
	[Theory]
	[InlineData(-1f, 1.8f, 5)]
	[InlineData(1f, 3f, 15)]
	public void ASideStepLinesUpAPassToAnotherReceiver(float stick, float strength, int score)
	{
		DrillScene s = Start();
		SideStep(s, stick);
		Assert.Equal(-stick * 6.6f, mAvatar.transform.position.z, 1);
		Pass(s, strength);
		Assert.Equal(score, s.Score);
	}

	// a medium and a long pass fill the meter to 5; an attacker who reaches the quarterback sacks him: the meter drops
	// by the tackle's penalty (2); a later miss drains a miss's penalty (1)
	[Fact]
	public void AnAttackerSacksTheQuarterbackAndALaterMissCostsAMiss()
	{
		mAttackersAfter = 8f;
		DrillScene s = Start();
		Pass(s, 2.3f);
		SideStep(s, 1f);
		Pass(s, 3f);
		s.RunUntil(() => mGame.pGameState == QBPassGame.GameState.Tackled, "the sack");
		Assert.Equal(25, s.Score);
		Assert.Equal(3, s.Meter);
		Pass(s, 1.8f);
		Assert.Equal(2, s.Meter);
	}
}
