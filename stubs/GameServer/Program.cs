// Runs the game's server stand-in: --port N (default 8080), --static-model PATH (default the game's src/Resources/StaticModel.json),
// --static-model-version N (default the file's; a client with an older one reloads it); stops on Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStub
{
	public static class Program
	{
		private const string STATIC_MODEL = "src/Resources/StaticModel.json";

		public static int Main(string[] args)
		{
			int port;
			GameServer server = Create(args, out port);
			if (server == null)
			{
				Console.Error.WriteLine("Usage: GameServer [--port N] [--static-model PATH] [--static-model-version N]");
				return 2;
			}
			port = server.Start(port);
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/ (static model in " + server.State.StaticModel.Folder + ")");

			ManualResetEvent stop = new ManualResetEvent(false);
			using (PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); }))
			using (PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
			{
				stop.WaitOne();
			}
			server.Stop();
			return 0;
		}

		// A server set up from the options above, with --port's value in port; null for an option it doesn't know.
		public static GameServer Create(string[] args, out int port)
		{
			port = 8080;
			string staticModelPath = null;
			int staticModelVersion = 0;
			for (int i = 0; i < args.Length; i += 2)
			{
				if (i + 1 < args.Length && args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
				else if (i + 1 < args.Length && args[i] == "--static-model")
				{
					staticModelPath = args[i + 1];
				}
				else if (i + 1 < args.Length && args[i] == "--static-model-version")
				{
					staticModelVersion = int.Parse(args[i + 1]);
				}
				else
				{
					return null;
				}
			}
			// From the repository root, or from stubs/GameServer.
			if (staticModelPath == null)
			{
				staticModelPath = File.Exists(STATIC_MODEL) ? STATIC_MODEL : Path.Combine("..", "..", STATIC_MODEL);
			}

			GameServer server = new GameServer(staticModelPath);
			if (staticModelVersion > 0)
			{
				server.State.StaticModelVersion = staticModelVersion;
			}
			return server;
		}
	}
}
