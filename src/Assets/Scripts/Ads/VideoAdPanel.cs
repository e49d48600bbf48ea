/*
 * Runs the rewarded video flow. Start preloads an ad for the configured zone and listens for the
 * close and error events, and ViewVideo plays the ad and pauses music. When the ad closes, music
 * restarts, the play is logged and the server is asked to grant the reward. Its response updates
 * the user and fills the prize spinner, which hides the overlay. SpinPrizeOverlayClosed resets the
 * spinner and brings the overlay back for another view. On an error an error pop-up is shown
 * instead. The panel removes its listeners when destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdPanel : MonoBehaviour
{
	private const int FUSE_TIMEOUT_LENGTH = 3;

	[SerializeField] private GameObject videoAdOverlay;
	[SerializeField] private PrizeSpinner prizeSpinner;
	[SerializeField] private Button fakeEndButton;

	/// <summary>
	/// Set in Start and again on each ViewVideo; the analytics calls measure from here.
	/// </summary>
	private DateTime videoRequestTime = new DateTime();

    public void Close()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    public void SpinPrizeOverlayClosed()
    {
        prizeSpinner.Reset();
        videoAdOverlay.SetActive(true);
    }

	public void ViewVideo()
	{
		// Restamped here so the logged duration covers this playback, not the time since the panel
		// opened.
		videoRequestTime = DateTime.Now;
		FuseSDK.ShowAdForZoneID(AppModel.Instance.AdminModel.fuseVideoZone, null);
		// Music is stopped for playback. Both the close handler and the error handler restart it.
		AudioManager.Instance.StopChannel(AudioChannel.Music);
	}

	public void ForceEndVideo()
	{
		
	}

	private void OnVideoComplete (object source, Dictionary<string, object> data)
	{
		AudioManager.Instance.RestartChannel(AudioChannel.Music);
		// Logs the seconds field of the time since the request, less the configured timeout delay.
		AnalyticManager.LogEvent("VIDEO_ADS", "VIDEO_PLAYED", (DateTime.Now - videoRequestTime.AddSeconds(AppModel.Instance.AdminModel.fuseTimeoutDelay)).Seconds);

		ShowPrizeSpinner();
	}

	private void OnVideoAdError (object source, Dictionary<string, object> data)
	{
		AudioManager.Instance.RestartChannel(AudioChannel.Music);
		AnalyticManager.LogEvent("VIDEO_ADS", "ERROR", (DateTime.Now - videoRequestTime.AddSeconds(AppModel.Instance.AdminModel.fuseTimeoutDelay)).Seconds);

        ShowErrorMessage();
	}

	void Awake()
	{
		fakeEndButton.gameObject.SetActive(false);
	}

	void Start () 
	{
		videoRequestTime = DateTime.Now;
		// The closed event is treated as completion and leads to the reward request.
		EventManager.AddListener("AppEvent.VIDEO_AD_CLOSED", OnVideoComplete);
		EventManager.AddListener("AppEvent.VIDEO_AD_ERROR", OnVideoAdError);
		FuseSDK.PreloadAdForZoneID(AppModel.Instance.AdminModel.fuseVideoZone);
        ViewUtils.HideLoadingPanel();
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener("AppEvent.VIDEO_AD_CLOSED", OnVideoComplete);
		EventManager.RemoveListener("AppEvent.VIDEO_AD_ERROR", OnVideoAdError);
	}

	#region Logic

    private void ShowErrorMessage()
    {
        ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("failed_to_connect_to_ad_server"));
    }

	private void ShowPrizeSpinner()
	{
		ServiceManager.CallVideoAdsPlay(OnVideoServiceResponse);
	}

    private void OnVideoServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        // A null response does nothing, so the overlay stays visible and no prize is shown.
        if (responseData != null)
		{
			var data = responseData as Dictionary<string, object>;
			// The indexer expects a "user" key to be present. When it holds a value, the shared
			// user model is updated in place.
			if (data["user"] != null)
			{
				User user = AppModel.Instance._User;
				user.Parse(data["user"] as Dictionary<string, object>);
			}

			var prize = new Prize();
			// The prize is parsed from the whole response dictionary, not from the "user" entry.
			prize.Parse(responseData as Dictionary<string, object>);
			prizeSpinner.Initialise(prize);
			// The overlay is hidden so the spinner shows. SpinPrizeOverlayClosed re-shows it.
			videoAdOverlay.SetActive(false);
		}
    }
	#endregion
}
