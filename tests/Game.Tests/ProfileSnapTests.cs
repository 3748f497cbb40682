using UnityEngine;
using Xunit;

public class ProfileSnapTests : GameTest
{
	[Fact]
	public void EachSnapDressesTheSnapAvatarInItsOwnProfilesHeadPartsAndRendersIntoTheSlotsTexture()
	{
		FrameworkScene.PartPrefab("PfHair01");
		FrameworkScene.PartPrefab("PfHat01");
		AvatarData.SetDefault(((TextAsset)Resources.Load("DefaultPartsData")).bytes);
		SystemScene.Start();
		ProfileSnap snap = ProfileSnap.mInstance;
		AvatarData picked = AvatarData.CreateDefault();
		picked.SetGeometry("Hair", "AvParts.unity3d/PfHair01", 0);
		picked.SetGeometry("Hat", "AvParts.unity3d/PfHat01", 0);
		picked.SetGeometry("Top", "AvParts.unity3d/PfHair01", 0);
		ProfileDisplayData.pInstance = new ProfileDisplayData();
		ProfileDisplayData.pInstance.SetAvatarDataAtIdx(2, picked);
		ProfileDisplayData.pInstance.SetAvatarDataAtIdx(3, AvatarData.CreateDefault()); // nothing picked
		UiItem icon = new UiItem(new Texture2D(64, 64), 0, 0, 0);
		EngineHost.Step();

		// as the profiles menu does in one visit: enable, snap a profile, wait for its parts, a frame renders it, the next
		ProfileSnap.ProfileSnapEnable(true);
		Texture texture = snap.TakeSnap(2, icon, true);
		EngineHost.RunFrames(3);

		Assert.Same(snap._TargetTextures[2], texture);
		Assert.True(ProfileSnap.pCurrentAvatar.pIsInitialized);
		Transform head = ProfileSnap.pAvatar.transform.Find(FrameworkScene.HEAD_BONE);
		Assert.NotNull(head.Find("Hair")); // the head parts only: the top stays the snap avatar's own
		Assert.NotNull(head.Find("Hat"));
		Camera cam = (Camera)snap.transform.Find("SnapCamera").GetComponent(typeof(Camera));
		Assert.Same(texture, cam.targetTexture);
		Assert.Same(texture, snap.TakeSnap(2, icon, true)); // taken already

		Texture second = snap.TakeSnap(3, icon, true);
		EngineHost.RunFrames(3);

		Assert.Same(snap._TargetTextures[3], second);
		Assert.Same(second, cam.targetTexture);
		Assert.Null(head.Find("Hair")); // the defaults: neither the hair nor the hat of the profile snapped before
		Assert.Null(head.Find("Hat"));
		Assert.Equal(2, snap.mProfileTextures.Count);

		ProfileSnap.ProfileSnapEnable(false);
		Assert.Null(cam.targetTexture);
		AssertNoExceptions();
	}
}
