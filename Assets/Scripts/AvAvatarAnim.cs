/*
 * Plays named clips on this object's legacy Animation component from an AvAvatarAnimation settings
 * object and applies only the settings whose flags are enabled. It also fires timed events while a
 * clip plays. Animate starts playback, then runs ProcessAnimationEvents as a coroutine for the
 * first event entry that matches the clip. That coroutine waits for each listed time and sends the
 * event to its target. UpdateAnimationSettings changes wrap mode, speed, offset and layer without
 * restarting the clip or its events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimData
{
	public float _Time;
	public string _DataString;
	public int _ID;
}

[Serializable]
public class AvAvatarAnimEvent
{
	public string _Animation;
	public AnimData[] _Times;
	public string _Function;
	public GameObject _Target; // This is your Avater object that you attach to.
	public GameObject _Parent; // This is the GameObject that the animation is applied too.

	/// <summary>
	/// Set just before each SendMessage so the receiver can read which AnimData fired; runtime
	/// only.
	/// </summary>
	[NonSerialized]
	public AnimData mData;
}



public class AvAvatarAnim : MonoBehaviour
{
	
	public AvAvatarAnimEvent[] _Events;
	
	private void Start()
	{}
	
	public void StopAnimation() 
	{ 
		animation.Stop();
	}
	
	public void StopAnimation( string inName ) 
	{ 
		animation.Stop( inName );
	}
	
	
	public void Animate( AvAvatarAnimation inSettings ) 
	{
		// With MeshName enabled and a part list given, only objects whose name appears in the list
		// respond; all others return without doing anything.
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.MeshName) && inSettings.mPartList != null)
		{
			bool found = false;
			foreach (string name in inSettings.mPartList)
			{
				if (name == this.name)
				{
					found = true;
					break;
				}
			}
			if (!found) return;
		}
		
		// Returns quietly when this Animation has no clip by that name.
		if (animation[inSettings.mName] == null)
			return;
		
		// CrossFade is used only when the fade length is positive and its flag is on; otherwise
		// the clip plays at once.
		if (inSettings.mFadeLength > 0F && inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.FadeLength))
		{
			animation.CrossFade( inSettings.mName, inSettings.mFadeLength );
		}
		else
		{
			animation.Play( inSettings.mName );
		}
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.WrapMode))
		{
			animation[inSettings.mName].wrapMode = inSettings.mWrapMode;
		}
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.Speed))
		{
			// Infinite or near-zero speeds become 0, and the value is written back into the
			// caller's settings object.
			if (inSettings.mSpeed == float.NegativeInfinity || inSettings.mSpeed == float.PositiveInfinity ||
				Mathf.Abs(inSettings.mSpeed) < float.Epsilon)
			{
				inSettings.mSpeed = 0F;
			}
			
			animation[inSettings.mName].speed = inSettings.mSpeed;
		}
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.Offset))
		{
			float len = animation[inSettings.mName].length;
			if (len == float.NegativeInfinity || len == float.PositiveInfinity ||
				Mathf.Abs(len) < float.Epsilon)
			{
				Debug.LogError("ERROR: Animation " + inSettings.mName + " on " + gameObject.name + " has an invalid length!!");
			}
			// A reversed clip with no offset starts from its end. Otherwise the offset is a
			// fraction of the length: 0.5 on a 2-second clip starts at 1 second. An invalid length
			// is only logged, and playback still continues.
			if (animation[inSettings.mName].speed < 0F && inSettings.mOffset == 0F)
			{
				animation[inSettings.mName].time = len;
			}
			else
			{
				animation[inSettings.mName].time = inSettings.mOffset * len;
			}
		}
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.LayerMix))
		{
			animation[inSettings.mName].layer = inSettings.mLayer;
		}
		
		// Restarts event processing for the clip on every Animate call.
		StartAnimationEventProcessing( inSettings.mName );
		
	}
	
	
	public void UpdateAnimationSettings( AvAvatarAnimation inSettings )
	{
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.MeshName) && inSettings.mPartList != null)
		{
			bool found = false;
			foreach (string name in inSettings.mPartList)
			{
				if (name == this.name)
				{
					found = true;
					break;
				}
			}
			if (!found) return;
		}
		
		if (animation[inSettings.mName] == null)
			return;
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.WrapMode))
		{
			animation[inSettings.mName].wrapMode = inSettings.mWrapMode;
		}
		
		
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.Speed))
		{
			if (inSettings.mSpeed == float.NegativeInfinity || inSettings.mSpeed == float.PositiveInfinity ||
				Mathf.Abs(inSettings.mSpeed) < float.Epsilon)
			{
				inSettings.mSpeed = 0F;
			}
			
			animation[inSettings.mName].speed = inSettings.mSpeed;
		}
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.Offset))
		{
			// Unlike Animate, this has no length check and no special start for a reversed clip.
			animation[inSettings.mName].time = inSettings.mOffset * 
				animation[inSettings.mName].length;
		}
		
		if (inSettings.IsEnabled((int)AvAvatarAnimation.eFlags.LayerMix))
		{
			animation[inSettings.mName].layer = inSettings.mLayer;
		}
	}
	
	
	
	private void StopAnimatingEventProcessing()
	{
		StopCoroutine("ProcessAnimationEvents");
	}
	
	
	private void StartAnimationEventProcessing( string inAnimName )
    {
		foreach (AvAvatarAnimEvent inEvent in _Events)
		{
			if (inEvent._Target != null &&
				inEvent._Animation == inAnimName)
			{
				// Stops any running event coroutine first, so only one event list runs at a time.
				// The string-based start is what lets the string-based stop find it.
				StopCoroutine("ProcessAnimationEvents");
				StartCoroutine("ProcessAnimationEvents", inEvent );
				break;
			}
		}
    }	
	
	public IEnumerator ProcessAnimationEvents( AvAvatarAnimEvent inEvent )
	{
		foreach (AnimData dat in inEvent._Times)
		{
			// Need to check if animation is running because there seems to be
			// some issue with MAC Unity Pro where it still runs the animation
			// even after the animation has been canceled.
			while (animation.IsPlaying( inEvent._Animation ) &&
				dat._Time > animation[inEvent._Animation].time)
			{
				yield return 0;
			}
			if (inEvent._Target != null)
			{
				inEvent.mData = dat;
				// Calls the method named by _Function on the target's components and passes the
				// whole event.
				inEvent._Target.SendMessage(inEvent._Function, inEvent);
			}
		}
	}
	
	
}
