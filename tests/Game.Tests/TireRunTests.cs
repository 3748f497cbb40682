using System.Linq;
using UnityEngine;
using Xunit;

public class TireRunTests : GameTest
{
	TireRunGame mGame;
	GameObject mAvatar, mFootL, mFootR;
	const float Column = 0.84f;   // how far a side step goes

	// the tire run scene: the runner with a trigger on each foot, five tires of two rows (five holes across each), the
	// blocker that the drill copies into the holes, the camera; the rows' blockers: middle, none, both sides of it
	void Build(GameObject gi)
	{
		TireRunGame game = mGame = gi.AddComponent<TireRunGame>();
		gi.AddComponent<TireRunGameCM>();
		TireRunScoring scoring = gi.AddComponent<TireRunScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 10 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 5 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.5f, 5).ToArray());
		foreach (var f in typeof(TireRunGame).GetFields().Where(f => f.FieldType == typeof(string) && f.GetValue(game) == null))
			f.SetValue(game, f.Name.Substring(1));

		mAvatar = DrillScene.Avatar(gi, "PfAvatarTire");
		mFootL = DrillScene.Child(SportScene.Bone(mAvatar, "L_Ank_Con"), "PfAvatarTireFootL", typeof(BoxCollider));
		mFootR = DrillScene.Child(SportScene.Bone(mAvatar, "R_Ank_Con"), "PfAvatarTireFootR", typeof(BoxCollider));
		game._Obstacle = DrillScene.Child(gi, "PfBlocker", typeof(BoxCollider), typeof(Obstacle));
		game._Obstacle.transform.position = Vector3.down * 1000f;
		game._TotalObstacle = 16;
		game._Tires = Enumerable.Range(0, 5).Select(i => Tire(gi, "Tire" + i)).ToArray();
		game._Camera = gi.transform.Find("Camera").gameObject;
		game._ObstaclePattern = new[] { new TireRunGame.ObstacleInfo { _RowList = new[] { TireRunGame.RowPattern.ooXoo,
			TireRunGame.RowPattern.ooooo, TireRunGame.RowPattern.oXoXo, TireRunGame.RowPattern.ooooo, TireRunGame.RowPattern.ooXoo }
			.Select(r => new TireRunGame.PatternEntry { _Row = r }).ToArray() } };
		game._GameSounds = new TireRunGame.GameSounds();
		game._TireDiameter = 0.5f;
		game._OffsetX = 1f;
		game._MoveTime = game._TireShiftTime = 0.3f;
		game._StumblePenaltyTime = 2f;
		game._FeedBackTireNum = 5;
		game._GameTime = 30;
	}

	// a tire: its two rows across the run (the tire sits 0.2 to the right), five holes each (the first on the right)
	static GameObject Tire(GameObject gi, string name)
	{
		GameObject tire = DrillScene.Child(gi, name);
		for (int row = 1; row <= 2; row++)
		{
			GameObject holes = DrillScene.Child(tire, "row" + row);
			holes.transform.localPosition = new Vector3(0f, 0f, row == 1 ? -0.2f : 0.3f);
			for (int i = 0; i < 5; i++)
				DrillScene.Child(holes, "Hole" + i).transform.localPosition = new Vector3(-0.2f + (2 - i) * Column, 0f, 0f);
		}
		return tire;
	}

	// a blocker in the hole at this offset from the runner, if any
	GameObject Blocker(float dx, float dz)
	{
		Vector3 at = mAvatar.transform.position + new Vector3(dx, 0.3f, dz);
		return mAvatar.transform.parent.GetComponentsInChildren(typeof(Obstacle)).Cast<Obstacle>().Select(o => o.gameObject)
			.FirstOrDefault(o => (o.transform.position - at).magnitude < 0.4f);
	}

	// the runner stands still
	void Settle(DrillScene s)
	{
		Vector3 before = Vector3.one * 1000f;
		s.RunUntil(() =>
		{
			bool still = (mAvatar.transform.position - before).sqrMagnitude < 1e-6f;
			before = mAvatar.transform.position;
			return still || !SportScene.Running;
		}, "the runner still");
	}

	// each swing of the remote or the Nunchuk runs a row on (the feet in turn); a good run steps aside (the stick) from a
	// blocker ahead first, a poor one runs on and a foot lands on it: a stumble, then a pause
	[Theory]
	[InlineData(true, 675, 31)]   // 45 rows of 15 (a step and a row), 0.5 a step or a step aside
	[InlineData(false, 450, 15)]
	public void StepsThatMissTheBlockersRunOn(bool good, int score, int calories)
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		DrillScene s = new DrillScene("TireDrillRun", DrillID.TireDrillRun, Build);
		s.Start(GameManager.Difficulty.EASY);
		bool nunchuk = false;
		while (SportScene.Running)
		{
			Settle(s);
			if (good && Blocker(0f, 0.5f) != null)
			{
				// a step aside first, to the free hole
				bool right = Blocker(Column, 0.5f) == null && mAvatar.transform.position.x < Column;
				EngineHost.WiiRemotes[0].nunchuk.stick = new Vector2(right ? 1f : -1f, 0f);
				EngineHost.Step();
				EngineHost.WiiRemotes[0].nunchuk.stick = Vector2.zero;
				Settle(s);
			}
			SportScene.Swing(nunchuk, Vector3.up);
			nunchuk = !nunchuk;
			Settle(s);
			GameObject blocker = Blocker(0f, 0f);
			if (blocker != null)
				DrillScene.Enter(blocker, mGame.pLastMoveAction == TireRunGame.Action.MoveLeft ? mFootL : mFootR);
		}
		s.RunToResults();
		Assert.Equal((score, calories), (s.ResultScore, s.ResultCalories));
	}

	// the Nunchuk pulled out pauses the drill with the message asking for it; back in, the drill goes on
	[Fact]
	public void PullingTheNunchukOutPausesTheDrillUntilItIsBack()
	{
		SportScene.StartWithNunchuk(new DrillScene("TireDrillRun", DrillID.TireDrillRun, Build));
		EngineHost.ConnectRemote(0, WiiDevType.CORE);
		EngineHost.RunFrames(2);
		Assert.Equal(WiiMessageType.WIIMOTE_UNMATCHED_0, WiiManager.pWiiMessage);
		Assert.True(WiiManager.pIsGamePaused);

		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		EngineHost.RunFrames(2);
		Assert.Equal(WiiMessageType.None, WiiManager.pWiiMessage);
		Assert.False(WiiManager.pIsGamePaused);
	}
}
