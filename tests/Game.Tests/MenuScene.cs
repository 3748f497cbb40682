using System;
using UnityEngine;
using Xunit;

// What the "GameMenu" scene holds, in its plainest form, reached from the first scene as the program builds it;
// and the player's hand on the pointer, the D-pad and the buttons.
public abstract class MenuTest : GameTest
{
	protected UiGameMenu Menu;
	protected UiMainMenu Main;
	protected UiDrillMode Drills;
	protected UiDrillSubMenu SubMenu;
	protected UiProfiles Profiles;
	protected UiTexturePopup Popup;
	protected UiPopBackGround PopupBack;
	protected UiHighScores Scores;
	protected UiAchievements Medals;
	protected UiOptions Options;
	protected UiGetMovingCredits Credits;
	protected UiBalanceBoardCalibration BoardUi;
	protected UiPlayerMenu Players;
	protected UiLocationMenu Locations;
	protected UiSelection Selection;
	protected UiRoutines Routines;
	protected UiControlsMenu Difficulty;

	static readonly string[] LocationNames = { "Back", "Random", "Beach", "Dinosaur", "Moon", "Park", "Gym", "Stadium", "Pier", "Desert", "Forest", "City", "Arena" };

	// the first scene (SystemScene.Start), the profiles (slot, name) saved on the NAND, then the game menu at its main menu
	protected void StartMenu(params (int slot, string name)[] profiles) { StartMenu(null, profiles); }

	// ... with what the game left before it went back to the menu
	protected void StartMenu(Action before, params (int slot, string name)[] profiles)
	{
		EngineHost.RegisterLevel("GameMenu", BuildGameMenu);
		SystemScene.Start();
		foreach ((int slot, string name) p in profiles)
			SaveProfile(p.slot, p.name, null);
		if (before != null)
			before();
		ToMenu();
	}

	// the game menu loaded: the fade out, "LoadTransition", the menu, the fade in
	protected static void ToMenu()
	{
		RsResourceManager.LoadLevel("GameMenu");
		for (int i = 0; i < 600 && (Application.loadedLevelName != "GameMenu" || WiiLoadingScreen.pActive); i++)
			EngineHost.Step();
		Settle();
	}

	// a profile as the avatar creator leaves it: its name and head, and its data saved on the NAND
	protected static void SaveProfile(int slot, string name, Action<ProfileData> stats)
	{
		ProfileDisplayData.pInstance.SetDisplayName(slot - 1, name);
		ProfileDisplayData.pInstance.SetAvatarDataAtIdx(slot - 1, AvatarData.CreateDefault());
		PlayerData spare = PlayerManager.pInstance.pPlayers[3];
		spare.ResetData();
		if (stats != null)
			stats(spare.pProfileData);
		PlayerManager.SaveProfileData(slot, false, 3);
		ProfileDisplayData.Save();
		SaveDone();
		spare.mProfileID = -1;
	}

	// a slot of the Profiles menu clicked: the "AvatarCreator" level (FrameworkScene.AvatarCreator) opened on its profile,
	// the loading screen gone
	protected UiAVCreator OpenCreator(int slot, bool useDB = true, params int[] stores)
	{
		UiAVCreator creator = null;
		EngineHost.RegisterLevel("AvatarCreator", () => creator = FrameworkScene.AvatarCreator(useDB, stores));
		Click(Main, "Profiles");
		Click(Profiles, "SaveSlot" + slot);
		for (int i = 0; i < 600 && WiiLoadingScreen.pActive; i++)
			EngineHost.Step();
		return creator;
	}

	protected static void SaveDone()
	{
		for (int i = 0; i < 600 && !(WiiManager.pLastSaveComplete && WiiManager.pIsLoaded); i++)
			EngineHost.Step();
	}

