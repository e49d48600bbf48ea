/*
 * Scene root for the settings screen. Start fills the view from the audio preferences and user
 * ids, refreshes the user bar, announces that the scene is ready, hides the loading panel and
 * subscribes to service error, back button and social authentication events. The UI handlers pass
 * changes on to AudioManager, LocalisationManager, PlatformSocialManager and ServiceManager. A
 * device migration token is requested from the server and shown once. OnDestroy removes the
 * listeners.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingSceneRoot : MonoBehaviour
{
	public SettingView settingView;

	/// <summary>
	/// Passed to settingView.Enable, so the issue button stays hidden after the view is enabled
	/// again.
	/// </summary>
	private bool deviceMigrationCodeIssued = false;

	private void Start()
	{
		Init();
	}

	private void Init()
	{
		InitUI();
		
		UserBarView.Instance.Refresh();
		
		EventManager.DispatchEvent(this, "AppEvent.SETTING_SCENE_READY");
		AnalyticManager.LogScene(Scene.SETTINGS);
		ViewUtils.HideLoadingPanel();

		EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
		EventManager.AddListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
		EventManager.AddListener("AppEvent.SOCIAL_USER_AUTHENTICATED", OnSocialUserAuthenticated);
		EventManager.AddListener("AppEvent.SOCIAL_USER_AUTHENTICATION_ERROR", OnSocialUserAuthenticationError);

		// The Game Center controls are always hidden. Whether the single Google Play button or the
		// Google Play button group is shown depends on whether the local social user is already
		// signed in.
		settingView.HideGameCenterButton();
		settingView.HideGameCenterButtonGroup();
		
		if (Social.Active.localUser.authenticated) {
			settingView.HideGooglePlayButton();
			settingView.ShowGooglePlayButtonGroup();
		} else {
			settingView.ShowGooglePlayButton();
			settingView.HideGooglePlayButtonGroup();
		}
	}

	private void InitUI()
	{
		settingView.SetMusicSlider(AudioManager.Instance.GetVolumePreference(AudioChannel.Music));
		settingView.SetEffectsSlider(AudioManager.Instance.GetVolumePreference(AudioChannel.Effects));
		settingView.SetMuteToggle(AudioManager.Instance.IsMuted);
		settingView.SetTextPublicId(AppModel.Instance._User.PublicId);
		settingView.SetTextPrivateId(AppModel.Instance._User.PrivateId);
	}

	private void IssueDeviceChangeCode()
	{
		ServiceManager.CallDeviceMigrationTokenService(OnCallDeviceMigrationTokenServiceResponse);
	}

	/// <summary>
	/// On success it shows the token, hides the issue button and sets the flag. If the response
	/// data is not a dictionary, it enables the button again. In both cases it enables the user bar
	/// that OnIssueDeviceChangeCodeButtonClick disabled.
	/// </summary>
	private void OnCallDeviceMigrationTokenServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		Dictionary<string, object> params_ = responseData as Dictionary<string, object>;
		
		if (params_ != null) {
			LogUtils.Log(string.Format("SettingSceneRoot.OnCallDeviceMigrationTokenServiceResponse"), Color.magenta, LogUtils.Categories.GENERAL);

			string migrationToken	= params_["migrationToken"] as string;
			
			settingView.SetTextMigrationToken(migrationToken);
			settingView.HideIssueMigrationTokenButton();
			deviceMigrationCodeIssued = true;
			
			ViewUtils.ShowPromptPopUp(true, LocalisationManager.Get("migration_instructions"), LocalisationManager.Get("ok"), true);
			AnalyticManager.LogEvent("SETTINGS", "MIGRATION_TOKEN_REQUEST");
		} else {
			settingView.EnableIssueMigrationTokenButton();
		}
		
		UserBarView.Instance.Enable();
	}

	private void Disable()
	{
		UserBarView.Instance.Disable();
		settingView.Disable();
	}
	
	private void Enable()
	{
		UserBarView.Instance.Enable();
		settingView.Enable(deviceMigrationCodeIssued);
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
		EventManager.RemoveListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
		EventManager.RemoveListener("AppEvent.SOCIAL_USER_AUTHENTICATED", OnSocialUserAuthenticated);
		EventManager.RemoveListener("AppEvent.SOCIAL_USER_AUTHENTICATION_ERROR", OnSocialUserAuthenticationError);
	}
	
	private void OnServiceError(System.Object source, Dictionary<string, object> data)
	{
		ServiceError error	= data["error"] as ServiceError;
		
		// An error from device/migration/token restores the same controls as a failed response;
		// errors from other services are ignored.
		switch (error.ServiceName) {
			case "device/migration/token" :
				ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));
				UserBarView.Instance.Enable();
				settingView.EnableIssueMigrationTokenButton();
			break;
		}
	}

	private void OnDeviceBackButtonClick(System.Object source, Dictionary<string, object> data)
	{
		Disable();
		// The view stays disabled while the exit request is handled elsewhere.
		EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST");
	}

	private void OnSocialUserAuthenticated(System.Object source, Dictionary<string, object> data)
	{
		// Enables the view that OnSocialPlatformButtonClick disabled.
		Enable();
		
		settingView.ShowGooglePlayButtonGroup();
		settingView.HideGooglePlayButton();
		
		AnalyticManager.LogEvent("SOCIAL", "SU_AUTHENTICATED");
	}

	private void OnSocialUserAuthenticationError(System.Object source, Dictionary<string, object> data)
	{
		Enable();
		
		settingView.EnableGooglePlayButton();
		
		AnalyticManager.LogEvent("SOCIAL", "SU_AUTHENTICATION_ERROR");
	}
	
	private void TryMigrate()
	{
		// Both fields must be non-empty. Otherwise the migrate button is made non-interactable and
		// nothing is sent.
		if (settingView.privateIdInputField.text.Length > 0 && settingView.migrationTokenInputField.text.Length > 0) {
			Disable();
			EventManager.DispatchEvent(this, "MainViewEvent.MIGRATE_DEVICE_REQUEST");
		} else {
			ViewUtils.SetButtonInteractable(settingView.migrateButton, false, false);
		}
	}

	public void OnMusicVolumeSliderValueChanged()
	{
		AudioManager.Instance.SetVolumePreference(AudioChannel.Music, settingView.musicVolumeSlider.value);
	}

	public void OnEffectVolumeSliderValueChanged()
	{
		AudioManager.Instance.SetVolumePreference(AudioChannel.Effects, settingView.effectVolumeSlider.value);
	}

	public void OnMuteToggleChanged()
	{
		AudioManager.Instance.Mute(settingView.muteToggle.isOn);
		// The slider states are updated to match the new mute state.
		settingView.UpdateSliderStates();
		
		if (settingView.muteToggle.isOn) {
			AnalyticManager.LogEvent("SETTINGS", "MUTED");
		} else {
			AnalyticManager.LogEvent("SETTINGS", "UNMUTED");
		}
	}
	
	public void OnLanguageButtonClick(string language)
	{
		LocalisationManager.SwitchLanguage(language, true, true);
		settingView.UpdateLabels();

		// Each target font of the new language must be registered. A missing font is loaded with
		// TokenAssetManager and added. If it is still missing after that, a fatal error popup asks
		// the player to restart, and the loop stops at that font.
		if (LocalisationManager.CurrentLanguage.targetFontNames != null && LocalisationManager.CurrentLanguage.targetFontNames.Length > 0) {
			foreach (string targetFontName in LocalisationManager.CurrentLanguage.targetFontNames) {
				if (!FontManager.HasFont(targetFontName)) {
					Font loadedFont;
					loadedFont = TokenAssetManager.LoadAsset<Font>(targetFontName, true);
					if (loadedFont != null) {
						FontManager.AddFont(targetFontName, loadedFont);
					}
				}
				if (!FontManager.HasFont(targetFontName)) {
					ViewUtils.ShowFatalErrorPopUp(string.Empty, LocalisationManager.Get("switch_language_restart"));
					return;
				}
			}
		}
	}
	
	public void OnIssueDeviceChangeCodeButtonClick()
	{
		// The user bar and the issue button stay disabled until the response handler or the
		// service error handler restores them.
		UserBarView.Instance.Disable();
		settingView.DisableIssueMigrationTokenButton();
		settingView.EnableMigrationCodeText();
		IssueDeviceChangeCode();
	}

	public void OnSocialPlatformButtonClick()
	{
		Disable();
		PlatformSocialManager.Authenticate();
		// The Google Play button is enabled again only on an authentication error; on success it
		// is hidden.
		settingView.DisableGooglePlayButton();
	}

	public void OnSocialPlatformLeaderboardClick()
	{
		PlatformSocialManager.ShowLeaderboardUI();
	}
	
	public void OnSocialPlatformAchievementsClick()
	{
		PlatformSocialManager.ShowAchievementsUI();
	}
	
	public void OnGooglePlayQuestsClick()
	{
		PlatformSocialManager.ShowGooglePlayQuestsUI();
	}

	public void OnMigrateInputFieldValueChange()
	{
		// Uses the same test as TryMigrate, so the button is interactable only while both fields
		// have text.
		if (settingView.privateIdInputField.text.Length > 0 && settingView.migrationTokenInputField.text.Length > 0) {
			ViewUtils.SetButtonInteractable(settingView.migrateButton, true, false);
		} else {
			ViewUtils.SetButtonInteractable(settingView.migrateButton, false, false);
		}
	}

	public void OnMigrateButtonClick()
	{
		TryMigrate();
	}
}
