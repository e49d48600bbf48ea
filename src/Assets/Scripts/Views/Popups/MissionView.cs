/*
 * One mission entry in a list. Init fills in the texts, loads the difficulty icon by name, sets up
 * or removes the boss card and the clear badge, and switches the new-mission light. A tap
 * dispatches MISSION_TAP with this view as the sender, so a receiver can read Index and MissionId.
 * Enable and Disable toggle the Button on the same object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionView : MonoBehaviour
{

    private const string DifficultyRoot = "difficulty_";

    public int Index { get; private set; }
    public string MissionId { get; private set; }

    public OutlawCardView bossOutlawCardView;

    public Text textName;
    public Text textLevel;
    public Text textEnergy;
    
    public Image difficultyIcon;

    public Image clearIcon;

    public NewIconView newIcon;

    public void Init(int index, string missionId, bool beaten, string name, string description, int level, int energy, int difficulty, SMOutlaw bossOutlaw, List<SMElement> elements, bool showNewIcon)
    {
        Index = index;
        MissionId = missionId;
        textName.text = name;
        textLevel.text = level.ToString();
        textEnergy.text = energy.ToString();

        // The difficulty number is appended to the prefix, so difficulty 3 loads the sprite
        // "difficulty_3"; the icon is then sized to that sprite's pixels.
        difficultyIcon.sprite = TokenAssetManager.LoadAsset<Sprite>(string.Format("{0}{1}", DifficultyRoot, difficulty));
        difficultyIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(difficultyIcon.sprite.rect.width, difficultyIcon.sprite.rect.height);

        if (bossOutlaw != null)
        {
            bossOutlawCardView.Init(bossOutlaw._image.Id, bossOutlaw._element._minicardBackgroundImage.Id, bossOutlaw._element._minicardForegroundImage.Id, bossOutlaw.portraitZoom, bossOutlaw.portraitReg);
            bossOutlawCardView.SetCustomData(bossOutlaw);
            bossOutlawCardView.SetAssociatedMission(this);
        }
        else
        {
            // The boss card, and on unbeaten missions the clear icon, are destroyed rather than
            // hidden, so a later Init on the same view cannot bring them back.
            GameObject.Destroy(bossOutlawCardView.gameObject);
        }

        if (!beaten)
        {
            GameObject.Destroy(clearIcon.gameObject);
        }

        newIcon.SetActive(showNewIcon);
    }

    public void Disable()
    {
        ViewUtils.SetButtonInteractable(this.GetComponent<Button>(), false);
    }

    public void Enable()
    {
        ViewUtils.SetButtonInteractable(this.GetComponent<Button>(), true);
    }

    public void OnPointerClick()
    {
        EventManager.DispatchEvent(this, "AreaViewEvent.MISSION_TAP");
    }
}
