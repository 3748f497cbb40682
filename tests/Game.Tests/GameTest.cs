using System;
using System.IO;
using UnityEngine;
using Xunit;

// the engine's world is one static state: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine (and fresh game statics) with the repo's data folders and an empty NAND.
public abstract class GameTest
{
	protected static readonly string Repo = FindRepo();

	protected GameTest()
	{
		EngineHost.Reset();
		EngineHost.ResourcesFolder = Path.Combine(Repo, "Assets", "Resources");
		EngineHost.DvdFolder = Path.Combine(Repo, "Assets", "DVD");
		EngineHost.NandFolder = Path.Combine(Path.GetTempPath(), "game-tests-nand", GetType().Name);
		if (Directory.Exists(EngineHost.NandFolder))
			Directory.Delete(EngineHost.NandFolder, true);
		Directory.CreateDirectory(EngineHost.NandFolder);
	}

	static string FindRepo()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.sln")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}

	protected static void AssertNoExceptions()
	{
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
	}
}
