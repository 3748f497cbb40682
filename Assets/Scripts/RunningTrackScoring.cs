/// <summary>
/// This is the Scoring of the running track game. This class is the one responsible
/// for keeping track of the values of the game.
/// </summary>
public class RunningTrackScoring : GameScoring
{
    // Key actions logged
    public GameScoring.ActionEntry _PrimaryAction;
    public GameScoring.ActionEntry _SecondaryAction;
    public GameScoring.ActionEntry _DistanceAction;
}
