/*
 * Serializable jump settings: clip names for jump, super jump, fall and land, plus timing and
 * height limits.
 */
using System;
using UnityEngine;

[Serializable]
public class AvAvatarJump
{
	public string _JumpAnim;
	public string _SuperJumpAnim;
	public string _FallAnim;
	public string _LandAnim;
	public float _TimeSinceOnGround;
	public float _MinJumpHeight;
	public float _MaxJumpHeight;
	public float _MaxJumpTime;
}
