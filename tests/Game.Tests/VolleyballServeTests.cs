using UnityEngine;
using Xunit;

public class VolleyballServeTests : GameTest
{
	VolleyballServeDrill mGame;
	float mPop = 8f;   // how fast the toss leaves the hand (the player jumps at 3)

	// the serve scene: the player serves from (0,0,12) over the net (z 6) at the target on the left, in the middle or
	// on the right of the far court; a serve that meets the ball too low goes into the net or onto the player's court
	void Build(GameObject gi)
	{
		mGame = VolleyballScene.Build<VolleyballServeDrill>(gi, "PfAvatarVBallServe", typeof(VBallServe), 1);
		gi.AddComponent<VolleyballServeDrillCM>()._TestInputOption = VolleyballServeDrillCM.UseGestureMgr.NoNunchukNoGestureMgr;
		VolleyballScene.Server(mGame._Jumpee);
		mGame._Jumpee.AddComponent<AvAvatarController>()._StateData = new AvAvatarStateData[0];
		mGame._TargetLeft.position = new Vector3(5f, 0f, 2f);
		mGame._TargetRight.position = new Vector3(-5f, 0f, 2f);
		mGame._TargetMiddle = DrillScene.Child(gi, "TargetMiddle").transform;
		mGame._TargetMiddle.position = new Vector3(0f, 0f, 2f);
		mGame._TargetShadow = DrillScene.Child(gi, "TargetShadow", typeof(BlobToObject));
		mGame._WrongTargetsLeft = mGame._WrongTargetsMiddle = mGame._WrongTargetsRight = new[] { Spot(gi, "Net", new Vector3(0f, 1.5f, 6f)) };
		mGame._WrongTargetsOnGroundLeft = mGame._WrongTargetsOnGroundMiddle = mGame._WrongTargetsOnGroundRight = new[] { Spot(gi, "Court", new Vector3(0f, 0f, 9f)) };
		VolleyballServeDrill.DifficultyZoneOptions zones = new VolleyballServeDrill.DifficultyZoneOptions();
		mGame._DifficultyOptions = new VolleyballServeDrill.DifficultyOptions { _Easy = zones, _Medium = zones, _Hard = zones };
		mGame._PopVerticalVelocity = new VolleyballServeDrill.Interval { _Lower = mPop, _Upper = mPop };
		mGame._UpVelocity = 3f;
		mGame._ServeSpeed = 0.6f;
	}

	static Transform Spot(GameObject gi, string name, Vector3 at)
	{
		Transform spot = DrillScene.Child(gi, name, typeof(BoxCollider)).transform;
		spot.position = at;
		return spot;
	}

	VBall Ball { get { return mGame._Ball[0].GetComponent<VBall>(); } }

	// the toss: the ball in hand, a jump (a flick of the remote forward, z, pointing down, y under -1)
	void Toss(DrillScene s)
	{
		s.RunUntil(() => Ball.pVBState == VBState.PRE_TOSS, "the ball in hand");
		EngineHost.SetRemote(0, new Vector3(0f, -2f, 2f));
		EngineHost.Step();
		EngineHost.SetRemote(0, Vector3.zero);
		s.RunUntil(() => Ball.pVBState == VBState.TOSS, "the toss");
	}

	// the serve, a fifth of a second into the jump: a flick forward (z) to the right (x), the left or up (y, the middle)
	void Serve(Vector3 direction)
	{
		EngineHost.RunFrames(12);
		EngineHost.SetRemote(0, direction + new Vector3(0f, 0f, 2f));
		EngineHost.Step();
		EngineHost.SetRemote(0, Vector3.zero);
	}

	// the serve towards the target the drill holds up
	Vector3 TowardsTarget
	{
		get
		{
			Transform target = mGame.mTarget;
			return target == mGame.pTargetObjectL.transform ? Vector3.left * 2f : target == mGame.pTargetObjectR.transform ? Vector3.right * 2f : Vector3.up * 2f;
		}
	}

	[Fact]
	public void AServeOnTheTargetScoresAndATossNotServedDoesNot()
	{
		DrillScene s = new DrillScene("VolleyBallServe", DrillID.VBServe, Build);
		s.Start(GameManager.Difficulty.EASY);

		// a serve: the toss, the jump and the serve towards the target while the ball is high over the head
		Toss(s);
		Serve(TowardsTarget);
		s.RunUntil(() => s.Score > 0, "the ball at the target");
		Assert.Equal(15, s.Score);   // over the net and on the target
		Assert.Equal(3, s.Meter);

		// a miss: the toss falls back without a serve
		Toss(s);
		s.RunUntil(() => s.Meter < 3, "the ball back down");
		Assert.Equal(15, s.Score);
		Assert.Equal(2, s.Meter);

		s.RunToResults();
		Assert.Equal(17, s.ResultScore);
		Assert.Equal(1, s.ResultCalories);   // one serve
	}

	// a weak toss: the serve meets the ball 0.5 to 1 over the head (into the net) or lower (onto the player's court)
	[Theory]
	[InlineData(4.5f, "Net")]
	[InlineData(3.5f, "Court")]
	public void AServeThatMeetsTheBallLowMissesTheFarCourt(float pop, string lands)
	{
		mPop = pop;
		DrillScene s = new DrillScene("VolleyBallServe", DrillID.VBServe, Build);
		s.Start(GameManager.Difficulty.EASY);
		Toss(s);
		Serve(TowardsTarget);
		GameObject at = s.Instance.transform.Find(lands).gameObject;
		s.RunUntil(() => (Ball.transform.position - at.transform.position).magnitude < 0.3f, "the ball at the " + lands);
		DrillScene.Hit(Ball.gameObject, at);
		Assert.Equal(VBState.FINISH, Ball.pVBState);
		Assert.Equal(0, s.Score);
	}

	// board style: the jump is the weight on the back of the board over 65% of the player's weight and falling
	[Fact]
	public void OnTheBoardAJumpTossesTheBall()
	{
		DrillScene s = new DrillScene("VolleyBallServe", DrillID.VBServe, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);

		s.RunUntil(() => Ball.pVBState == VBState.PRE_TOSS, "the ball in hand");
		SportScene.Jump(1, 3);
		Assert.Equal(VBState.TOSS, Ball.pVBState);
		Serve(TowardsTarget);
		s.RunUntil(() => s.Score > 0, "the ball at the target");
		Assert.Equal(15, s.Score);
	}
}
