using UnityEngine;
using Xunit;

public class AvatarCreatorTests : GameTest
{
	// the part catalogue comes from the avatar store's data or from the parts tables
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void APickedHairIsWornSavedWithTheProfileAndTheCreatorReturnsToTheMenu(bool useDB)
	{
		Transform hairPrefab = FrameworkScene.PartPrefab("PfHair01");
		PlayerManager players = FrameworkScene.Players("Ann");
		UiAVCreator ui = FrameworkScene.AvatarCreator(useDB);
		EngineHost.RunFrames(3);

		FrameworkScene.Click(ui, "BtnHair");
		UiAVMenuHair menu = (UiAVMenuHair)ui.GetComponent(typeof(UiAVMenuHair));
		EngineHost.RunFrames(10); // the icons load, one bundle a frame
		FrameworkScene.Click(menu.FindItemAt(0));

		Transform hair = AvAvatarCreator.mInstance.transform.Find(FrameworkScene.HEAD_BONE + "/Hair");
		Assert.NotNull(hair);
		Assert.Equal("TxHair01", ((Renderer)hair.GetComponent(typeof(Renderer))).material.mainTexture.name);

		FrameworkScene.Click(ui, "BtnOK");
		EngineHost.RunFrames(5);

		AvatarData saved = players.pPlayers[0].pProfileData.pAvatarParts;
		Assert.Same(saved, ProfileDisplayData.pInstance.pHeadDataAt[0]);
		Assert.Contains(saved.pParts, p => p.PartType == "Hair" && p.Geometries[0] == "AvParts.unity3d/PfHair01" && p.Textures[0] == "AvTextures.unity3d/TxHair01");
		Assert.Equal("Ann", ProfileDisplayData.pInstance.GetDisplayName(0));
		Assert.Equal("GameMenu", WiiLoadTransition.mNextLevel); // through the load transition
		AssertNoExceptions();
	}
}
