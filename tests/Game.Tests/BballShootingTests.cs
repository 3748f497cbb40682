using System.Linq;
using UnityEngine;
using Xunit;

public class BballShootingTests : GameTest
{
	BballShootingGame mGame;
	GameObject mAvatar, mMarker;

	// the shooting scene: the player, the ball, the basket's trigger, the hoop, the court, the throw spots and cameras
	void Build(GameObject gi)
	{
		BballShootingGame game = mGame = gi.AddComponent<BballShootingGame>();
		gi.AddComponent<BballShootingGameCM>();
		BasketBallScoring scoring = gi.AddComponent<BasketBallScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 5, _MeterValue = 1, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 2, _NegativeMeterValue = 2 };
		DrillScene.Calories(gi, 1f, 0.5f);

		mAvatar = DrillScene.Avatar(gi, "PfAvatarBBallShoot");
		mAvatar.AddComponent<CharacterController>();
		game._BasketBall = DrillScene.Child(gi, "BasketBall", typeof(Rigidbody), typeof(SphereCollider), typeof(Bball));
		DrillScene.Child(game._BasketBall, "PowerFx", typeof(ParticleEmitter)).GetComponent<ParticleEmitter>().emit = false;
		mMarker = game._TargetBasket = DrillScene.Child(gi, "BasketMarker", typeof(BoxCollider), typeof(BasketMarker));
		mMarker.transform.position = new Vector3(0f, 3f, 8f);
		game._BasketBallHoop = DrillScene.Child(gi, "PfBasketBallHoop");
		DrillScene.Child(game._BasketBallHoop, "BasketBallHoop", typeof(Animation));
		game._Court = DrillScene.Child(gi, "Court", typeof(BoxCollider));
		// a ray down that reaches the court (y 0) meets it
		EngineHost.Raycast = (ray, length) => ray.direction.y < 0f && ray.origin.y + ray.direction.y * length <= 0f ? game._Court.collider : null;
		game._BasketBallRack = DrillScene.Child(gi, "Rack");
		game._ScoreParticle = DrillScene.Child(gi, "ScoreFx", typeof(ParticleEmitter));
		game._PowerParticle = DrillScene.Child(gi, "PowerFx", typeof(ParticleEmitter));
		game._PowerScoreParticle = DrillScene.Child(gi, "PowerScoreFx", typeof(ParticleEmitter));
		game._ThrowLocation = Enumerable.Range(0, 5).Select(i => DrillScene.Child(gi, "Spot" + i)).ToArray();
		for (int i = 0; i < 5; i++)
			game._ThrowLocation[i].transform.position = new Vector3(2f * i - 4f, 0f, 0f);
		game._Camera = Enumerable.Range(0, 5).Select(i => DrillScene.Child(gi, "Cam" + i, typeof(Camera))).ToArray();
		game._CelebAnim = new[] { "BBallCeleb" };
		game._FailAnim = new[] { "BBallFail" };
		game._SndShootGood = new AudioClip[3];
		game._SndRimBounce = new AudioClip[1];
		game._BrookDlgSnd = new BballShootingGame.FeedBackBrookSounds();
		game._GameTime = 30;
	}

	// the ball in play: the one in the player's hands (the drill's five balls are "BasketBall" and its copies 1 to 4)
	GameObject Ball;

	// the player holds the ball, ready to jump
	void Ready(DrillScene s)
	{
		s.RunUntil(() => mAvatar.transform.Find("Legs").animation.IsPlaying("BBallIdleHoldBall"), "the ball in hand");
		Vector3 hand = mAvatar.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J").position;
		Ball = Enumerable.Range(0, 5).Select(i => mGame.transform.Find("BasketBall" + (i == 0 ? "" : i.ToString())).gameObject)
			.OrderBy(b => (b.transform.position - hand).magnitude).First();
	}

	// a flick of the remote forward (z) held low jumps; one held up (y) shoots
	void Flick(float y)
	{
		EngineHost.SetRemote(0, new Vector3(0f, y, 2f));
		EngineHost.Step();
		EngineHost.SetRemote(0, Vector3.zero);
		EngineHost.Step();
	}

	void JumpAndShoot(DrillScene s)
	{
		Ready(s);
		Flick(0f);
		Flick(1f);
		s.RunUntil(() => !Ball.rigidbody.isKinematic, "the shot");
	}

	[Fact]
	public void AShotThroughTheBasketScoresAndAShotToTheFloorDoesNot()
	{
		DrillScene s = new DrillScene("BballShooting", DrillID.BBShoot, Build);
		s.Start(GameManager.Difficulty.EASY);

		// a hit: the ball reaches the basket's trigger
		JumpAndShoot(s);
		GameObject ball = Ball;
		s.RunUntil(() => (ball.transform.position - mMarker.transform.position).magnitude < 1.5f, "the ball at the basket");
		DrillScene.Enter(mMarker, ball);
		DrillScene.Enter(ball, mMarker);
		Assert.Equal(15, s.Score);   // the shot and the basket
		Assert.Equal(3, s.Meter);

		// a miss: the ball lands on the court
		JumpAndShoot(s);
		ball = Ball;
		s.RunUntil(() => ball.rigidbody.velocity.y < 0f && ball.transform.position.y < 0.2f, "the ball on the court");
		DrillScene.Hit(ball, mGame._Court);
		Assert.Equal(20, s.Score);
		Assert.Equal(2, s.Meter);

		s.RunToResults();
		Assert.Equal(22, s.ResultScore);
		Assert.Equal(3, s.ResultCalories);   // two jumps and two shots
	}

	// three baskets in a row power up the next shot (its ball glows); after five shots the player moves to the next spot
	[Fact]
	public void BasketsInARowPowerTheShotAndFiveShotsMoveThePlayer()
	{
		DrillScene s = new DrillScene("BballShooting", DrillID.BBShoot, Build);
		s.Start(GameManager.Difficulty.EASY);
		for (int shot = 0; shot < 5; shot++)
		{
			JumpAndShoot(s);
			GameObject ball = Ball;
			Assert.Equal(shot >= 3, ball.transform.Find("PowerFx").GetComponent<ParticleEmitter>().emit);
			DrillScene.Enter(mMarker, ball);
		}
		s.RunUntil(() => mAvatar.transform.position.x == -2f, "the next spot");
		Assert.Equal(75, s.Score);
	}

	// a jump lands back on the court, which the host reports under the player; one without a shot costs meter
	[Fact]
	public void AJumpLandsOnTheCourtAndOneWithoutAShotCostsMeter()
	{
		DrillScene s = new DrillScene("BballShooting", DrillID.BBShoot, Build);
		s.Start(GameManager.Difficulty.EASY);
		JumpAndShoot(s);
		DrillScene.Enter(mMarker, Ball);
		Ready(s);
		Flick(0f);
		s.RunUntil(() => s.Meter < 3, "the landing");   // the basket filled it to 3
		Assert.Equal(0f, mAvatar.transform.position.y);
		Assert.Equal(2, s.Meter);
	}

	// board style: a jump is the weight on the left side falling over 65% of the player's weight
	[Fact]
	public void OnTheBoardAJumpThenAFlickShoots()
	{
		DrillScene s = new DrillScene("BballShooting", DrillID.BBShoot, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);

		Ready(s);
		Flick(0f);   // the remote does not jump on the board
		Flick(1f);
		Assert.Equal(0, s.Score);
		SportScene.Jump(2, 3);
		Flick(1f);
		s.RunUntil(() => !Ball.rigidbody.isKinematic, "the shot");
		Assert.Equal(5, s.Score);
	}
}
