using System.Linq;
using UnityEngine;
using Xunit;

public class BBallBattingTests : GameTest
{
	GameObject mInstance, mPitchMarker, mTarget, mGround;
	bool mLeftHanded;
	// the fielding positions, left field to right field as the batter sees them
	static readonly string[] Positions = { "LF", "3B", "SS", "CF", "2B", "RF", "1B" };
	static readonly float[] PositionX = { -30f, -15f, -8f, 0f, 8f, 30f, 15f };

	// the batting scene: the batter at the plate (right-handed: the left marker), the pitcher with the ball in hand,
	// the pitch target over the plate, the target board and the fielding positions it moves to, the field
	void Build(GameObject gi)
	{
		mInstance = gi;
		BBallBatting game = gi.AddComponent<BBallBatting>();
		gi.AddComponent<BBallBattingCM>();
		BBallScoring scoring = gi.AddComponent<BBallScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 5, _MeterValue = 1, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 2 };
		DrillScene.Calories(gi, 0f, 0f, 0f, 1f);
		BBallBatting.Difficulty pitch = new BBallBatting.Difficulty { _PitchSpeed = 0.5f };
		game._Difficulties = new BBallBatting.Difficulties { _Easy = pitch, _Medium = pitch, _Hard = pitch };
		game._GameSounds = new BBallBatting.GameSounds();
		game._CommonSounds = new BBallParent.CommonSounds();
		game._GameTime = 30;

		GameObject avatar = DrillScene.Avatar(gi, "PfAvatarBaseballBat");
		Events(avatar.transform.Find("Legs").gameObject, mLeftHanded ? "BaseballSwingLeft" : "BaseballSwingRight", "EndOfAnimation", 0.2f, 1f);
		foreach (string side in new[] { "Left", "Right" })
		{
			GameObject marker = DrillScene.Child(gi, "AvatarMarker" + side);
			marker.transform.position = new Vector3(side == "Left" ? -1f : 1f, 0f, 10f);
			marker.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		}
		mPitchMarker = DrillScene.Child(gi, "PfPitchTargetMarker");
		mPitchMarker.transform.position = new Vector3(0f, 1f, 10f);

		GameObject pitcher = DrillScene.Child(gi, "PfBravilixLormetorBaseballBat", typeof(AvAvatar), typeof(Animation));
		pitcher.transform.position = new Vector3(0f, 1.5f, 0f);
		Events(pitcher, "BaseballPitch", "DoThrow", 0.8f, 1f);
		GameObject wrist = pitcher;
		foreach (string bone in "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_ForArm_J/R_Wrst_J/R_Mid01_J".Split('/'))
			wrist = DrillScene.Child(wrist, bone);
		GameObject ball = DrillScene.Child(gi, "PfBaseBall", typeof(Rigidbody), typeof(SphereCollider), typeof(BallCollision));
		ball.GetComponent<BallCollision>()._BaseBall = gi;
		ball.GetComponent<BallCollision>()._IsCatch = false;
		DrillScene.Child(ball, "PfPrtRunningTrail", typeof(TrailRenderer));

