using System;
using UnityEngine;

// Movement tuning for one substate of AvAvatarController.
[Serializable]
public class AvAvatarStateData
{
	public AvAvatarSubState _State;
	public AvAvatarStateAnims _StateAnims = new AvAvatarStateAnims();
	public AvAvatarJump _JumpValues = new AvAvatarJump();

	public float _MaxForwardSpeed = 6.0f;
	public float _MaxBackwardSpeed = 3.0f;
	public float _MaxAirSpeed = 4.0f;
	public float _Acceleration = 5.0f;
	public float _RotSpeed = 120.0f;
	public float _Gravity = -20.0f;
	public float _Height = 1.0f;
	public float _PushPower = 2.0f;

	public float _RestThreshold = 0.1f;
	public float _WalkThreshold = 3.0f;
	public float _WalkAnimScale = 0.5f;
	public float _RunAnimScale = 0.2f;

	public float _FidgetTimeMin = 5.0f;
	public float _FidgetTimeMax = 10.0f;

	// Height (y) and backward push (z) of the hop after an attack lands.
	public Vector3 _JumpBack = new Vector3(0.0f, 1.0f, -2.0f);

	// Remote tilt below the dead zone is ignored; at the max tilt the speed (x) or turn (y) is full.
	public Vector2 _WiiMoteDeadZone = new Vector2(0.1f, 0.1f);
	public Vector2 _WiiMoteMaxTilt = new Vector2(0.8f, 0.8f);
}
