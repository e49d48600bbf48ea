/*
 * Keeps a popup's toggle group in step with the sorting option held by OutlawOptionsManager. Start
 * turns on the toggle whose OutlawSortingToggle matches the current option. Each toggle change
 * writes the selection back. Closing dispatches the change event and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutlawSortingPopUpView : MonoBehaviour 
{
    [SerializeField]
    private ToggleGroup toggleGroup;

    void Start()
    {
        OutlawSortingOption sortingOption = OutlawOptionsManager.CurrentSortingOption;

        // Each child is expected to carry both a Toggle and an OutlawSortingToggle; the loop stops
        // at the first match, and with no match no toggle is turned on.
        foreach(Transform childTransform in toggleGroup.transform)
        {
            Toggle toggle = childTransform.GetComponent<Toggle>();
            OutlawSortingToggle outlawSortingToggle = childTransform.GetComponent<OutlawSortingToggle>();
            if (outlawSortingToggle.sortingOption == sortingOption)
            {
                toggle.isOn = true;
                toggleGroup.NotifyToggleOn(toggle);
                break;
            }
        }
    }

    public void OnToggleSelected(bool isSelected)
    {
        // The option comes from the group's state rather than isSelected; with every toggle off it
        // becomes None.
        if (toggleGroup.AnyTogglesOn())
        {
            foreach (var toggle in toggleGroup.ActiveToggles())
            {
                OutlawOptionsManager.SetSortingOption(toggle.GetComponent<OutlawSortingToggle>().sortingOption);
            }
        }
        else
        {
            OutlawOptionsManager.SetSortingOption(OutlawSortingOption.None);
        }
    }

    /// <summary>
    /// The option is already stored by the toggles; listeners hear about the change only when the
    /// popup closes.
    /// </summary>
    public void OnClosePressed()
    {
        EventManager.DispatchEvent(this, "AppEvent.OUTLAW_SORTING_CHANGED", null);

        GameObject.Destroy(this.gameObject);
    }
}
