/*
 * Holds three action entries, from primary to tertiary, on top of GameScoring.
 */
using UnityEngine;

public class BoxingGameScore : GameScoring 
{
	public ActionEntry _PrimaryAction;
	public ActionEntry _SecondaryAction;
	public ActionEntry _TertiaryAction;
	
}
