// Identifies the play to start: its kind, activity, variant and option.
public class GamePIDWrapper
{
	private GamePIDConfig[] mConfig;

	public GamePIDWrapper(GamePIDConfig inKind, GamePIDConfig inActivity, GamePIDConfig inVariant, GamePIDConfig inOption)
	{
		mConfig = new GamePIDConfig[] { inKind, inActivity, inVariant, inOption };
	}
}
