/*
 * A root canvas that persists across scene loads and exposes three layer transforms. On resume it
 * clears local notifications and, if a user is loaded, calls the update service. On quit it clears
 * and reschedules notifications, then broadcasts APP_CLOSE.
 */
using UnityEngine;

public class RootCanvasView : MonoBehaviour 
{
	public RectTransform background;
	public RectTransform middleground;
	public RectTransform foreground;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
		}
		else
		{
			// Local notifications queued while the app was away are cleared once it returns to the
			// foreground.
			NativeOSUtils.CancelLocalNotifications();

			if (AppModel.Instance != null && AppModel.Instance._User != null)
			{
				UpdateManager.CallUpdateService(true);
			}
		}
	}

	private void OnApplicationQuit()
	{
		NativeOSUtils.CancelLocalNotifications();
		NativeOSUtils.ScheduleEnergyRefillLocalNotification();
		NativeOSUtils.ScheduleReminderLocalNotification();
		EventManager.DispatchEvent(this, "AppEvent.APP_CLOSE", null);
	}
}
