using System.Linq;
using UnityEngine;
using Xunit;

public class BBallCatchingTests : GameTest
{
	GameObject mInstance, mAvatar, mMissed, mBravilixTrigger;
	string mHand = "R";   // the player's animations end in the hand: "R" right-handed, "L" left-handed

	// the catching scene: the player (facing the plate, the mitt on the right hand), the hitter, the pitched ball,
	// the teammate at first base who takes the throw back, and the triggers that the ball runs into
	void Build(GameObject gi)
	{
		mInstance = gi;
		BBallCatching game = gi.AddComponent<BBallCatching>();
		gi.AddComponent<BBallCatchingCM>();
		BBallScoring scoring = gi.AddComponent<BBallScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 2, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 5, _MeterValue = 1 };
		DrillScene.Calories(gi, 1f, 1f, 1f, 0f);
		BBallCatching.Difficulty pitch = new BBallCatching.Difficulty { _HitFrequency = 4f, _HitSpeed = 1f };
		game._Difficulties = new BBallCatching.Difficulties { _Easy = pitch, _Medium = pitch, _Hard = pitch };
		game._GameSounds = new BBallCatching.GameSounds { _ThrowBall = new AudioClip[3] };
		game._CommonSounds = new BBallParent.CommonSounds();
		game._GameTime = 30;

		mAvatar = DrillScene.Avatar(gi, "PfAvatarBaseballCatch");
		Transform spine = mAvatar.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J");
		DrillScene.Child(spine.Find("R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J").gameObject, "PfBaseBallMittRt");
		DrillScene.Child(spine.Find("L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J").gameObject, "PfBaseBallMittLft");
		DrillScene.Child(DrillScene.Child(spine.Find("R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J").gameObject, "R_Tmb01_J"), "R_BelowPalm");
		DrillScene.Child(DrillScene.Child(spine.Find("L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J").gameObject, "L_Tmb01_J"), "L_BelowPalm");
		Events(mAvatar.transform.Find("Legs").gameObject, ("BassballThrowIdleIn" + mHand, "IdleInDone", new[] { 1f }),
			("BaseballThrow" + mHand, "InitThrowing", new[] { 0.6f, 2f }));
		GameObject marker = DrillScene.Child(gi, "AvatarMarker");
		marker.transform.position = new Vector3(0f, 0f, 20f);
		marker.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		DrillScene.Child(gi, "PlateMarker");
		DrillScene.Child(gi, "RotateObject");
		DrillScene.Avatar(gi, "PfAvatarNPCHit");

		GameObject ball = DrillScene.Child(gi, "PfBaseBall", typeof(Rigidbody), typeof(BallCollision));
		ball.transform.position = new Vector3(0f, 1f, 0f);
		ball.GetComponent<BallCollision>()._BaseBall = gi;
		DrillScene.Child(ball, "BaseBall", typeof(SphereCollider));
		DrillScene.Child(ball, "PfPrtRunningTrail", typeof(TrailRenderer));
		DrillScene.Child(DrillScene.Child(gi, "BlobShadows"), "PfBlobToBall");

