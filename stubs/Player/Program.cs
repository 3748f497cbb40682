// Stand-in for the host program that loads the game (not the real engine player): the start.
using System;
using System.IO;
using UnityEngine;

// The start: sets the engine's folders, builds the first level and runs frames from a script (the file given as the
// argument, else standard input), printing what the game logs, each line with its frame.
//   frames N | button NAME | wii C BUTTON | board W0 W1 W2 W3 | connect C | disconnect C | quit
public static class Player
{
	public static int Main(string[] args)
	{
		string assets = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory);
		if (assets == null)
		{
			Console.Error.WriteLine("no Assets folder above " + Directory.GetCurrentDirectory());
			return 1;
		}
		TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		EngineHost.ResourcesFolder = Path.Combine(assets, "Resources");
		EngineHost.DvdFolder = Path.Combine(assets, "DVD");
		EngineHost.NandFolder = Path.Combine(Directory.GetCurrentDirectory(), "nand");
		Directory.CreateDirectory(EngineHost.NandFolder);
		EngineHost.LogHandler = line => Console.WriteLine("[" + Time.frameCount + "] " + line);
		EngineHost.Reset();
		StartupScene.Register();
		EngineHost.LoadFirstLevel(StartupScene.FIRST_LEVEL);
		Console.WriteLine("[0] level loaded: " + (sLevel = Application.loadedLevelName));

		string line;
		while ((line = script.ReadLine()) != null)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
				continue;
			switch (w[0])
			{
				case "frames":
					Run(int.Parse(w[1]));
					break;
				case "button":
					EngineHost.PressButton(w[1]);
					Run(1);
					EngineHost.ReleaseButton(w[1]);
					break;
				case "wii":
					WiiButton b = (WiiButton)Enum.Parse(typeof(WiiButton), w[2], true);
					EngineHost.PressWii(int.Parse(w[1]), b);
					Run(1);
					EngineHost.ReleaseWii(int.Parse(w[1]), b);
					break;
				case "board":
					EngineHost.SetBoard(double.Parse(w[1]), double.Parse(w[2]), double.Parse(w[3]), double.Parse(w[4]));
					break;
				case "connect":
					EngineHost.ConnectRemote(int.Parse(w[1]), WiiDevType.CORE);
					break;
				case "disconnect":
					EngineHost.DisconnectRemote(int.Parse(w[1]));
					break;
				case "quit":
					return 0;
				default:
					Console.Error.WriteLine("unknown command: " + line);
					return 1;
			}
		}
		return 0;
	}

	static string sLevel;
	static bool sTitle;
	static WiiMessageType sMessage;

	// runs n frames, telling the level, the title screen and the system message as they change (the screen's part)
	static void Run(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineHost.Step();
			if (Application.loadedLevelName != sLevel)
				Console.WriteLine("[" + Time.frameCount + "] level loaded: " + (sLevel = Application.loadedLevelName));
			if ((GameObject.Find("PfTitleScreen") != null) != sTitle)
				Console.WriteLine("[" + Time.frameCount + "] title screen " + ((sTitle = !sTitle) ? "shown" : "gone"));
			if (WiiManager.pWiiMessage != sMessage)
				Console.WriteLine("[" + Time.frameCount + "] system message: " + (sMessage = WiiManager.pWiiMessage));
		}
	}

	// the repo's Assets folder, from dir or a folder above it
	static string FindAssets(string dir)
	{
		for (; dir != null; dir = Path.GetDirectoryName(dir))
			if (Directory.Exists(Path.Combine(dir, "Assets", "Resources")))
				return Path.Combine(dir, "Assets");
		return null;
	}
}
