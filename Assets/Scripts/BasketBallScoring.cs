////////////////////////////////////////////////////////////////////	
// Basketball Scoring

using UnityEngine;

/// <summary>
/// Scoring component that only exposes primary and secondary action entries.
/// </summary>
public class BasketBallScoring : GameScoring
{
    public GameScoring.ActionEntry _PrimaryAction;
    public GameScoring.ActionEntry _SecondaryAction;
}
