/*
 * Shows whether the player can watch a rewarded video ad and, when none are left, a countdown
 * until one recovers. Awake hides the whole object unless there is a user, video ads are switched
 * on for this device tier, the tutorial is done and the player has reached the guild unlock level.
 * While the object is active, FixedUpdate redraws the button state, the available/not-available
 * indicators and the label every physics tick. The ad error and closed events make the button
 * interactable again after DisableButton has turned it off for a playback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdInformation : MonoBehaviour
{
	[SerializeField] private Text information;

	[SerializeField] private Button showAdButton;

	/// <summary>
	/// Last countdown value written to the label, so the text is only rebuilt when the whole-second
	/// value changes.
	/// </summary>
	private int lastTimeLeft = 0;

	[SerializeField] private GameObject videosAvailable;
	[SerializeField] private GameObject videosNotAvailable;

	void Awake()
	{
		// Any one of these conditions hides the panel. FixedUpdate then never runs on it, which is
		// what lets that method read _User without a null check.
		if (AppModel.Instance._User == null
			|| ((!AppModel.Instance.AdminModel.videoAdsHighEndEnabled && PlatformUtils.IsHighEndDevice())
			|| (!AppModel.Instance.AdminModel.videoAdsLowEndEnabled && !PlatformUtils.IsHighEndDevice())
			|| (AppModel.Instance._User != null && (!AppModel.Instance._User.TutorialComplete || AppModel.Instance._User.Level < AppModel.Instance.AdminModel.guildUnlockLevel))))
		{
			gameObject.SetActive(false);
			return;
		}

		// Both error and close go to the same handler, because either way the ad is over and the
		// button may be pressed again.
		EventManager.AddListener("AppEvent.VIDEO_AD_ERROR", OnVideoPlayError);
		EventManager.AddListener("AppEvent.VIDEO_AD_CLOSED", OnVideoPlayError);

		if (information == null)
			information = gameObject.GetComponentInChildren<Text>();

		// `enabled` turns the Button component itself on or off; `interactable` is handled
		// separately by DisableButton and the event handlers.
		showAdButton.enabled = AppModel.Instance._User.AdViewsLeft > 0;

		if (videosAvailable != null)
		{
			videosAvailable.SetActive(AppModel.Instance._User.AdViewsLeft > 0);
		}

		if (videosNotAvailable != null)
		{
			videosNotAvailable.SetActive(AppModel.Instance._User.AdViewsLeft == 0);
		}
	}

	private void OnVideoPlayError(object source, Dictionary<string, object> data)
	{
		if (showAdButton != null)
		{
			showAdButton.interactable = true;
		}
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener("AppEvent.VIDEO_AD_ERROR", OnVideoPlayError);
		EventManager.RemoveListener("AppEvent.VIDEO_AD_CLOSED", OnVideoPlayError);
	}

	private void OnEnable()
	{
		if (showAdButton != null)
		{
			showAdButton.interactable = true;
		}
	}

	private void OnDisable()
	{
		if (showAdButton != null)
		{
			showAdButton.interactable = false;
		}
	}

	public void DisableButton()
	{
		if (showAdButton != null)
		{
			showAdButton.interactable = false;
		}
	}

	private void FixedUpdate()
	{
		showAdButton.enabled = AppModel.Instance._User.AdViewsLeft > 0;

		if (videosAvailable != null)
		{
			videosAvailable.SetActive(AppModel.Instance._User.AdViewsLeft > 0);
		}

		if (videosNotAvailable != null)
		{
			videosNotAvailable.SetActive(AppModel.Instance._User.AdViewsLeft == 0);
		}

		if (information != null && AppModel.Instance._User.AdViewsLeft == 0)
		{
			// Seconds since the user's ad data was last updated, measured on the unscaled
			// real-time clock.
			var secondsElapsed = Mathf.RoundToInt(Time.realtimeSinceStartup - AppModel.Instance._User.UpdateAdTime);
			// Worked example: adRecoveryRate 600000, AdTime 120000 and 30 s elapsed give 600 - 120
			// - 30 = 450 seconds left.
			var timeLeft = AppModel.Instance.AdminModel.adRecoveryRate / 1000 - Mathf.RoundToInt(AppModel.Instance._User.AdTime / 1000) - secondsElapsed;

			if (timeLeft != lastTimeLeft)
			{
				// Continuing the example, 450 gives mins 7 and secs 30, which are padded to
				// "07:30" below.
				var mins = timeLeft / 60;
				var secs = timeLeft % 60;

				var minsText = mins > 9 ? mins.ToString() : string.Format("0{0}", mins.ToString());
				var secsText = secs > 9 ? secs.ToString() : string.Format("0{0}", secs.ToString());

				// When the value reaches zero or goes negative the label shows "00:00" rather than
				// a negative time.
				if (timeLeft > 0)
				{
					information.text = string.Format("{0}:{1}", minsText, secsText);
				}
				else
				{
					information.text = "00:00";
				}

				lastTimeLeft = timeLeft;
			}
		}
		else if (information != null)
		{
			// When views remain, the label shows the localised "watch" prompt instead of a
			// countdown.
			information.text = LocalisationManager.Get("video_ads_watch");
		}
	}
}
