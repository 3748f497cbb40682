// Progress of an asynchronous resource load, as reported to load callbacks.
public enum RsResourceLoadEvent
{
	NONE,
	PROGRESS,
	COMPLETE,
	ERROR,
}
