using System.IO;
using UnityEngine;
using Xunit;

public class AvatarMoveTests : GameTest
{
	// a walk map of 1-unit cells from (0, 0): "#" blocked, "." open; the first row is z = 0
	static void WalkMap(params string[] rows)
	{
		MemoryStream data = new MemoryStream();
		BinaryWriter w = new BinaryWriter(data);
		w.Write(0f); w.Write(0f); w.Write((float)rows[0].Length); w.Write((float)rows.Length);
		w.Write(1f); w.Write((ushort)rows[0].Length); w.Write((ushort)rows.Length);
		foreach (string row in rows)
			foreach (char c in row)
				w.Write((byte)(c == '#' ? 0 : 1));
		data.Position = 0;
		mpPath.Initialize(data, 0f, 0f);
	}

	public class Target : MonoBehaviour
	{
		public bool mActivated;
		void OnActivate() { mActivated = true; }
	}

	[Fact]
	public void AClickedTargetIsWalkedToRoundTheBlockedCellWithTheCameraFollowing()
	{
		WalkMap(".....", "..#..", ".....");
		AvAvatarController controller = FrameworkScene.DrillAvatar(AvAvatarControlMode.MOUSE);
		AvAvatar avatar = controller.pAvatar;
		GameObject target = new GameObject("Ball");
		target.transform.position = new Vector3(4.5f, 0, 1.5f);
		((ObClickable)target.AddComponent(typeof(ObClickable)))._Range = 1f;
		Target t = (Target)target.AddComponent(typeof(Target));
		CaAvatarCam cam = (CaAvatarCam)avatar.pAvatarCam.GetComponent(typeof(CaAvatarCam));
		EngineHost.Step();
		avatar.SetPosition(new Vector3(0.5f, 0, 1.5f));
		avatar.pSubState = AvAvatarSubState.NORMAL;
		avatar.pState = AvAvatarState.IDLE;
		cam.Init();

		target.SendMessage("OnMouseUp"); // the pointer clicked the target
		for (int i = 0; i < 120 && !t.mActivated; i++)
		{
			EngineHost.Step();
			Vector3 p = avatar.GetPosition();
			Assert.False(p.x >= 2f && p.x < 3f && p.z >= 1f && p.z < 2f, "walked into the blocked cell at " + p);
		}

		Assert.True(t.mActivated);
		Assert.True(Vector3.Distance(avatar.GetPosition(), target.transform.position) < 0.5f);
		Assert.Null(controller.mSpline);
		EngineHost.RunFrames(60);
		Vector3 behind = avatar.GetPosition() + avatar.transform.TransformDirection(cam._Offset);
		Assert.True(Vector3.Distance(behind, cam.transform.position) < 0.5f);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(AvAvatarSubState.NORMAL)] // the stick ("Vertical")
	[InlineData(AvAvatarSubState.FLYING)] // the remote tipped forward
	public void TheAvatarGoesForwardOnTheStickOrTheTippedRemote(AvAvatarSubState subState)
	{
		AvAvatarController controller = FrameworkScene.DrillAvatar(AvAvatarControlMode.KEYBOARD);
		EngineHost.Step();
		controller.pAvatar.pSubState = subState;
		controller.pAvatar.pState = AvAvatarState.IDLE;
		if (subState == AvAvatarSubState.NORMAL)
			EngineHost.SetAxis("Vertical", 1f);
		else
			EngineHost.WiiRemotes[0].acceleration = new Vector3(-0.8f, 0, 0);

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
