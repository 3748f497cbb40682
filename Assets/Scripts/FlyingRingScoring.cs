/*
 * Holds the score entries for three ring sizes and for distance.
 */
using UnityEngine;

public class FlyingRingScoring : GameScoring
{
	public ActionEntry _LargeRingScore;
	public ActionEntry _MediumRingScore;
	public ActionEntry _SmallRingScore;
	public ActionEntry _DistanceScore;
}
