/*
 * Home view for the guild's current war. Init stores the war and works out its end time from the
 * creation date plus the duration in minutes. AddGuildView and AddShadow fill the guild list.
 * While a war is running, Update refreshes the remaining time once a second. When the end time
 * passes, it shows the finished text, disables the war button and indicator lights, and asks
 * UpdateManager for an update.
 */
using System;
using System.Collections.Generic;
using Pellabex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class WarHomePanelView : MonoBehaviour
{
    public Text textTimeLeft;
    public Transform guildContainer;
    public GameObject shadowListItemPrefab;
    public NewIconView warLightLeft;
    public NewIconView warLightRight;
    public Button warButton;

    private List<WarGuildView> guildViews = new List<WarGuildView>();

    private DateTime endDateTime;
    private bool hasWarfare;
    private Warfare warfare;

    /// <summary>
    /// Starting at -1 makes the first Update with a war refresh at once, since Time.time minus -1
    /// is at least 1.
    /// </summary>
    private float lastUpdateTime = -1f;

    public void Init(Warfare warfare = null)
    {
        hasWarfare = warfare != null;
        // With no war, the countdown is cleared and the button and lights are turned off.
        this.warfare = hasWarfare ? warfare : null;

        if (hasWarfare)
        {
            endDateTime = warfare.CreationDate.AddMinutes(warfare.War.duration);
            warLightLeft.SetActive(true);
            warLightRight.SetActive(true);
            warButton.interactable = true;
        }
        else
        {
            textTimeLeft.text = string.Empty;
            warButton.interactable = false;
            warLightLeft.SetActive(false);
            warLightRight.SetActive(false);
        }
    }

    public void AddGuildView(int index, WarfareGuild guild, SMGiftItem participantGiftItem, SMGiftItem mVPGiftItem)
    {
        var guildViewGO = GameObjectUtils.InstantiatePrefab("War/WarGuild", string.Format("WarGuild_{0}", guild.Id), guildContainer);
        var guildView = guildViewGO.GetComponent<WarGuildView>();
        guildView.Init(index, guild, participantGiftItem, mVPGiftItem);
        guildViews.Add(guildView);
    }

    public void AddShadow()
    {
        GameObjectUtils.InstantiatePrefab(shadowListItemPrefab, "shadow", guildContainer);
    }

    public void ClearGuildViews()
    {
        // Removes every child, including shadow items, while the list only ever holds WarGuildView
        // instances.
        guildContainer.RemoveAllChildren();
        guildViews.Clear();
    }

    void Update()
    {
        if (hasWarfare && (Time.time - lastUpdateTime >= 1f))
        {
            // The end check uses the local end time, while the displayed text comes from
            // warfare.GetFormattedTimeRemaining.
            if ((endDateTime - DateTime.Now).TotalSeconds > 0)
            {
                textTimeLeft.text = warfare.GetFormattedTimeRemaining();
            }
            else
            {
                textTimeLeft.text = LocalisationManager.Get("war_finished");
                warButton.interactable = false;
                warLightLeft.SetActive(false);
                warLightRight.SetActive(false);
                // hasWarfare is cleared right after, so this block, including the update service
                // call, runs once per war end.
                UpdateManager.CallUpdateService(true);
                hasWarfare = false;
            }

            lastUpdateTime = Time.time;
        }
    }

    public void OnWarButtonClick()
    {
        App.Instance.TryLoadSceneRequestDispatch(Scene.AREA, null);
    }
}
