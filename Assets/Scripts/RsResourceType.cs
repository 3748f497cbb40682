// Kind of resource RsResourceManager loads; it decides what the loaded object is handed out as.
public enum RsResourceType
{
	NONE,
	ASSET_BUNDLE,
	XML,
	IMAGE,
	AUDIO,
	NONSTREAMING_AUDIO,
	TEXT_ASSET,
	MOVIE,
}
