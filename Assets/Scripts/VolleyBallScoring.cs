/*
 * GameScoring subclass that adds primary and secondary action entries set in the inspector.
 */
using UnityEngine;

public class VolleyBallScoring : GameScoring {
	public GameScoring.ActionEntry _PrimaryAction;
	public GameScoring.ActionEntry _SecondaryAction;
}
