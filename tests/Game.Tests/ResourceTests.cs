/*
 * Tests the resource manager by loading bundles, bundle assets and plain files through a handler
 * that records each event as "url event" in one list and its object in a second. Each load is
 * requested, then the engine is stepped so that the load can finish, and the lists are checked.
 * The tests cover a second load answering from the cache, errors for a missing file, bundle or
 * asset, and a level change releasing every resource that was not marked to be kept.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ResourceTests : GameTest
{
	/// <summary>
	/// Filled in step with mObjects, so entry i of each list belongs to the same callback.
	/// </summary>
	readonly List<string> mEvents = new List<string>();
	readonly List<object> mObjects = new List<object>();

	/// <summary>
	/// A fresh handler for each request, all writing into the same two lists.
	/// </summary>
	RsResourceEventHandler Handler()
	{
		return new RsResourceEventHandler((url, ev, progress, obj) => { mEvents.Add(url + " " + ev); mObjects.Add(obj); });
	}

	[Fact]
	public void ABundleLoadsFromTheDiscThroughItsIndexAndHandsOutItsAssets()
	{
		GameObject hair = EngineHost.Prefab(() => new GameObject("PfHair01"));
		EngineHost.AddBundleAsset("unity/Data/AvParts", "PfHair01", hair.transform);

		// Load returns null while the bundle is pending, and its event reads PROGRESS until a
		// frame is stepped.
		Assert.Null(RsResourceManager.Load("RS_SHARED/AvParts.unity3d", Handler()));
		Assert.Equal(RsResourceLoadEvent.PROGRESS, RsResourceManager.GetCurrentLoadEvent("RS_SHARED/AvParts.unity3d"));
		EngineHost.Step();

		Assert.Equal(new[] { "RS_SHARED/AvParts.unity3d COMPLETE" }, mEvents);
		// mObjects[0] is the bundle handed over with the COMPLETE event.
		Assert.Same(hair.transform, CoBundleLoader.LoadGameObject((RsBundle)mObjects[0], "PfHair01").transform);
		Assert.Same(hair.transform, RsResourceManager.LoadAssetFromBundle("RS_SHARED/AvParts.unity3d/PfHair01"));
		// a second load answers at once from the cache
		Assert.Same(mObjects[0], RsResourceManager.Load("RS_SHARED/AvParts.unity3d", Handler()));
		// Two events with no Step between them show that the cached load called its handler at
		// once.
		Assert.Equal(2, mEvents.Count);
		AssertNoExceptions();
	}
	
	[Theory]
	[InlineData("RS_SHARED/AvTextures.unity3d", "TxHair01", "COMPLETE")]
	[InlineData("RS_SHARED/AvTextures.unity3d", "TxNone", "ERROR")]
	[InlineData("RS_SHARED/AvNone.unity3d", "TxHair01", "ERROR")]
	public void AnAssetAskedOfABundleStillLoadingAnswersWhenItArrives(string bundle, string asset, string result)
	{
		RsResourceManager.LoadAssetFromBundle(bundle, asset, Handler(), typeof(Texture));
		// The handler is not called before a frame runs, not even for a bundle that does not
		// exist.
		Assert.Empty(mEvents);
		EngineHost.Step();

		Assert.Equal(new[] { bundle + "/" + asset + " " + result }, mEvents);
		// Only a COMPLETE event hands over a Texture; a missing asset or a missing bundle hands
		// over something else.
		Assert.Equal(result == "COMPLETE", mObjects[0] is Texture);
		// asked again, the bundle that arrived or failed answers at once, the same
		RsResourceManager.LoadAssetFromBundle(bundle, asset, Handler(), typeof(Texture));
		Assert.Equal(new[] { mEvents[0], mEvents[0] }, mEvents);
	}

	// a file that isn't there fails, and a second load answers the same from the cache
	[Fact]
	public void AMissingFileLoadsAsAnError()
	{
		RsResourceManager.Load("RS_SHARED/TbNone.xml", Handler());
		EngineHost.Step();
		Assert.Equal(RsResourceLoadEvent.ERROR, RsResourceManager.GetCurrentLoadEvent("RS_SHARED/TbNone.xml"));
		RsResourceManager.Load("RS_SHARED/TbNone.xml", Handler());
		Assert.Equal(new[] { "RS_SHARED/TbNone.xml ERROR", "RS_SHARED/TbNone.xml ERROR" }, mEvents);
		// read whole from the disc, the same
		RsWiiLoader.LoadFile("unity/Data/TbNone.xml", ev => mEvents.Add("file " + ev));
		EngineHost.Step();
		Assert.Equal("file ERROR", mEvents[2]);
		AssertNoExceptions();
	}

	[Fact]
	public void ALevelChangeReleasesWhatIsNotKept()
	{
		RsResourceManager.Load("RS_SHARED/AvParts.unity3d", Handler());
		RsResourceManager.Load("RS_SHARED/TbAvatarParts.xml", Handler());
		EngineHost.Step();
		Assert.Single(mEvents); // one request a frame
		EngineHost.Step();
		// The second step finishes the xml, which is handed over as raw bytes.
		Assert.IsType<byte[]>(mObjects[1]);
		// Returns true for a url already loaded, so the xml is kept through the level change.
		Assert.True(RsResourceManager.SetDontDestroy("RS_SHARED/TbAvatarParts.xml", true));

		RsResourceManager.LoadLevel("GameMenu");
		EngineHost.RunFrames(3);

		// NONE shows that the bundle was released, while the kept xml still reads COMPLETE.
		Assert.Equal(RsResourceLoadEvent.NONE, RsResourceManager.GetCurrentLoadEvent("RS_SHARED/AvParts.unity3d"));
		Assert.Equal(RsResourceLoadEvent.COMPLETE, RsResourceManager.GetCurrentLoadEvent("RS_SHARED/TbAvatarParts.xml"));
	}
}
