/*
 * Popup that announces a started war by listing the ranked guilds. Each serialized GuildItem slot
 * spawns a flag and shows a name, and slots beyond the number of guilds are hidden. The view
 * starts transparent and non-interactive. It fades in only after the base panel's inner scale
 * tween completes. Accept closes the popup and requests the guild panel's war home page; close
 * only destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class WarStartedPopUpView : EpicPanelView
{
    /// <summary>
    /// Serializable so the slots, with their text, spawner and container, can be filled in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class GuildItem
    {
        [SerializeField] private Text guildNameText;
        [SerializeField] private PrefabSpawner guildFlagSpawner;
        [SerializeField] private GameObject container;

        private GuildFlagView guildFlagView;

        public void Init (GuildFlag guildFlag, string guildName)
        {
            guildFlagView = guildFlagSpawner.Spawn<GuildFlagView>();
            guildFlagView.Init(guildFlag);
            guildNameText.text = guildName;
        }

        public void Hide()
        {
            container.SetActive(false);
        }
    }

    [SerializeField] private List<GuildItem> guildItems;
    [SerializeField] private CanvasGroup canvasGroup;

    /// <summary>
    /// Exists so the Go tween can animate alpha by the property name "CanvasGroupAlpha"; renaming
    /// it breaks the fade.
    /// </summary>
    public float CanvasGroupAlpha
    {
        get { return canvasGroup.alpha; }
        set { canvasGroup.alpha = value; }
    }

    public override void Awake()
    {
        base.Awake();
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
    }

    public void Init(Warfare warfare)
    {
        List<WarfareGuild> orderedGuilds = warfare.RankedGuilds;

        for (var i = 0; i < guildItems.Count; i++)
        {
            GuildItem item = guildItems[i];

            // For example, with 3 slots and 2 ranked guilds, slots 0 and 1 show guilds and slot 2
            // is hidden. Extra guilds beyond the slot count are not shown.
            if (i >= orderedGuilds.Count)
            {
                // no guild available, hide the view
                item.Hide();
            }
            else
            {
                var guild = orderedGuilds[i];
                item.Init(guild.Flag, guild.Name);
            }
        }
    }

    private void Close()
    {
        Destroy(gameObject);
    }

    protected override void OnInnerPanelScaleTweenComplete(AbstractGoTween tween)
    {
        // Input is enabled only here, after the panel has scaled in, and the alpha then tweens
        // from 0 to 1 over 0.5 s.
        canvasGroup.interactable = true;
        Go.to(this, 0.5f, new GoTweenConfig().floatProp("CanvasGroupAlpha", 1));
    }

    public void OnAcceptButtonClick()
    {
        // Destroy is deferred, so dispatching with this as the source after Close still works.
        Close();
        EventManager.DispatchEvent(this, "AppEvent.LOAD_GUILD_PANEL_REQUEST", new Dictionary<string, object>
        {
            { "panelId", "war_home_panel" }
        });
    }

    public void OnCloseButtonClick()
    {
        Close();
    }
}
