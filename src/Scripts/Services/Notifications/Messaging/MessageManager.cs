/*
 * Polls a remote Message.json on a self-restarting coroutine and merges the parsed messages into a
 * shared dictionary keyed by id. Each cycle fetches only once the tutorial is complete, then waits
 * the admin polling interval before it starts again. ActiveMessages filters and sorts that
 * dictionary, so it needs a successful parse to have created it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MessageManager
{
	public static bool IsInitialised { get; private set; }

	/// <summary>
	/// Created on the first parse and never emptied: a later download overwrites entries with the
	/// same id, and entries missing from it stay.
	/// </summary>
	private static Dictionary<string,TokenMessage> messages;

	public MessageManager()
	{
	}

	public static List<TokenMessage> ActiveMessages
	{
		get
		{
			AppModel model = AppModel.Instance;
			List<SMGroup> checkedGroups = model.CheckedABTestGroups;
			List<SMGroup> activeGroups = model.ActiveABTestGroups;
			List<TokenMessage> result = new List<TokenMessage>();
			foreach (TokenMessage message in messages.Values)
			{
				if (model.ServerTime >= message.StartTime && model.ServerTime <= message.EndTime)
				{
					if (!message.IsInGroup)
					{
						result.Add(message);
						continue;
					}
					// A grouped message passes if its group is already known to be active. A group
					// that has not been checked yet is tested once; if it is active, it is added
					// to both model lists so later reads skip the test. A group that was checked
					// and found inactive excludes the message.
					SMGroup group = message.Group;
					if (checkedGroups.Contains(group) && activeGroups.Contains(group))
					{
						result.Add(message);
					}
					else if (!checkedGroups.Contains(group) && StaticModelUtils.IsGroupActive(group))
					{
						checkedGroups.Add(group);
						activeGroups.Add(group);
						result.Add(message);
					}
				}
			}
			// Higher Order comes first, and ties go to the later StartTime; for example, Orders 2
			// and 5 put the 5 first.
			result.Sort((TokenMessage m1, TokenMessage m2) =>
				{
					if (m2.Order != m1.Order)
					{
						return m2.Order - m1.Order;
					}
					return m2.StartTime.CompareTo(m1.StartTime);
				});
			return result;
		}
	}

	public static void Init()
	{
		CoroutineManager.Instance.ExternalStartCoroutine(Load());
	}

	private static IEnumerator Load()
	{
		if (AppModel.Instance._User.TutorialComplete)
		{
			CoroutineManager.Instance.ExternalStartCoroutine(InternalLoad());
		}
		yield return new WaitForSeconds(AppModel.Instance.AdminModel.messagePollingFrequency);
		// Each pass starts a new coroutine instead of looping, so the fetch in InternalLoad runs
		// independently of this wait.
		CoroutineManager.Instance.ExternalStartCoroutine(Load());
	}

	private static IEnumerator InternalLoad()
	{
		TokenAdminModel adminModel = AppModel.Instance.AdminModel;
		string path = string.Format("{0}{1}{2}", adminModel.GetStaticBaseURL(false), adminModel.messagePath, "Message.json");
		WWW loader = new WWW(path);
		yield return loader;

		if (string.IsNullOrEmpty(loader.error))
		{
			Parse(loader.text);
			IsInitialised = true;
			EventManager.DispatchEvent(null, "AppEvent.MESSAGE_LOAD_COMPLETE", null);
		}
		else
		{
			EventManager.DispatchEvent(null, "AppEvent.MESSAGE_LOAD_ERROR", null);
		}
	}

	private static void Parse(string dataJSON)
	{
		if (messages == null)
		{
			messages = new Dictionary<string,TokenMessage>();
		}

		Dictionary<string,object> dataDict = Json.Deserialize(dataJSON) as Dictionary<string,object>;
		List<object> messageList = dataDict["Message"] as List<object>;
		foreach (object messageObj in messageList)
		{
			TokenMessage message = new TokenMessage(messageObj as Dictionary<string, object>);
			messages[message.Id] = message;
		}
	}
}
