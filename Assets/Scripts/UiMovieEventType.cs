// Playback notifications a movie item sends to its interface.
public enum UiMovieEventType
{
	START,
	PAUSE,
	END,
	STOP,
}
