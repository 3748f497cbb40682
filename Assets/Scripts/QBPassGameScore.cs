/*
 * Holds three GameScoring action entries and two integer values, defaulting to 2 and 1.
 */
using UnityEngine;

public class QBPassGameScore : GameScoring
{
	public GameScoring.ActionEntry _PrimaryAction;
	public GameScoring.ActionEntry _SecondaryAction;
	public GameScoring.ActionEntry _TertiaryAction;
	public int _TackledNegativeVal = 2;
	public int _IncorrectAction = 1;
}
