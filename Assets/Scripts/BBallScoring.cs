////////////////////////////////////////////////////////////////////	
// BaseBall Scoring
// Score keeper for BaseBall game

using UnityEngine;

public class BBallScoring : GameScoring
{
    public GameScoring.ActionEntry _PrimaryAction;
    public GameScoring.ActionEntry _SecondaryAction;
}
