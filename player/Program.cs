using System;
using System.IO;
using Tiger.Common;
using UnityEngine;

// Plays the Unity player's part: sets the data folders and the server address, boots the game
// assembly (its RuntimeInitializeOnLoadMethod methods around the first scene) and runs frames.
static class Program
{
	static int Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		string assets = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
		string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		int frames = 600;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--data": data = args[i + 1]; break;
				case "--assets": assets = args[i + 1]; break;
				case "--server": server = args[i + 1]; break;
				case "--frames": frames = int.Parse(args[i + 1]); break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		data ??= Path.Combine(Path.GetTempPath(), "game-data");
		assets ??= FindAssets();
		Directory.CreateDirectory(data);

		if (server != null)
		{
			// NetworkData.base_url is where every address of the game starts.
			NetworkData.base_url = server;
		}
		EngineLoop.Configure(data, assets);
		EngineLoop.Boot(typeof(NetworkData).Assembly, "Title");
		EngineLoop.RunUntil(() => EngineLoop.QuitRequested, frames);
		Console.WriteLine("frames run: " + Time.frameCount);
		return 0;
	}

	// The Assets folder of the checkout: looked up from the working folder upwards.
	static string FindAssets()
	{
		for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
		{
			string path = Path.Combine(dir.FullName, "Assets");
			if (Directory.Exists(path)) return path;
		}
		return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
	}
}