		mTarget = DrillScene.Child(gi, "PfTarget", typeof(BoxCollider));
		for (int i = 0; i < Positions.Length; i++)
			DrillScene.Child(gi, "Target" + Positions[i]).transform.position = new Vector3(PositionX[i], 0f, -20f);
		DrillScene.Child(gi, "PfPrtTargetImpact", typeof(ParticleEmitter));
		mGround = DrillScene.Child(DrillScene.Child(gi, "PfFieldDraw"), "Ground", typeof(BoxCollider));
	}

	void Events(GameObject part, string anim, string function, params float[] times)
	{
		part.AddComponent<AvAvatarAnim>()._Events = new[] { new AvAvatarAnimEvent { _Animation = anim, _Function = function,
			_Target = mInstance, _Times = times.Select(t => new AnimData { _Time = t }).ToArray() } };
	}

	// the ball pitched: the one that leaves the pitcher's hand
	GameObject Pitch(DrillScene s)
	{
		GameObject ball = null;
		s.RunUntil(() => (ball = Enumerable.Range(0, 4).Select(i => mInstance.transform.Find("BaseBall" + i))
			.Where(b => b != null && b.gameObject.activeSelf && b.parent == mInstance.transform && b.rigidbody.velocity.z > 0f)
			.Select(b => b.gameObject).FirstOrDefault()) != null, "the pitch");
		return ball;
	}

	// how far the pitched ball is from the plate
	float ToPlate(GameObject ball) { return Vector3.Dot(mPitchMarker.transform.position - ball.transform.position, mPitchMarker.transform.forward); }

	// where the target board stands: 0 left field (the left side of the field, as LF and 3B), 1 centre, 2 right field
	static int Area(Vector3 at) { return at.x < -10f ? 0 : at.x > 20f ? 2 : 1; }

	// a swing of the remote (z over 3) as the ball comes to the plate: 0 early (the bat meets it 3.5 to 3.2 from the
	// plate), 1 in time (3.2 to 2.3) or 2 late (2.3 to 1.55); a right-handed batter pulls an early ball to left field
	void Swing(DrillScene s, GameObject ball, int timing)
	{
		float at = new[] { 3.6f, 3.2f, 2.3f }[timing];
		s.RunUntil(() => ToPlate(ball) < at, "the ball near the plate");
		EngineHost.SetRemote(0, new Vector3(0f, 0f, 4f));
		EngineHost.Step();
		EngineHost.SetRemote(0, Vector3.zero);
	}

	// the hit ball flies over the field to where it was sent (the board's trigger stands 4.5 high)
	void Reach(DrillScene s, GameObject ball, Vector3 at)
	{
		s.RunUntil(() => Vector3.Scale(ball.transform.position - at, new Vector3(1f, 0f, 1f)).magnitude < 1f, "the ball at " + at);
	}

	[Fact]
	public void AHitOnTheTargetScoresAndAStrikeDoesNot()
	{
		DrillScene s = new DrillScene("BBallBatting", DrillID.BBat, Build);
		s.Start(GameManager.Difficulty.EASY);

		// a hit: the swing timed for the target's area sends the ball onto the target
		GameObject ball = Pitch(s);
		Swing(s, ball, Area(mTarget.transform.position));
		Reach(s, ball, mTarget.transform.position);
		DrillScene.Enter(ball, mTarget);
		Assert.Equal(15, s.Score);   // the contact and the target
		Assert.Equal(3, s.Meter);

		// a strike: no swing, the ball lands behind the plate
		ball = Pitch(s);
		s.RunUntil(() => ToPlate(ball) < 0f && ball.transform.position.y < 0.1f, "the ball behind the plate");
		DrillScene.Hit(ball, mGround);
		Assert.Equal(15, s.Score);
		Assert.Equal(2, s.Meter);

		s.RunToResults();
		Assert.Equal(17, s.ResultScore);
		Assert.Equal(1, s.ResultCalories);   // one swing
	}

	// the swing's timing sends the ball: early to the batter's pull side (left field for a right-handed batter),
	// late to the other; into another area than the target's it scores the contact alone (in time: the first test)
	[Theory]
	[InlineData(0, false, 0)]
	[InlineData(2, false, 2)]
	[InlineData(0, true, 2)]
	[InlineData(2, true, 0)]
	public void TheSwingsTimingSendsTheBallToItsArea(int timing, bool leftHanded, int area)
	{
		mLeftHanded = leftHanded;
		DrillScene s = new DrillScene("BBallBatting", DrillID.BBat, Build);
		s.Player.pProfileData.pLeftHanded = leftHanded;
		s.Start(GameManager.Difficulty.EASY);
		GameObject ball = Pitch(s);
		bool onTarget = Area(mTarget.transform.position) == area;
		Swing(s, ball, timing);
		s.RunUntil(() => ball.transform.position.z < -20f, "the ball in the outfield");
		Assert.Equal(area, Area(ball.transform.position));
		if (onTarget)
			DrillScene.Enter(ball, mTarget);
		else
			DrillScene.Hit(ball, mGround);
		Assert.Equal(onTarget ? 15 : 5, s.Score);
	}
}
