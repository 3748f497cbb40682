// Handle to one sound channel as returned by SnChannel.Play.
using UnityEngine;

public interface SnIChannel
{
	bool pLoop { get; set; }
	bool pIsPlaying { get; }
	bool pFollowListener { get; set; }
	GameObject pGameObject { get; }
	AudioSource pAudioSource { get; }

	void Stop();
	void Release();
}
