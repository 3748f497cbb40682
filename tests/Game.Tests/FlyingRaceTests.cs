using System.Linq;
using UnityEngine;
using Xunit;

public class FlyingRaceTests : GameTest
{
	FlyingRing mGame;
	GameObject mAvatar;

	// the flying race scene: the flyer with its wing pack at the start, facing along -z, five pieces of track (the
	// first the start) with three ring markers each, the ring (its large, medium and small hoops), no blockers (easy)
	void Build(GameObject gi)
	{
		FlyingRing game = mGame = gi.AddComponent<FlyingRing>();
		gi.AddComponent<FlyingRingCM>();
		FlyingRingScoring scoring = gi.AddComponent<FlyingRingScoring>();
		scoring._LargeRingScore = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 1 };
		scoring._MediumRingScore = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 2 };
		scoring._SmallRingScore = new GameScoring.ActionEntry { _ScoreValue = 30, _MeterValue = 3 };
		scoring._DistanceScore = new GameScoring.ActionEntry { _ScoreValue = 1 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.05f, 5).ToArray());

		mAvatar = DrillScene.Avatar(gi, "PfAvatarTrack");
		mAvatar.AddComponent<CharacterController>();
		mAvatar.AddComponent<AvAvatarProperties>();
		mAvatar.AddComponent<AvatarCollision>()._GameInstance = gi;
		GameObject wings = DrillScene.Child(mAvatar.transform.Find("Legs").gameObject, "WingPack", typeof(Animation));
		GameObject pivot = DrillScene.Child(DrillScene.Child(wings, "MainRoot"), "Pivot_J");
		foreach (string side in new[] { "L", "R" })
			DrillScene.Child(DrillScene.Child(DrillScene.Child(pivot, side + "_Wing01_J"), side + "_Wing02_J"), side + "_Wing03_J");
		gi.transform.Find("Camera").gameObject.AddComponent<CaAvatarCam>();
		game._AvatarStartPos = DrillScene.Child(gi, "AvatarStart").transform;
		game._AvatarStartPos.rotation = mAvatar.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		game._Track = new FlyingRing.Track { _Pieces = Enumerable.Range(0, 5).Select(i =>
		{
			GameObject piece = DrillScene.Child(gi, "Piece" + i);
			GameObject markers = DrillScene.Child(piece, "Markers");
			for (int m = 0; m < 3; m++)
				DrillScene.Child(markers, "marker_R" + m).transform.localPosition = new Vector3(0f, 0f, -40f - 50f * m);
			return piece;
		}).ToArray() };
		game._FlyingRings = EngineHost.Prefab(() =>
		{
			GameObject ring = new GameObject("PfFlyingRing");
			foreach (string size in new[] { "Large", "Medium", "Small" })
				DrillScene.Child(DrillScene.Child(ring, "FlightRing" + size), "Hoop", typeof(ObRotate), typeof(SphereCollider));
			return ring;
		});
		game._Blockers = DrillScene.Child(gi, "Blockers");
		FlyingRing.Difficulty easy = new FlyingRing.Difficulty { _Drag = 0.2f, _RingDisplacement = 1f };
		game._Difficulties = new FlyingRing.Difficulties { _Easy = easy, _Medium = easy, _Hard = easy };
		game._GameSounds = new FlyingRing.GameSounds();
		game._MinimumSpeed = 5f;
		game._MaximumSpeed = 30f;
		game._FlapSpeed = 1f;
		game._BoostSpeed = 5f;
		game._MaxTurnDegree = 45f;
		game._TurnStep = 1f;
		game._ScoreDistanceMeter = 10f;
		game._GameTime = 30;
	}

	// the flyer until the timer ends, the controllers shaken two frames in four when flap, held at tilt (x) otherwise;
	// the physics: the flyer through a hoop that shows; returns the meter shown last
	int Fly(DrillScene s, bool flap, float tilt)
	{
		int meter = 0;
		for (int i = 0; SportScene.Running; i++)
		{
			EngineHost.WiiRemotes[0].acceleration = EngineHost.WiiRemotes[0].nunchuk.acceleration = new Vector3(tilt, flap && i % 4 == 0 ? 1f : 0f, 1f);
			Vector3 before = mAvatar.transform.position;
			EngineHost.Step();
			Vector3 after = mAvatar.transform.position;
			foreach (Transform hoop in s.Instance.GetComponentsInChildren(typeof(Transform)).Cast<Transform>().Where(t => t.name == "Hoop" && t.gameObject.activeSelf))
				if (hoop.position.z < before.z && hoop.position.z >= after.z && Mathf.Abs(hoop.position.x - after.x) < 3f)
					DrillScene.Enter(mAvatar, hoop.gameObject);
			if (s.Hud.mTimer > 0f)
				meter = s.Meter;
		}
		return meter;
	}

	// a good run flaps (both controllers shaken) and flies straight along the rings; a poor one only glides; a poorer
	// one flaps but tilts both controllers left when still, and turns away from the rings
	[Theory]
	[InlineData(true, 0f, 307, 10, 45)]   // 10, 20 and 30 a large, medium and small ring, 1 each 10 m
	[InlineData(false, 0f, 21, 0, 0)]
	[InlineData(true, 0.5f, 117, 0, 90)]
	public void FlapsFlyFasterThroughMoreRings(bool flap, float tilt, int score, int meter, int calories)
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		DrillScene s = new DrillScene("FlyingRingRace", DrillID.FlyingRingRace, Build);
		s.Start(GameManager.Difficulty.EASY);
		int lastMeter = Fly(s, flap, tilt);
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, lastMeter, s.ResultCalories));
	}

	// on the board a lean to the left steers as the tilt does
	[Fact]
	public void OnTheBoardALeanSteers()
	{
		DrillScene s = new DrillScene("FlyingRingRace", DrillID.FlyingRingRace, Build);
		SportScene.StartOnBoard(s, InputStyle.NUNCHUK_WITH_BALANCE_BOARD);
		EngineHost.SetBoard(5, 5, 15, 15);
		Fly(s, true, 0f);
		s.RunToResults();
		Assert.Equal(117, s.ResultScore);
	}
}
