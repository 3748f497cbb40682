// Identifies a drill session by its kind, activity and variant.
public class GameSIDWrapper
{
	public GameSIDWrapper(GameSIDConfig inKind, GameSIDConfig inActivity, GameSIDConfig inVariant)
	{
	}
}
