// Does Unity's part for the game: the scene table, the persistent data folder, the first scene, frames and the debug console.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Opencoding.Console;
using UnityEngine;

public static class GameHost
{
	/// The root class of each scene, by the name of its value in the game's Scene enum.
	private static readonly string[][] SceneRoots =
	{
		new string[] { "MAIN", "MainSceneRoot" },
		new string[] { "AREA", "AreaSceneRoot" },
		new string[] { "BATTLE", "BattleSceneRoot" },
		new string[] { "MANAGEMENT", "ManagementSceneRoot" },
		new string[] { "SQUAD", "SquadSceneRoot" },
		new string[] { "OUTLAW", "OutlawSceneRoot" },
		new string[] { "EVOLUTION", "EvolutionSceneRoot" },
		new string[] { "FORGE", "ForgeSceneRoot" },
		new string[] { "LOTTERY", "LotterySceneRoot" },
		new string[] { "MACHINE", "MachineSceneRoot" },
		new string[] { "SHOP", "ShopSceneRoot" },
		new string[] { "MISC", "MiscSceneRoot" },
		new string[] { "SETTINGS", "SettingSceneRoot" }
	};

	/// Registers every scene of the game's Scene enum whose root class is in the build, and the debug console's commands;
	/// adds the plug-ins' objects that the build's first scene holds.
	public static void Prepare(string persistentDataPath)
	{
		Application.persistentDataPath = persistentDataPath;
		System.Reflection.Assembly game = typeof(MainSceneRoot).Assembly;
		Type sceneEnum = game.GetType("Scene");
		foreach (string[] entry in SceneRoots)
		{
			Type root = game.GetType(entry[1]);
			if (root != null)
			{
				Engine.RegisterScene(Convert.ToInt32(Enum.Parse(sceneEnum, entry[0])), entry[0], root);
			}
		}
		Type commands = game.GetType("DebugConsoleCommands");
		if (commands != null)
		{
			RuntimeHelpers.RunClassConstructor(commands.TypeHandle);
		}
		new GameObject("ReplayKitManager").AddComponent<ReplayKitManager>();
	}

	/// Loads scene 0 and runs frames in real time; each line of standard input goes to the debug console between frames.
	/// Stops at Application.Quit, or lingerSeconds after standard input ends.
	public static void Run(TextReader input, float lingerSeconds)
	{
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		bool inputEnded = false;
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				lines.Enqueue(line);
			}
			inputEnded = true;
		});
		reader.IsBackground = true;
		reader.Start();

		Engine.LoadFirstScene(0);
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		double endedAt = -1;
		while (!Engine.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			Engine.Step((float)(now - last));
			last = now;
			string command;
			while (lines.TryDequeue(out command))
			{
				if (command.Trim().Length > 0)
				{
					DebugConsole.RunCommand(command);
				}
			}
			if (inputEnded && lines.IsEmpty)
			{
				if (endedAt < 0)
				{
					endedAt = now;
				}
				else if (now - endedAt >= lingerSeconds)
				{
					break;
				}
			}
			Thread.Sleep(15);
		}
		Engine.Quit();
	}
}
