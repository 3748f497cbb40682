using System.Linq;
using UnityEngine;
using Xunit;

public class PinballTests : GameTest
{
	PinballDrill mGame;
	GameObject mBall, mLane, mSpinner, mBumper, mWell, mStart, mFlipper;
	float mFlipperSpin;
	DrillScene mScene;
	int mMeter;   // the meter shown last before the end

	// the pinball scene: the table's first layout (its bumpers by difficulty, the flippers, the playing field, the
	// plunger, the launch lane's one-way box, the start marker, a spinner, a big bumper, the drain), the two other
	// layouts, the ball, the target that the drill copies along its target group, the camera
	void Build(GameObject gi)
	{
		PinballDrill game = mGame = gi.AddComponent<PinballDrill>();
		gi.AddComponent<PinballDrillCM>();
		PinballScoring scoring = gi.AddComponent<PinballScoring>();
		scoring._SpinnerHit = new GameScoring.ActionEntry { _ScoreValue = 5 };
		scoring._OvalBumperHit = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 1 };
		scoring._TargetHit = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 2 };
		scoring._TriangleBumperHit = scoring._DoubleStickBumperHit = new GameScoring.ActionEntry { _ScoreValue = 10 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.5f, 10).ToArray());

		GameObject layout = DrillScene.Child(gi, "PfGamelayout01");
		DrillScene.Child(gi, "PfGamelayout02");
		DrillScene.Child(gi, "PfGamelayout03");
		GameObject bumpers = DrillScene.Child(layout, "Bumpers");
		foreach (string level in new[] { "Easy", "Medium", "Hard" })
			DrillScene.Child(bumpers, level);
		mBumper = DrillScene.Child(bumpers.transform.Find("Easy").gameObject, "BigBumper", typeof(SphereCollider), typeof(PBBumperScript));
		GameObject flippers = DrillScene.Child(layout, "Flippers");
		mFlipper = DrillScene.Child(flippers, "PfFlipperLeft", typeof(Rigidbody), typeof(BoxCollider));
		DrillScene.Child(flippers, "PfFlipperRight", typeof(Rigidbody), typeof(BoxCollider));
		DrillScene.Child(DrillScene.Child(layout, "PfPinballDraw01"), "PlayingField");
		DrillScene.Child(layout, "PrSpringPlunger");
		DrillScene.Child(layout, "TargetObjects");
		DrillScene.Child(DrillScene.Child(layout, "Vertical_TargetGroup_Left"), "Slot");
		mStart = DrillScene.Child(layout, "StartMarker", typeof(BoxCollider));
		mLane = DrillScene.Child(DrillScene.Child(layout, "Triggers"), "OneWayBox", typeof(BoxCollider));
		mLane.collider.isTrigger = true;
		mSpinner = DrillScene.Child(layout, "Spinner", typeof(PinballSpinnerScore));
		mWell = DrillScene.Child(layout, "BottomWellTrigger", typeof(BoxCollider));
		mBall = DrillScene.Child(gi, "Pinball", typeof(Rigidbody), typeof(SphereCollider), typeof(PBBallBehaviourScript));
		DrillScene.Child(gi, "PfTarget");
		gi.transform.Find("Camera").gameObject.AddComponent<PinballCamera>();
		game._NumberParticles = new GameObject[0];
		game._GameSounds = new PinballDrill.GameSounds();
		game._MaxDistanceForPlunger = 1f;
		game._GameTime = 30;
	}

	// the player's launch of each ball, then the physics, as the ball runs the table: up the lane and out of it, through
	// the spinner (turned over), off the big bumper, through the first target, down to the flippers, where a flipper
	// swinging sends it up again
	void Roll(bool flip, System.Action launch)
	{
		Launch(flip, launch);
		while (SportScene.Running)
		{
			foreach (Vector3 forward in new[] { Vector3.up, Vector3.down, Vector3.forward })
			{
				mSpinner.transform.forward = forward;
				Frames(1, flip);
			}
			DrillScene.Hit(mBumper, mBall);
			DrillScene.Enter(mBall, mScene.Instance.transform.Find("PfGamelayout01/Vertical_TargetGroup_Left/PfTarget1").gameObject);
			mFlipperSpin = mFlipper.rigidbody.angularVelocity.magnitude;
			if (!Frames(40, flip))
			{
				DrillScene.Enter(mBall, mWell);
				return;
			}
		}
	}

	// the ball at the start, launched and out of the lane
	void Launch(bool flip, System.Action launch)
	{
		DrillScene.Enter(mBall, mStart);
		while (SportScene.Running && !mGame.pPlungerReleased)
		{
			launch();
			Frames(1, flip);
		}
		Frames(20, flip);
		mBall.SendMessage("OnTriggerExit", mLane.collider);
	}

	// Plus pressed for a frame
	static void Plus()
	{
		EngineHost.SetRemote(0, Vector3.zero, WiiButton.PLUS);
		EngineHost.Step();
	}

	// frames as the ball rolls down, the player holding A (the flippers up) for the last ten when flip; whether a
	// flipper swung
	bool Frames(int n, bool flip)
	{
		for (int i = 0; i < n && SportScene.Running; i++)
		{
			if (flip && n - i == 10)
				EngineHost.SetRemote(0, Vector3.zero, WiiButton.A);
			EngineHost.Step();
			if (mGame.mUi.mTimer > 0f)
				mMeter = mScene.Meter;
		}
		EngineHost.SetRemote(0, Vector3.zero);
		return mFlipper.rigidbody.angularVelocity.magnitude > mFlipperSpin;
	}

	// a good run launches each ball (Plus) and holds A as it comes down to the flippers; a poor one lets it drain
	[Theory]
	[InlineData(true, 1445, 10, 1)]   // 35 a run down the table (spinner 5, bumper 10, target 20), 0.5 a pull or release
	[InlineData(false, 675, 10, 20)]  // a launch for each run
	public void FlippersKeepTheBallScoring(bool flip, int score, int meter, int calories)
	{
		DrillScene s = mScene = new DrillScene("Pinball", DrillID.BalPinball, Build);
		s.Start(GameManager.Difficulty.EASY);
		while (SportScene.Running)
			Roll(flip, Plus);
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, mMeter, s.ResultCalories));
	}

	// on the board a dip that loads it launches the ball, and the weight on the board tilts the table
	[Fact]
	public void OnTheBoardADipLaunches()
	{
		DrillScene s = mScene = new DrillScene("Pinball", DrillID.BalPinball, Build);
		SportScene.StartOnBoard(s, InputStyle.REMOTE_WITH_BALANCE_BOARD);
		while (SportScene.Running)
			Roll(true, () =>
			{
				EngineHost.SetBoard(12, 12, 12, 12);
				EngineHost.Step();
				EngineHost.SetBoard(10, 10, 10, 10);
			});
		s.RunToResults();
		Assert.Equal((1445, 1), (s.ResultScore, s.ResultCalories));   // the good run; standing still tilts nothing
	}

	// on medium the table has the medium bumpers alone, and a tilt of the remote (z) turns the ball by the medium tilt
	// (400) through the torque impulse (60) for a physics step
	[Fact]
	public void OnMediumTheTableHasTheMediumBumpersAndTilt()
	{
		DrillScene s = mScene = new DrillScene("Pinball", DrillID.BalPinball, Build);
		s.Start(GameManager.Difficulty.MEDIUM);
		Transform bumpers = s.Instance.transform.Find("PfGamelayout01/Bumpers");
		Assert.Equal((false, true, false), (bumpers.Find("Easy").gameObject.active, bumpers.Find("Medium").gameObject.active, bumpers.Find("Hard").gameObject.active));
		Launch(false, Plus);
		mBall.rigidbody.velocity = Vector3.zero;   // the ball slowed down on the table
		EngineHost.SetRemote(0, new Vector3(0f, 0f, 1f));
		EngineHost.Step();
		Assert.Equal(60f * 400f * Time.fixedDeltaTime, mBall.rigidbody.angularVelocity.magnitude, 1);
	}
}
