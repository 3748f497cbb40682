/*
 * Holds one animation request: a clip name plus offset, fade length, wrap mode, playback speed,
 * layer and an optional part list. The mEnabledSettings bitmask says which of these a receiver
 * should apply. The constructors chain, so each longer overload first sets everything the shorter
 * one sets.
 */
using UnityEngine;

public class AvAvatarAnimation
{
	// Bits of mEnabledSettings: a receiver applies a setting only when its bit is set.
	public enum eFlags
	{
		MeshName = 1,
		FadeLength = 2,
		WrapMode = 4,
		Speed = 8,
		Offset = 16,
		LayerMix = 32,
	}

	public static class EnabledSettings
	{
		public const int SPEED = (int)eFlags.Speed;
		/// <summary>
		/// 63 is the sum of all six eFlags bits (1+2+4+8+16+32), so a newly built request has every
		/// setting enabled.
		/// </summary>
		public const int ALL = 63;
	}

	public string mName;
	public float mOffset = 0.0f;
	public float mFadeLength = 0.3f;
	public WrapMode mWrapMode = WrapMode.Default;
	public float mSpeed = 1.0f;
	public int mLayer = 0;
	/// <summary>
	/// Stays null unless the seven-argument constructor is used.
	/// </summary>
	public string[] mPartList = null;
	public int mEnabledSettings = EnabledSettings.ALL;

	public AvAvatarAnimation(string inName)
	{
		mName = inName;
	}

	public AvAvatarAnimation(string inName, float inOffset, float inFadeLength, WrapMode inWrapMode, float inSpeed)
	{
		mName = inName;
		mOffset = inOffset;
		mFadeLength = inFadeLength;
		mWrapMode = inWrapMode;
		mSpeed = inSpeed;
	}

	public AvAvatarAnimation(string inName, float inOffset, float inFadeLength, WrapMode inWrapMode, float inSpeed, int inLayer)
		: this(inName, inOffset, inFadeLength, inWrapMode, inSpeed)
	{
		mLayer = inLayer;
	}

	public AvAvatarAnimation(string inName, float inOffset, float inFadeLength, WrapMode inWrapMode, float inSpeed, int inLayer, string[] inPartList)
		: this(inName, inOffset, inFadeLength, inWrapMode, inSpeed, inLayer)
	{
		mPartList = inPartList;
	}

	/// <summary>
	/// True when any bit of inFlag is also set in mEnabledSettings. For example, with
	/// mEnabledSettings 8 (Speed only), IsEnabled(8) is true and IsEnabled(4) is false; a multi-bit
	/// argument passes if any one of its bits matches.
	/// </summary>
	public bool IsEnabled(int inFlag)
	{
		return (mEnabledSettings & inFlag) != 0;
	}
}
