using UnityEngine;

// The first scene as the Player builds it, run to the title screen, and the input the system jobs use.
static class SystemScene
{
	public static void Start(int frames = 45)
	{
		StartupScene.Register();
		EngineHost.LoadFirstLevel(StartupScene.FIRST_LEVEL);
		EngineHost.RunFrames(frames);
	}

	// a drill level holding the drill's cursor manager; the drill's own state machine stays off
	public static void Drill(bool inside)
	{
		EngineHost.RegisterLevel("Boxing", () =>
		{
			GameObject manager = new GameObject("PfGameManager", typeof(WiiCursorManager), typeof(GameManager));
			manager.GetComponent<GameManager>().enabled = false;
			WiiCursorManager cursors = manager.GetComponent<WiiCursorManager>();
			cursors._MultiplayerCursorTextures = cursors._MultiplayerCursorDisabledTextures = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
		});
		Application.LoadLevel("Boxing");
		EngineHost.Step();
		WiiManager.pInsideDrill = inside;
	}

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