	void BuildGameMenu()
	{
		GameObject root = new GameObject("PfUiGameMenu", typeof(UiClickTime));
		Menu = Ui<UiGameMenu>(root);
		WiiCursorManager cursors = (WiiCursorManager)new GameObject("PfWiiCursorManager").AddComponent(typeof(WiiCursorManager));
		cursors._MultiplayerCursorTextures = new Texture[] { new Texture2D(8, 8), new Texture2D(8, 8) };
		cursors._MultiplayerCursorDisabledTextures = cursors._MultiplayerCursorTextures;

		Main = Sub<UiMainMenu>("PfUiMainMenu", Items("Play", "Routines", "Profiles", "HighScores", "Achievements", "Options", "Credits"));

		GameObject drills = new GameObject("PfUiDrills");
		Drills = Sub<UiDrillMode>(drills, Items("Back", "Bball", "Boxing", "RunningTrack", "StepAerobics", "Pinball"));
		SubMenu = Sub<UiDrillSubMenu>(drills, Items("Back", "BballLungePass", "AnimBballLungePass", "BballShooting", "AnimBballShooting"));

		GameObject profiles = new GameObject("PfUiProfiles");
		Profiles = Sub<UiProfiles>(profiles, Item("Back"), Item("TxtDeleteMsg"), Item("TxtTitle"),
			Item("SaveSlot1", UiItemType.BUTTON, "Id", "Icon"), Item("SaveSlot2", UiItemType.BUTTON, "Id", "Icon"), Item("SaveSlot3", UiItemType.BUTTON, "Id", "Icon"),
			Item("SaveSlot4", UiItemType.BUTTON, "Id", "Icon"), Item("SaveSlot5", UiItemType.BUTTON, "Id", "Icon"), Item("SaveSlot6", UiItemType.BUTTON, "Id", "Icon"), Item("BtnIcon"));
		Profiles._Player1Tex = new Texture2D(8, 8);
		Profiles._Player2Tex = new Texture2D(8, 8);
		Popup = (UiTexturePopup)profiles.AddComponent(typeof(UiTexturePopup));
		Popup._ItemInfo = new UiItemInfo[0];
		Popup._BitmapList = new Texture[0];
		Popup._ParentInterfaceName = "UiProfiles";
		Popup._ParentBtnName = "BtnIcon";
		Popup._ScrollPrevBtnName = Popup._ScrollNextBtnName = Popup._SliderName = "";
		Popup._Textures = new Texture2D[] { new Texture2D(32, 32), new Texture2D(32, 32) };
		Popup._Visible = false;
		Popup._NumRowOrCol = 2;
		Popup._MenuRect = new Rect(200, 200, 200, 100);
		Popup._ItemRect = new Rect(0, 0, 50, 50);
		PopupBack = Ui<UiPopBackGround>(profiles, 12, Item("BtnOK"));

		Scores = Sub<UiHighScores>("PfUiHighScores", Item("Back"), Item("Drills"), Item("Routines"), Item("BkgHighScores", UiItemType.BITMAP, "TxtPrv", "TxtNext", "TxtUp", "TxtDown", "TxtDrillName",
			"BkgHighScoresDrill", "BkgHighScoresRoutines"),
			Item("Score1", UiItemType.BITMAP, "Name", "Score"), Item("Score2", UiItemType.BITMAP, "Name", "Score"), Item("Score3", UiItemType.BITMAP, "Name", "Score"),
			Item("Score4", UiItemType.BITMAP, "Name", "Score"), Item("Score5", UiItemType.BITMAP, "Name", "Score"));
		Medals = Sub<UiAchievements>("PfUiAchievements", Item("Back"), Item("BkgAchievements", UiItemType.BITMAP, "Drills", "Routines"), Item("BkgAchievementsDrill", UiItemType.BITMAP),
			Item("Coins", UiItemType.BITMAP, "Calories", "Score", "PlayTime"), Item("TxtDrillName"), Item("LScroll"), Item("RScroll"));

		GameObject options = new GameObject("PfUiCredits");
		Options = Sub<UiOptions>(options, Items("BBCheck", "Credits", "CloseBtn"));
		Credits = Sub<UiGetMovingCredits>(options, Item("CloseBtn"));
		((WiiBalanceBoardManager)options.AddComponent(typeof(WiiBalanceBoardManager))).enabled = false;
		BoardUi = Sub<UiBalanceBoardCalibration>(options, 4, Item("TextDisplay", UiItemType.TEXT), Item("AButton"), Item("BButton"));
		GameObject scroll = new GameObject("PfUiCreditsScroll");
		scroll.transform.parent = options.transform;
		Sub<UiCreditsScroll>(scroll, Item("TxtCredits", UiItemType.TEXT));

		GameObject players = new GameObject("PfUiPlayers");
		Players = Sub<UiPlayerMenu>(players, Items("Singleplayer", "Multiplayer", "Back"));
		Locations = Sub<UiLocationMenu>(players, Items(LocationNames));
		Selection = Sub<UiSelection>(players, Item("Player1", UiItemType.BITMAP, "Avatar"), Item("Player2", UiItemType.BITMAP, "Avatar"), Item("OK"), Item("Change"), Item("Back"));

		Routines = Sub<UiRoutines>("PfUiRoutines", Item("Back"), Item("BtnRoutine1"), Item("BtnRoutine2"), Item("BtnRoutine3"), Item("BtnRoutine4"), Item("BtnRoutine5"),
			Item("BtnWfRoutinesUp"), Item("BtnWfRoutinesDown"), Item("BkgRoutinesSubMenu", UiItemType.BITMAP, "TxtRoutineName", "TxtRoutineDrill1", "TxtRoutineDrill2", "TxtRoutineDrill3", "TxtRoutineDrill4", "TxtRoutineDrill5"));
		Routines._ItemInfo[8]._Invisible = true;
		Difficulty = Sub<UiControlsMenu>("PfUiRoutineDifficulty", Items("DiffLabel", "Easy", "Medium", "Hard", "Back"));

		Menu._MainMenu = Main.gameObject;
		Menu._DrillsMenu = drills;
		Menu._ProfilesMenu = profiles;
		Menu._HighScores = Scores.gameObject;
		Menu._Achievements = Medals.gameObject;
		Menu._CreditsMenu = options;
		Menu._PlayersMenu = players;
		Menu._RoutinesMenu = Routines.gameObject;
		Menu._RoutineDifficulty = Difficulty.gameObject;
		Menu._GameMenuBackgroundObjs = new GameObject[] { new GameObject("BkgMainMenu"), new GameObject("BkgProfiles"), new GameObject("BkgDrills") };
		Menu._CursorManager = cursors;
		Menu._Ambience = new GameObject("Ambience", typeof(AudioSource), typeof(SnChannel));
		Menu._Ambience.audio.clip = new AudioClip();
		Menu._Ambience.audio.loop = true;
	}

