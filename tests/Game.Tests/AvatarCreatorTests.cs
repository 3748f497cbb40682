/*
 * Drives the avatar creator as a player would: StartMenu sets up a profile, OpenCreator opens the
 * creator, and clicks on its buttons and menu items are followed by frames so assets can load. The
 * avatar's bones and materials, the saved AvatarData and the profile are then checked. The last
 * tests skip the menus and work a style table or AvatarData on a bare avatar directly.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AvatarCreatorTests : MenuTest
{
	// the part catalogue comes from the avatar store's data or from the parts tables
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void APickedHairIsWornSavedWithTheProfileAndTheCreatorReturnsToTheMenu(bool useDB)
	{
		FrameworkScene.PartPrefab("PfHair01");
		StartMenu((1, "Ann"));
		UiAVCreator ui = OpenCreator(1, useDB);

		FrameworkScene.Click(ui, "BtnHair");
		UiAVMenuHair menu = (UiAVMenuHair)ui.GetComponent(typeof(UiAVMenuHair));
		EngineHost.RunFrames(10); // the icons load, one bundle a frame
		FrameworkScene.Click(menu.FindItemAt(0));

		Transform hair = AvAvatarCreator.mInstance.transform.Find(FrameworkScene.HEAD_BONE + "/Hair");
		Assert.NotNull(hair);
		Assert.Equal("TxHair01", ((Renderer)hair.GetComponent(typeof(Renderer))).material.mainTexture.name);

		FrameworkScene.Click(ui, "BtnOK");
		AvatarData saved = PlayerManager.pInstance.pPlayers[0].pProfileData.pAvatarParts;
		// This uses Same, not Equal, because the profile's saved parts and the display's head data
		// for slot 0 must be one object.
		Assert.Same(saved, ProfileDisplayData.pInstance.pHeadDataAt[0]);
		// Parts are stored as bundle/asset paths, so the picked hair is kept as
		// AvParts.unity3d/PfHair01 with its TxHair01 texture.
		Assert.Contains(saved.pParts, p => p.PartType == "Hair" && p.Geometries[0] == "AvParts.unity3d/PfHair01" && p.Textures[0] == "AvTextures.unity3d/TxHair01");
		Assert.Equal("Ann", ProfileDisplayData.pInstance.GetDisplayName(0));

		EngineHost.RunFrames(60); // the fade out, "LoadTransition", the game menu
		Assert.Equal("GameMenu", Application.loadedLevelName);
		AssertNoExceptions();
	}

	// each store the creator is given is loaded in turn; the catalogue is ready after the last
	[Fact]
	public void EveryStoreGivenIsLoadedBeforeTheCatalogueIsReady()
	{
		StartMenu((1, "Ann"));
		// Two store types are given, so loading must go on past the avatar store to the item
		// store.
		UiAVCreator ui = OpenCreator(1, true, ItemsInStoreData.STORE_TYPE_AVATAR, ItemsInStoreData.STORE_TYPE_ITEM);
		FrameworkScene.Click(ui, "BtnHair"); // the first part menu shown loads the catalogue
		EngineHost.RunFrames(3);

		// The item store having items shows that the second store was loaded as well as the first.
		Assert.False(AvPartAssets.mIsLoading);
		Assert.NotNull(ItemsInStoreData.FindStore(ItemsInStoreData.STORE_TYPE_ITEM).mItems);
		AssertNoExceptions();
	}

	[Fact]
	public void ANewHeadKeepsTheFaceTheAvatarHad()
	{
		// A fresh mesh is put on the prefab so the Same check below can tell whether the new head
		// took the prefab's mesh.
		Transform headPrefab = FrameworkScene.PartPrefab("PfHead01");
		((SkinnedMeshRenderer)headPrefab.GetComponent(typeof(SkinnedMeshRenderer))).sharedMesh = new Mesh();
		StartMenu((1, "Ann"));
		UiAVCreator ui = OpenCreator(1);
		Renderer head = (Renderer)AvAvatarCreator.mInstance.transform.Find(FrameworkScene.HEAD_BONE + "/Head").GetComponent(typeof(Renderer));
		Texture eyes = new Texture2D(8, 8);
		// An eye texture is set on the old head before the swap, and it must still be there once
		// the new head's mesh and texture come in.
		head.material.SetTexture(AvPart.SHADER_PROP_EYES, eyes);

		FrameworkScene.Click(ui, "BtnHead");
		EngineHost.RunFrames(10);
		FrameworkScene.Click(((UiAVMenuHeads)ui.GetComponent(typeof(UiAVMenuHeads))).FindItemAt(0));

		Assert.Same(((SkinnedMeshRenderer)headPrefab.GetComponent(typeof(SkinnedMeshRenderer))).sharedMesh, ((SkinnedMeshRenderer)head).sharedMesh);
		Assert.Equal("TxHead01", head.material.mainTexture.name);
		Assert.Same(eyes, head.material.GetTexture(AvPart.SHADER_PROP_EYES));
		AssertNoExceptions();
	}

	// a head of the store without its part data shows the item's own icon
	[Fact]
	public void AHeadWithoutPartDataShowsTheItemsIcon()
	{
		StartMenu((1, "Ann"));
		string store = ((TextAsset)Resources.Load("AvatarPartsTable")).text;
		// The lazy pattern cuts each entry from a Head part name to its nearest </Part>, and the
		// trimmed table is loaded as the avatar store.
		ItemsInStoreData.Load(ItemsInStoreData.STORE_TYPE_AVATAR, Encoding.UTF8.GetBytes(Regex.Replace(store, "<Part><PartName>Head<.*?</Part>", "")), null);
		UiAVCreator ui = OpenCreator(1);

		FrameworkScene.Click(ui, "BtnHead");
		EngineHost.RunFrames(10);

		Assert.Equal("IcoHead01", ((UiAVMenuHeads)ui.GetComponent(typeof(UiAVMenuHeads))).FindItemAt(0).GetTexture().name);
		AssertNoExceptions();
	}

	// a level whose scene avatar is not modifiable edits its own avatar, shown once its data is ready
	[Fact]
	public void ALevelsOwnAvatarIsShownOnceItsDataIsReady()
	{
		StartMenu((1, "Ann"));
		GameObject local = null;
		// The level's builder marks the scene's PfBuildAvatar as not modifiable and hands
		// PfLocalAvatar to the creator as its local avatar.
		EngineHost.RegisterLevel("AvatarCreator", () =>
		{
			FrameworkScene.AvatarCreator();
			((AvAvatarProperties)GameObject.Find("PfBuildAvatar").GetComponent(typeof(AvAvatarProperties)))._Modifiable = false;
			local = FrameworkScene.Avatar("PfLocalAvatar");
			((AvAvatarCreator)GameObject.Find("PfAvatarCreator").GetComponent(typeof(AvAvatarCreator)))._LocalAvatar = local;
		});
		Click(Main, "Profiles");
		Click(Profiles, "SaveSlot1");
		EngineHost.RunFrames(120);

		Assert.Same(local, AvAvatarCreator.mInstance);
		// An enabled head renderer shows that the avatar was revealed once its data was ready.
		Assert.True(((Renderer)local.transform.Find(FrameworkScene.HEAD_BONE + "/Head").GetComponent(typeof(Renderer))).enabled);
		AssertNoExceptions();
	}

	// a style table that its bundle lacks is passed over, and the next one in the list still loads
	[Fact]
	public void AStyleTableItsBundleLacksIsPassedOver()
	{
		Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
		// This is a tab-separated collection with one table, tnList, made of an int column
		// tfUnlock and a tfTable column, and both rows point at a tnNone table.
		UtDataIO.TableCollectionResAssign(Encoding.UTF8.GetBytes("[tnList]\ntfUnlock:int\ttfTable\n0\tAvIcons.unity3d/TbNone/tnNone\n0\tAvNone.unity3d/TbNone/tnNone\n"), tables);
		AvPart.SharedStyle styles = new AvPart.SharedStyle();
		styles.pStyleListRec = new UtTable.Record(tables["tnList"], 0);

		styles.SetupStyles();
		EngineHost.RunFrames(3);

		// Nothing is pending after three frames, so the first missing table did not hold up the
		// second.
		Assert.False(styles.pHasPendingStyles);
		AssertNoExceptions();
	}

	[Fact]
	public void PickedEyesOpenAndBlinkOnTheHeadAndAreSaved()
	{
		StartMenu((1, "Ann"));
		UiAVCreator ui = OpenCreator(1);
		Transform head = AvAvatarCreator.mInstance.transform.Find(FrameworkScene.HEAD_BONE + "/Head");
		// The blink component is added by hand so the picked eyes have somewhere to put their open
		// and closed textures.
		AvAvatarBlink blink = (AvAvatarBlink)head.gameObject.AddComponent(typeof(AvAvatarBlink));

		FrameworkScene.Click(ui, "BtnEyes");
		EngineHost.RunFrames(10);
		FrameworkScene.Click(((UiAVMenuEyes)ui.GetComponent(typeof(UiAVMenuEyes))).FindItemAt(0));

		Assert.Equal("TxEyesOpen01", blink._EyesOpen.name);
		Assert.Equal("TxEyesClosed01", blink._EyesClosed.name);
		Assert.Contains(AvAvatarCreator.mAvatarData.pParts, p => p.PartType == "Eyes" && p.Textures[0] == "AvTextures.unity3d/TxEyesOpen01" && p.Textures[1] == "AvTextures.unity3d/TxEyesClosed01");
		AssertNoExceptions();
	}

	[Fact]
	public void HandednessAndControlsChosenInTheCreatorAreSavedWithTheProfile()
	{
		StartMenu((1, "Ann"));
		UiAVCreator ui = OpenCreator(1);
		Assert.Equal("Handedness: Right", ui.FindItem("Handedness").GetText());

		FrameworkScene.Click(ui, "LeftHanded");
		FrameworkScene.Click(ui, "Balanceboard");
		FrameworkScene.Click(ui, "BtnOK");

		ProfileData profile = PlayerManager.pInstance.pPlayers[0].pProfileData;
		// mToBeSaved is set along with the handedness, so OK marks the profile for saving.
		Assert.True(profile.pLeftHanded && profile.mToBeSaved);
		Assert.Equal(InputStyle.NUNCHUK_WITH_BALANCE_BOARD, profile.pInputStyle);
	}

	[Fact]
	public void HoldingTheArrowTurnsTheAvatarAtItsSpeed()
	{
		StartMenu((1, "Ann"));
		UiAVCreator ui = OpenCreator(1);
		UiItem arrow = ui.FindItem("BtnAmAvatarScrollLt");

		EngineHost.SetMouse(FrameworkScene.Over(arrow), true);
		EngineHost.RunFrames(60);

		// After 60 frames with the mouse held on the left arrow, the yaw must equal _RotationSpeed
		// to one decimal place.
		Assert.Equal(ui._RotationSpeed, AvAvatarCreator.mInstance.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void AnAvatarBuiltFromAProfilesPartsWearsThemOnceTheyLoad()
	{
		FrameworkScene.PartPrefab("PfHair01");
		AvatarData.SetDefault(((TextAsset)Resources.Load("DefaultPartsData")).bytes);
		AvatarData data = AvatarData.CreateDefault();
		data.SetGeometry("Hair", "AvParts.unity3d/PfHair01", 0);
		data.SetStyleTexture("Hair", "AvTextures.unity3d/TxHair01");
		// NULL stands for no hat rather than a path, and the Hat object made under the head below
		// is what it takes off.
		data.SetGeometry("Hat", "NULL", 0);
		// No prefab is made for PfTop99, so this part fails to load.
		data.SetGeometry("Top", "AvParts.unity3d/PfTop99", 0);
		data.SetStyleTexture("Eyes", "AvTextures.unity3d/TxEyesOpen01", 0);
		GameObject avatar = FrameworkScene.Avatar("Avatar");
		Transform head = avatar.transform.Find(FrameworkScene.HEAD_BONE);
		new GameObject("Hat").transform.parent = head;

		data.Init(avatar);
		// Init starts the loads and returns at once, so the data is not yet initialized.
		Assert.False(data.pIsInitialized);
		EngineHost.RunFrames(3); // one bundle a frame

		Assert.True(data.pIsInitialized);
		Renderer hair = (Renderer)head.Find("Hair").GetComponent(typeof(Renderer));
		Assert.Equal("TxHair01", hair.material.mainTexture.name);
		Assert.Null(head.Find("Hat")); // "NULL" takes the part off
		Assert.NotNull(avatar.transform.Find("Legs/Root_J/Top")); // a part that did not load leaves the avatar's own
		Assert.Equal("TxEyesOpen01", ((Renderer)head.Find("Head").GetComponent(typeof(Renderer))).material.GetTexture(AvPart.SHADER_PROP_EYES).name);
	}
}
