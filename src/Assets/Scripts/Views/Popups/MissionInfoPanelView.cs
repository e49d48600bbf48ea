/*
 * Fills an info panel from MissionData: the localised name, the energy cost, the boss art, and
 * whether the battle button can be used. Clicking launch dispatches ACCEPT_MISSION with the
 * mission data. Open and Close only toggle the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoPanelView : MonoBehaviour
{
    public MissionData MissionData { get; private set; }

    [SerializeField]
    private Text missionNameText = null;

    [SerializeField]
    private Text energyAmountText = null;

    [SerializeField]
    private Image bossOutlawImage = null;

    [SerializeField]
    private Button battleButton = null;

    [SerializeField]
    private Image acceptButtonLock = null;

    public void SetMissionData(MissionData missionData)
    {
        this.MissionData = missionData;
        
        missionNameText.text = LocalisationManager.Get(missionData.Mission._nameKey.Id);

        energyAmountText.text = missionData.Mission.energy.ToString();

        // Boss outlaw
        SMOutlaw bossOutlaw = missionData.BossOutlaw;
        
        bossOutlawImage.sprite = TokenAssetManager.LoadAsset<Sprite>(bossOutlaw._image.Id);

        // The x value of imageReg is mirrored, and y is moved down by half the sprite height.
        // Example: a reg of (40, 10) on a sprite 200 pixels tall gives (-40, -90).
        Vector2 bossOutlawArtPosition = new Vector2(bossOutlaw.imageReg[0], bossOutlaw.imageReg[1]);
        bossOutlawArtPosition.x *= -1f;
        bossOutlawArtPosition.y -= bossOutlawImage.sprite.rect.height / 2f;

        bossOutlawImage.GetComponent<RectTransform>().anchoredPosition = bossOutlawArtPosition;
        // The rect is sized to the sprite's pixel size, so the art draws unscaled.
        bossOutlawImage.GetComponent<RectTransform>().sizeDelta = new Vector2(bossOutlawImage.sprite.rect.width, bossOutlawImage.sprite.rect.height);

        if (this.MissionData.Unlocked == true)
        {
            battleButton.interactable = true;
            acceptButtonLock.gameObject.SetActive(false);
            bossOutlawImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            // Locked missions show the boss as a black silhouette, lock the battle button and show
            // a lock image over it.
            battleButton.interactable = false;
            acceptButtonLock.gameObject.SetActive(true);
            bossOutlawImage.color = new Color(0, 0, 0, 1);
        }
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
    }

    public void OnLaunchMissionClick()
    {
        EventManager.DispatchEvent(this.MissionData, "AreaViewEvent.ACCEPT_MISSION");
    }

}
