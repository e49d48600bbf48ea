/*
 * Routes named events to registered handler delegates through one static map from event name to
 * handler list. DispatchEvent first asks DLSManager.HandleEvent, which can suppress the normal
 * handlers, then calls a copy of that name's list from last to first while holding a lock.
 * DispatchEventDelayed defers the same call through a coroutine, and Init exposes DispatchEvent to
 * DLSManager under a string alias.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class EventManager {
	public delegate void EventHandlerDelegate(object source, Dictionary<string, object> data);

	private static Dictionary<string, List<EventHandlerDelegate>> eventHandlersMap = new Dictionary<string, List<EventHandlerDelegate>>();
	private static object handlersLock = new object();
	
	public static void Init() {
		RegisterDLSAliases();
	}

	private static void RegisterDLSAliases() {		
		DLSManager.RegisterAction<object, string, Dictionary<string,object>>("EventManager:DispatchEvent", DispatchEvent);
	}

	public static void DispatchEventDelayed(float delay, object source, string eventName, Dictionary<string, object> data = null) {
		// Exactly zero dispatches synchronously; any other value goes through a coroutine started
		// on CoroutineManager.
		if (delay == 0) {
			DispatchEvent(source, eventName, data);
		} else {
			CoroutineManager.Instance.ExternalStartCoroutine(DispatchEventDelayedInternal(delay, source, eventName, data));
		}
	}

	private static IEnumerator DispatchEventDelayedInternal(float delay, object source, string eventName, Dictionary<string, object> data = null) {
		yield return new WaitForSeconds(delay);
		DispatchEvent(source, eventName, data);
	}
	
	public static void DispatchEvent(object source, string eventName, Dictionary<string, object> data = null) {
		bool skipDefaultLogic = DLSManager.HandleEvent(source, eventName, data);

		if (skipDefaultLogic) {
			LogUtils.Log(string.Format("EventManager.DispatchEvent :: Skipping default logic for event: {0}", eventName), LogUtils.Categories.DLS);
			return;
		}

		lock (handlersLock) {
			if (eventHandlersMap.ContainsKey(eventName)) {
				// Copying the list lets handlers add or remove listeners during dispatch without
				// altering the loop being run.
				List<EventHandlerDelegate> handlers = new List<EventHandlerDelegate>(eventHandlersMap[eventName]);

				// Iterate in reverse to handle cases when
				// a view listener has been added during
				// some eventHandler
				int total = handlers.Count;

				for (int i = total - 1; i >= 0; --i) {
					handlers[i](source, data);
				}
			}
		}
	}
	
	public static void AddListener(string eventName, EventHandlerDelegate eventHandler) {
		lock (handlersLock) {
			if (!eventHandlersMap.ContainsKey(eventName)) {
				eventHandlersMap.Add(eventName, new List<EventHandlerDelegate>());
			}
			
			// Adding the same delegate twice only logs a warning, so a handler runs at most once
			// per dispatch.
			if (!eventHandlersMap[eventName].Contains(eventHandler)) {
				eventHandlersMap[eventName].Add(eventHandler);
			} else {
				LogUtils.LogWarning("EventManager.AddListener :: This event handler has already been added for this event name", LogUtils.Categories.GENERAL);
			}
		}
	}
	
	public static void RemoveListener(string eventName, EventHandlerDelegate eventHandler) {
		lock (handlersLock) {
			if (eventHandlersMap.ContainsKey(eventName) && eventHandlersMap[eventName].Contains(eventHandler)) {
				eventHandlersMap[eventName].Remove(eventHandler);
				
				// Empty lists are dropped so ContainsKey stays false for names that have no
				// handlers.
				if (eventHandlersMap[eventName].Count == 0) {
					eventHandlersMap.Remove(eventName);
				}
			}
		}
	}
}
