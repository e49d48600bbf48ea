/*
 * A tappable mission area tile. Init sets its id, background sprite and name, and keeps the clear
 * icon only for completed areas. It shows either the war outlaw icon or the new icon, never both.
 * The show and hide methods switch between the two icons, and hiding the war icon restores the new
 * icon to the value given to Init. A tap only dispatches a mission area tap event.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionAreaView : MonoBehaviour
{
    public Image background;
    public Image clearIcon;
    public Text textName;
    public NewIconView newIcon;
	public NewIconView warOutlawIcon;

	private bool showNewIcon;

	public string MissionAreaId { get; private set; }

    public void Init(string missionAreaId, string name, string backgroundAssetId, bool isComplete, bool showNewIcon, bool showWarOutlawIcon)
    {
		MissionAreaId = missionAreaId;
		this.showNewIcon = showNewIcon;

        background.sprite = TokenAssetManager.LoadAsset<Sprite>(backgroundAssetId);

        // The clear icon is destroyed rather than hidden, so this tile cannot show it again.
        if (!isComplete)
            Destroy(clearIcon.gameObject);

        textName.text = name;

        if (!showWarOutlawIcon)
        {
			newIcon.SetActive(showNewIcon);
            warOutlawIcon.gameObject.SetActive(false);
        }
        else
        {
			warOutlawIcon.SetActive(true);
			newIcon.gameObject.SetActive (false);
      	}
  	}

	public void HideWarOutlawIcon()
	{
		newIcon.gameObject.SetActive (true);
		newIcon.SetActive(showNewIcon);
		warOutlawIcon.SetActive (false);
	}

	public void ShowWarOutlawIcon ()
	{
		newIcon.gameObject.SetActive (false);
		warOutlawIcon.gameObject.SetActive(true);
		warOutlawIcon.SetActive(true);
	}

    public void Disable()
    {
        // Both Disable and Enable act on the Button component on this same object.
        ViewUtils.SetButtonInteractable(GetComponent<Button>(), false, false);
    }

    public void Enable()
    {
        ViewUtils.SetButtonInteractable(GetComponent<Button>(), true, false);
    }

    public void OnPointerClick()
    {
        EventManager.DispatchEvent(this, "AreaViewEvent.MISSION_AREA_TAP", null);
    }
}
