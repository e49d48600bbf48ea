/*
 * Drives the guild form used both to create a new guild and to edit an existing one. InitUI stores
 * the mode and switches which name widget and which action button are visible. Enable later reads
 * that stored mode to decide whether the name input may become interactable again, so InitUI is
 * expected to run before Enable. Callers read the entered values back through the read-only
 * properties. The flag preview is spawned by ClearFlag and must exist before SetFlag is called,
 * and the two open/closed toggles mirror each other through their change handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildEditPanelView : MonoBehaviour
{
    [SerializeField]
    private Text textTitle;

    [SerializeField]
    private Text textName;

    [SerializeField]
    private InputField nameInputField;

    [SerializeField]
    private PrefabSpawner flagSpawner;

    [SerializeField]
    private InputField descriptionInputField;

    [SerializeField]
    private InputField webInputField;

    [SerializeField]
    public Toggle toogleOpenTrue;

    [SerializeField]
    private Toggle toogleOpenFalse;

    [SerializeField]
    private Slider minRankSlider;

    [SerializeField]
    private Text textMinRankValue;

    [SerializeField]
    private Button editFlagButton;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button saveButton;

    [SerializeField]
    private Button createButton;

    /// <summary>
    /// Spawned once through flagSpawner in ClearFlag and reused afterwards; SetFlag dereferences it
    /// without a check, so it has to exist by then.
    /// </summary>
    private GuildFlagView flagView;
    /// <summary>
    /// Set by InitUI and read by Enable; it holds the enum's default value until InitUI runs.
    /// </summary>
    private GuildEditPanelMode mode;

    public string DescriptionInputText
    {
        get
        {
            return descriptionInputField.text;
        }
    }

    public string WebsiteInputText
    {
        get
        {
            return webInputField.text;
        }
    }

    public int MinimumRank
    {
        get
        {
            // The cast truncates the slider's float toward zero, so a value of 4.7 reads as 4.
            return (int)minRankSlider.value;
        }
    }

    public string NameInputText
    {
        get
        {
            return nameInputField.text;
        }
    }

    public void InitUI(GuildEditPanelMode mode)
    {
        this.mode = mode;

        // A mode other than EDIT or CREATE only updates the stored mode and leaves every widget as
        // it was.
        switch (mode)
        {
            case GuildEditPanelMode.EDIT:
                textTitle.text = LocalisationManager.Format("guild_edit_mode_title");
                // In edit mode the name appears as plain text in textName, and the input is hidden
                // and locked, so the name can't be changed here.
                ViewUtils.SetInputFieldInteractable(nameInputField, false);
                textName.gameObject.SetActive(true);
                nameInputField.gameObject.SetActive(false);
                createButton.gameObject.SetActive(false);
                saveButton.gameObject.SetActive(true);
                break;			
			
		case GuildEditPanelMode.CREATE:
                textTitle.text = LocalisationManager.Format("guild_create_mode_title");
                ViewUtils.SetInputFieldInteractable(nameInputField, true);
                textName.gameObject.SetActive(false);
                nameInputField.gameObject.SetActive(true);
                createButton.gameObject.SetActive(true);
                saveButton.gameObject.SetActive(false);
                break;
        }
    }

    public void Clear()
    {
        SetNameInputFieldText(string.Empty);
        SetDescriptionInputField(string.Empty);
        SetWebInputField(string.Empty);
        // SetMinRankSliderValue also writes the label, so the rank text shows 0 as well.
        SetMinRankSliderValue(0);

        // Makes sure a flag view exists so a later SetFlag has a target; an existing view is kept
        // unchanged.
        ClearFlag();
    }

    public void SetNameText(string name)
    {
        textName.text = name;
    }

    public void SetNameInputFieldText(string name)
    {
        nameInputField.text = name;
    }

    public void ClearFlag()
    {
        // Spawning happens at most once per panel instance, and later calls reuse the cached view.
        if (flagView == null)
        {
            GameObject flagObject = flagSpawner.Spawn();
            flagView = flagObject.GetComponent<GuildFlagView>();
        }
    }

    public void SetFlag(GuildFlag flag)
    {
        flagView.Init(flag);

        // The Button is added only on the first SetFlag, so changing the flag again doesn't
        // register the click listener a second time.
        if (flagView.gameObject.GetComponent<Button>() == null)
        {
            flagView.gameObject.AddComponent<Button>();
            // Reads back the Button that was just added to attach OnFlagViewButtonClick.
            Button button = flagView.GetComponent<Button>();
            button.onClick.AddListener(OnFlagViewButtonClick);
        }
    }

    public void SetDescriptionInputField(string description)
    {
    }

    public void SetWebInputField(string web)
    {
        webInputField.text = web;
    }

    public void SetToogleOpen(bool open)
    {
        // Both toggles are set together so that exactly one of them is on, which is the same rule
        // the change handlers below keep.
        toogleOpenTrue.isOn = open;
        toogleOpenFalse.isOn = !open;
    }

    public void SetMinRankSliderValue(int minRank)
    {
        minRankSlider.value = minRank;
        // The label is set from the int directly rather than waiting for
        // OnMinRankSliderValueChanged.
        textMinRankValue.text = minRank.ToString();
    }

    public void Disable()
    {
        // Every input, toggle, slider and button is locked, whether or not it is visible in the
        // current mode.
        ViewUtils.SetInputFieldInteractable(nameInputField, false);
        ViewUtils.SetInputFieldInteractable(descriptionInputField, false);
        ViewUtils.SetInputFieldInteractable(webInputField, false);
        ViewUtils.SetToggleInteractable(toogleOpenTrue, false);
        ViewUtils.SetToggleInteractable(toogleOpenFalse, false);
        ViewUtils.SetSliderInteractable(minRankSlider, false);
        ViewUtils.SetButtonInteractable(editFlagButton, false);
        ViewUtils.SetButtonInteractable(backButton, false);
        ViewUtils.SetButtonInteractable(saveButton, false);
        ViewUtils.SetButtonInteractable(createButton, false);
    }

    public void Enable()
    {
        // The name input is unlocked only in create mode; in edit mode it stays locked as InitUI
        // left it.
        if(mode == GuildEditPanelMode.CREATE)
        {
            ViewUtils.SetInputFieldInteractable(nameInputField, true);
        }
        
        ViewUtils.SetInputFieldInteractable(descriptionInputField, true);
        ViewUtils.SetInputFieldInteractable(webInputField, true);
        ViewUtils.SetToggleInteractable(toogleOpenTrue, true);
        ViewUtils.SetToggleInteractable(toogleOpenFalse, true);
        ViewUtils.SetSliderInteractable(minRankSlider, true);
        ViewUtils.SetButtonInteractable(editFlagButton, true);
        ViewUtils.SetButtonInteractable(backButton, true);
        // Save and create are both made interactable; the visibility set by InitUI decides which
        // of them the user actually sees.
        ViewUtils.SetButtonInteractable(saveButton, true);
        ViewUtils.SetButtonInteractable(createButton, true);
    }

    private void OnFlagViewButtonClick()
    {
        // The panel only dispatches the event, with itself as sender; it doesn't open anything
        // itself.
        EventManager.DispatchEvent(this, "GuildViewEvent.GUILD_FLAG_BUTTON_TAP");
    }

    public void OnMinRankSliderValueChanged()
    {
        // For whole values such as 3, the float prints as "3", which matches the int text written
        // by SetMinRankSliderValue.
        textMinRankValue.text = minRankSlider.value.ToString();
    }

    public void OnOpenToggleTrueValueChanged()
    {
        // Keeps the pair exclusive: turning the true toggle on turns the false toggle off, and
        // turning it off turns the false toggle on.
        toogleOpenFalse.isOn = !toogleOpenTrue.isOn;
    }

    public void OnOpenToggleFalseValueChanged()
    {
        toogleOpenTrue.isOn = !toogleOpenFalse.isOn;
    }
}
