using UnityEngine;
using Xunit;

public class AvatarMoveTests : GameTest
{
	// the running track drill, whose runner is carried along the pieces of the track by its controller
	readonly RunningTrackTests Track = new RunningTrackTests();

	// near the end of the first piece (20 long) the runner runs on for a second without a swing: each frame it goes as
	// far as its speed asks, on the frame it goes onto the next piece what was left of the first and a frame's more
	[Fact]
	public void TheRunnerKeepsItsPaceAcrossTheJoinOfTwoTrackPieces()
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		DrillScene s = new DrillScene("RunningTrack", DrillID.Running, Track.Build);
		s.Start(GameManager.Difficulty.EASY);
		AvAvatarController runner = (AvAvatarController)s.Instance.GetComponentInChildren(typeof(AvAvatarController));
		Track.Run(s, 15, () => runner.transform.position.z < 17f);

		int joins = 0;
		for (int i = 0; i < 60; i++)
		{
			float pace = runner.Speed / 60f;
			Vector3 from = runner.transform.position;
			Spline piece = runner.mSpline;
			EngineHost.Step();
			float step = Vector3.Distance(from, runner.transform.position);
			if (runner.mSpline != piece)
			{
				joins++;
				Assert.InRange(step, pace, 2f * pace);
			}
			else
				Assert.True(Mathf.Abs(step / pace - 1f) < 0.02f, "frame " + i + ": " + step + " for " + pace);
		}
		Assert.Equal(1, joins);
		AssertNoExceptions();
	}

	[Fact]
	public void TheAvatarGoesForwardOnTheStick()
	{
		AvAvatarController controller = FrameworkScene.DrillAvatar(AvAvatarControlMode.KEYBOARD);
		EngineHost.Step();
		controller.pAvatar.pSubState = AvAvatarSubState.NORMAL;
		controller.pAvatar.pState = AvAvatarState.IDLE;
		EngineHost.SetAxis("Vertical", 1f);

		EngineHost.RunFrames(60);

		Vector3 p = controller.transform.position;
		Assert.True(p.z > 2f && Mathf.Abs(p.x) < 0.01f, "at " + p);
		Assert.NotEqual(AvAvatarState.IDLE, controller.pAvatar.pState);
	}

	[Fact]
	public void AnAnimationAskedOfTheAvatarPlaysOnItsModel()
	{
		AvAvatarController controller = FrameworkScene.DrillAvatar(AvAvatarControlMode.NONE);
		EngineHost.Step();

		controller.pAvatar.PlayAnim("Cheer", WrapMode.Once);

		Animation anim = controller.pAvatar.pAnimation;
		Assert.True(anim.IsPlaying("Cheer"));
		Assert.Equal(WrapMode.Once, anim["Cheer"].wrapMode);
	}
}
