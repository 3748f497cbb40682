using UnityEngine;

/// <summary>
/// This is the scoring script for the TireRunGame
/// which shows a tire running game with the ability
/// to use side gestures instead of the previous regular
/// sidesteps.
/// </summary>
/// <see cref="GameScoring"/>
public class TireRunScoring : GameScoring
{
	/// <summary>
	/// The primary scoring action.
	/// </summary>
	public GameScoring.ActionEntry _PrimaryAction;

	/// <summary>
	/// The secondary scoring action.
	/// </summary>
	public GameScoring.ActionEntry _SecondaryAction;

	/// <summary>
	/// gets the latest score of the game.
	/// </summary>
	/// <param name="inScore">The current score.</param>
	/// <param name="inMeter">In meter.</param>
	/// <param name="inMaxMeter">In max meter.</param>
	public override void SetScore(int inScore, int inMeter, int inMaxMeter)
	{
		mScore = inScore;
		base.SetScore(inScore, mMeter, _MaxMeter);
	}
}
