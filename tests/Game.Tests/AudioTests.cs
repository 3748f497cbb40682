/*
 * Checks the pooled sound channels and the drill background audio by stepping the engine and then
 * reading the AudioSources that SnChannel keeps under its root object. Channel finds one of them
 * by pool name and index. The drill test drives the background audio through static GameManager
 * and BackgroundAudio state.
 */
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
	/// <summary>
	/// The path is pool/poolChannelN: for example, pool SFX_Pool and index 0 give
	/// SFX_Pool/SFX_PoolChannel0.
	/// </summary>
	static AudioSource Channel(string pool, int index)
	{
		return (AudioSource)GameObject.Find(SnChannel.ROOT_NAME).transform.Find(pool + "/" + pool + "Channel" + index).GetComponent(typeof(AudioSource));
	}

	[Fact]
	public void DrillMusicLoopsWhileTheDrillRunsAndGivesWayToTimesUp()
	{
		AudioClip music = new AudioClip(), timesUp = new AudioClip();
		EngineHost.Build(() =>
		{
			BackgroundAudio audio = (BackgroundAudio)new GameObject("BackgroundAudio").AddComponent(typeof(BackgroundAudio));
			audio._LocationAudio = new[] { new BackgroundAudio.LocationAudios { _DrillID = DrillID.Boxing, _BackgroundAudio = music, _TimesUp = timesUp } };
		});
		GameManager.mDrillId = DrillID.Boxing;
		EngineHost.Step();
		// Choosing a drill alone plays nothing, and no channel root exists until the game state is
		// running.
		Assert.Null(GameObject.Find(SnChannel.ROOT_NAME));

		GameManager.mGameManagerState = GameManager.GameManagerState.GameInstanceRunning;
		EngineHost.Step();
		AudioSource bg = Channel("DEFAULT_POOL", 0);
		Assert.True(bg.isPlaying && bg.loop);
		Assert.Same(music, bg.clip);

		BackgroundAudio.pTimesUp = true; // the countdown's times-up
		EngineHost.Step();
		Assert.False(bg.isPlaying);
		Assert.True(Channel("SFX_Pool", 0).isPlaying);
		BackgroundAudio.pTimesUp = false; // the results screen
		// There is no Step here, because clearing the flag stops the times-up sound at once.
		Assert.False(Channel("SFX_Pool", 0).isPlaying);
		AssertNoExceptions();
	}

	[Fact]
	public void AFullPoolRefusesOrStealsTheOldestOfTheLeastImportant()
	{
		SnIChannel first = null;
		for (int i = 0; i < SnChannel.MAX_POOL_CHANNELS; i++)
		{
			// Fills the pool, giving every channel priority 1 except the second, which gets 0.
			SnIChannel c = SnChannel.Play(new AudioClip(), "Pool1", i == 1 ? 0 : 1, false);
			first = first ?? c;
		}
		Assert.Null(SnChannel.Play(new AudioClip(), "Pool1", false));
		AudioClip forced = new AudioClip();
		// When forced, it reuses the first channel played rather than the priority-0 one, and puts
		// the new clip on it.
		Assert.Same(first, SnChannel.Play(forced, "Pool1", true));
		Assert.Same(forced, first.pAudioSource.clip);
		// A different pool still has free channels of its own.
		Assert.NotNull(SnChannel.Play(new AudioClip(), "VO_Pool", false));
	}

	[Fact]
	public void PauseAllHoldsThePlayingChannelsUntilResumeAll()
	{
		SnIChannel playing = SnChannel.Play(new AudioClip(), "Pool1", false);
		SnIChannel stopped = SnChannel.Play(new AudioClip(), "Pool1", false);
		stopped.Stop();

		SnChannel.PauseAll();
		Assert.False(playing.pIsPlaying);
		// a paused channel is not handed out again
		Assert.Same(stopped, SnChannel.Play(new AudioClip(), "Pool1", false));
		stopped.Stop();
		SnChannel.ResumeAll();

		Assert.True(playing.pIsPlaying);
		Assert.False(stopped.pIsPlaying);
		SnChannel.StopPool("Pool1");
		Assert.False(playing.pIsPlaying);
	}
}
