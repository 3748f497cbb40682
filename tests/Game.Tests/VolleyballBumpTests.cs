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

	DrillScene Start() { return SportScene.StartWithNunchuk(new DrillScene("VolleyBallBump", DrillID.VBBump, Build)); }

	[Fact]
	public void ABumpToTheTargetScoresAndABallThatHitsThePlayerDoesNot()
	{
		DrillScene s = Start();

		// a bump: the swing towards the target as the ball comes in reach; the ball reaches the target
		VolleyballScene.Meet(s, mGame, 1f);
		s.RunUntil(() => s.Score > 0, "the ball at the target");
		Assert.Equal(15, s.Score);   // the contact and the target
		Assert.Equal(3, s.Meter);

		// a miss: no swing, the ball hits the player
		VolleyballScene.HitsPlayer(s, mGame, VolleyballScene.Served(s, mGame, 30f));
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
		VolleyballScene.Meet(s, mGame, side);
		s.RunUntil(() => s.Score > 0, "the ball's landing");
		Assert.Equal(5, s.Score);
		Assert.Equal(0, s.Meter);
	}

	// a swing before the ball is in reach (8 on easy) does not count: the ball hits the player
	[Fact]
	public void ASwingBeforeTheBallIsInReachDoesNotBump()
	{
		DrillScene s = Start();
		VBall ball = VolleyballScene.Served(s, mGame, 30f);
		s.RunUntil(() => (ball.transform.position - mGame._Jumpee.transform.position).magnitude > 9f, "the ball out of reach");
		VolleyballScene.Swing(VolleyballScene.TowardsTarget(mGame));
		VolleyballScene.HitsPlayer(s, mGame, ball);
		Assert.True(mGame._Jumpee.transform.Find("Legs").animation.IsPlaying("VBallTakeHit"));
		Assert.Equal(0, s.Score);
	}
}
