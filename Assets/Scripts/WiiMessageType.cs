// One on-screen system message (texts in WiiMessages). WIIMOTE_UNMATCHED_n is 2 + n, so the family stays one
// ascending range; 27 is the profile load error (UiProfiles.LOAD_ERROR_MESSAGE).
public enum WiiMessageType
{
	None,
	WiiMoteDisConnect,
	WIIMOTE_UNMATCHED_0,
	WIIMOTE_UNMATCHED_1,
	WIIMOTE_UNMATCHED_8 = 10,
	WIIMOTE_UNMATCHED_9,
	WIIMOTE_UNMATCHED_10,
	NO_SAVE_DATA_2,
	NO_SAVE_DATA_3,
	NO_SAVE_DATA_7,
	PLEASE_INSERT_DISC_2,
	CONSOLE_MODE_0,
	NO_SAVE_DATA_14 = 27
}
