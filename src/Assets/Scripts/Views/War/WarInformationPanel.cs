/*
 * Persistent container that drives every WarInformationComponent among its active children. Awake
 * keeps it across scene loads, caches those components and deactivates them. Five app events then
 * lead to UpdateComponents. That method activates and initialises each component with the guild's
 * war when the user's guild is in one, and otherwise calls Reset on each.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarInformationPanel : MonoBehaviour
{
    private WarInformationComponent[] displayComponents;

    private void Awake()
    {
        // Surviving scene loads lets the panel keep listening across the main and area scenes,
        // whose ready events it handles.
        DontDestroyOnLoad(gameObject);

        // Collected once, before the loop below deactivates them. GetComponentsInChildren without
        // includeInactive skips children that are already inactive here.
        displayComponents = gameObject.GetComponentsInChildren<WarInformationComponent>();

        foreach(var component in displayComponents)
        {
            component.gameObject.SetActive(false);
        }

        EventManager.AddListener("AppEvent.WAR_INFO_UPDATED", OnWarInfoUpdated);
        EventManager.AddListener("AppEvent.WAR_STARTED", OnWarInfoUpdated);
        EventManager.AddListener("AppEvent.WAR_FINISHED", OnWarInfoUpdated);
        EventManager.AddListener("AppEvent.MAIN_SCENE_READY", OnWarInfoUpdated);
        EventManager.AddListener("AppEvent.AREA_SCENE_READY", OnWarInfoUpdated);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener("AppEvent.WAR_INFO_UPDATED", OnWarInfoUpdated);
        EventManager.RemoveListener("AppEvent.WAR_STARTED", OnWarInfoUpdated);
        EventManager.RemoveListener("AppEvent.WAR_FINISHED", OnWarInfoUpdated);
        EventManager.RemoveListener("AppEvent.AREA_SCENE_READY", OnWarInfoUpdated);
        EventManager.RemoveListener("AppEvent.MAIN_SCENE_READY", OnWarInfoUpdated);
    }

    private void OnWarInfoUpdated(object source, Dictionary<string, object> data)
    {
        UpdateComponents();
    }

    private void UpdateComponents()
    {
        if(displayComponents != null && displayComponents.Length > 0)
        {
            User user = AppModel.Instance._User;
            if(user != null && user.HasGuild && user.Guild.IsInWarfare)
            {
                Warfare warfare = user.Guild.Warfare;

                foreach(var component in displayComponents)
                {
                    // Activation happens before Init because the base Init can only hide the
                    // object again.
                    component.gameObject.SetActive(true);
                    component.Init(warfare, user);
                }
            }
            else
            {
                foreach(var component in displayComponents)
                {
                    // Without a war, components are reset but keep whatever active state they had.
                    component.Reset();
                }
            }
        }
    }
}
