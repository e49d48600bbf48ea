using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameServerStub;
using UnityEngine;

/// <summary>
/// The game started as the host starts it, with the server stand-in in-process on a free loopback port,
/// stepped in fixed frames; what the game logs is kept.
/// </summary>
public sealed class GameSession : IDisposable
{
	public const float Frame = 0.05f;

	public readonly GameServer Server;
	public readonly string DataFolder;
	private readonly StringWriter log = new StringWriter();
	/// <summary>
	/// Kept before SetOut replaces it, so Dispose can restore it.
	/// </summary>
	private readonly TextWriter console = Console.Out;

	/// serverOptions: the server stand-in's options as its command line takes them, e.g. "--min-version 2".
	public GameSession(bool withServer = true, string dataFolder = null, string serverOptions = "")
	{
		this.DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
		Directory.CreateDirectory(this.DataFolder);
		// Everything the game writes to the console lands in log, for Log and timeout messages.
		Console.SetOut(this.log);
		// Without a server the URLs carry port 1, where the NoServer test expects requests to
		// fail.
		int port = 1;
		if (withServer)
		{
			// Empty entries are removed, so an empty serverOptions adds nothing to the static
			// model option.
			string[] options = ("--static-model " + Path.Combine(AppContext.BaseDirectory, "Resources", "StaticModel.json") + " " + serverOptions).Split(' ', StringSplitOptions.RemoveEmptyEntries);
			this.Server = new GameServer(ServerOptions.Parse(options));
			// Port 0 asks for a free port; the one taken is returned and used in the URLs below.
			port = this.Server.Start(0);
		}
		GameHost.Prepare(this.DataFolder);
		// serviceBaseURL has no scheme; chat is a websocket on the same port.
		AppModel.Instance.AdminModel.serviceBaseURL = "127.0.0.1:" + port + "/";
		AppModel.Instance.AdminModel.chatURL = "ws://127.0.0.1:" + port + "/chat";
	}

	public string Log
	{
		get { return this.log.ToString(); }
	}

	/// Loads scene 0, as the host does.
	public void Start()
	{
		Engine.LoadFirstScene(0);
	}

	/// A user with the tutorial done (its mission too), set up on the server (setUp may add to it), logged in and landed on the AREA.
	public UserState StartInArea(Action<ServerState, UserState> setUp = null)
	{
		UserState user = this.Server.State.CreateUser();
		user.NameSelected = user.StarterSelected = user.TutorialComplete = user.FirstSquadSet = true;
		user.Missions.Add("m_tutorial_1");
		if (setUp != null)
		{
			setUp(this.Server.State, user);
		}
		PlayerPrefs.SetString("privateId", user.PrivateId);
		this.Start();
		this.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
		this.Run(0.5f);
		return user;
	}

	/// Steps frames until the condition holds; fails after the given seconds of real time.
	public void RunUntil(Func<bool> condition, float seconds = 15f)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			// The limit is real time, not game time: each loop steps 0.05 s of game time and
			// sleeps 2 ms.
			if (clock.Elapsed.TotalSeconds > seconds)
			{
				throw new TimeoutException("The game did not get there in time. Log:\n" + this.Log);
			}
			Engine.Step(Frame);
			Thread.Sleep(2);
		}
	}

	/// Steps frames for the given seconds of game time.
	public void Run(float seconds)
	{
		// Float steps: Run(0.5f) steps about 10 frames, and rounding may add one.
		for (float t = 0f; t < seconds; t += Frame)
		{
			Engine.Step(Frame);
			Thread.Sleep(2);
		}
	}

	/// Sends the handler to the object of that name as the host's user types it: `SendMessageToObject <name> <handler> x`
	/// (or another argument).
	public void Press(string name, string handler = "OnPointerClick", string argument = "x")
	{
		GameHost.RunLine("SendMessageToObject \"" + name + "\" " + handler + " " + argument);
	}

	public void Dispose()
	{
		// The console is restored even when no server was started.
		Console.SetOut(this.console);
		if (this.Server != null)
		{
			this.Server.Stop();
		}
	}
}
