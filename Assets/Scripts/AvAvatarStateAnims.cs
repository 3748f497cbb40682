/*
 * Serializable clip names for one substate: idle, walk, run, turning runs and facing. Fidget names
 * are kept in an array and in a separate list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AvAvatarStateAnims
{
	public AvAvatarSubState _State;
	public string _Idle;
	public string _Walk;
	public string _Run;
	public string _RunLeft;
	public string _RunRight;
	public string _FaceIn;
	public string _FaceIdle;
	public string[] _Fidgets;
	
	public List<string> mFidgets;
}
