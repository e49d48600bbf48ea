// Starts the game as Unity would: `dotnet run --project host [-- --data DIR] [--linger SECONDS]`.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "outlaws-game");
		float linger = 5f;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data")
			{
				data = args[i + 1];
			}
			else if (args[i] == "--linger")
			{
				linger = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		Directory.CreateDirectory(data);
		GameHost.Prepare(data);
		GameHost.Run(Console.In, linger);
		return 0;
	}
}
