// Stand-in for the engine's PlayerPrefs (not the real engine): kept in memory, cleared by EngineHost.Reset.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each value is boxed under its key in one static dictionary; a read that finds another type
	/// under the key returns the default.
	/// </summary>
	public sealed class PlayerPrefs
	{
		internal static Dictionary<string, object> mValues = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return mValues.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { mValues[key] = value; }
		public static void SetFloat(string key, float value) { mValues[key] = value; }
		public static void SetString(string key, string value) { mValues[key] = value; }
		public static bool HasKey(string key) { return mValues.ContainsKey(key); }
		public static void DeleteKey(string key) { mValues.Remove(key); }
	}
}
