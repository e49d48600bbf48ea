using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using MiniJSON;

using UnityEngine;

/// <summary>
/// Dynamic level scripting: scripts named by the static model (SMDLS) react to events by calling actions.
/// Actions are registered by alias ("Class:Method"); an alias that is not registered and reads "Class.Method"
/// calls that public static method. Flags set by scripts are kept in the persistent model.
///
/// A script is a JSON array of actions:
///   { "evt": event name that triggers the action,
///     "cnd": [ { "var": "var#flag" | "var$AppModel.path" | "var@eventKey", "eq": expected value (optional), "not": bool (optional) } ],
///     "fset": [ { "flag": name, "val": value } ], "fclr": [ flag names ],
///     "calls": [ { "act": alias, "prm": [ arguments ], "flag": flag for the result (optional), "dly": seconds (optional) } ],
///     "rnd": chance 0-1 (default 1), "times": runs before removal (default -1, no limit), "dly": seconds before the calls (default 0),
///     "ovr": true to keep the event from its code listeners when the action runs (default false) }
/// Every key but "evt" may be left out.
/// </summary>
public static class DLSManager
{
	private static Dictionary<string, Delegate> actions = new Dictionary<string, Delegate>();
	private static Dictionary<string, List<DLSAction>> eventActions = new Dictionary<string, List<DLSAction>>();

	////////////////////
	// REGISTER METHODS
	////////////////////

	public static void RegisterAction(string alias, Action action)
	{
		DLSManager.actions[alias] = action;
	}

	public static void RegisterAction<T>(string alias, Action<T> action)
	{
		DLSManager.actions[alias] = action;
	}

	public static void RegisterAction<T1, T2>(string alias, Action<T1, T2> action)
	{
		DLSManager.actions[alias] = action;
	}

	public static void RegisterAction<T1, T2, T3>(string alias, Action<T1, T2, T3> action)
	{
		DLSManager.actions[alias] = action;
	}

	public static void RegisterFunc<T, TResult>(string alias, Func<T, TResult> func)
	{
		DLSManager.actions[alias] = func;
	}

	public static void Unregister(string alias)
	{
		DLSManager.actions.Remove(alias);
	}

	////////////////////
	// CALL METHODS
	////////////////////

	/// <summary>
	/// Calls the action with the arguments converted to its parameter types (missing trailing arguments take
	/// their defaults). When a flag name is given, the flag is set to the action's result, or true when it has none.
	/// </summary>
	public static void CallAction(string alias, object[] args, string flagName)
	{
		Delegate action;
		MethodInfo method;
		object target;

		if (DLSManager.actions.TryGetValue(alias, out action))
		{
			method = action.Method;
			target = action.Target;
		}
		else
		{
			method = DLSManager.FindStaticMethod(alias, args != null ? args.Length : 0);
			target = null;
		}

		if (method == null)
		{
			LogUtils.LogError(string.Format("DLSManager.CallAction :: Unknown action: {0}", alias), LogUtils.Categories.DLS);
			return;
		}

		object[] arguments = DLSManager.ConvertArguments(method.GetParameters(), args);
		object result = action != null ? action.DynamicInvoke(arguments) : method.Invoke(target, arguments);

		if (!string.IsNullOrEmpty(flagName))
		{
			DLSManager.SetFlag(flagName, result != null ? result : true);
		}
	}

	private static MethodInfo FindStaticMethod(string alias, int argCount)
	{
		int dot = alias.LastIndexOf('.');
		Type type = dot > 0 ? Type.GetType(alias.Substring(0, dot)) : null;

		if (type == null)
		{
			return null;
		}

		string methodName = alias.Substring(dot + 1);

		foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
		{
			ParameterInfo[] parameters = method.GetParameters();
			int required = 0;

			foreach (ParameterInfo parameter in parameters)
			{
				if (!parameter.HasDefaultValue)
				{
					required++;
				}
			}

			if (method.Name == methodName && argCount >= required && argCount <= parameters.Length)
			{
				return method;
			}
		}

		return null;
	}

	private static object[] ConvertArguments(ParameterInfo[] parameters, object[] args)
	{
		object[] arguments = new object[parameters.Length];

		for (int i = 0; i < parameters.Length; ++i)
		{
			if (args != null && i < args.Length)
			{
				arguments[i] = DLSManager.ConvertArgument(args[i], parameters[i].ParameterType);
			}
			else
			{
				arguments[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
			}
		}

		return arguments;
	}

	private static object ConvertArgument(object arg, Type type)
	{
		if (arg == null || type.IsInstanceOfType(arg))
		{
			return arg;
		}

		if (type.IsEnum)
		{
			return arg is string ? Enum.Parse(type, (string)arg) : Enum.ToObject(type, Convert.ToInt64(arg));
		}

		if (arg is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
		{
			return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}

		return arg;
	}

	////////////////////
	// FLAG METHODS
	////////////////////

	public static object GetFlag(string name)
	{
		return PersistentModelManager.persistentModel.GetFlag(name);
	}

	public static void SetFlag(string name, object value)
	{
		PersistentModelManager.persistentModel.SetFlag(name, value);
		PersistentModelManager.Save();
	}

	public static void ClearFlag(string name)
	{
		PersistentModelManager.persistentModel.ClearFlag(name);
		PersistentModelManager.Save();
	}

	////////////////////
	// EVENT METHODS
	////////////////////

