using UnityEngine;

// What the scenes of the framework jobs hold, built in their plainest form, and the pointer that clicks their items.
public static class FrameworkScene
{
	// an item of a UiInterface layout: each on its own row, 60 x 20 GUI units
	public static UiItemInfo Item(string name, UiItemType type, params UiItemInfoC[] children)
	{
		sRow = (sRow + 1) % 20;
		return new UiItemInfo { _Name = name, _Type = type, _Pos = new Vector3(0, sRow * 24), _TextRect = new Rect(0, sRow * 24, 60, 20), _ChildItems = children };
	}

	static int sRow;

	public static UiItemInfo Button(string name) { return Item(name, UiItemType.BUTTON); }
	public static UiItemInfo Text(string name)
	{
		UiItemInfo text = Item(name, UiItemType.TEXT);
		text._Skin = new GUISkin();
		return text;
	}

	public static T Ui<T>(GameObject go, params UiItemInfo[] items) where T : UiInterface
	{
		T ui = (T)go.AddComponent(typeof(T));
		ui._ItemInfo = items;
		return ui;
	}

	// the persistent dialog object and the pause menu that finds it, as the first scene holds them
	public static UiGenericDB GenericDB()
	{
		UiGenericDB db = null;
		EngineHost.Build(() =>
		{
			GameObject go = new GameObject("PfUiGenericDB");
			db = Ui<UiGenericDB>(go, Text("TxtDialog"), Button("YesBtn"), Button("NoBtn"), Button("OKBtn"), Button("CloseBtn"), Button("AButton"));
			db._YesMessage = "OnYesButton";
			db._NoMessage = "OnNoButton";
			Ui<UiGenericMsgBox>(go, Text("TxtDialog"));
			Ui<UiPauseMenu>(new GameObject("PfUiPauseMenu"));
		});
		return db;
	}

	// the pointer pressed and released over the item (its centre), one frame each, after a frame that places the item
	public static void Click(UiInterface ui, string item)
	{
		EngineHost.Step();
		UiItem it = ui.FindItem(item);
		Vector2 p = ui.GUIToScreenPoint(it.LocalToRootPoint(new Vector2(30, 10)), true);
		Vector3 mouse = new Vector3(p.x, Screen.height - p.y, 0);
		EngineHost.SetMouse(mouse, true);
		EngineHost.Step();
		EngineHost.SetMouse(mouse, false);
		EngineHost.Step();
	}
}