		GameObject bravilix = DrillScene.Child(gi, "PfBravilixBurkeBaseballCatch", typeof(AvAvatar), typeof(Animation));
		bravilix.transform.position = new Vector3(15f, 0f, 15f);
		Events(bravilix, ("BaseballCatch", "RemoveBallFromHand", new[] { 1f }));
		GameObject wrist = bravilix;
		foreach (string bone in "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_ForArm_J/L_Wrst_J/L_Thmb01_J/L_BelowPalm".Split('/'))
			wrist = DrillScene.Child(wrist, bone);
		DrillScene.Child(gi, "Target1B").transform.position = new Vector3(15f, 1.5f, 15f);
		mBravilixTrigger = DrillScene.Child(gi, "TriggerBravilixCatch", typeof(BoxCollider));
		mBravilixTrigger.transform.position = new Vector3(15f, 1.5f, 15f);
		mMissed = DrillScene.Child(gi, "MissedTrigger", typeof(BoxCollider));
		DrillScene.Child(gi, "LeftTrigger", typeof(BoxCollider));
		DrillScene.Child(gi, "RightTrigger", typeof(BoxCollider));
	}

	// the animation events the scene sets on an animated part: at each time of the clip, the function on the drill
	void Events(GameObject part, params (string anim, string function, float[] times)[] events)
	{
		part.AddComponent<AvAvatarAnim>()._Events = events.Select(e => new AvAvatarAnimEvent { _Animation = e.anim, _Function = e.function,
			_Target = mInstance, _Times = e.times.Select(t => new AnimData { _Time = t }).ToArray() }).ToArray();
	}

	GameObject Ball(int i) { return mInstance.transform.Find("BaseBall" + i).gameObject; }

	// the ball pitched towards the player; true when it flies to the player's left
	bool Pitched(DrillScene s, GameObject ball)
	{
		s.RunUntil(() => ball.rigidbody.useGravity && ball.rigidbody.velocity.z > 0f, "the pitch");
		return Vector3.Dot(ball.rigidbody.velocity, mAvatar.transform.right) < 0f;
	}

	// a step to one side with the Nunchuk: a thrust forward (z) to that side (x)
	static void Step(bool left)
	{
		EngineHost.WiiRemotes[0].nunchuk.acceleration = new Vector3(left ? -1f : 1f, 0f, 2f);
		EngineHost.Step();
		EngineHost.WiiRemotes[0].nunchuk.acceleration = Vector3.zero;
		EngineHost.Step();
	}

	// the ball reaches the player (it flies along z towards the player's side), or the teammate's glove
	void AtPlayer(DrillScene s, GameObject ball)
	{
		s.RunUntil(() => ball.transform.position.z > mAvatar.transform.position.z - 0.5f, "the ball at the player");
	}

	// a catch: a step to the ball's side, the ball into that side's trigger; a swing of the remote throws it back
	GameObject CatchAndThrowBack(DrillScene s)
	{
		GameObject ball = Ball(0);
		bool left = Pitched(s, ball);
		Step(left);
		AtPlayer(s, ball);
		DrillScene.Enter(ball, mInstance.transform.Find(left ? "LeftTrigger" : "RightTrigger").gameObject);
		Assert.Equal(10, s.Score);
		Assert.Equal(2, s.Meter);
		Assert.Equal(mHand + "_BelowPalm", ball.transform.parent.name);   // in the throwing hand

		EngineHost.SetRemote(0, new Vector3(0f, 0f, 2f));
		EngineHost.Step();
		EngineHost.SetRemote(0, Vector3.zero);
		s.RunUntil(() => ball.transform.parent == mInstance.transform && ball.rigidbody.useGravity, "the throw back");
		return ball;
	}

	[Fact]
	public void ABallCaughtOnItsSideScoresAndThrownBackScoresAgainAndAMissDoesNot()
	{
		DrillScene s = SportScene.StartWithNunchuk(new DrillScene("BBallCatching", DrillID.BCatch, Build));

		GameObject ball = CatchAndThrowBack(s);
		Assert.Equal(15, s.Score);
		s.RunUntil(() => (ball.transform.position - mBravilixTrigger.transform.position).magnitude < 0.5f, "the ball at first base");
		DrillScene.Enter(ball, mBravilixTrigger);

		// a miss: a step to the other side, the ball flies on past the player
		ball = Ball(1);
		bool left = Pitched(s, ball);
		Step(!left);
		AtPlayer(s, ball);
		DrillScene.Enter(ball, mInstance.transform.Find(left ? "RightTrigger" : "LeftTrigger").gameObject);
		DrillScene.Enter(ball, mMissed);
		Assert.Equal(15, s.Score);
		Assert.Equal(2, s.Meter);

		s.RunToResults();
		Assert.Equal(17, s.ResultScore);
		Assert.Equal(3, s.ResultCalories);   // two steps and a throw
	}

	// a left-handed player's catch goes to the left hand, and the left-handed throw takes it back
	[Fact]
	public void ALeftHandedPlayerHoldsTheBallInTheLeftHand()
	{
		mHand = "L";
		DrillScene s = new DrillScene("BBallCatching", DrillID.BCatch, Build);
		s.Player.pProfileData.pLeftHanded = true;
		SportScene.StartWithNunchuk(s);

		CatchAndThrowBack(s);
		Assert.Equal(15, s.Score);
	}
}
