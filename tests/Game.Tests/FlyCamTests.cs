using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlyCamTests : SessionScene
{
	// the lunge pass level with its fly-through: "FlyCam" (a camera with its SplineControl, placed away from the path)
	// and the path's points, under one parent; the path runs straight on past its second point, twice as far again
	SplineControl mFly;

	DrillScene FlyThroughLevel()
	{
		return new DrillScene("BballLungePass", DrillID.BBLungPass, gi =>
		{
			Lunge.Build(gi);
			GameObject root = new GameObject("PfFlyThrough");
			GameObject path = DrillScene.Child(root, "Path");
			foreach (Vector3 p in new[] { new Vector3(0, 5, 0), new Vector3(0, 5, 10), new Vector3(0, 5, 30) })
				DrillScene.Child(path, "Point").transform.position = p;
			GameObject cam = DrillScene.Child(root, "FlyCam", typeof(Camera));
			cam.transform.position = new Vector3(20, 20, 20);
			mFly = cam.AddComponent<SplineControl>();
			mFly.SplineObject = path.transform;
			mFly.Speed = 10f;
		});
	}

	// after the help the camera flies the path from its start at an even speed (across the join of its pieces too),
	// then the drill is set up for "press A"
	[Fact]
	public void AfterTheHelpTheCameraFliesThePathFromItsStartAtItsSpeedThenTheDrillIsSetUp()
	{
		DrillScene s = FlyThroughLevel();
		s.Load();
		Assert.False(mFly.gameObject.activeSelf); // the game manager holds it back until the intro
		s.ChooseDifficulty(GameManager.Difficulty.EASY);
		DrillScene.Press("WiiMappedA_TestOnly");
		s.RunUntil(() => State == GameManager.GameManagerState.FlyCameraFlying, "the fly-through");

		List<Vector3> seen = new List<Vector3> { mFly.transform.position };
		while (!mFly.mEndReached)
		{
			EngineHost.Step();
			seen.Add(mFly.transform.position);
		}
		Assert.True(Vector3.Distance(new Vector3(0, 5, 0), seen[0]) <= 10f / 60f + 0.001f, "first seen at " + seen[0]);
		for (int i = 1; i < seen.Count - 1; i++) // each frame but the last (which stops at the end)
			Assert.True(Mathf.Abs(Vector3.Distance(seen[i - 1], seen[i]) * 60f / 10f - 1f) < 0.02f, "frame " + i + ": " + seen[i - 1] + " to " + seen[i]);
		Assert.Equal(new Vector3(0, 5, 30), seen[seen.Count - 1]);

		s.RunUntil(() => State == GameManager.GameManagerState.PressA, "press A");
		Assert.False(mFly.gameObject.activeSelf);
		AssertNoExceptions();
	}
}
