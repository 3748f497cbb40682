// State of the Wii system layer kept by WiiManager: READY, RUNNING while a NAND job runs, or the error state of
// the system message shown.
public enum WiiState
{
	READY,
	RUNNING,
	MOVIE,
	SETTINGS,
	DVDERROR,
	NANDERROR,
	WIIMOTEERROR
}
