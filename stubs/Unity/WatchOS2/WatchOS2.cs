// Stand-in for the Apple Watch bridge: no watch is ever paired, no message arrives, updates are accepted and dropped.
using System;
using System.Collections.Generic;

public class WatchOS2
{
	public event Action<Dictionary<string, object>> MessageReceived;

	public static WatchOS2 Instance { get; private set; }

	public static void Initialize()
	{
		if (Instance == null)
		{
			Instance = new WatchOS2();
		}
	}

	public static bool Paired()
	{
		return false;
	}

	public static void UpdateApplicationContext(Dictionary<string, object> applicationContext)
	{
	}

	public static void UpdateComplicationData(Dictionary<string, object> complicationData)
	{
	}
}
