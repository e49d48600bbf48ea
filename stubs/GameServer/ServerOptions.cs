// The server stand-in's options, as its command line gives them (and a test's session, and each line typed on its standard input):
// --port N (default 8080), --static-model PATH (default the game's src/Resources/StaticModel.json), --static-model-version N
// (a client with an older one reloads it), --min-version N (init answers an older client's version number "new version"),
// --clock DATE (the server's clock starts at that UTC date and time, e.g. 2030-01-01T12:00:00, and runs on from there).
using System;
using System.Globalization;
using System.IO;

namespace GameServerStub
{
	public class ServerOptions
	{
		public const string USAGE = "Usage: GameServer [--port N] [--static-model PATH] [--static-model-version N] [--min-version N] [--clock yyyy-MM-ddTHH:mm:ss]";
		private const string STATIC_MODEL = "src/Resources/StaticModel.json";

		public int Port = 8080;
		public string StaticModelPath;
		public int StaticModelVersion;
		public int? MinVersion;
		public DateTime? Clock;

		// The options of the arguments; an unknown option or a value missing or unreadable is an ArgumentException with the usage.
		public static ServerOptions Parse(string[] args)
		{
			ServerOptions options = new ServerOptions();
			try
			{
				for (int i = 0; i < args.Length; i += 2)
				{
					string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException(args[i]);
					switch (args[i])
					{
						case "--port": options.Port = int.Parse(value); break;
						case "--static-model": options.StaticModelPath = value; break;
						case "--static-model-version": options.StaticModelVersion = int.Parse(value); break;
						case "--min-version": options.MinVersion = int.Parse(value); break;
						case "--clock": options.Clock = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal); break;
						default: throw new ArgumentException(args[i]);
					}
				}
			}
			catch (FormatException)
			{
				throw new ArgumentException(USAGE);
			}
			catch (ArgumentException)
			{
				throw new ArgumentException(USAGE);
			}
			return options;
		}

		// The static model file given, or the game's, from the repository root or from stubs/GameServer.
		public string StaticModelFile()
		{
			if (StaticModelPath != null)
			{
				return StaticModelPath;
			}
			return File.Exists(STATIC_MODEL) ? STATIC_MODEL : Path.Combine("..", "..", STATIC_MODEL);
		}

		// Sets on the state what the options give: the static model version, the minimum version, the clock.
		public void Apply(ServerState state)
		{
			if (StaticModelVersion > 0)
			{
				state.StaticModelVersion = StaticModelVersion;
			}
			if (MinVersion.HasValue)
			{
				state.MinVersionNumber = MinVersion.Value;
			}
			if (Clock.HasValue)
			{
				state.ClockShift = Clock.Value - DateTime.UtcNow;
			}
		}
	}
}
