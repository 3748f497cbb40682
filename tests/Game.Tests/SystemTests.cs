using System.IO;
using UnityEngine;
using Xunit;

// Startup, level change, low-memory reset, persisted values, save data and its error message.
public class SystemTests : GameTest
{
	// the movies play once the saves are read, then the title screen; continue counts after frame 40 only
	[Theory]
	[InlineData(45, "GameMenu")]
	[InlineData(10, "Startup")]
	public void StartupShowsTheTitleScreenAndContinuesToTheGameMenu(int frames, string level)
	{
		SystemScene.Start(frames);
		Assert.True(WiiManager.pStartComplete);
		Assert.False(WiiManager.mIsIntroMoviePlaying);
		Assert.NotNull(GameObject.Find("PfTitleScreen"));

		SystemScene.Press("ContinueTransition", 40);

		Assert.Equal(level, Application.loadedLevelName);
		AssertNoExceptions();
	}

	// the fade saves the marked profile, then "LoadTransition", the level, and the fade-in the level asks for
	[Fact]
	public void LevelChangeSavesDuringTheFadeAndPassesThroughLoadTransition()
	{
		SystemScene.Start();
		SystemScene.Player(0).Save();

		RsResourceManager.LoadLevel("GameMenu");
		RsResourceManager.LoadLevel("AvatarCreator");
		int frames = 0;
		for (; Application.loadedLevelName != "LoadTransition" && frames < 100; frames++)
			EngineHost.Step();
		Assert.True(frames >= 30, "the fade lasts 0.5 s");
		Assert.True(File.Exists(Path.Combine(EngineHost.NandFolder, "user0_file")));
		EngineHost.RunFrames(10);
		Assert.Equal("GameMenu", Application.loadedLevelName);
		Assert.True(WiiLoadingScreen.pActive);

		RsResourceManager.DestroyLoadScreen();
		EngineHost.RunFrames(40);

		Assert.False(WiiLoadingScreen.pActive);
		AssertNoExceptions();
	}

	// below its limit, the level change restarts the app, which reloads the players and goes on to the level
	[Fact]
	public void LowMemoryResetsTheAppThenResumesAtTheLevelWithThePlayers()
	{
		SystemScene.Start();
		SystemScene.Player(2).pWeight = 80;
		PlayerManager.SaveProfileData(2, false, 0);
		EngineHost.RunFrames(5);
		PlayerManager before = PlayerManager.pInstance;
		EngineHost.SetLargestFreeBlock(2, 0x400000);

		SystemScene.Press("ContinueTransition", 100);

		Assert.NotSame(before, PlayerManager.pInstance);
		Assert.Equal("GameMenu", Application.loadedLevelName);
		Assert.Equal(2, PlayerManager.pInstance.pPlayers[0].mProfileID);
		Assert.Equal(80, PlayerManager.pInstance.pPlayers[0].pProfileData.pWeight);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(1u, 0x1FFFFFu, true)]
	[InlineData(1u, 0x200000u, false)]
	[InlineData(2u, 0x4FFFFFu, true)]
	public void ALevelChangeNeedsAResetWhenAFreeBlockIsBelowItsLimit(uint heap, uint bytes, bool reset)
	{
		EngineHost.SetLargestFreeBlock(heap, bytes);
		Assert.Equal(reset, ProductConfig.DoesLevelChangeRequireReset("Startup", "GameMenu"));
	}

	// values set before a level change and a restart read back after them; unset ones keep their initial value
	[Fact]
	public void PersistedValuesOutliveLevelChangesAndRestarts()
	{
		SystemScene.Start();
		UiProfiles.mPlayerSlotIds[1].pValue = 3;
		UiGameMenu.pQuitToMainMenu = true;

		Application.LoadLevel("GameMenu");
		EngineHost.Step();
		Application.Execute("");
		EngineHost.Step();

		Assert.Equal(3, UiProfiles.mPlayerSlotIds[1].pValue);
		Assert.True(UiGameMenu.pQuitToMainMenu);
		Assert.Equal(-1, UiProfiles.mPlayerSlotIds[0].pValue);
	}

	// a profile, its avatar and a high score saved, the console restarted, then read back from the NAND
	[Fact]
	public void AProfileItsAvatarAndAHighScoreRoundTripThroughTheNand()
	{
		SystemScene.Start();
		ProfileData profile = SystemScene.Player(1);
		profile.pWeight = 65;
		profile.pAvatarParts.SetStyleTexture("Hair", "HairRed");
		PlayerManager.SaveProfileData(1, true, 0);
		ProductData.pInstance.CheckScoreAndUpdateHighScores(3, 1, 500);
		ProductData.pInstance.Save();
		EngineHost.RunFrames(15);

		Application.Execute("");
		EngineHost.Step();
		SystemScene.Player(1).mToBeLoaded = true;
		WiiManager.LoadUserDataBySlot(1);
		EngineHost.RunFrames(15);

		Assert.True(WiiManager.pIsLoaded);
		profile = PlayerManager.pInstance.pPlayers[0].pProfileData;
		Assert.True(profile.pLeftHanded);
		Assert.Equal(65, profile.pWeight);
		Assert.Equal("HairRed", System.Array.Find(profile.pAvatarParts.pParts, p => p.PartType == "Hair").Textures[0]);
		Assert.Equal(500, ProductData.pInstance.GetHighScores(3).mEntries[0].mScore);
		AssertNoExceptions();
	}

	// the saves' error path: a profile file that does not read back shows the NAND message until A
	[Fact]
	public void ADamagedProfileFileShowsTheSaveDataMessageUntilA()
	{
		SystemScene.Start();
		File.WriteAllBytes(Path.Combine(EngineHost.NandFolder, "user1_file"), new byte[] { 4, 0, 0, 0, 1, 2, 3, 4 });
		ProfileDisplayData.pInstance.SetDisplayName(0, "Ann");
		SystemScene.Player(1).mToBeLoaded = true;
		WiiManager.LoadUserDataBySlot(1);
		EngineHost.RunFrames(10);

		Assert.Equal(WiiMessageType.NO_SAVE_DATA_14, WiiManager.pWiiMessage);
		Assert.False(WiiManager.pIsLoaded);

		SystemScene.PressWii(0, WiiButton.A, 1);

		Assert.Equal(WiiMessageType.None, WiiManager.pWiiMessage);
		Assert.True(WiiManager.pIsLoaded);
	}
}
