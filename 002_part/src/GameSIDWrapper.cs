// Identifies a drill session by its kind, activity and variant.
public class GameSIDWrapper
{
	private GameSIDConfig[] mConfig;

	public GameSIDWrapper(GameSIDConfig inKind, GameSIDConfig inActivity, GameSIDConfig inVariant)
	{
		mConfig = new GameSIDConfig[] { inKind, inActivity, inVariant };
	}
}
