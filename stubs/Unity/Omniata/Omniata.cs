// Stand-in for the Omniata analytics SDK: accepts launch and tracking calls and sends nothing.
using System.Collections.Generic;

namespace OmniataSDK
{
	/// <summary>
	/// Instance always returns the one object made with the class, and every call returns at once,
	/// ignoring its arguments.
	/// </summary>
	public class Omniata
	{
		public enum LogLevel
		{
			Verbose,
			Assert
		}

		private static readonly Omniata instance = new Omniata();

		public static Omniata Instance
		{
			get { return instance; }
		}

		public void appDidLaunch(string apiKey, string userId, string org, LogLevel logLevel)
		{
		}

		public void TrackOmLoad()
		{
		}

		public void TrackOmLoad(Dictionary<string, string> parameters)
		{
		}

		public void TrackOmRevenue(double total, string currencyCode)
		{
		}

		public void TrackOmRevenue(double total, string currencyCode, Dictionary<string, string> parameters)
		{
		}

		public void TrackOm(string eventType, Dictionary<string, string> parameters)
		{
		}
	}
}
