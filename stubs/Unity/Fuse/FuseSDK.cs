// Stand-in for the Fuse ads SDK: an ad for a zone id shows blank and ends at once, reported by AdWillClose at the next frame
// (the SDK's events come from the native side); an empty zone id is not a zone it knows, so showing it reports
// AdFailedToDisplay with the zone id instead.
using System;
using System.Collections.Generic;

public static class FuseSDK
{
	public static event Action<string> AdFailedToDisplay;
	public static event Action AdWillClose;

	private static Action pendingEvent;

	static FuseSDK()
	{
		UnityEngine.Engine.BeforeUpdate += RaisePendingEvent;
	}

	public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options)
	{
		if (string.IsNullOrEmpty(zoneId))
		{
			pendingEvent = () =>
			{
				if (AdFailedToDisplay != null)
				{
					AdFailedToDisplay(zoneId);
				}
			};
		}
		else
		{
			pendingEvent = () =>
			{
				if (AdWillClose != null)
				{
					AdWillClose();
				}
			};
		}
	}

	public static void PreloadAdForZoneID(string zoneId)
	{
	}

	private static void RaisePendingEvent()
	{
		Action raise = pendingEvent;
		pendingEvent = null;
		if (raise != null)
		{
			raise();
		}
	}
}