	/// <summary>
	/// Runs the actions triggered by the event, then sets and clears the flags of those that ran.
	/// Returns true when one of them keeps the event from its code listeners.
	/// </summary>
	public static bool HandleEvent(object source, string eventName, Dictionary<string, object> data)
	{
		List<DLSAction> eventActionList;

		if (!DLSManager.eventActions.TryGetValue(eventName, out eventActionList))
		{
			return false;
		}

		List<DLSAction> processed = new List<DLSAction>(eventActionList);
		bool overrideDefault = false;

		foreach (DLSAction action in processed)
		{
			if (action.Process(data))
			{
				eventActionList.Remove(action);
			}

			if (action.ExecutedOnLastProcess)
			{
				LogUtils.Log(string.Format("DLSManager.HandleEvent :: Action run for event: {0}", eventName), LogUtils.Categories.DLS);
				overrideDefault = overrideDefault || action.OverrideDefault;
			}
		}

		foreach (DLSAction action in processed)
		{
			if (action.ExecutedOnLastProcess)
			{
				action.ProcessFlags();
			}
		}

		return overrideDefault;
	}

	////////////////////
	// LOAD METHODS
	////////////////////

	/// <summary>
	/// Loads the active scripts of the static model (those of an A/B group only for its members), replacing
	/// the loaded ones, then dispatches AppEvent.DLS_INIT_COMPLETE; AppEvent.DLS_INIT_ERROR when a script that
	/// is not optional cannot be read (an optional one is skipped).
	/// </summary>
	public static void Refresh()
	{
		DLSManager.eventActions.Clear();

		foreach (SMDLS script in AppModel.Instance.GetStaticModel<SMDLS>().Values)
		{
			if (!script.active || !DLSManager.IsInGroup(script._group))
			{
				continue;
			}

			try
			{
				DLSManager.LoadScript(script);
			}
			catch (Exception exception)
			{
				LogUtils.LogError(string.Format("DLSManager.Refresh :: Script {0} ({1}) not loaded: {2}", script.Id, script.path, exception.Message), LogUtils.Categories.DLS);

				if (!script.optional)
				{
					DLSManager.eventActions.Clear();
					EventManager.DispatchEvent(null, AppEvent.DLS_INIT_ERROR);
					return;
				}
			}
		}

		EventManager.DispatchEvent(null, AppEvent.DLS_INIT_COMPLETE);
	}

	private static bool IsInGroup(SMGroup group)
	{
		if (group == null)
		{
			return true;
		}

		AppModel appModel = AppModel.Instance;

		if (!appModel.CheckedABTestGroups.Contains(group))
		{
			appModel.CheckedABTestGroups.Add(group);

			if (StaticModelUtils.IsGroupActive(group))
			{
				appModel.ActiveABTestGroups.Add(group);
			}
		}

		return appModel.ActiveABTestGroups.Contains(group);
	}

	private static void LoadScript(SMDLS script)
	{
		TextAsset asset = Resources.Load<TextAsset>(script.path);

		if (asset == null)
		{
			throw new InvalidOperationException("no such resource");
		}

		List<object> actionList = Json.Deserialize(asset.text) as List<object>;

		if (actionList == null)
		{
			throw new FormatException("not a JSON array of actions");
		}

		foreach (object actionData in actionList)
		{
			Dictionary<string, object> data = (Dictionary<string, object>)actionData;
			string eventName = (string)data["evt"];

			if (!DLSManager.eventActions.ContainsKey(eventName))
			{
				DLSManager.eventActions.Add(eventName, new List<DLSAction>());
			}

			DLSManager.eventActions[eventName].Add(DLSManager.ParseAction(data));
		}

		LogUtils.Log(string.Format("DLSManager.LoadScript :: {0} ({1}): {2} actions", script.Id, script.path, actionList.Count), LogUtils.Categories.DLS);
	}

	private static DLSAction ParseAction(Dictionary<string, object> data)
	{
		List<IDLSCondition> conditions = new List<IDLSCondition>();
		List<DLSFlagSet> flagSets = new List<DLSFlagSet>();
		List<string> flagClears = new List<string>();
		List<DLSCall> calls = new List<DLSCall>();

		foreach (Dictionary<string, object> condition in DLSManager.GetList(data, "cnd"))
		{
			bool negate = condition.ContainsKey("not") && (bool)condition["not"];
			conditions.Add(new DLSCondition((string)condition["var"], condition.ContainsKey("eq"), condition.ContainsKey("eq") ? condition["eq"] : null, negate));
		}

		foreach (Dictionary<string, object> flagSet in DLSManager.GetList(data, "fset"))
		{
			flagSets.Add(new DLSFlagSet((string)flagSet["flag"], flagSet["val"]));
		}

		foreach (string flagClear in DLSManager.GetList(data, "fclr"))
		{
			flagClears.Add(flagClear);
		}

		foreach (Dictionary<string, object> call in DLSManager.GetList(data, "calls"))
		{
			object[] parameters = call.ContainsKey("prm") ? ((List<object>)call["prm"]).ToArray() : null;
			string flag = call.ContainsKey("flag") ? (string)call["flag"] : string.Empty;
			float delay = call.ContainsKey("dly") ? Convert.ToSingle(call["dly"]) : 0f;
			calls.Add(new DLSCall((string)call["act"], parameters, flag, delay));
		}

		float random = data.ContainsKey("rnd") ? Convert.ToSingle(data["rnd"]) : 1f;
		int times = data.ContainsKey("times") ? Convert.ToInt32(data["times"]) : -1;
		float actionDelay = data.ContainsKey("dly") ? Convert.ToSingle(data["dly"]) : 0f;
		bool overrideDefault = data.ContainsKey("ovr") && (bool)data["ovr"];

		return new DLSAction(conditions.ToArray(), flagSets.ToArray(), flagClears.ToArray(), calls, random, times, actionDelay, overrideDefault);
	}

	private static IEnumerable<object> GetList(Dictionary<string, object> data, string key)
	{
		return data.ContainsKey(key) ? (List<object>)data[key] : new List<object>();
	}
}
