/*
 * Sets localised labels on the shop and settings buttons at Start and enables or disables both
 * buttons together.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiscView : MonoBehaviour
{
    // Setting
    public Button shopButton;
    public Button settingButton;

    public Text textShop;
    public Text textSettings;

    // Use this for initialization
    void Start() {
        textShop.text = LocalisationManager.Get("shop_button_label");
        textSettings.text = LocalisationManager.Get("setting_button_label");
    }

    #region MiscView members
    public void Disable() {
        ViewUtils.SetButtonInteractable(shopButton, false);
        ViewUtils.SetButtonInteractable(settingButton, false);
    }

    public void Enable() {
        ViewUtils.SetButtonInteractable(shopButton, true);
        ViewUtils.SetButtonInteractable(settingButton, true);
    }
    #endregion
}
