using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using MiniJSON;

using UnityEngine;

/// <summary>
/// The game's model: the signed-in user, the admin settings, the static model (the SM* game data),
/// the server clock, the data handed to the next scene and the A/B test groups met so far.
/// </summary>
public class AppModel
{
	private const string ADMIN_MODEL_RESOURCE = "AdminModel";
	private const string STATIC_MODEL_RESOURCE = "StaticModel";

	private static AppModel instance;

	private Dictionary<Type, IDictionary> staticModel = new Dictionary<Type, IDictionary>();

	////////////////////
	// INIT METHODS
	////////////////////

	public static AppModel Instance
	{
		get
		{
			if (AppModel.instance == null)
			{
				AppModel.instance = new AppModel();
			}

			return AppModel.instance;
		}
	}

	private AppModel()
	{
		this.AdminModel = TokenAdminModel.Load(Resources.Load<TextAsset>(ADMIN_MODEL_RESOURCE).text);
		this.CheckedABTestGroups = new List<SMGroup>();
		this.ActiveABTestGroups = new List<SMGroup>();

		// Until the server tells its time, take the device clock as right: server dates are UTC
		this.TimeOffset = DateTime.Now - DateTime.UtcNow;
	}

	////////////////////
	// USER AND SCENE
	////////////////////

	public User _User { get; private set; }

	public TokenAdminModel AdminModel { get; private set; }

	public object SceneData { get; private set; }

	public void SetUser(User user)
	{
		this._User = user;
	}

	public void SetSceneData(object sceneData)
	{
		this.SceneData = sceneData;
	}

	////////////////////
	// TIME
	////////////////////

	/// <summary>
	/// Device clock minus server clock: added to a date the server gave, it gives the device's date.
	/// </summary>
	public TimeSpan TimeOffset { get; private set; }

	public DateTime ServerTime
	{
		get
		{
			return DateTime.Now - this.TimeOffset;
		}
	}

	/// <summary>
	/// Takes the server's current time (from the time service) to set the offset.
	/// </summary>
	public void SetServerTime(DateTime serverTime)
	{
		this.TimeOffset = DateTime.Now - serverTime;
	}

	////////////////////
	// STATIC MODEL
	////////////////////

	/// <summary>
	/// Loads the static model, then dispatches AppEvent.STATIC_MODEL_INIT_COMPLETE, or
	/// AppEvent.STATIC_MODEL_LOAD_ERROR when the data cannot be read. -1 asks for the static model
	/// shipped with the game (Resources "StaticModel"), read before returning; another version is
	/// downloaded from the server's static files ("staticmodel/<version>.json").
	/// </summary>
	public void LoadStaticModel(int version)
	{
		if (version != -1)
		{
			CoroutineManager.Instance.ExternalStartCoroutine(this.DownloadStaticModel(version));
			return;
		}

		TextAsset asset = Resources.Load<TextAsset>(STATIC_MODEL_RESOURCE);
		this.SetStaticModel(asset != null ? asset.text : null, version);
	}

	private IEnumerator DownloadStaticModel(int version)
	{
		WWW loader = new WWW(string.Format("{0}staticmodel/{1}.json", this.AdminModel.GetStaticBaseURL(), version));
		yield return loader;
		this.SetStaticModel(string.IsNullOrEmpty(loader.error) ? loader.text : null, version);
	}

	private void SetStaticModel(string text, int version)
	{
		Dictionary<string, object> data = text != null ? Json.Deserialize(text) as Dictionary<string, object> : null;

		if (data == null)
		{
			LogUtils.LogError("AppModel.LoadStaticModel :: No static model data", LogUtils.Categories.GENERAL);
			EventManager.DispatchEvent(this, AppEvent.STATIC_MODEL_LOAD_ERROR);
			return;
		}

		try
		{
			this.staticModel = StaticModelLoader.Load(data);
		}
		catch (Exception exception)
		{
			LogUtils.LogException(exception, LogUtils.Categories.GENERAL);
			EventManager.DispatchEvent(this, AppEvent.STATIC_MODEL_LOAD_ERROR);
			return;
		}

		this.AdminModel.staticModelVersion = Convert.ToInt32(this.GetConfigObject("staticModelVersion"));

		if (version != -1 && version != this.AdminModel.staticModelVersion)
		{
			LogUtils.LogWarning(string.Format("AppModel.LoadStaticModel :: Version {0} asked, version {1} loaded", version, this.AdminModel.staticModelVersion), LogUtils.Categories.GENERAL);
		}

		// The groups met so far belong to the previous objects
		this.CheckedABTestGroups.Clear();
		this.ActiveABTestGroups.Clear();

		EventManager.DispatchEvent(this, AppEvent.STATIC_MODEL_INIT_COMPLETE);
	}

	/// <summary>
	/// All objects of a static model class by id (empty when the static model has none).
	/// </summary>
	public Dictionary<string, T> GetStaticModel<T>() where T : IStaticModel
	{
		IDictionary table;

		if (!this.staticModel.TryGetValue(typeof(T), out table))
		{
			table = new Dictionary<string, T>();
			this.staticModel.Add(typeof(T), table);
		}

		return (Dictionary<string, T>)table;
	}

	/// <summary>
	/// The object of a static model class with the given id, or null.
	/// </summary>
	public T GetStaticModelObject<T>(string id) where T : IStaticModel
	{
		T model = default(T);

		if (id != null)
		{
			this.GetStaticModel<T>().TryGetValue(id, out model);
		}

		return model;
	}

	/// <summary>
	/// The value of an SMConfig entry, converted by its type ("int", "float", "bool", else the string); null when absent.
	/// </summary>
	public object GetConfigObject(string key)
	{
		SMConfig config = this.GetStaticModelObject<SMConfig>(key);

		if (config == null)
		{
			return null;
		}

		switch (config.type)
		{
			case "int":
				return int.Parse(config.value, CultureInfo.InvariantCulture);

			case "float":
				return float.Parse(config.value, CultureInfo.InvariantCulture);

			case "bool":
				return bool.Parse(config.value);

			default:
				return config.value;
		}
	}

	////////////////////
	// A/B TEST GROUPS
	////////////////////

	public List<SMGroup> CheckedABTestGroups { get; private set; }

	public List<SMGroup> ActiveABTestGroups { get; private set; }

	/// <summary>
	/// Ids of the active test groups, comma separated (empty when none).
	/// </summary>
	public string GetTestGroupString()
	{
		return string.Join(",", this.ActiveABTestGroups.Select(group => group.Id).ToArray());
	}
}
