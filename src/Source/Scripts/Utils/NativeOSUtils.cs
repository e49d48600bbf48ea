/*
 * Wraps Android-native features through EtceteraAndroid: a review prompt driven by config values,
 * local notifications, and a switch that gates the device back button event. Every scheduled
 * notification id is stored in the persistent model and saved at once. CancelLocalNotifications
 * later cancels exactly those ids, clears the list and saves again. The energy and reminder
 * helpers compute a delay in seconds from the user and config data and schedule through
 * ScheduleLocalNotificationSimple.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeOSUtils
{
	//Used for setting device back button click availability.
	private static bool deviceBackButtonClickEnabled = true;

	public static void TryAskForReview ()
	{
		//Uses the Android review prompt from Prime31's Etcetera plugin.
		AppModel appModel = AppModel.Instance;
		// Config objects are converted at call time, and the int casts below truncate the float
		// hour values, so 1.9 hours is passed as 1.
		int launchesUntilPrompt = Convert.ToInt32 (appModel.GetConfigObject ("rateLaunchesUntilPrompt"));
		float hoursBetweenPrompt = Convert.ToSingle (appModel.GetConfigObject ("rateHoursBetweenPrompts"));
		
		string rateTitle = LocalisationManager.Get ("rateTitle");
		string rateMessage = LocalisationManager.Get ("rateMessage");
		
		float hoursUntilRatePromptShowsForFirstTime = Convert.ToSingle (appModel.GetConfigObject ("rateHoursUntilFirstPrompt"));
		EtceteraAndroid.askForReview (launchesUntilPrompt, (int)hoursUntilRatePromptShowsForFirstTime, (int)hoursBetweenPrompt, rateTitle, rateMessage, false);
	}
	
	public static void ScheduleLocalisedLocalNotificationSimple (int secondsFromNow, string mainTextLocaleId, string secondaryTextLocaleId, string actionLocaleId)
	{
		ScheduleLocalNotificationSimple (secondsFromNow, LocalisationManager.Get (mainTextLocaleId), LocalisationManager.Get (secondaryTextLocaleId), LocalisationManager.Get (actionLocaleId));
	}

	public static void ScheduleLocalNotificationSimple (int secondsFromNow, string mainText, string secondaryText, string action)
	{
		LogUtils.Log ("NativeOSUtils.ScheduleLocalNotificationSimple " + secondsFromNow + ":" + mainText + ":" + secondaryText + ":" + action, LogUtils.Categories.GENERAL);
		// The returned id is recorded and saved at once, so it survives an app restart and can be
		// cancelled later.
		int notificationID = EtceteraAndroid.scheduleNotification (secondsFromNow, mainText, secondaryText, action, string.Empty, "ic_notification_icon", null, -1);
		PersistentModelManager.persistentModel.AddAndroidLocalNotificationId (notificationID);
		PersistentModelManager.Save ();
	}

	public static void CancelLocalNotifications ()
	{
		LogUtils.Log ("NativeOSUtils.CancelLocalNotifications", LogUtils.Categories.GENERAL);
		List<int> androidLocalNotificationIds = PersistentModelManager.persistentModel.androidLocalNotificationIds;
		foreach (int notificationID in androidLocalNotificationIds) {
			EtceteraAndroid.cancelNotification (notificationID);
		}

		PersistentModelManager.persistentModel.ClearAndroidLocalNotificationIds ();
		PersistentModelManager.Save ();
		// The stored ids are cancelled one by one, and then every notification is cancelled as
		// well.
		EtceteraAndroid.cancelAllNotifications ();
	}

	public static void ScheduleEnergyRefillLocalNotification ()
	{
		if (AppModel.Instance != null && AppModel.Instance.AdminModel != null && AppModel.Instance._User != null) {
			User user = AppModel.Instance._User;
			int energyJuiceNeeded = user.MaxEnergy - user.Energy;
			if (energyJuiceNeeded > 0) {
				// energyRecoveryRate is divided by 1000 with integer division and then multiplied
				// by the missing energy: a rate of 90000 with 5 points missing gives 90 * 5 = 450
				// seconds. Nothing is scheduled when energy is already full.
				int refillRateInSeconds = Convert.ToInt32 (AppModel.Instance.GetConfigObject ("energyRecoveryRate")) / 1000;
				int waitTime = refillRateInSeconds * energyJuiceNeeded;
				ScheduleLocalNotificationSimple (waitTime, LocalisationManager.Get ("game_name"), LocalisationManager.Get ("energy_notification"), LocalisationManager.Get ("ok"));
			}
		}
	}

	public static void ScheduleReminderLocalNotification ()
	{
		// The config value is used directly as the number of seconds from now.
		int waitTime = Convert.ToInt32 (AppModel.Instance.GetConfigObject ("timeForReminderNotification"));
		ScheduleLocalNotificationSimple (waitTime, LocalisationManager.Get ("game_name"), LocalisationManager.Get ("reminder_notification"), LocalisationManager.Get ("ok"));
	}

	public static void TryDispatchDeviceBackButtonClick ()
	{
		// While the flag is off, back button presses are dropped rather than queued.
		if (deviceBackButtonClickEnabled) {
			EventManager.DispatchEvent (null, "AppViewEvent.DEVICE_BACK_BUTTON_CLICK", null);
		}
	}

	public static void DisableDeviceBackButtonClick ()
	{
		deviceBackButtonClickEnabled = false;
	}

	public static void EnableDeviceBackButtonClick ()
	{
		deviceBackButtonClickEnabled = true;
	}
}