	// a sub-menu of the game menu: off until the game menu turns to it, D-pad focus on
	T Sub<T>(string objectName, params UiItemInfo[] items) where T : UiInterface { return Sub<T>(new GameObject(objectName), items); }

	static T Sub<T>(GameObject go, params UiItemInfo[] items) where T : UiInterface { return Sub<T>(go, 0, items); }

	static T Sub<T>(GameObject go, int cell, params UiItemInfo[] items) where T : UiInterface
	{
		T ui = Ui<T>(go, cell, items);
		ui._IsFocusEffectEnabled = true;
		ui.enabled = false;
		return ui;
	}

	// the items are laid out in four columns from the given cell on (interfaces on one object take other cells)
	static T Ui<T>(GameObject go, params UiItemInfo[] items) where T : UiInterface { return Ui<T>(go, 0, items); }

	static T Ui<T>(GameObject go, int cell, params UiItemInfo[] items) where T : UiInterface
	{
		for (int i = 0; i < items.Length; i++)
			items[i]._Pos = new Vector3(20 + ((i + cell) % 4) * 190, 20 + ((i + cell) / 4) * 56, 0);
		return FrameworkScene.Ui<T>(go, items);
	}

	static UiItemInfo[] Items(params string[] names) { return Array.ConvertAll(names, n => Item(n)); }

	// an item of a 40x40 placeholder bitmap (a text item: a 40x40 text rect), its children 12x12 bitmap items to its right
	protected static UiItemInfo Item(string name, UiItemType type = UiItemType.BUTTON, params string[] children)
	{
		UiItemInfo info = new UiItemInfo { _Name = name, _Type = type };
		if (type == UiItemType.TEXT)
		{
			info._Skin = new GUISkin();
			info._TextRect = new Rect(0, 0, 40, 40);
		}
		else
			info._Bitmap = new Texture2D(40, 40);
		info._ChildItems = Array.ConvertAll(children, (c) => new UiItemInfoC { _Name = c, _Type = UiItemType.BITMAP, _Bitmap = new Texture2D(12, 12) });
		for (int i = 0; i < children.Length; i++)
			info._ChildItems[i]._Pos = new Vector3(45 + 14 * i, 0, 0);
		return info;
	}

	//--------------------------------------------------------------------- the player's hand

	// what a menu change takes: the old menu slides out, the new one slides in
	protected static void Settle() { EngineHost.RunFrames(60); }

	// the menu shown now
	protected UiInterface Current { get { return Menu.GetUiInterfaceFromState(Menu.pMenuState); } }

	// points at the middle of the item
	protected static Vector3 Point(UiInterface ui, string name)
	{
		UiItem item = ui.FindItem(name);
		Assert.NotNull(item);
		Vector3 pointer = FrameworkScene.Over(item);
		EngineHost.SetMouse(pointer, false);
		EngineHost.Step();
		return pointer;
	}

	// points at the item, presses and lets go of the A button (the pointer's click), then lets the menu settle
	protected static void Click(UiInterface ui, string name)
	{
		FrameworkScene.Click(Point(ui, name));
		Settle();
	}

	protected static void Press(string button) { SystemScene.Press(button, 60); }

	protected static void PressWii(int remote, WiiButton button, int frames = 60) { SystemScene.PressWii(remote, button, frames); }
}
