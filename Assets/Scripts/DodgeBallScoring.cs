using UnityEngine;

/// <summary>
/// Keeps track of the score for DodgeBallGame mini-game
/// </summary>
public class DodgeBallScoring : GameScoring
{
    public ActionEntry _PrimaryAction;
    public ActionEntry _SecondaryAction;
}
