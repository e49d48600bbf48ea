/*
 * Holds the settings screen's widgets and lets a controller set them: the volume sliders and mute
 * toggle, the id labels, the migration token text and its issue button, and the Game Center and
 * Google Play buttons with their option groups. Start hides the token text, and
 * EnableMigrationCodeText reveals it later. Disable and Enable lock and unlock the screen
 * together. The mute toggle affects slider interactivity only through UpdateSliderStates.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingView : MonoBehaviour
{
    public Button gameCenterButton;
    public Button googlePlayButton;
    public HorizontalLayoutGroup googlePlayOptionButtonGroup;
    public HorizontalLayoutGroup gameCenterOptionButtonGroup;
    public InputField migrationTokenInputField;
    public InputField privateIdInputField;
    public Button migrateButton;
    public Slider musicVolumeSlider;
    public Slider effectVolumeSlider;
    public Toggle muteToggle;
    public Text textPublicId;
    public Text textPrivateId;
    public Button issueMigrationTokenButton;
    public Text textMigrationToken;

    // Use this for initialization
    void Start()
    {
        this.UpdateLabels();
        // The token text starts hidden, and only EnableMigrationCodeText shows it again.
        textMigrationToken.gameObject.SetActive(false);

        // Nothing in this class turns the migrate button back on, because Enable and Disable leave
        // it untouched.
        ViewUtils.SetButtonInteractable(migrateButton, false);
    }

    public void UpdateLabels()
    {
    }

    public void SetMuteToggle(bool isMuted)
    {
        muteToggle.isOn = isMuted;
        // Setting the toggle alone does not change the sliders, so their interactivity is
        // recomputed right after.
        this.UpdateSliderStates();
    }

    /// <summary>
    /// This only moves the slider and leaves its interactivity as it is.
    /// </summary>
    public void SetEffectsSlider(float value)
    {
        effectVolumeSlider.value = value;
    }

    public void SetMusicSlider(float value)
    {
        musicVolumeSlider.value = value;
    }

    /// <summary>
    /// Mirrors the toggle: isOn true leaves both volume sliders non-interactable, and false makes
    /// both usable again.
    /// </summary>
    public void UpdateSliderStates()
    {
        if (muteToggle.isOn)
        {
            ViewUtils.SetSliderInteractable(musicVolumeSlider, false);
            ViewUtils.SetSliderInteractable(effectVolumeSlider, false);
        }
        else
        {
            ViewUtils.SetSliderInteractable(musicVolumeSlider, true);
            ViewUtils.SetSliderInteractable(effectVolumeSlider, true);
        }
    }

    public void SetTextPublicId(string publicId)
    {
        textPublicId.text = publicId;
    }

    public void SetTextPrivateId(string privateId)
    {
        textPrivateId.text = privateId;
    }

    public void SetTextMigrationToken(string migrationToken)
    {
        textMigrationToken.text = migrationToken;
    }

    public void HideIssueMigrationTokenButton()
    {
        issueMigrationTokenButton.gameObject.SetActive(false);
    }

    public void ShowIssueMigrationTokenButton()
    {
        issueMigrationTokenButton.gameObject.SetActive(true);
    }

    public void DisableIssueMigrationTokenButton()
    {
        ViewUtils.SetButtonInteractable(issueMigrationTokenButton, false);
    }

    public void EnableIssueMigrationTokenButton()
    {
        ViewUtils.SetButtonInteractable(issueMigrationTokenButton, true);
    }

    //// Game Centre
    public void ShowGameCenterButton() { gameCenterButton.gameObject.SetActive(true); }
    public void HideGameCenterButton() { gameCenterButton.gameObject.SetActive(false); }
    /// <summary>
    /// These set interactable directly instead of going through ViewUtils as Disable and Enable do.
    /// </summary>
    public void DisableGameCenterButton() { gameCenterButton.interactable = false; }
    public void EnableGameCenterButton() { gameCenterButton.interactable = true; }

    //// Google Play
    public void ShowGooglePlayButton() { googlePlayButton.gameObject.SetActive(true); }
    public void HideGooglePlayButton() { googlePlayButton.gameObject.SetActive(false); }
    public void DisableGooglePlayButton() { googlePlayButton.interactable = false; }
    public void EnableGooglePlayButton() { googlePlayButton.interactable = true; }

    // Link options
    public void ShowGooglePlayButtonGroup() { googlePlayOptionButtonGroup.gameObject.SetActive(true); }
    public void HideGooglePlayButtonGroup() { googlePlayOptionButtonGroup.gameObject.SetActive(false); }
    public void ShowGameCenterButtonGroup() { gameCenterOptionButtonGroup.gameObject.SetActive(true); }
    public void HideGameCenterButtonGroup() { gameCenterOptionButtonGroup.gameObject.SetActive(false); }

    public void Disable()
    {
        // Locks every input except the mute toggle and the migrate button.
        ViewUtils.SetButtonInteractable(gameCenterButton, false);
        ViewUtils.SetButtonInteractable(googlePlayButton, false);
        ViewUtils.SetSliderInteractable(musicVolumeSlider, false);
        ViewUtils.SetSliderInteractable(effectVolumeSlider, false);
        ViewUtils.SetButtonInteractable(issueMigrationTokenButton, false);
        ViewUtils.SetInputFieldInteractable(migrationTokenInputField, false);
        ViewUtils.SetInputFieldInteractable(privateIdInputField, false);
    }

    /// <summary>
    /// Unlocks what Disable locked, but unlocks the issue token button only when no device
    /// migration code has been issued. The sliders come back usable even while muted, since the
    /// mute rule is applied only in UpdateSliderStates.
    /// </summary>
    public void Enable(bool deviceMigrationCodeIssued)
    {
        ViewUtils.SetButtonInteractable(gameCenterButton, true);
        ViewUtils.SetButtonInteractable(googlePlayButton, true);
        ViewUtils.SetSliderInteractable(musicVolumeSlider, true);
        ViewUtils.SetSliderInteractable(effectVolumeSlider, true);
        ViewUtils.SetInputFieldInteractable(migrationTokenInputField, true);
        ViewUtils.SetInputFieldInteractable(privateIdInputField, true);
        if (!deviceMigrationCodeIssued)
        {
            ViewUtils.SetButtonInteractable(issueMigrationTokenButton, true);
        }
    }

    void Update()
    {
        // Back buttom triger back processing
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // On Android the back key arrives as Escape, and it is ignored while the shared user
            // bar reports itself disabled.
            if (!UserBarView.Instance.Disabled)
            {
                NativeOSUtils.TryDispatchDeviceBackButtonClick();
            }
        }
    }

    public void EnableMigrationCodeText()
    {
        textMigrationToken.gameObject.SetActive(true);
    }
}
