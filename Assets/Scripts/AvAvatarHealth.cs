/*
 * Serializable pair holding an avatar's current and maximum health.
 */
using System;
using UnityEngine;

[Serializable]
public class AvAvatarHealth {
	public int _CurrentHealth;
	public int _MaxHealth;
}
