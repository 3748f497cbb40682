/// <summary>
/// Values for the kind, activity and variant of a GameSIDWrapper.
/// </summary>
public enum GameSIDConfig
{
	NONE,
	OBJECTIVE,
	FLYING
}
