/// <summary>
/// A scoring engine for Aerobics.
/// </summary>
public class AerobicsScoring : GameScoring
{
    public GameScoring.ActionEntry _PrimaryAction;
    public GameScoring.ActionEntry _SecondaryAction;
    public GameScoring.ActionEntry _TertiaryAction;
}
