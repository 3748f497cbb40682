/*
 * Drives developer overlays and test drivers through EngineHost frames, key taps and remote
 * buttons, then reads back the private fields in which each overlay keeps the text or numbers it
 * computed for drawing. The constructor routes every engine log line into mLog, so tests can
 * assert on console output as well as on overlay state. Field climbs the type hierarchy to reach
 * private instance fields, and Text uses it to read the stats overlay's built string. Each test
 * ends with AssertNoExceptions.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The developer overlays and test drivers a scene can hold. GUI draws nothing here, so the tests read what each
// overlay computed and keeps to draw.
public class DebugOverlayTests : GameTest
{
	readonly List<string> mLog = new List<string>();

	/// <summary>
	/// xUnit builds a fresh instance for each test, so each test starts with an empty mLog and this
	/// handler installed.
	/// </summary>
	public DebugOverlayTests() { EngineHost.LogHandler = mLog.Add; }

	static T Field<T>(object o, string name)
	{
		System.Type t = o.GetType();
		// Climbs BaseType until some class declares the field; a name that no class in the chain
		// declares runs t to null, and the next GetField throws a NullReferenceException.
		while (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
			t = t.BaseType;
		return (T)t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	static string Text(WiiDebugStats stats) { return Field<System.Text.StringBuilder>(stats, "mStringBuilder").ToString(); }

	/// <summary>
	/// The key is held for exactly one stepped frame and then released for one, so a script polling
	/// key-down in its update sees one press.
	/// </summary>
	static void TapKey(KeyCode key)
	{
		EngineHost.PressKey(key);
		EngineHost.Step();
		EngineHost.ReleaseKey(key);
		EngineHost.Step();
	}

	static GameObject DebugStatsObject()
	{
		GameObject g = new GameObject("PfWiiDebugStats");
		g.AddComponent<WiiDebugStats>();
		g.AddComponent<UiDebugLog>()._MaxLogLength = 1000;
		return g;
	}

	[Fact]
	public void DebugStatsShowsFpsTheLastTransitionAndTheObjects()
	{
		EngineHost.RegisterLevel(WiiLoadTransition.TRANSITION_LEVEL, () => new GameObject("PfLoadTransition").AddComponent<WiiLoadTransition>());
		EngineHost.RegisterLevel("Next", () => new GameObject("Thing"));
		WiiDebugStats stats = null;
		EngineHost.Build(() => stats = DebugStatsObject().GetComponent<WiiDebugStats>());
		EngineHost.RunFrames(130);
		// Four presses of NextDebugView reach the view in which the debug log shows; the fifth
		// press moves on and hides it again.
		for (int i = 0; i < 4; i++)
			SystemScene.Press("NextDebugView", 1);
		Assert.True(stats.pDebugLog._Visible);
		SystemScene.Press("NextDebugView", 1);
		Assert.False(stats.pDebugLog._Visible);
		Assert.Equal("FPS = 60.50\n Lowest FPS = 60.50 \n Last Trans FPS = 0.00\n Average FPS = 60.50", Text(stats));

		// The sizes are given in bytes and the stats keep them in KiB: 3 << 20 = 3145728 bytes,
		// and 3145728 / 1024 = 3072, as asserted below; 20 << 20 likewise gives 20480.
		EngineHost.SetLargestFreeBlock(1, 3 << 20);
		EngineHost.SetLargestFreeBlock(2, 20 << 20);
		WiiLoadTransition.mNextLevel = "Next";
		Application.LoadLevel(WiiLoadTransition.TRANSITION_LEVEL);
		EngineHost.RunFrames(3);
		Assert.Equal("Next", Application.loadedLevelName);
		// After the transition, the earlier 60.50 reading moves into Last Trans FPS.
		Assert.Contains("Lowest FPS = 1000.00 \n Last Trans FPS = 60.50", Text(stats));
		// the gain: the stats' object and the transition's (a GameObject, its Transform and its scripts each)
		Assert.Equal(new[] { 3072, 20480, 7 }, new[] { Field<int>(stats, "mMem1LastTrans"), Field<int>(stats, "mMem2LastTrans"), Field<int>(stats, "mObjectGain") });

		// The per-type dump goes to the log only in OBJECTS mode with the dump enabled; the
		// asserted slice is the five lines right after the format header.
		stats._DisplayMode = WiiDebugStats.DisplayMode.OBJECTS;
		stats._EnableObjectDump = true;
		SystemScene.Press("DumpObjectStats", 1);
		Assert.Contains("GameObjects 2\nComponents 4", Text(stats));
		// The expected lines are sorted by type name, and TypeCount is the number of distinct
		// types listed (4).
		Assert.Equal(new[] { "UiDebugLog\t= 1", "UnityEngine.GameObject\t= 2", "UnityEngine.Transform\t= 2", "WiiDebugStats\t= 1", ">>>>>>>>>> TypeCount: 4" },
			mLog.GetRange(mLog.IndexOf(">>>>>>>>>> Format: Type = Count") + 1, 5));
		AssertNoExceptions();
	}

	[Fact]
	public void DebugLogShowsTheLatestOfWhatUtDebugLogsAcrossLevels()
	{
		EngineHost.RegisterLevel("Next", () => DebugStatsObject());
		UiDebugLog log = null;
		EngineHost.Build(() => log = DebugStatsObject().GetComponent<UiDebugLog>());
		// The cap of 30 keeps only the latest three lines, so "one", logged before the level load,
		// is gone from the text below.
		log._MaxLogLength = 30;
		UtDebug.Log("one");
		Application.LoadLevel("Next");
		EngineHost.RunFrames(2);
		UtDebug.LogWarning("two");
		UtDebug.LogError("three");
		UtDebug.Log("four");

		// The level load builds a second stats-and-log object, yet the only UiDebugLog left is the
		// first one, and UtDebug logs into it.
		Assert.Same(log.gameObject, UtDebug.pLogObject);
		Assert.Single(Object.FindObjectsOfTypeAll(typeof(UiDebugLog)));
		Assert.Equal("WARNING: two\nERROR: three\nfour\n", Field<System.Text.StringBuilder>(log, "mLogStrings").ToString());
		AssertNoExceptions();
	}

	[Fact]
	public void TestRemoteShowsTheRemotesValues()
	{
		TestRemote test = null;
		EngineHost.Build(() => test = new GameObject("TestRemote").AddComponent<TestRemote>());
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		EngineHost.WiiRemotes[0].acceleration = new Vector3(1f, 2f, 2f);
		EngineHost.WiiRemotes[0].position = new Vector2(0.5f, -0.5f);
		EngineHost.WiiRemotes[0].nunchuk.acceleration = new Vector3(0f, 0f, -1f);
		SystemScene.PressWii(0, WiiButton.PLUS, 1);
		SystemScene.PressWii(0, WiiButton.PLUS, 1);
		SystemScene.PressWii(0, WiiButton.MINUS, 1);

		string status = Field<string>(test, "mStatus");
		Assert.Contains("FrameRateLimit: 65\n", status);
		Assert.Contains("Peak: 3\n", status);
		// The magnitude of (1, 2, 2) is sqrt(1 + 4 + 4) = 3, which matches both AccMg and Peak;
		// the nunchuk's (0, 0, -1) has length 1.
		Assert.Contains("Accel: (1.0, 2.0, 2.0)\nAccMg: 3\n", status);
		Assert.Contains("PosPt: (0.5, -0.5)\n", status);
		Assert.Contains("NunAccel: (0.0, 0.0, -1.0)\nNunAccMg: 1\n", status);
		AssertNoExceptions();
	}

	[Fact]
	public void TestScriptKeysPlayTheCountdownAndTheTimesUp()
	{
		GameObject three = EngineHost.Prefab(() => new GameObject("Pf3"));
		Countdown countdown = null;
		EngineHost.Build(() =>
		{
			GameObject g = new GameObject("PfCountdown3D");
			g.AddComponent<Camera>();
			countdown = g.AddComponent<Countdown>();
			countdown._CountdownAnim = new Countdown.Animation { _AnimTimePerElement = 0.5f, _IdleTimePerElement = 0.5f, _Elements = new[] { three } };
			countdown._TimesUpAnim = new Countdown.Animation();
			new GameObject("TestScript").AddComponent<TestScript>();
		});
		// Key 1 starts the countdown: its camera turns on and the one element is spawned as its
		// child.
		TapKey(KeyCode.Alpha1);
		Assert.True(countdown.camera.enabled);
		Assert.Equal(1, countdown.transform.childCount);
		EngineHost.RunFrames(60);
		Assert.False(countdown.camera.enabled);
		Assert.Equal(new[] { "EVENT DONE!!" }, mLog);

		// Key 2 logs its own "EVENT DONE!!" within the tap's two frames, with no further frames
		// run.
		TapKey(KeyCode.Alpha2);
		Assert.Equal(new[] { "EVENT DONE!!", "EVENT DONE!!" }, mLog);
		AssertNoExceptions();
	}

	[Fact]
	public void CreatorStatusWindowTogglesOnItsKeysAndFitsThePicture()
	{
		AvPictureCamera camera = null;
		AvCreatorStatus status = null;
		EngineHost.Build(() =>
		{
			GameObject c = new GameObject("PfPictureCamera");
			c.AddComponent<Camera>();
			camera = c.AddComponent<AvPictureCamera>();
			status = new GameObject("AvCreatorStatus").AddComponent<AvCreatorStatus>();
			status._HoldKeys = new[] { "c" };
			status._ShowKey = "s";
		});
		// S alone does nothing; the window toggles only when S is tapped while every hold key
		// (here C) is down.
		TapKey(KeyCode.S);
		Assert.False(status._Visible);
		EngineHost.PressKey(KeyCode.C);
		TapKey(KeyCode.S);
		Assert.True(status._Visible);
		Assert.Equal(45f, status._WindowRect.height);

		// what its "take pict" button does (no control is clicked here)
		camera.OnTakePicture(new GameObject("Avatar"));
		EngineHost.Step();
		// Once a picture is taken and a frame passes, the window grows from 45 to 20 + 128 + 5 =
		// 153.
		Assert.Equal(20f + 128f + 5f, status._WindowRect.height);
		// C is still held from the earlier press, so this tap of S toggles the window off.
		TapKey(KeyCode.S);
		Assert.False(status._Visible);
		AssertNoExceptions();
	}
}
