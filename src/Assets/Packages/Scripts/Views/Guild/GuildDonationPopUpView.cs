/*
 * A token donation pop-up. Start makes the slider whole-number only from zero, and Init caps it at
 * the available tokens. Each slider change updates the label and enables donating only for values
 * above zero. Donating dispatches the chosen amount under "tokens" and destroys the pop-up, while
 * closing first dispatches a close event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GuildDonationPopUpView : MonoBehaviour
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button donateButton;
    [SerializeField]
    private Slider donateSlider;
    [SerializeField]
    private Text textDonateToken;

    private void Start()
    {
        donateSlider.minValue = 0;
        donateSlider.wholeNumbers = true;
        textDonateToken.text = "0";
    }

    private void Close()
    {
        EventManager.DispatchEvent(this, "GuildEvent.ELEMENT_POP_UP_CLOSE", null);
        Destroy(gameObject);
    }

    public void Init(int maxTokens)
    {
        donateSlider.maxValue = maxTokens;
    }

    public void OnDonateButtonClick()
    {
        var eventParameters = new Dictionary<string, object>()
        {
            {"tokens", (int)donateSlider.value}
        };

        EventManager.DispatchEvent(this, "GuildViewEvent.BONUS_DONATE_BUTTON_TAP", eventParameters);
        Destroy(gameObject);
    }

    public void OnDonateSliderValueChanged()
    {
        int value = (int)donateSlider.value;

        textDonateToken.text = value.ToString();
        // A zero donation cannot be submitted.
        ViewUtils.SetButtonInteractable(donateButton, value > 0);
    }

    public void OnCloseButtonClick()
    {
        Close();
    }
}
