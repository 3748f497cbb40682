// The medium or mode the avatar moves in; AvAvatarController picks the AvAvatarStateData whose
// _State matches it.
public enum AvAvatarSubState
{
	NORMAL,
	SWIMMING,
	SCUBA,
	DEEP_SEA,
	MANTA_RAY,
	FLYING,
	FLY_GLIDE,
	NONE,
	DEFAULT,
	STANDING,
	STARTING,
	PLAYING_SPECIAL_ANIMATION,
}
