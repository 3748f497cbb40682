/*
 * Gives the text of a system message through one switch from message type to a fixed English
 * string; message types with no text get an empty string.
 */
using UnityEngine;

// The text of each system message. %1% and (s) are filled in by the message window; the game ships English texts.
public static class WiiMessages
{
	public static string GetMessageWithLanguage(WiiMessageType inMessage, WiiConsoleSettings.Language inLanguage)
	{
		// A text with \n holds two lines, the problem first and then what the player should do,
		// such as the button to press.
		switch (inMessage)
		{
			case WiiMessageType.WiiMoteDisConnect:
				return "Communication with the Wii Remote has been interrupted.";
			case WiiMessageType.WIIMOTE_UNMATCHED_0:
				return "Please connect the %1% to the Wii Remote.";
			case WiiMessageType.WIIMOTE_UNMATCHED_1:
				return "The %1% is not connected.\nPress the SYNC Button on the %1% to connect it.";
			case WiiMessageType.WIIMOTE_UNMATCHED_8:
				return "The batteries in the Wii Remote are running low.\nPress the A Button to continue.";
			case WiiMessageType.WIIMOTE_UNMATCHED_9:
				return "The batteries in the Wii Balance Board are running low.\nPress the A Button to continue.";
			case WiiMessageType.WIIMOTE_UNMATCHED_10:
				return "No Wii Remote is connected.\nPress the 1 and 2 Buttons on the Wii Remote at the same time.";
			case WiiMessageType.NO_SAVE_DATA_2:
				return "There is not enough available space in the Wii System Memory.\nCreate %1% free block(s) of space.";
			case WiiMessageType.NO_SAVE_DATA_3:
				return "There are too many files in the Wii System Memory.";
			case WiiMessageType.NO_SAVE_DATA_7:
				return "The save data is corrupted and cannot be used.";
			case WiiMessageType.NO_SAVE_DATA_14:
				return "The save data could not be read.\nPress the A Button to continue.";
			case WiiMessageType.PLEASE_INSERT_DISC_2:
				return "The disc could not be read.\nPlease insert the Game Disc.";
			case WiiMessageType.CONSOLE_MODE_0:
				return "Please check the display settings of the Wii console.";
		}
		// None, or an int cast to the enum with no member, such as 5 (between WIIMOTE_UNMATCHED_1
		// at 3 and WIIMOTE_UNMATCHED_8 at 10), ends here with the empty string rather than
		// throwing.
		return "";
	}
}
