/*
 * Exposes three scoring action entries for the bicycle race as fields.
 */
using UnityEngine;

public class BicycleRaceGameScore : GameScoring
{	
	public GameScoring.ActionEntry _PrimaryAction;
	public GameScoring.ActionEntry _SecondaryAction;

    public GameScoring.ActionEntry _DistanceMeterAction;
}
