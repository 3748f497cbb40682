using UnityEngine;
using Xunit;

public class FlyCamTests : GameTest
{
	// the level's fly-through: "FlyCam" (a camera with its SplineControl) and the path's points under one parent
	static SplineControl FlyCam(float speed, params Vector3[] points)
	{
		SplineControl fly = null;
		EngineHost.Build(() =>
		{
			GameObject root = new GameObject("PfFlyThrough");
			GameObject path = new GameObject("Path");
			path.transform.parent = root.transform;
			foreach (Vector3 p in points)
			{
				Transform point = new GameObject("Point").transform;
				point.position = p;
				point.parent = path.transform;
			}
			GameObject cam = new GameObject("FlyCam");
			cam.transform.parent = root.transform;
			cam.AddComponent(typeof(Camera));
			fly = (SplineControl)cam.AddComponent(typeof(SplineControl));
			fly.SplineObject = path.transform;
			fly.Speed = speed;
		});
		return fly;
	}

	[Fact]
	public void TheFlyCamCarriesTheCameraThroughEveryPointToTheEnd()
	{
		SplineControl fly = FlyCam(10f, new Vector3(0, 5, 0), new Vector3(0, 5, 10), new Vector3(10, 5, 10));
		GameObject root = fly.transform.parent.gameObject;
		root.SetActiveRecursively(false); // the game manager holds it back until the intro
		EngineHost.Step();

		root.SetActiveRecursively(true); // and starts it after the help
		EngineHost.RunFrames(60);
		Assert.False(fly.mEndReached);
		Assert.True(Vector3.Distance(new Vector3(0, 5, 10), fly.transform.position) < 0.01f);

		EngineHost.RunFrames(61);
		Assert.True(fly.mEndReached);
		Assert.True(Vector3.Distance(new Vector3(10, 5, 10), fly.transform.position) < 0.01f);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(false, 25f, 15f, true)]
	[InlineData(true, 25f, 5f, false)]
	public void APathStopsAtItsEndOrWrapsRoundALoop(bool loop, float travel, float expected, bool ended)
	{
		SplineControl fly = FlyCam(1f);
		Spline square = new Spline(4, loop, true, false, true);
		Vector3[] corners = { Vector3.zero, new Vector3(0, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 0, 0) };
		for (int i = 0; i < 4; i++)
			square.SetControlPoint(i, corners[i], Quaternion.identity, 0f);
		square.RecalculateSpline();
		fly.SetSpline(square);

		fly.MoveOnSpline(travel); // seconds at one unit a second

		Assert.Equal(loop ? 20f : 15f, square.mLinearLength);
		Assert.Equal(expected, fly.CurrentPos);
		Assert.Equal(loop ? new Vector3(0, 0, 5) : new Vector3(5, 0, 0), fly.transform.position);
		Assert.Equal(ended, fly.mEndReached);
	}
}
