using UnityEngine;

// The first scene as the Player builds it, run to the title screen, and a button pressed for a frame (for every test).
static class SystemScene
{
	public static void Start(int frames = 45)
	{
		StartupScene.Register(Dress);
		EngineHost.LoadFirstLevel(StartupScene.FIRST_LEVEL);
		EngineHost.RunFrames(frames);
	}

	// what the tests' clicks, medals and snapshots need of the first scene (the stand-in holds no art): the dialogs' and
	// the pause menu's items on rows of their own, goals for each drill and their coins, seven snapshot textures and
	// an avatar with bones to dress (FrameworkScene.Avatar)
	static void Dress()
	{
		foreach (string name in new[] { "PfUiGenericDB", "PfUiPauseMenu" })
			foreach (UiInterface ui in GameObject.Find(name).GetComponents(typeof(UiInterface)))
				for (int i = 0; i < ui._ItemInfo.Length; i++)
					FrameworkScene.Place(ui._ItemInfo[i], i + 1);
		AchievementData medals = GameObject.Find("PfAchievementData").GetComponent<AchievementData>();
		medals._CoinTextures = new AchievementData.CoinTextures { _Gold = new Texture2D(8, 8), _Silver = new Texture2D(8, 8), _Bronze = new Texture2D(8, 8) };
		medals._GameInfo = new AchievementData.GameInfo[DrillData.MAX_DRILL_COUNT];
		for (int i = 0; i < medals._GameInfo.Length; i++)
			medals._GameInfo[i] = new AchievementData.GameInfo { _Drill = (DrillID)i, _Score = Goals(300, 200, 100), _Calories = Goals(30, 20, 10), _PlayTime = Goals(600, 300, 60) };
		ProfileSnap snap = GameObject.Find("PfProfileSnap").GetComponent<ProfileSnap>();
		FrameworkScene.Avatar(snap._TargetObject);
		snap._TargetTextures = new RenderTexture[7];
		for (int i = 0; i < 7; i++)
			snap._TargetTextures[i] = new RenderTexture(64, 64, 16);
	}

	static AchievementData.Goals Goals(int gold, int silver, int bronze) { return new AchievementData.Goals { _Gold = gold, _Silver = silver, _Bronze = bronze }; }

	// held for one frame; the release is seen the frame after
	public static void Press(string button, int frames)
	{
		EngineHost.PressButton(button);
		EngineHost.Step();
		EngineHost.ReleaseButton(button);
		EngineHost.RunFrames(frames);
	}

	public static void PressWii(int remote, WiiButton button, int frames)
	{
		EngineHost.PressWii(remote, button);
		EngineHost.Step();
		EngineHost.ReleaseWii(remote, button);
		EngineHost.RunFrames(frames);
	}

	// player 1 on a profile slot, as the profile menu leaves it
	public static ProfileData Player(int slot)
	{
		PlayerData player = PlayerManager.pInstance.pPlayers[0];
		player.mProfileID = slot;
		UiProfiles.mPlayerSlotIds[0].pValue = slot;
		return player.pProfileData;
	}
}
