using System.Linq;
using UnityEngine;
using Xunit;

public class BoxingTests : GameTest
{
	BoxingGame mGame;
	GameObject mAvatar, mNpc, mPad, mGloveL, mGloveR;

	// the boxing scene: the player with gloves at the wrists, the trainer holding a pad, the coach, the mitts
	void Build(GameObject gi)
	{
		BoxingGame game = mGame = gi.AddComponent<BoxingGame>();
		gi.AddComponent<BoxingGameCM>();
		BoxingGameScore scoring = gi.AddComponent<BoxingGameScore>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 1, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 20, _MeterValue = 2 };
		scoring._TertiaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 1 };
		DrillScene.Calories(gi, Enumerable.Repeat(0.5f, 6).ToArray());
		// every animation name is the field's name
		foreach (var f in typeof(BoxingGame).GetFields().Where(f => f.FieldType == typeof(string) && f.GetValue(game) == null))
			f.SetValue(game, f.Name.Substring(1));

		mAvatar = DrillScene.Avatar(gi, "PfAvatarBoxing");
		mAvatar.AddComponent<BoxCollider>();
		mAvatar.transform.Find("Legs").GetComponent<AvAvatarAnim>()._Events = new[] { new AvAvatarAnimEvent {
			_Animation = game._GreetAnim, _Times = new[] { new AnimData { _Time = 1f } }, _Function = "OnAnimationEvent", _Target = gi } };
		mGloveL = DrillScene.Child(SportScene.Bone(mAvatar, "L_Wrst_J"), "PfAvatarBoxingGloveL", typeof(BoxCollider));
		mGloveR = DrillScene.Child(SportScene.Bone(mAvatar, "R_Wrst_J"), "PfAvatarBoxingGloveR", typeof(BoxCollider));
		game._NPCTarget = DrillScene.Child(gi, "NpcTarget");
		mNpc = DrillScene.Avatar(game._NPCTarget, "PfBravilixBoxing");
		mPad = DrillScene.Child(mNpc, "Pad", typeof(BoxCollider));
		mPad.AddComponent<Obstacle>()._SendCollisionWith = true;
		game._NPCCoach = DrillScene.Child(gi, "NpcCoach");
		DrillScene.Avatar(game._NPCCoach, "PfCoach");
		game._MittLeft = DrillScene.Child(gi, "MittLeft", typeof(Renderer));
		game._MittRight = DrillScene.Child(gi, "MittRight", typeof(Renderer));
		game._ParticleLeft = DrillScene.Child(gi, "ParticleLeft", typeof(ParticleEmitter));
		game._ParticleRight = DrillScene.Child(gi, "ParticleRight", typeof(ParticleEmitter));
		game._TargetInfo = Enumerable.Range(0, 10)
			.Select(i => new BoxingGame.TargetInfo { _Action = (BoxingGame.Action)i, _AnimationName = ((BoxingGame.Action)i).ToString() }).ToArray();
		game._SndHit = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
		game._BrookDlgSnd = new BoxingGame.FeedBackBrookSounds();
		game._OptimalTime = 1.5f;   // the time counts from the target coming up (a one-second clip here)
		game._GameTime = 30;
	}

	// the target the trainer holds up (what the player sees), once it is up
	BoxingGame.Action? Target()
	{
		Animation npc = mNpc.transform.Find("Legs").animation;
		return mGame._TargetInfo.Select(t => (BoxingGame.Action?)t._Action).FirstOrDefault(a => npc.IsPlaying(a.ToString()));
	}

	// a punch: a thrust forward of the Nunchuk (left hand) or the remote (right hand)
	static void Punch(bool left)
	{
		Vector3 thrust = new Vector3(0f, 0f, 3f);
		SportScene.Move(left ? Vector3.zero : thrust, left ? thrust : Vector3.zero);
	}

	// the player's answer to each target until the timer ends; returns the meter shown before the end
	int Play(DrillScene s, System.Action<string> answer)
	{
		int meter = 0;
		while (true)
		{
			s.RunUntil(() => Target() != null || !SportScene.Running, "a target");
			if (!SportScene.Running)
				return meter;
			answer(Target().ToString());
			meter = s.Meter;
			s.RunUntil(() => Target() == null || !SportScene.Running, "the next target");
		}
	}

	// a good run punches each target at once with its hand and the glove hits the pad; a poor one punches with the
	// other hand; a swipe can't be ducked with the remote and Nunchuk and hits the player
	[Theory]
	[InlineData(true, 250, 10, 6)]   // 12 quick hits of 20, the full meter as bonus, 12 punches of 0.5
	[InlineData(false, 0, 0, 4)]
	public void EachTargetPunchedWithItsHandInTimeScores(bool good, int score, int meter, int calories)
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		DrillScene s = new DrillScene("Boxing", DrillID.Boxing, Build);
		s.Start(GameManager.Difficulty.EASY);
		int lastMeter = Play(s, target =>
		{
			if (target.StartsWith("Swipe"))
			{
				DrillScene.Enter(mPad, mAvatar);
				return;
			}
			bool left = target.Contains("Left");
			Punch(good ? left : !left);
			if (good)
				DrillScene.Enter(mPad, left ? mGloveL : mGloveR);
		});
		s.RunToResults();
		Assert.Equal((score, meter, calories), (s.ResultScore, lastMeter, s.ResultCalories));
	}

	// the trainer calls each target as it comes up, more calls than the voice pool has channels
	[Fact]
	public void TheTrainerCallsEveryTarget()
	{
		EngineHost.ConnectRemote(0, WiiDevType.NUNCHUK);
		BoxingGame.FeedBackBrookSounds calls = new BoxingGame.FeedBackBrookSounds { _SndPunchLeft = new AudioClip(), _SndPunchRight = new AudioClip(), _SndDuck = new AudioClip() };
		DrillScene s = new DrillScene("Boxing", DrillID.Boxing, gi => { Build(gi); mGame._BrookDlgSnd = calls; });
		s.Start(GameManager.Difficulty.EASY);
		int targets = 0;
		Play(s, target =>
		{
			AudioClip call = target.StartsWith("Swipe") ? calls._SndDuck : target.Contains("Left") ? calls._SndPunchLeft : calls._SndPunchRight;
			Component[] voices = GameObject.Find(SnChannel.ROOT_NAME).transform.Find("VO_Pool").GetComponentsInChildren(typeof(AudioSource));
			Assert.Equal(new[] { call }, voices.Cast<AudioSource>().Where(v => v.isPlaying).Select(v => v.clip));
			targets++;
		});
		Assert.True(targets > SnChannel.MAX_POOL_CHANNELS);
	}

	// on the board (the punches left to the hands) a kick is a step onto the other foot, a duck a dip that loads the board; a kick that lands and a
	// swipe ducked both score
	[Fact]
	public void OnTheBoardKicksAndDucksScore()
	{
		DrillScene s = new DrillScene("Boxing", DrillID.Boxing, Build);
		SportScene.StartOnBoard(s, InputStyle.NUNCHUK_WITH_BALANCE_BOARD);
		Play(s, target =>
		{
			if (target.StartsWith("Kick"))
			{
				bool left = target.EndsWith("Left");   // onto the other foot: the right (sensors 0, 1) or the left (2, 3)
				EngineHost.SetBoard(left ? 15 : 0, left ? 25 : 0, left ? 0 : 15, left ? 0 : 25);
			}
			else if (target.StartsWith("Swipe"))
				EngineHost.SetBoard(12, 12, 12, 12);
			else
				return;
			EngineHost.Step();
			EngineHost.SetBoard(10, 10, 10, 10);
			DrillScene.Enter(mPad, mAvatar);
		});
		s.RunToResults();
		Assert.Equal(71, s.ResultScore);   // two kicks of 20, three ducks of 10, the punches left unanswered drain the meter to 1
	}
}
