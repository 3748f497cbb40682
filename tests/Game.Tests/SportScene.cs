using System;
using System.Linq;
using UnityEngine;

// Scene parts and moves that several drills share (with DrillScene): the race drills' racer and looping track, a
// bone of an avatar, a quick move of the remote or the Nunchuk, the drill timer's state.
public static class SportScene
{
	public static bool Running { get { return GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceRunning; } }

	// a Nunchuk drill started (on easy unless told), the Nunchuk in
	public static DrillScene StartWithNunchuk(DrillScene s, GameManager.Difficulty difficulty = GameManager.Difficulty.EASY)
	{
		s.Player.pInputStyle = InputStyle.NUNCHUK;
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		s.Start(difficulty);
		return s;
	}

	// a board drill started as the player goes through it: the Nunchuk in if the board style has one, the board style,
	// easy, the board check (40 kg spread evenly), the help, A, the countdown
	public static void StartOnBoard(DrillScene s, InputStyle style)
	{
		if (style == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
			EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		s.Player.pInputStyle = style;
		s.Start(GameManager.Difficulty.EASY, 40);
	}

	// a jump on the board (40 kg, as StartOnBoard weighs): the weight on two sensors (0 top right, 1 bottom right, 2 top
	// left, 3 bottom left) over 65% of it, then falling, a frame each
	public static void Jump(int a, int b)
	{
		foreach (double w in new[] { 14.0, 13.0 })
		{
			double[] kg = { 7, 7, 7, 7 };
			kg[a] = kg[b] = w;
			EngineHost.SetBoard(kg[0], kg[1], kg[2], kg[3]);
			EngineHost.Step();
		}
	}

	public static GameObject Bone(GameObject avatar, string name)
	{
		return avatar.GetComponentsInChildren(typeof(Transform)).Cast<Transform>().First(t => t.name == name).gameObject;
	}

	// the remote (and the Nunchuk) moved with these accelerations for a frame, then still for a frame
	public static void Move(Vector3 remote, Vector3 nunchuk)
	{
		EngineHost.WiiRemotes[0].acceleration = remote;
		EngineHost.WiiRemotes[0].nunchuk.acceleration = nunchuk;
		EngineHost.Step();
		EngineHost.WiiRemotes[0].nunchuk.acceleration = EngineHost.WiiRemotes[0].acceleration = Vector3.zero;
		EngineHost.Step();
	}

	// a swing that the gesture recognizer takes: the remote (or the Nunchuk) drawn back, through it for two frames,
	// then at rest for a frame
	public static void Swing(bool nunchuk, Vector3 direction)
	{
		Vector3 rest = new Vector3(0f, 0f, 1f);
		foreach (Vector3 a in new[] { rest - 2.2f * direction, rest + 3f * direction, rest + 3f * direction, rest })
		{
			if (nunchuk)
				EngineHost.WiiRemotes[0].nunchuk.acceleration = a;
			else
				EngineHost.WiiRemotes[0].acceleration = a;
			EngineHost.Step();
		}
	}

	// a race drill's racer "PfAvatar", carried by its controller along the track's splines, followed by the camera
	public static GameObject Racer(GameObject gi)
	{
		GameObject avatar = DrillScene.Avatar(gi, "PfAvatar");
		avatar.AddComponent<CharacterController>();
		avatar.AddComponent<AvAvatarProperties>();
		avatar.AddComponent<AvAvatarController>();
		gi.transform.Find("Camera").gameObject.AddComponent<CaAvatarCam>();
		return avatar;
	}

	// the start marker and four straight pieces of track (each with its spline from its start to its end, piece), the
	// three that loop with an obstacle at obstacleAt on the piece; the pool of obstacles
	public static void Track(RaceSimulator game, GameObject gi, Vector3 piece, Vector3 obstacleAt, Func<string, GameObject> obstacle)
	{
		game._PlayerMarker = DrillScene.Child(gi, "PlayerMarker").transform;
		game._PlayerMarker.rotation = Quaternion.LookRotation(piece);
		GameObject[] pieces = Enumerable.Range(0, 4).Select(i => Piece(gi, "Track" + i, piece)).ToArray();
		game._Track = new RaceSimulator.Track { _Pieces = pieces
			.Select(p => new RaceSimulator.TrackPiece { _PieceObject = p, _Obstacles = new RaceSimulator.TrackObstacle[0] }).ToArray() };
		game._TrackOffset = piece;
		RaceSimulator.TrackPiece[] looping = pieces.Skip(1).Select(p => new RaceSimulator.TrackPiece { _PieceObject = p,
			_Obstacles = new[] { new RaceSimulator.TrackObstacle { _Position = obstacleAt } } }).ToArray();
		game._ObstacleInfo = new RaceSimulator.ObstacleInfo { _Easy = looping, _Medium = looping, _Hard = looping };
		game._Obstacles = Enumerable.Range(0, 4).Select(i => obstacle("Obstacle" + i)).ToArray();
	}

	static GameObject Piece(GameObject gi, string name, Vector3 along)
	{
		GameObject piece = DrillScene.Child(gi, name);
		GameObject spline = DrillScene.Child(piece, "Spline");
		DrillScene.Child(spline, "Start");
		DrillScene.Child(spline, "End").transform.localPosition = along;
		return piece;
	}
}
