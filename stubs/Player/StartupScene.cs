// Stand-in for the engine scenes "Startup" and "LoadTransition" (not the real scenes): built in code by the start and the tests.
using UnityEngine;

// What the first scene ("Startup") holds, the objects that live through level changes, and the "LoadTransition"
// level, as plain objects with the fields a scene sets (no art).
public static class StartupScene
{
	public const string FIRST_LEVEL = "Startup";

	// dress: what a test adds to the first scene's objects before they wake
	public static void Register(System.Action dress = null)
	{
		EngineHost.RegisterLevel(FIRST_LEVEL, () => { Build(); if (dress != null) dress(); });
		EngineHost.RegisterLevel(WiiLoadTransition.TRANSITION_LEVEL, () => new GameObject("PfWiiLoadTransition", typeof(WiiLoadTransition)));
	}

	static void Build()
	{
		// first, so that its Update reads the remotes before the other scripts each frame
		GameObject wii = new GameObject("PfWiiManager");
		wii.AddComponent<WiiManager>()._InterfaceMask = new Texture2D(1, 1);
		WiiErrorTest window = wii.AddComponent<WiiErrorTest>();
		window._WindowRect = new Rect(120f, 100f, 400f, 240f);
		window._ButtonImages = new ButtonImage[0];
		window._ContiuneBtn = new Texture2D(64, 32);

		new GameObject("PfPlayerManager").AddComponent<PlayerManager>()._DefaultPartsData = Resources.Load("DefaultPartsData") as TextAsset;

		WiiLoadingScreen loading = new GameObject("PfWiiLoadingScreen").AddComponent<WiiLoadingScreen>();
		loading._FadeTexture = new Texture2D(1, 1);
		loading._FadeTime = 0.5f;

		UiGenericDB db = Ui<UiGenericDB>("PfUiGenericDB", Text("TxtDialog"), Button("YesBtn"), Button("NoBtn"), Button("OKBtn"), Button("CloseBtn"), Button("AButton"));
		db._YesMessage = "OnYesButton";
		db._NoMessage = "OnNoButton";
		db._OKMessage = "OnOKButton";
		db.gameObject.AddComponent<UiGenericMsgBox>()._ItemInfo = new UiItemInfo[] { Text("TxtDialog") };
		Ui<UiPauseMenu>("PfUiPauseMenu", Button("Resume"), Button("Retry"), Button("Help"), Button("Quit"));

		GameObject snap = new GameObject("PfProfileSnap");
		ProfileSnap snapper = snap.AddComponent<ProfileSnap>();
		snapper._TargetTextures = new RenderTexture[0];
		snapper._TargetObject = new GameObject("PfSnapAvatar");
		snapper._TargetObject.active = false;
		new GameObject("SnapCamera", typeof(Camera)).transform.parent = snap.transform;
		new GameObject("Pointlight", typeof(Light)).transform.parent = snap.transform;

		AchievementData achievements = new GameObject("PfAchievementData").AddComponent<AchievementData>();
		achievements._GameInfo = new AchievementData.GameInfo[0];
		achievements._CoinTextures = new AchievementData.CoinTextures();

		Ui<UiStartup>("PfUiStartup");
		new GameObject("PfTitleScreen");
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	static T Ui<T>(string name, params UiItemInfo[] items) where T : UiInterface
	{
		T ui = new GameObject(name).AddComponent<T>();
		ui._ItemInfo = items;
		return ui;
	}

	static UiItemInfo Button(string name) { return new UiItemInfo { _Name = name, _Type = UiItemType.BUTTON }; }
	static UiItemInfo Text(string name) { return new UiItemInfo { _Name = name, _Type = UiItemType.TEXT, _Skin = new GUISkin() }; }
}
