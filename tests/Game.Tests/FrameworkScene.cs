using UnityEngine;

// What the scenes of the framework jobs hold, built in their plainest form, and the pointer that clicks their items.
public static class FrameworkScene
{
	// an item of a UiInterface layout: each on its own row, 60 x 20 GUI units (a button with no bitmap takes its place
	// and size from _TextRect)
	public static UiItemInfo Item(string name, UiItemType type, params UiItemInfoC[] children)
	{
		return Place(new UiItemInfo { _Name = name, _Type = type, _ChildItems = children }, ++sRow);
	}

	// an item put on a row (the first scene's dialogs are laid out so too)
	public static UiItemInfo Place(UiItemInfo item, int row)
	{
		item._Pos = new Vector3(0, row * 24);
		item._TextRect = new Rect(0, row * 24, 60, 20);
		return item;
	}

	static int sRow;

	public static UiItemInfo Button(string name) { return Item(name, UiItemType.BUTTON); }
	// a toggle takes its size from its skin's button background
	public static UiItemInfo Toggle(string name)
	{
		UiItemInfo toggle = Item(name, UiItemType.TOGGLE);
		toggle._Skin = new GUISkin();
		toggle._Skin.GetStyle("Button").normal.background = toggle._Skin.GetStyle("Toggle").normal.background = new Texture2D(60, 20);
		return toggle;
	}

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
		sRow = 0; // the next interface's rows start again at the top
		return ui;
	}

	// the pointer pressed and released over the item, one frame each, after a frame that places the item
	public static void Click(UiInterface ui, string item)
	{
		EngineHost.Step();
		Click(ui.FindItem(item));
	}

	public static void Click(UiItem it) { Click(Over(it)); }

	public static void Click(Vector3 mouse)
	{
		EngineHost.SetMouse(mouse, true);
		EngineHost.Step();
		EngineHost.SetMouse(mouse, false);
		EngineHost.Step();
	}

	// where the pointer is over the item on the screen: inside its top left corner (its middle if centred there)
	public static Vector3 Over(UiItem it)
	{
		Vector2 p = it.GetInterface().GUIToScreenPoint(it.LocalToRootPoint(it.GetCenterReg() ? Vector2.zero : new Vector2(2, 2)), true);
		return new Vector3(p.x, Screen.height - p.y, 0);
	}

	public const string HEAD_BONE = AvatarData.HEAD_BONE;

	// a part prefab of the AvParts bundle: an object with a renderer (a skinned one for a mesh-swapped part)
	public static Transform PartPrefab(string name)
	{
		GameObject part = EngineHost.Prefab(() =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent(name.StartsWith("PfHead") ? typeof(SkinnedMeshRenderer) : typeof(Renderer));
			return go;
		});
		EngineHost.AddBundleAsset("unity/Data/AvParts", name, part.transform);
		return part.transform;
	}

	// an avatar object with its bones, down to the head (which has a renderer) on Head_Con
	public static GameObject Avatar(string name) { return Avatar(new GameObject(name)); }

	public static GameObject Avatar(GameObject avatar)
	{
		Transform bone = avatar.transform;
		foreach (string b in (HEAD_BONE + "/Head").Split('/'))
		{
			Transform child = new GameObject(b).transform;
			child.parent = bone;
			bone = child;
		}
		bone.gameObject.AddComponent(typeof(SkinnedMeshRenderer));
		avatar.AddComponent(typeof(AvAvatar));
		((AvAvatarProperties)avatar.AddComponent(typeof(AvAvatarProperties)))._Modifiable = true;
		return avatar;
	}

	// the "AvatarCreator" level: the avatar, the creator and its UI with the hair menu, the name keyboard ("Name" is placed
	// from "Keyboard", its parent: one row up, on the row counted for it); the avatar store, or the stores given
	public static UiAVCreator AvatarCreator(bool useDB = true, params int[] stores)
	{
		Avatar("PfBuildAvatar");
		((AvAvatarCreator)new GameObject("PfAvatarCreator").AddComponent(typeof(AvAvatarCreator)))._ExitToScene = "GameMenu";
		GameObject go = new GameObject("PfUiAVCreator");
		UiAVCreator ui = Ui<UiAVCreator>(go, Button("BtnOK"), Item("Loading", UiItemType.BITMAP), Item("Keyboard", UiItemType.BUTTON, Place(Text("Name"), -1)),
			Text("Handedness"), Toggle("LeftHanded"), Toggle("RightHanded"),
			Toggle("Nunchuk"), Toggle("Balanceboard"), Button("BtnHair"), Button("BtnHead"), Button("BtnEyes"), Button("BtnAmAvatarScrollLt"));
		ui._AvatarPartsTable = (TextAsset)Resources.Load("AvatarPartsTable");
		ui._StoreIDs = stores.Length > 0 ? stores : new[] { ItemsInStoreData.STORE_TYPE_AVATAR };
		ui._DlgSettings = new SnSettings();
		ui._UseDB = useDB;
		if (!useDB)
			((AvPartAssets)new GameObject("PfPartAssets").AddComponent(typeof(AvPartAssets)))._LoadMasterTable = true;
		PartMenu<UiAVMenuHair>(go, "BtnHair");
		PartMenu<UiAVMenuHeads>(go, "BtnHead");
		PartMenu<UiAVMenuEyes>(go, "BtnEyes");
		Keyboard();
		return ui;
	}

	// a part or style menu of the creator, shown by its tab
	static void PartMenu<T>(GameObject go, string tab) where T : UiAVMenu
	{
		T menu = (T)go.AddComponent(typeof(T));
		menu._ParentInterfaceName = "UiAVCreator";
		menu._ParentBtnName = tab;
		menu._ScrollPrevBtnName = menu._SliderName = menu._LoadingItemName = "";
		menu._BitmapList = new Texture[0];
		menu._ItemInfo = new UiItemInfo[0];
		menu._MenuRect = new Rect(400, 100, 300, 300);
		menu._ItemRect = new Rect(0, 0, 100, 100);
		menu._NumRowOrCol = 3;
		menu._Visible = false;
	}

	// the name keyboard ("PfUiKbKeyboard"): its keys are the children of "Keys"
	public static UiKbKeyboard Keyboard()
	{
		UiItemInfoC[] keys = new UiItemInfoC[36];
		for (int i = 0; i < keys.Length; i++)
			keys[i] = new UiItemInfoC { _Name = "Key" + i, _Type = UiItemType.BUTTON, _TextRect = new Rect(70 + 30 * (i % 10), 30 * (i / 10), 28, 28) };
		UiKbKeyboard kb = Ui<UiKbKeyboard>(new GameObject("PfUiKbKeyboard"), Text("TxtName"), Item("Keys", UiItemType.BITMAP, keys),
			Button("OKBtn"), Button("CancelBtn"), Button("CapsBtn"), Button("ShiftBtn"), Button("BackSpaceBtn"), Button("SpacebarBtn"));
		kb._SlideDuration = 0.25f;
		kb._Visible = false;
		return kb;
	}

	// a drill's avatar: its controller (with the tuning of the walking substate, no gravity as there is
	// no ground here), its animations, and a follow camera
	public static AvAvatarController DrillAvatar(AvAvatarControlMode mode)
	{
		AvAvatarController controller = null;
		EngineHost.Build(() =>
		{
			GameObject avatar = Avatar("PfAvatar");
			avatar.AddComponent(typeof(CharacterController));
			avatar.AddComponent(typeof(Animation));
			avatar.AddComponent(typeof(AvAvatarAnim));
			controller = (AvAvatarController)avatar.AddComponent(typeof(AvAvatarController));
			controller._ControlMode = mode;
			controller._AttackAnims = new AvAvatarAttackAnims[0];
			controller._StateData = new[] { StateData(AvAvatarSubState.NORMAL) };
			GameObject cam = new GameObject("AvatarCam");
			cam.AddComponent(typeof(Camera));
			CaAvatarCam follow = (CaAvatarCam)cam.AddComponent(typeof(CaAvatarCam));
			follow._Avatar = avatar;
			follow._Offset = new Vector3(0, 2, -5);
			follow._Speed = 5;
			follow._FocusHeight = 1;
			((AvAvatar)avatar.GetComponent(typeof(AvAvatar))).pAvatarCam = cam;
		});
		return controller;
	}

	static AvAvatarStateData StateData(AvAvatarSubState state)
	{
		AvAvatarStateData data = new AvAvatarStateData { _State = state, _Gravity = 0f };
		data._StateAnims = new AvAvatarStateAnims { _State = state, _Idle = "Idle", _Walk = "Walk", _Run = "Run", _RunLeft = "Run", _RunRight = "Run", _FaceIn = "", _FaceIdle = "", _Fidgets = new string[0] };
		data._JumpValues = new AvAvatarJump { _JumpAnim = "Jump", _SuperJumpAnim = "Jump", _FallAnim = "Fall", _LandAnim = "Land" };
		return data;
	}
}
