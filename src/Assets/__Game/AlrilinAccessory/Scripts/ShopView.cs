/*
 * Sets the localised shop header on Start, locks or unlocks the back button, and forwards Escape
 * as a device back press.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopView : MonoBehaviour
{

    public Button backButton;
    public Text textHeader;

    public ShopView()
    {
    }

    void Start()
    {
        textHeader.text = LocalisationManager.Get("shop_scene_header");
    }

    public void Disable()
    {
        ViewUtils.SetButtonInteractable(backButton, false);
    }

    public void Enable()
    {
        ViewUtils.SetButtonInteractable(backButton, true);
    }

    /// <summary>
    /// Escape is forwarded only while the back button is interactable, so Disable also blocks the
    /// hardware back key.
    /// </summary>
    void Update()
    {
        // Back buttom triger back processing
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Check if, back button is disabled
            if (backButton.interactable && !UserBarView.Instance.Disabled)
            {
                NativeOSUtils.TryDispatchDeviceBackButtonClick();
            }
        }
    }
}
