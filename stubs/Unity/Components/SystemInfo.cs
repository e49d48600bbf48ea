// Stand-in for Unity's SystemInfo: this machine's description, and a device id kept in a file in the persistent data folder.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public static class SystemInfo
	{
		private const string DeviceIdFile = "device-id";

		/// A GUID made the first time it is asked for in a persistent data folder, then read back from there.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, DeviceIdFile);
				if (File.Exists(path))
				{
					string stored = File.ReadAllText(path).Trim();
					if (stored.Length > 0)
					{
						return stored;
					}
				}
				string id = Guid.NewGuid().ToString("N");
				File.WriteAllText(path, id);
				return id;
			}
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static DeviceType deviceType
		{
			get { return DeviceType.Desktop; }
		}

		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string deviceModel
		{
			get { return RuntimeInformation.OSArchitecture.ToString(); }
		}

		public static bool supportsGyroscope
		{
			get { return false; }
		}
	}
}
