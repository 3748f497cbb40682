using System.Collections.Generic;
using UnityEngine;
using Xunit;

// does with the recognizer what the drills' controller managers do: start it on each frame no gesture is under way
// (GestureRecognize, or GestureRecognizeWiiMote for the remote alone), and take each gesture once in the callback
public class GestureDriver : MonoBehaviour
{
	public bool mRemoteOnly;
	public WiiGestureRecManager mManager;
	public List<string> mGestures = new List<string>();

	void Start()
	{
		mManager = new WiiGestureRecManager();
		mManager.CheckTypeOfGesture = CheckTypeOfGesture;
	}

	void Update()
	{
		if (mRemoteOnly && !mManager.mMoteGestureInProgress)
			StartCoroutine(mManager.GestureRecognizeWiiMote(0));
		else if (!mRemoteOnly && !mManager.mMoteGestureInProgress && !mManager.mNunchukGestureInProgress)
			StartCoroutine(mManager.GestureRecognize(0));
	}

	void CheckTypeOfGesture()
	{
		if (mManager.mGestureProcessed)
			return;
		mManager.mGestureProcessed = true;
		mGestures.Add(mManager.mWiiGestureDir + " " + mManager.mNunGestureDir);
	}
}

public class GestureTests : GameTest
{
	static readonly Vector3 Rest = new Vector3(0f, 0f, 1f);
	const string None = "(0.0, 0.0, 0.0)";

	static void Feed(bool nunchuk, Vector3 acceleration, int frames)
	{
		if (nunchuk)
			EngineHost.WiiRemotes[0].nunchuk.acceleration = acceleration;
		else
			EngineHost.WiiRemotes[0].acceleration = acceleration;
		EngineHost.RunFrames(frames);
	}

	// a swing: back, then through harder for some frames, then still
	static void Swing(bool nunchuk, Vector3 direction, int frames)
	{
		Feed(nunchuk, Rest - 2.2f * direction, 1);
		Feed(nunchuk, Rest + 3f * direction, frames);
		Feed(nunchuk, Rest, 30);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EachSwingGivesItsDirectionOnceAndStillnessNone(bool remoteOnly)
	{
		GestureDriver driver = null;
		EngineHost.Build(() => driver = new GameObject("Controls").AddComponent<GestureDriver>());
		driver.mRemoteOnly = remoteOnly;
		Feed(false, new Vector3(0.8f, -0.6f, 1f), 20);
		Feed(false, Rest, 5);
		Assert.Empty(driver.mGestures);

		Swing(false, Vector3.up, 2);
		Swing(false, Vector3.right, 14);
		Swing(true, Vector3.down, 14);
		Swing(false, Vector3.left, 2);

		AssertNoExceptions();
		List<string> expected = new List<string> { "(0.0, 1.0, 0.0) " + None, "(1.0, 0.0, 0.0) " + None };
		if (!remoteOnly)
			expected.Add(None + " (0.0, -1.0, 0.0)");
		expected.Add("(-1.0, 0.0, 0.0) " + None);
		Assert.Equal(expected, driver.mGestures);
	}
}
