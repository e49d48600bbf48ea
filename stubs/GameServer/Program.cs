// Runs the game's server stand-in with the options of ServerOptions; each line typed on its standard input takes the same
// options and applies them at once (the static model version, the minimum version, the clock). Stops on Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStub
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			ServerOptions options;
			try
			{
				options = ServerOptions.Parse(args);
			}
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
				return 2;
			}

			GameServer server = new GameServer(options);
			int port = server.Start(options.Port);
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/ (static model " + Path.GetFullPath(options.StaticModelFile()) + ", clock " + server.State.Now.ToString(ServerState.DATE_FORMAT) + ")");

			Thread input = new Thread(() => ReadOptions(server));
			input.IsBackground = true;
			input.Start();

			ManualResetEvent stop = new ManualResetEvent(false);
			using (PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); }))
			using (PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
			{
				stop.WaitOne();
			}
			server.Stop();
			return 0;
		}

		// Applies the options of each line of standard input until it ends.
		private static void ReadOptions(GameServer server)
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				try
				{
					server.ApplyOptions(line);
					Console.WriteLine("Options applied: " + line + " (clock " + server.State.Now.ToString(ServerState.DATE_FORMAT) + ", min version " + server.State.MinVersionNumber + ")");
				}
				catch (ArgumentException e)
				{
					Console.Error.WriteLine(e.Message);
				}
			}
		}
	}
}
