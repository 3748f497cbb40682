using System.Linq;
using UnityEngine;
using Xunit;

public class BballLungePassTests : GameTest
{
	BballLungePassGame mGame;
	internal GameObject mTrigger, mNpcLeft, mNpcRight, mNetting;

	// the lunge pass scene: the player, the two team mates, the ball, the pass trigger, the basket and the props
	internal void Build(GameObject gi)
	{
		BballLungePassGame game = mGame = gi.AddComponent<BballLungePassGame>();
		gi.AddComponent<BballLungePassGameCM>();
		BasketBallScoring scoring = gi.AddComponent<BasketBallScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 2, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 5, _MeterValue = 1 };
		DrillScene.Calories(gi, Enumerable.Repeat(1.5f, 4).ToArray());

		DrillScene.Avatar(gi, "PfAvatarBBallPass");
		mNpcLeft = DrillScene.Avatar(gi, "NpcLeft");
		mNpcRight = DrillScene.Avatar(gi, "NpcRight");
		mNpcLeft.AddComponent<BoxCollider>();
		mNpcRight.AddComponent<BoxCollider>();
		mNpcLeft.transform.position = new Vector3(-3f, 0f, 4f);
		mNpcRight.transform.position = new Vector3(3f, 0f, 4f);
		game._NpcTargetLeft = mNpcLeft;
		game._NpcTargetRight = mNpcRight;
		game._PlayerMarker = DrillScene.Child(gi, "PlayerMarker").transform;
		game._Ball = DrillScene.Child(gi, "Ball", typeof(Rigidbody), typeof(SphereCollider), typeof(Bball));
		mTrigger = DrillScene.Child(gi, "PassTrigger", typeof(BoxCollider));
		game._PassTrigger = mTrigger.transform;
		game._Basket = DrillScene.Child(gi, "Basket").transform;
		game._Basket.position = new Vector3(0f, 3f, 10f);
		game._BasketBallHoop = DrillScene.Child(gi, "Hoop", typeof(Animation)).transform;
		mNetting = DrillScene.Child(gi, "Netting");
		mNetting.transform.position = game._Basket.position;
		game._BasketBallRack = DrillScene.Child(gi, "Rack");
		game._BallShadowObject = DrillScene.Child(gi, "BallShadow", typeof(BlobToObject));
		game._BallImpactParticle = DrillScene.Child(gi, "Impact", typeof(ParticleEmitter));
		game._BallCatchParticle = DrillScene.Child(gi, "Catch", typeof(ParticleEmitter));
		game._BallScoreParticle = DrillScene.Child(gi, "ScoreFx", typeof(ParticleEmitter));
		game._BallTrailParticle = DrillScene.Child(gi, "Trail", typeof(TrailRenderer));
		game._GameSounds = new BballLungePassGame.GameSounds { _SndBallHitRim = new[] { new AudioClip() } };
		game._DifficultyOptions = Enumerable.Range(0, 3)
			.Select(i => new BballLungePassGame.DifficultyOptions { _PassEventTime = 8 - 2 * i, _PerfectPassTime = 3 - i }).ToArray();
		game._TotalGameTime = 30;
		game._SpeedFactor = 1f;
	}

	// the ball in play
	internal GameObject Ball { get { return mGame._Ball; } }

	// the team mate who asks for the ball, and how high (what the player sees)
	internal (bool right, bool high)? Asking()
	{
		foreach (GameObject npc in new[] { mNpcLeft, mNpcRight })
		{
			Animation legs = npc.transform.Find("Legs").animation;
			if (legs.IsPlaying("BBallIdleHigh") || legs.IsPlaying("BBallIdleLow"))
				return (npc == mNpcRight, legs.IsPlaying("BBallIdleHigh"));
		}
		return null;
	}

	// the ball flies until it reaches target, where the physics engine reports the contact
	internal void Reach(DrillScene s, GameObject target, float within)
	{
		s.RunUntil(() => !Ball.rigidbody.isKinematic && (Ball.transform.position - target.transform.position).magnitude < within, "the ball at " + target.name);
	}

	// a lunge with the remote: a thrust forward (z) to the side (x), B held for a high pass
	internal void Lunge(DrillScene s, bool right, bool high)
	{
		Vector3 thrust = new Vector3(right ? 3f : -3f, 0f, 3f);
		if (high)
			EngineHost.SetRemote(0, thrust, WiiButton.B);
		else
			EngineHost.SetRemote(0, thrust);
		EngineHost.Step();
		EngineHost.SetRemote(0, Vector3.zero);
		s.RunUntil(() => !Ball.rigidbody.isKinematic, "the throw");
	}

	[Fact]
	public void APassToTheMateWhoAsksScoresAndAPassToTheOtherSideDoesNot()
	{
		DrillScene s = new DrillScene("BballLungePass", DrillID.BBLungPass, Build);
		s.Start(GameManager.Difficulty.EASY);

		// a hit: the ball reaches the pass trigger, the mate shoots, the ball goes through the netting
		s.RunUntil(() => Asking() != null, "a mate asking");
		var ask = Asking().Value;
		Lunge(s, ask.right, ask.high);
		Reach(s, mTrigger, 0.3f);
		DrillScene.Enter(Ball, mTrigger);
		Assert.Equal(25, s.Score);   // two primary actions and the quick pass
		Assert.Equal(5, s.Meter);
		Reach(s, mNetting, 0.5f);    // the mate's shot
		DrillScene.Hit(Ball, mNetting);

		// a miss: the ball thrown to the other side hits that mate
		s.RunUntil(() => Asking() != null, "the next mate asking");
		ask = Asking().Value;
		GameObject other = ask.right ? mNpcLeft : mNpcRight;
		Lunge(s, !ask.right, ask.high);
		Reach(s, other, 1f);
		DrillScene.Hit(Ball, other);
		Assert.Equal(25, s.Score);
		Assert.Equal(4, s.Meter);

		s.RunToResults();
		Assert.Equal(29, s.ResultScore);   // the meter left is the bonus
		Assert.Equal(3, s.ResultCalories);  // 1.5 a pass
	}

	// board style: a lean to one side with the remote thrust passes to that side (B for a high pass)
	[Fact]
	public void OnTheBoardALeanPassesToThatSide()
	{
		DrillScene s = new DrillScene("BballLungePass", DrillID.BBLungPass, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);

		s.RunUntil(() => Asking() != null, "a mate asking");
		var ask = Asking().Value;
		if (ask.right)
			EngineHost.SetBoard(16, 16, 4, 4);
		else
			EngineHost.SetBoard(4, 4, 16, 16);
		Lunge(s, ask.right, ask.high);
		Reach(s, mTrigger, 0.3f);
		DrillScene.Enter(Ball, mTrigger);
		Assert.Equal(25, s.Score);
	}
}
