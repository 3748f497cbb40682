/*
 * Holds three action entries configured for football run-back scoring.
 */
using UnityEngine;

public class FootballRunBackScoring : GameScoring
{
	public ActionEntry _PrimaryAction;
	public ActionEntry _SecondaryAction;
	public ActionEntry _PrimaryMeterUpdate;
	
}
