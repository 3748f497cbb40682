using UnityEngine;
using Xunit;

public class VolleyballSetTests : GameTest
{
	VolleyballSetDrill mGame;
	GameObject mCourt;

	// the set scene: the serving NPC across the net (at the origin), the player's team mate who runs to the left or
	// the right spot by the net and spikes the set ball at the target on that side, the middle of the net
	void Build(GameObject gi)
	{
		mGame = VolleyballScene.Build<VolleyballSetDrill>(gi, "PfAvatarVBallSet", typeof(VBallSet), 2);
		gi.AddComponent<VolleyballSetDrillCM>();
		mGame._BravilixNPC.AddComponent<CharacterController>();
		VolleyballScene.Server(mGame._JumpeeNPC = DrillScene.Avatar(gi, "PfJumpeeNPC"));
		mGame._TargetLeft.position = new Vector3(5f, 0f, 2f);
		mGame._TargetRight.position = new Vector3(-5f, 0f, 2f);
		mGame._BravilixLeft = Spot(gi, "BravilixLeft", new Vector3(3f, 0f, 10f));
		mGame._BravilixRight = Spot(gi, "BravilixRight", new Vector3(-3f, 0f, 10f));
		mGame._SpikePosL = Spot(gi, "SpikeLeft", new Vector3(3f, 3f, 9f));
		mGame._SpikePosR = Spot(gi, "SpikeRight", new Vector3(-3f, 3f, 9f));
		mGame._MiddleNet = Spot(gi, "MiddleNet", new Vector3(0f, 2f, 6f));
		mCourt = DrillScene.Child(gi, "Court", typeof(BoxCollider));
		mGame._Sounds = new VolleyballSetDrill.VBSetSounds();
		mGame._SetDifficultyOptions = new VolleyballSetDrill.DifficultyOptions { _ValidSetDistance = new VolleyballSetDrill.ValidDistance { _Easy = 8f, _Medium = 8f, _Hard = 8f } };
		mGame._ServeSpeed = 0.6f;
		mGame._SetSpeed = 1f;
		mGame._SpikeSpeed = 1f;
		mGame._BravilixRepositionSpeed = 5f;
		mGame._BravilixSpikeSpeed = 5f;
	}

	static Transform Spot(GameObject gi, string name, Vector3 at)
	{
		Transform spot = DrillScene.Child(gi, name).transform;
		spot.position = at;
		return spot;
	}

	DrillScene Start() { return SportScene.StartWithNunchuk(new DrillScene("VolleyBallSet", DrillID.VBSet, Build)); }

	void Set(DrillScene s)
	{
		VolleyballScene.Meet(s, mGame, 1f);
		s.RunUntil(() => s.Score > 0, "the spike on the target");
	}

	[Fact]
	public void ASetThatTheMateSpikesOnTheTargetScoresAndABallThatHitsThePlayerDoesNot()
	{
		DrillScene s = Start();

		// a set: the swing towards the target's side as the ball comes in reach; the mate spikes it onto the target
		Set(s);
		Assert.Equal(10, s.Score);
		Assert.Equal(2, s.Meter);

		// a miss: no swing, the ball hits the player
		VolleyballScene.HitsPlayer(s, mGame, VolleyballScene.Served(s, mGame, 30f));
		Assert.Equal(10, s.Score);
		Assert.Equal(1, s.Meter);

		s.RunToResults();
		Assert.Equal(11, s.ResultScore);
		Assert.Equal(1, s.ResultCalories);   // one set
	}

	// a set to the other side lands at the other mate's spot, one straight ahead in the net: no spike, the meter drops
	[Theory]
	[InlineData(-1f)]
	[InlineData(0f)]
	public void ASetAwayFromTheTargetIsNotSpiked(float side)
	{
		DrillScene s = Start();
		Set(s);
		VBall ball = VolleyballScene.Served(s, mGame, 7f);
		float towards = VolleyballScene.TowardsTarget(mGame);
		Vector3 to = side == 0f ? mGame._MiddleNet.position : towards < 0f ? mGame._BravilixRight.position : mGame._BravilixLeft.position;
		VolleyballScene.Swing(side * towards);
		s.RunUntil(() => (ball.transform.position - to).magnitude < 0.3f, "the ball at " + to);
		Assert.Equal(VBState.SET, ball.pVBState);
		DrillScene.Hit(ball.gameObject, side == 0f ? mGame._MiddleNet.gameObject : mCourt);
		Assert.Equal(10, s.Score);
		Assert.Equal(1, s.Meter);
	}

	// on medium the next ball is tossed up while the last one is on its way: each set towards the target held up for
	// its ball is spiked on it
	[Fact]
	public void OnMediumEachSetIsJudgedByItsOwnBallsTarget()
	{
		DrillScene s = SportScene.StartWithNunchuk(new DrillScene("VolleyBallSet", DrillID.VBSet, Build), GameManager.Difficulty.MEDIUM);
		for (int set = 1; set <= 3; set++)
		{
			VolleyballScene.Meet(s, mGame, 1f);
			s.RunUntil(() => s.Score == 10 * set, "the spike on the target");
		}
	}
}
