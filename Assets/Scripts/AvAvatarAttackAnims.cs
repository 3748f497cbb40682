/*
 * Serializable set of clip names for the spin, attack and jump-back moves.
 */
using System;
using UnityEngine;


[Serializable]
public class AvAvatarAttackAnims
{
	public string _Spin;
	public string _Attack;
	public string _JumpBack;
}
