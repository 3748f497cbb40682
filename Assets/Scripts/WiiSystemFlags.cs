/*
 * A flags set of system states; Paused is its only bit.
 */
using System;

[Flags]
public enum WiiSystemFlags
{
	Paused = 0x1
}
