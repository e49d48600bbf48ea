/*
 * Converts Unix milliseconds to a DateTime shifted by AppModel's time offset, and converts a
 * DateTime back to Unix whole seconds with no offset.
 */
using System;

/// <summary>
/// Utilities for managing DateTime operations
/// </summary>
public class DateUtils 
{
    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    public static DateTime ConvertFromUnixTime(long unixDate)
    {
        DateTime date = UNIX_EPOCH.AddMilliseconds(unixDate).Add(AppModel.Instance.TimeOffset);

        return date;
    }
	
	public static long ConvertToUnixTime(DateTime date)
    {
        long secs = date.Ticks - UNIX_EPOCH.Ticks;
        // There are ten million ticks per second, and integer division drops any fraction of a
        // second.
        secs = secs / 10000000;
        return secs;
	}
}
