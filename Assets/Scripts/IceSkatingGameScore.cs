using UnityEngine;

/// <summary>
/// Ice skating game score.
/// </summary>
public class IceSkatingGameScore : GameScoring 
{	
	/// <summary>
	/// shake Progress Bar
	/// </summary>
	public GameScoring.ActionEntry _PrimaryAction;
	
	/// <summary>
	/// Total Shake Count
	/// </summary>
	public GameScoring.ActionEntry _SecondaryAction;
	
	/// <summary>
	/// Target Shake Rate
	/// </summary>
	public GameScoring.ActionEntry _TertiaryAction;
	
	/// <summary>
	/// Improvement
	/// </summary>	
	public GameScoring.ActionEntry _DistanceMeterAction;
	
}
