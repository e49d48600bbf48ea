/*
 * Base class for guild pane containers that turns server replies into callbacks and keeps a record
 * of its event subscriptions. Replies are cast and checked by OnDataResponse or
 * OnListDataResponse, which pick the success, conflict or error callback. Subscriptions go through
 * AddListener and RemoveListener so the listeners dictionary always mirrors what is registered
 * with EventManager, letting OnDisable undo them all at once.
 */
using System;
using System.Collections.Generic;

using Pellabex.UI;
using UnityEngine;

public class GuildPaneContainer : PaneContainer
{
    private bool isPolling = false;

    /// <summary>
    /// One handler per event name; this record is what makes bulk unsubscription possible.
    /// </summary>
    private Dictionary<string, EventManager.EventHandlerDelegate> listeners = new Dictionary<string, EventManager.EventHandlerDelegate>();

    public virtual void OnDisable()
    {
        RemoveAllListeners();
    }

    public virtual void OnDestroy()
    {
        // Repeats the cleanup; after a normal disable the dictionary is empty, so this is a no-op.
        OnDisable();
    }

    protected void OnDataResponse(object responseData, Action<Dictionary<string, object>> onSuccess, Action<ConflictError> onFail = null, Action onError = null)
    {
        Dictionary<string, object> response = responseData as Dictionary<string, object>;

        if (response == null)
        {
            ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));

            if (onError != null)
            {
                onError.Invoke();
            }

            return;
        }

        // A dictionary reply may still carry a server conflict; a null result means none was found
        // and the reply is usable.
        ConflictError error = ConflictErrors.CheckForError(response);

        if (error == null)
        {
            onSuccess.Invoke(response);
        }
        else
        {
            // Every conflict shows its localised message before onFail, so a handler needs no
            // popup of its own.
            ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get(error.MessageKey));

            if (onFail != null)
            {
                onFail.Invoke(error);
            }
        }
    }

    protected void OnListDataResponse(object responseData, Action<List<object>> onSuccess, Action onFail = null)
    {
        List<object> response = responseData as List<object>;

        // A null or non-list reply falls through to onFail silently.
        if (response != null)
        {
            onSuccess.Invoke(response);
            return;
        }

        if (onFail != null)
        {
            onFail.Invoke();
        }
    }

    protected void AddListener(string eventName, EventManager.EventHandlerDelegate eventHandler)
    {
        if (listeners.ContainsKey(eventName))
        {
            return;
        }
        EventManager.AddListener(eventName, eventHandler);
        listeners.Add(eventName, eventHandler);
    }

    /// <summary>
    /// Only the name is checked; an unknown name returns early without calling EventManager.
    /// </summary>
    protected void RemoveListener(string eventName, EventManager.EventHandlerDelegate eventHandler)
    {
        if (!listeners.ContainsKey(eventName))
        {
            return;
        }
        EventManager.RemoveListener(eventName, eventHandler);
        listeners.Remove(eventName);
    }

    private void RemoveAllListeners()
    {
        foreach (KeyValuePair<string, EventManager.EventHandlerDelegate> element in listeners)
        {
            EventManager.RemoveListener(element.Key, element.Value);
        }

        // Cleared after the loop because changing a Dictionary inside its own foreach throws
        // InvalidOperationException.
        listeners.Clear();
    }
}
