using UnityEngine;
using Xunit;

public class VolleyballBumpTests : GameTest
{
	VolleyballBumpDrill mGame;

	// the bump scene: the NPC serves from across the net (at the origin); the player bumps to the target on the left
	// or the right of the court
	void Build(GameObject gi)
	{
		mGame = VolleyballScene.Build<VolleyballBumpDrill>(gi, "PfAvatarVBBallBump", typeof(VBallBump), 2);
		gi.AddComponent<VolleyballBumpDrillCM>();
		mGame._TargetLeft.position = new Vector3(5f, 0f, 6f);
		mGame._TargetRight.position = new Vector3(-5f, 0f, 6f);
		mGame._DifficultyOptions = new VolleyballBumpDrill.DifficultyOptions { _SpeedServe = new VolleyballBumpDrill.SpeedServe(),
			_ValidDistance = new VolleyballBumpDrill.ValidDistance { _Easy = 8f, _Medium = 8f, _Hard = 8f } };
	}

	DrillScene Start()
	{
		DrillScene s = new DrillScene("VolleyBallBump", DrillID.VBBump, Build);
		s.Player.pInputStyle = InputStyle.NUNCHUK;
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		s.Start(GameManager.Difficulty.EASY);
		return s;
	}

	// the served ball, once it is that close to the player
	VBall Served(DrillScene s, float within)
	{
		VBall ball = null;
		s.RunUntil(() => (ball = VolleyballScene.Ball(mGame, VBState.SERVE)) != null
			&& (ball.transform.position - mGame._Jumpee.transform.position).magnitude < within, "the serve");
		return ball;
	}

	// the stick to the side of the target that the drill holds up
	float TowardsTarget { get { return mGame.mTarget == mGame.pTargetObjectL.transform ? -1f : 1f; } }

	[Fact]
	public void ABumpToTheTargetScoresAndABallThatHitsThePlayerDoesNot()
	{
		DrillScene s = Start();

		// a bump: the swing towards the target as the ball comes in reach; the ball reaches the target
		Served(s, 7f);
		VolleyballScene.Swing(TowardsTarget);
		s.RunUntil(() => s.Score > 0, "the ball at the target");
		Assert.Equal(15, s.Score);   // the contact and the target
		Assert.Equal(3, s.Meter);

		// a miss: no swing, the ball hits the player
		VBall ball = Served(s, 30f);
		s.RunUntil(() => ball.transform.position.z > 11.5f, "the ball at the player");
		DrillScene.Hit(ball.gameObject, mGame._Jumpee);
		Assert.Equal(15, s.Score);
		Assert.Equal(2, s.Meter);

		s.RunToResults();
		Assert.Equal(17, s.ResultScore);
		Assert.Equal(1, s.ResultCalories);   // one bump
	}

	// a bump to the other side goes to the other target, one straight ahead to the NPC: the contact alone scores
	[Theory]
	[InlineData(-1f)]
	[InlineData(0f)]
	public void ABumpAwayFromTheTargetScoresTheContactAlone(float side)
	{
		DrillScene s = Start();
		Served(s, 7f);
		VolleyballScene.Swing(side * TowardsTarget);
		s.RunUntil(() => s.Score > 0, "the ball's landing");
		Assert.Equal(5, s.Score);
		Assert.Equal(0, s.Meter);
	}

	// a swing before the ball is in reach (8 on easy) does not count: the ball hits the player
	[Fact]
	public void ASwingBeforeTheBallIsInReachDoesNotBump()
	{
		DrillScene s = Start();
		VBall ball = Served(s, 30f);
		s.RunUntil(() => (ball.transform.position - mGame._Jumpee.transform.position).magnitude > 9f, "the ball out of reach");
		VolleyballScene.Swing(TowardsTarget);
		s.RunUntil(() => ball.transform.position.z > 11.5f, "the ball at the player");
		DrillScene.Hit(ball.gameObject, mGame._Jumpee);
		Assert.True(mGame._Jumpee.transform.Find("Legs").animation.IsPlaying("VBallTakeHit"));
		Assert.Equal(0, s.Score);
	}
}
