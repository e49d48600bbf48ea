/*
 * Collects two text entries for moving an account to this device and reports the user's choice
 * through events. Start localises the labels and locks the migrate button. Each edit to either
 * field re-enables the button only while both fields hold text. A migrate click re-checks that
 * rule, locks the whole form and dispatches the request event with no payload. Close dispatches
 * its own event and destroys the panel's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceMigrationPanelView : MonoBehaviour {
	
	public Button closeButton;
	public Text textHeader;
	public InputField privateIdInputField;
	public Text privateIdInputFieldPlaceholderText;
	public InputField migrationTokenInputField;
	public Text migrationTokenInputFieldPlaceholderText;
	public Button migrateButton;
	public Text textMigrate;

	void Start()
    {
		LocalisationManager.TrySetTextFieldTextWithLocale(textHeader, "migrate_device_header");
		LocalisationManager.TrySetTextFieldTextWithLocale(textMigrate, "migrate_button_label");
		LocalisationManager.TrySetTextFieldTextWithLocale(privateIdInputFieldPlaceholderText, "migrate_device_private_id_placeholder");
		LocalisationManager.TrySetTextFieldTextWithLocale(migrationTokenInputFieldPlaceholderText, "migrate_device_token_placeholder");

		// Starts locked because both fields are empty on open; OnMigrateInputFieldValueChange
		// unlocks it once both hold text.
		ViewUtils.SetButtonInteractable(migrateButton, false, false);
	}

    private void Disable()
    {
		ViewUtils.SetInputFieldInteractable(privateIdInputField, false, false);
		ViewUtils.SetInputFieldInteractable(migrationTokenInputField, false, false);
		ViewUtils.SetButtonInteractable(migrateButton, false, false);
    }

    private void TryMigrate()
    {
		// Re-checks both fields so a click on a button left enabled with an empty field still
		// sends nothing and only relocks the button.
		if (privateIdInputField.text.Length > 0 && migrationTokenInputField.text.Length > 0)
		{
			// Locks both inputs and the button before dispatching, so the request cannot be sent
			// twice while it is handled.
			Disable();
			EventManager.DispatchEvent(this, "MainViewEvent.MIGRATE_DEVICE_REQUEST", null);
		} else {
			ViewUtils.SetButtonInteractable(migrateButton, false, false);
		}
    }

	private void Close()
	{
		EventManager.DispatchEvent(this, "MainViewEvent.MIGRATE_DEVICE_CLOSE", null);
		// The event goes out first, while the panel still exists as its sender.
		Destroy(this.gameObject);
	}

	public void OnPointerDown()
    {
	}

	public void OnCloseButtonClick()
	{
		Close();
	}

	public void OnMigrateInputFieldValueChange()
	{
		if (privateIdInputField.text.Length > 0 && migrationTokenInputField.text.Length > 0)
		{
			ViewUtils.SetButtonInteractable(migrateButton, true, false);
		} else {
			ViewUtils.SetButtonInteractable(migrateButton, false, false);
		}
	}

	public void OnMigrationTokenInputFieldSubmit()
	{
	}

	public void OnMigrateButtonClick()
	{
		TryMigrate();
	}
}
