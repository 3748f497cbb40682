using UnityEngine;

public static class WiiUtils
{
	// a remote is active when a device answers on its channel
	public static bool IsWiiMoteActive(uint inChannel)
	{
		WiiDevType lType;
		WiiInput.Probe(inChannel, out lType);
		return lType != WiiDevType.NONE;
	}
}
