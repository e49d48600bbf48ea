/*
 * Parses fixed-format timestamps as UTC, falling back to the current local time.
 */
using System;
using UnityEngine;
using System.Globalization;

public class TimeUtils {

	public static DateTime ParseTime(string sTime, string format) {

		DateTime dateTime;
		bool success = DateTime.TryParseExact(sTime, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dateTime);

		// On failure the caller gets DateTime.Now rather than an error, so a bad string looks like
		// a valid current time.
		if( !success ) {
			dateTime = DateTime.Now;
		}

		return dateTime;

	}

}
