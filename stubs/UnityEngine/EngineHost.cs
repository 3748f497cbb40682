// The host's handle on the stand-in engine (not the real engine): what the start and the tests use to drive it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// receives each line that the game logs (warnings and errors come prefixed "Warning: ", "Error: ", "Exception: ")
		public static Action<string> LogHandler;
		// every exception a script threw into the engine (message, coroutine, level load) since the last Reset
		public static readonly List<Exception> Exceptions = new List<Exception>();
		// Resources.Load reads <ResourcesFolder>/<path>.<ext>
		public static string ResourcesFolder = "Assets/Resources";

		static partial void ResetWii();
		static partial void NewFrameWii();
		static partial void ResetPlain();

		internal static void WriteLog(string line)
		{
			if (LogHandler != null)
				LogHandler(line);
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			WriteLog("Exception: " + e);
		}

		// destroys everything (kept and prefab objects too) and clears time, input, pending loads and the
		// registered levels (the game's statics start afresh last, with PlayerPrefs already empty)
		public static void Reset()
		{
			Exceptions.Clear();
			ResetWii();
			ResetPlain();
			World.Reset();
		}

		public static void RegisterLevel(string name, Action build)
		{
			World.sLevels[name] = build;
			if (!World.sLevelNames.Contains(name))
				World.sLevelNames.Add(name);
		}

		// builds the first level now, as the engine starts; Application.Execute builds it again
		public static void LoadFirstLevel(string name)
		{
			World.sFirst = name;
			World.Load(name, 2);
		}

		// runs build as a scene load does: Awake and OnEnable of the objects it makes come after it returns
		public static void Build(Action build)
		{
			World.sDefer++;
			try
			{
				build();
			}
			finally
			{
				World.EndDefer();
			}
		}

		// the objects build makes are a prefab: outside the scene (no messages, not found, never unloaded) until
		// Instantiate copies them
		public static GameObject Prefab(Func<GameObject> build)
		{
			World.sAsset++;
			try
			{
				return build();
			}
			finally
			{
				World.sAsset--;
			}
		}

		public static void Step()
		{
			NewFrameWii();
			World.Step();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Step();
		}

		public static void PressButton(string name) { Input.sHeld.Add(name); }
		public static void ReleaseButton(string name) { Input.sHeld.Remove(name); }
		public static void PressKey(KeyCode key) { Input.sHeld.Add(key); }
		public static void ReleaseKey(KeyCode key) { Input.sHeld.Remove(key); }
		public static void SetAxis(string name, float value) { Input.sAxes[name] = value; }

		public static void SetMouse(Vector3 position, bool leftDown)
		{
			Input.sMouse = position;
			if (leftDown)
				Input.sHeld.Add(0);
			else
				Input.sHeld.Remove(0);
		}

		// what the physics engine would pass to OnCollisionEnter when other hits
		public static Collision NewCollision(GameObject other) { return new Collision { gameObject = other }; }
	}
}
