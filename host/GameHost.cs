// Does Unity's part for the game: the scene table, the persistent data folder, the first scene, frames, the pointer and the debug console.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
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

	/// The object the pointer pressed, until it is released.
	private static GameObject pressed;

	/// Loads scene 0 and runs frames in real time; one line of standard input is run a frame (RunLine).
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
			if (lines.TryDequeue(out command))
			{
				RunLine(command);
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

	////////////////////
	// TYPED LINES
	////////////////////

	/// Runs a typed line. A pointer line moves the pointer to the screen position X Y (pixels from the bottom left) when
	/// one is given: `@move X Y`; `@down X Y` presses it (OnMouseDown to the object under it); `@up` releases it
	/// (OnMouseUp to the object pressed); `@look` lists what can be pressed, where, and the sprite it shows. Any other
	/// line goes to the debug console.
	public static void RunLine(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		if (!words[0].StartsWith("@"))
		{
			DebugConsole.RunCommand(line);
			return;
		}
		float x = 0f;
		float y = 0f;
		bool moves = words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
		bool known = Array.IndexOf(new string[] { "@move", "@down", "@up", "@look" }, words[0]) >= 0;
		if (!known || (words.Length == 1 ? words[0] == "@move" : !moves || words[0] == "@look"))
		{
			Console.WriteLine("Unknown pointer line: " + line + " (@move X Y, @down [X Y], @up [X Y], @look)");
			return;
		}
		if (moves)
		{
			Input.mousePosition = new Vector3(x, y, 0f);
		}
		List<Vector3> points = new List<Vector3>();
		List<GameObject> targets = Pressables(points);
		if (words[0] == "@look")
		{
			for (int i = 0; i < targets.Count; i++)
			{
				SpriteRenderer shown = Array.Find(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(), r => r.transform.IsChildOf(targets[i].transform));
				Console.WriteLine(targets[i].name + " at " + points[i] + (shown != null && shown.sprite != null ? ": " + shown.sprite.name : ""));
			}
		}
		else if (words[0] == "@down")
		{
			pressed = Under(targets, points, Input.mousePosition);
			Console.WriteLine("Pointer down at " + Input.mousePosition + ": " + (pressed != null ? pressed.name : "nothing"));
			if (pressed != null)
			{
				pressed.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (words[0] == "@up" && pressed != null)
		{
			pressed.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			pressed = null;
		}
	}

	/// The shown objects taking OnMouseDown, and their screen positions through the first enabled camera.
	private static List<GameObject> Pressables(List<Vector3> points)
	{
		List<GameObject> targets = new List<GameObject>();
		Camera camera = Array.Find(UnityEngine.Object.FindObjectsOfType<Camera>(), c => c.enabled);
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (camera != null && behaviour.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null && !targets.Contains(behaviour.gameObject))
			{
				targets.Add(behaviour.gameObject);
				points.Add(camera.WorldToScreenPoint(behaviour.transform.position));
			}
		}
		return targets;
	}

	/// The target nearest to the pointer when the pointer is inside its cell: nearer to it, along each axis, than half
	/// the way to any other target.
	private static GameObject Under(List<GameObject> targets, List<Vector3> points, Vector3 pointer)
	{
		int nearest = -1;
		for (int i = 0; i < targets.Count; i++)
		{
			if (nearest < 0 || Distance(points[i], pointer) < Distance(points[nearest], pointer))
			{
				nearest = i;
			}
		}
		for (int i = 0; i < targets.Count && nearest >= 0; i++)
		{
			if (i != nearest && Distance(points[nearest], pointer) > Distance(points[nearest], points[i]) / 2f)
			{
				return null;
			}
		}
		return nearest >= 0 ? targets[nearest] : null;
	}

	/// The larger of the horizontal and vertical distances on the screen.
	private static float Distance(Vector3 a, Vector3 b)
	{
		return Mathf.Max(Mathf.Abs(a.x - b.x), Mathf.Abs(a.y - b.y));
	}
}
