/// <summary>
/// Values for the kind, activity, variant and option of a GamePIDWrapper.
/// </summary>
public enum GamePIDConfig
{
	NONE,
	NOT_APPLICABLE,
	OBJECTIVE,
	FLYING
}
