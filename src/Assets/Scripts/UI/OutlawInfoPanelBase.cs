/*
 * Base for outlaw info panes that records its EventManager subscriptions by event name, so that
 * all of them can be undone together. OnDisable removes every recorded listener, and OnDestroy
 * runs the same cleanup. Subclasses fill the pane through two InitOutlaw overloads.
 */
using System.Collections.Generic;
using UnityEngine;
using Pellabex.UI;

public abstract class OutlawInfoPanelBase : Pane {

	protected bool firstTime;

	Dictionary<string, EventManager.EventHandlerDelegate> listeners = new Dictionary<string, EventManager.EventHandlerDelegate> ();

	public virtual void OnDisable () {
		RemoveAllListeners ();
	}

	public virtual void OnDestroy () {
		OnDisable ();
	}

	/// <summary>
	/// Only one handler is kept per event name; a second add under the same name is ignored, even
	/// with a different handler.
	/// </summary>
	protected void AddListener (string eventName, EventManager.EventHandlerDelegate eventHandler) {
		if (listeners.ContainsKey (eventName)) {
			return;
		}

		EventManager.AddListener (eventName, eventHandler);
		listeners.Add (eventName, eventHandler);
	}

	/// <summary>
	/// The lookup is by name alone, and the handler passed in here is the one handed to
	/// EventManager.
	/// </summary>
	protected void RemoveListener (string eventName, EventManager.EventHandlerDelegate eventHandler) {
		if (!listeners.ContainsKey (eventName)) {
			return;
		}

		EventManager.RemoveListener (eventName, eventHandler);
		listeners.Remove (eventName);
	}

	void RemoveAllListeners () {
		foreach (KeyValuePair<string, EventManager.EventHandlerDelegate> pair in listeners) {
			EventManager.RemoveListener (pair.Key, pair.Value);
		}

		listeners.Clear ();
	}

	public abstract void InitOutlaw (SMOutlaw sMOutlaw, bool firstTime);

	public abstract void InitOutlaw (UserOutlaw userOutlaw, bool firstTime);

}
