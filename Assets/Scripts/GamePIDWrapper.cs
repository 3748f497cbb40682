// Identifies the play to start: its kind, activity, variant and option.
public class GamePIDWrapper
{
	public GamePIDWrapper(GamePIDConfig inKind, GamePIDConfig inActivity, GamePIDConfig inVariant, GamePIDConfig inOption)
	{
	}
}
