// Logging and asserts: every message goes to the engine log and to the on-screen log object, if one is registered.
using UnityEngine;

public static class UtDebug
{
	private static GameObject mLogObject = null;

	public static GameObject pLogObject
	{
		get { return mLogObject; }
		set { mLogObject = value; }
	}

	public static void Assert(bool inCondition)
	{
		// With an empty message, the log line reads just "ASSERT FAILED: ".
		Assert(inCondition, "");
	}

	public static void Assert(bool inCondition, string inMessage)
	{
		// A failed assert only logs an error, and execution carries on.
		if (!inCondition)
			LogError("ASSERT FAILED: " + inMessage);
	}

	public static void Log(string inMessage)
	{
		Debug.Log(inMessage);
		WriteToLogObject(inMessage);
	}

	public static void Log(string inMessage, int inLevel)
	{
		// The level only prefixes the text, so Log("x", 2) writes "[2] x"; nothing is filtered by
		// it.
		Log("[" + inLevel + "] " + inMessage);
	}

	public static void LogError(string inMessage)
	{
		Debug.LogError(inMessage);
		WriteToLogObject("ERROR: " + inMessage);
	}

	public static void LogError(string inMessage, int inLevel)
	{
		LogError("[" + inLevel + "] " + inMessage);
	}

	public static void LogWarning(string inMessage)
	{
		Debug.LogWarning(inMessage);
		WriteToLogObject("WARNING: " + inMessage);
	}

	private static void WriteToLogObject(string inMessage)
	{
		// DontRequireReceiver means a log object without an OnWriteLine method raises no error.
		// With no object registered, messages go only to the engine log.
		if (mLogObject != null)
			mLogObject.SendMessage("OnWriteLine", inMessage, SendMessageOptions.DontRequireReceiver);
	}
}
