using UnityEngine;
using Xunit;

public class ProfileSnapTests : GameTest
{
	[Fact]
	public void ASnapDressesTheSnapAvatarInTheProfilesHeadPartsAndRendersIntoTheSlotsTexture()
	{
		FrameworkScene.PartPrefab("PfHair01");
		AvatarData.SetDefault(((TextAsset)Resources.Load("DefaultPartsData")).bytes);
		SystemScene.Start();
		ProfileSnap snap = ProfileSnap.mInstance;
		AvatarData data = AvatarData.CreateDefault();
		data.SetGeometry("Hair", "AvParts.unity3d/PfHair01", 0);
		data.SetGeometry("Top", "AvParts.unity3d/PfHair01", 0);
		ProfileDisplayData.pInstance = new ProfileDisplayData();
		ProfileDisplayData.pInstance.SetAvatarDataAtIdx(2, data);
		UiItem icon = new UiItem(new Texture2D(64, 64), 0, 0, 0);
		EngineHost.Step();

		// as the profiles menu does: enable, snap, wait for the parts, then a frame renders it
		ProfileSnap.ProfileSnapEnable(true);
		Texture texture = snap.TakeSnap(2, icon, true);
		EngineHost.RunFrames(3);

		Assert.Same(snap._TargetTextures[2], texture);
		Assert.True(ProfileSnap.pCurrentAvatar.pIsInitialized);
		Transform head = ProfileSnap.pAvatar.transform.Find(FrameworkScene.HEAD_BONE);
		Assert.NotNull(head.Find("Hair")); // the head parts only: the top stays the snap avatar's own
		Camera cam = (Camera)snap.transform.Find("SnapCamera").GetComponent(typeof(Camera));
		Assert.Same(texture, cam.targetTexture);
		Assert.Same(texture, snap.TakeSnap(2, icon, true)); // taken already
		Assert.Single(snap.mProfileTextures);
		Assert.Same(icon, snap.mProfileTextures[0].mItem);

		ProfileSnap.ProfileSnapEnable(false);
		Assert.Null(cam.targetTexture);
		AssertNoExceptions();
	}
}
