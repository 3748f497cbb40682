using System;

// Controller problems found by WiiInputControl: CONT_02 balance board missing, CONT_05 communication failure,
// CONT_09 remote battery low, CONT_10 no remote, WBCM_02 balance board battery low.
[Flags]
public enum WiiMessage
{
	NO_ERROR = 0,
	CONT_02 = 0x1,
	CONT_05 = 0x2,
	CONT_09 = 0x4,
	CONT_10 = 0x8,
	WBCM_02 = 0x10
}
