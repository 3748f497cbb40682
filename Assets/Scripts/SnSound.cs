/*
 * Pairs an audio clip with its settings and optional triggers, and passes all three to
 * SnChannel.Play when played. The parameterless Play passes false for the force flag.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SnSound : SnISound
{
	public SnSettings _Settings;
	public AudioClip _AudioClip;
	public SnTriggerList _Triggers;
	
	public SnSound (AudioClip inClip, SnSettings inSettings)
	{
		_AudioClip = inClip;
		_Settings = inSettings;
	}
	
	public SnSound (AudioClip inClip, SnSettings inSettings, SnTriggerList inTriggers)
	{
		_AudioClip = inClip;
		_Settings = inSettings;
		_Triggers = inTriggers;
	}
	
	public SnSound (AudioClip inClip, SnSettings inSettings, SnTrigger[] inTriggers)
	{
		_AudioClip = inClip;
		_Settings = inSettings;
		// A null trigger array leaves _Triggers unset instead of wrapping an empty list.
		if (inTriggers != null)
			_Triggers = new SnTriggerList(inTriggers);
	}
	
	public SnIChannel Play()
	{
		return Play(false);
	}

	public SnIChannel Play(bool inForce)
	{
		return SnChannel.Play(_AudioClip, _Settings, _Triggers, inForce);
	}
}
