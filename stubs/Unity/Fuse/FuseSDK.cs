// Stand-in for the Fuse ads SDK: no ad is ever available, so showing one reports AdFailedToDisplay with the zone id.
using System;
using System.Collections.Generic;

public static class FuseSDK
{
	public static event Action<string> AdFailedToDisplay;

	public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options)
	{
		if (AdFailedToDisplay != null)
		{
			AdFailedToDisplay(zoneId);
		}
	}

	public static void PreloadAdForZoneID(string zoneId)
	{
	}
}
