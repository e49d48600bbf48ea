//Class for handling logging of messages and errors.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every output path requires the message's category to be in categories, and errors, exceptions
/// and warnings also need their own flag to be set.
/// </summary>
public class LogUtils
{
	public enum Categories
	{
		GENERAL,
		SERVICE, //Backend data
		DLS, //Downloadable content
		ANALYTICS, //Mobile Vitals and other analytics
		GUILDS
	}
	
	public static bool logEnabled = true;
	public static bool logErrors = true;
	public static bool logExceptions = true;
	public static bool logWarnings = true;
	
	/// <summary>
	/// Starts empty, so nothing is logged until at least one category is added; because of the
	/// Contains check, a duplicate entry is harmless.
	/// </summary>
	public static List<Categories> categories = new List<Categories>();
	
	public static bool CategoryEnabled(Categories category)
	{
		return categories.Contains(category);
	}
	
	/// <summary>
	/// The message is formatted before the category check, so string.Format runs, and can throw
	/// FormatException, even when the message is then dropped.
	/// </summary>
	public static void Log(string format, Categories category, params object[] paramObjects)
	{
		Log(string.Format(format, paramObjects), category);
	}
	
	public static void Log(string format, Color color, Categories category, params object[] paramObjects)
	{
		Log(string.Format(format, paramObjects), color, category);
	}
	
	public static void Log(string message, Categories category = Categories.GENERAL)
	{
		if(logEnabled && CategoryEnabled(category)) {
			Debug.Log(message);
		}
	}
	
	public static void Log(string message, Color color, Categories category = Categories.GENERAL)
	{
		if(logEnabled && CategoryEnabled(category)) {
			// Wraps the message in a rich-text color tag built from the color's hex string, which
			// the Unity console shows as colored text.
			Debug.Log(string.Format("<color={0}>{1}</color>", ColorUtils.GetHexStringFromColor(color), message));
		}
	}
	
	public static void LogError(string message, Categories category = Categories.GENERAL)
	{
		if(logEnabled && logErrors && CategoryEnabled(category)) {
			Debug.LogError(message);
		}
	}
	
	public static void LogException(Exception exception, Categories category = Categories.GENERAL)
	{
		if(logEnabled && logExceptions && CategoryEnabled(category)) {
			Debug.LogException(exception);
		}
	}
	
	public static void LogWarning(string message, Categories category = Categories.GENERAL)
	{
		// Gated by logErrors and logWarnings rather than by logEnabled.
		if(logErrors && logWarnings && CategoryEnabled(category)) {
			Debug.LogWarning(message);
		}
	}
}
