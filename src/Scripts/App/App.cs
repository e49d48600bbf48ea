using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The app: one instance kept across scene loads. It owns the root canvas, the user bar and the guild panel, loads scenes on
/// request (and back on exit), opens the outlaw info panel, sets the time scale, and answers fatal errors and app close.
/// </summary>
public class App : MonoBehaviour
{
	private const string ROOT_CANVAS_PREFAB_PATH = "App/UI/AppRootCanvas";
	private const string USER_BAR_PREFAB_PATH = "App/UI/AppUserBar";
	private const string GUILD_BUTTON_PREFAB_PATH = "App/UI/AppGuildButton";
	private const string CORE_AUDIO_PREFAB_PATH = "App/Audio/AppCoreAudio";
	private const string OUTLAW_INFO_PANEL_PREFAB_PATH = "App/UI/AppOutlawInfoPanel";
	private const string WAR_INFORMATION_PANEL_PREFAB_PATH = "App/UI/AppWarInformationPanel";

	private const string SCENE_DISABLED_PROMPT_POP_UP_ID = "SceneDisabledPromptPopUp";
	private const string FATAL_ERROR_POP_UP_ID = "AppFatalErrorPopUp";

	private static App instance;

	public bool initialized;

	private RootCanvasView rootCanvasView;
	private float timeScale = 1f;
	private LoadingPanelView sceneLoadingPanelView;
	private Scene pendingScene;
	private object pendingSceneData;
	private object currentSceneData;
	private object lastSceneData;

	////////////////////
	// INIT METHODS
	////////////////////

	/// <summary>
	/// The one instance; created on a new GameObject "App" on first use.
	/// </summary>
	public static App Instance
	{
		get
		{
			if (App.instance == null)
			{
				new GameObject("App").AddComponent<App>();
			}

			return App.instance;
		}
	}

	/// <summary>
	/// The root canvas and its three layers: background, middleground, foreground.
	/// </summary>
	public static RootCanvasView RootCanvas
	{
		get { return App.Instance.rootCanvasView; }
	}

	public static RootCanvasView rootCanvas
	{
		get { return App.RootCanvas; }
	}

	public AppState State { get; private set; }

	private void Awake()
	{
		App.instance = this;
		DontDestroyOnLoad(this.gameObject);

		this.State = AppState.UNDEFINED;

		this.rootCanvasView = GameObjectUtils.InstantiatePrefab(ROOT_CANVAS_PREFAB_PATH, "AppRootCanvas").GetComponent<RootCanvasView>();

		UserBarView userBarView = GameObjectUtils.InstantiatePrefab(USER_BAR_PREFAB_PATH, "AppUserBar", this.rootCanvasView.middleground).GetComponent<UserBarView>();
		GameObjectUtils.InstantiatePrefab(GUILD_BUTTON_PREFAB_PATH, "AppGuildButton", userBarView.transform).GetComponent<GuildButton>();
		GuildPanelRoot.Create(this.rootCanvasView.middleground);
		this.CreateCoreAudio();
		DontDestroyOnLoad(new GameObject("ParticleSystemPool").AddComponent<ParticleSystemPool>().gameObject);
		this.gameObject.AddComponent<ForceTouchManager>();
		this.CreateWarInformationPanel(userBarView.transform);

		EventManager.AddListener(AppEvent.MAIN_SCENE_READY, this.OnMainSceneReady);
		EventManager.AddListener(AppEvent.LOAD_SCENE_REQUEST, this.OnLoadSceneRequest);
		EventManager.AddListener(AppEvent.EXIT_SCENE_REQUEST, this.OnExitSceneRequest);
		EventManager.AddListener(AppEvent.OUTLAW_CARD_HOLD, this.OnOutlawCardHold);
		EventManager.AddListener(AppEvent.FATAL_ERROR, this.OnFatalError);
		EventManager.AddListener(AppEvent.APP_CLOSE, this.OnAppClose);
	}

	/// <summary>
	/// The audio manager with one channel per AudioChannel, each playing through its own source; music loops.
	/// </summary>
	private void CreateCoreAudio()
	{
		GameObject coreAudio = GameObjectUtils.InstantiatePrefab(CORE_AUDIO_PREFAB_PATH, "AppCoreAudio");
		coreAudio.SetActive(false);
		AudioManager audioManager = coreAudio.GetComponent<AudioManager>();
		audioManager.channelInfos = new List<AudioChannelInfo>();
		foreach (AudioChannel channel in Enum.GetValues(typeof(AudioChannel)))
		{
			AudioChannelInfo channelInfo = new AudioChannelInfo();
			channelInfo.channel = channel;
			channelInfo.id = channel.ToString();
			channelInfo.source = coreAudio.AddComponent<AudioSource>();
			channelInfo.source.loop = channel == AudioChannel.Music;
			audioManager.channelInfos.Add(channelInfo);
		}
		coreAudio.SetActive(true);
		DontDestroyOnLoad(coreAudio);
	}

	/// <summary>
	/// The war information beside the user bar, shown while the user's guild is at war; its parts: the war's time
	/// left and the outlaws to capture.
	/// </summary>
	private void CreateWarInformationPanel(Transform parent)
	{
		GameObject panelGO = GameObjectUtils.InstantiatePrefab(WAR_INFORMATION_PANEL_PREFAB_PATH, "AppWarInformationPanel", parent);
		GameObjectUtils.InstantiatePrefab("War/WarTimeRemaining", "WarTimeRemaining", panelGO.transform).GetComponent<WarTimeRemaining>();
		GameObjectUtils.InstantiatePrefab("War/WarOutlawsToCapture", "WarOutlawsToCapture", panelGO.transform).GetComponent<WarOutlawsToCapture>();
		panelGO.GetComponent<WarInformationPanel>();
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener(AppEvent.MAIN_SCENE_READY, this.OnMainSceneReady);
		EventManager.RemoveListener(AppEvent.LOAD_SCENE_REQUEST, this.OnLoadSceneRequest);
		EventManager.RemoveListener(AppEvent.EXIT_SCENE_REQUEST, this.OnExitSceneRequest);
		EventManager.RemoveListener(AppEvent.OUTLAW_CARD_HOLD, this.OnOutlawCardHold);
		EventManager.RemoveListener(AppEvent.FATAL_ERROR, this.OnFatalError);
		EventManager.RemoveListener(AppEvent.APP_CLOSE, this.OnAppClose);
	}

	private void OnMainSceneReady(object source, Dictionary<string, object> data)
	{
		this.initialized = true;
		this.State = AppState.MAIN_SCENE;
		LogUtils.Log("App :: " + AppEvent.MAIN_SCENE_READY, LogUtils.Categories.GENERAL);
	}

	////////////////////
	// SCENE METHODS
	////////////////////

	/// <summary>
	/// Asks for the scene with its data (AppEvent.LOAD_SCENE_REQUEST {scene, data's entries}); when the static
	/// model disables the scene, says so in a prompt ("SceneDisabledPromptPopUp") instead.
	/// </summary>
	public void TryLoadSceneRequestDispatch(Scene scene, Dictionary<string, object> data = null)
	{
		if (!SceneManager.IsSceneEnabled(scene))
		{
			ViewUtils.ShowPromptPopUp(SCENE_DISABLED_PROMPT_POP_UP_ID, false, LocalisationManager.Get("scene_disabled"), LocalisationManager.Get("ok"), true);
			return;
		}

		Dictionary<string, object> requestData = new Dictionary<string, object> {
			{ "scene", scene }
		};

		if (data != null)
		{
			foreach (KeyValuePair<string, object> entry in data)
			{
				requestData[entry.Key] = entry.Value;
			}
		}

		EventManager.DispatchEvent(this, AppEvent.LOAD_SCENE_REQUEST, requestData);
	}

	/// <summary>
	/// BATTLE asked with a "missionId" first starts the mission on the server and gets the Mission built from the reply.
	/// </summary>
	private void OnLoadSceneRequest(object source, Dictionary<string, object> data)
	{
		Scene scene = (Scene)Convert.ToInt32(data["scene"]);

		if (scene == Scene.BATTLE && data.ContainsKey("missionId"))
		{
			ServiceManager.CallBattleMissionStartService((request, response, reply, customData) => this.LoadScene(scene, new Dictionary<string, object> { { "mission", new Mission(reply as Dictionary<string, object>) }, { "externalLeader", App.GetValue(data, "externalLeader") } }), data["missionId"] as string);
			return;
		}

		this.LoadScene(scene, App.GetSceneData(scene, data));
	}

	/// <summary>
	/// Goes back to the scene shown before the current one, with the data it was loaded with; AREA's data is a
	/// battle result, shown once, so AREA gets none.
	/// </summary>
	private void OnExitSceneRequest(object source, Dictionary<string, object> data)
	{
		Scene scene = SceneManager.lastScene != Scene.UNDEFINED ? SceneManager.lastScene : Scene.AREA;
		this.LoadScene(scene, scene != Scene.AREA ? this.lastSceneData : null);
	}

	/// <summary>
	/// Closes the loading panel over the current scene, then loads the scene with its data.
	/// </summary>
	private void LoadScene(Scene scene, object sceneData)
	{
		this.pendingScene = scene;
		this.pendingSceneData = sceneData;
		this.State = (AppState)(int)scene;

		if (this.sceneLoadingPanelView == null)
		{
			this.sceneLoadingPanelView = ViewUtils.ShowLoadingPanel(false, false);
			this.sceneLoadingPanelView.OnClose += this.OnSceneLoadingPanelClose;
		}
	}

	private void OnSceneLoadingPanelClose(LoadingPanelView loadingPanelView)
	{
		loadingPanelView.OnClose -= this.OnSceneLoadingPanelClose;
		this.sceneLoadingPanelView = null;

		if (SceneManager.currenScene != Scene.UNDEFINED)
		{
			this.lastSceneData = this.currentSceneData;
		}

		this.currentSceneData = this.pendingSceneData;

		LogUtils.Log(string.Format("App :: Loading scene {0}", this.pendingScene), LogUtils.Categories.GENERAL);
		OmniataManager.TrackScene(this.pendingScene);
		SceneManager.LoadScene(this.pendingScene, this.pendingSceneData);
	}

	/// <summary>
	/// The scene data in the shape the scene's root reads: the value itself for MACHINE ("type"),
	/// AREA ("battleVictory"), EVOLUTION and FORGE ("userOutlaw"); for the others the request's entries
	/// other than "scene", or null when there are none.
	/// </summary>
	private static object GetSceneData(Scene scene, Dictionary<string, object> data)
	{
		switch (scene)
		{
			case Scene.MACHINE:
				return App.GetValue(data, "type");

			case Scene.AREA:
				return App.GetValue(data, "battleVictory");

			case Scene.EVOLUTION:
			case Scene.FORGE:
				return App.GetValue(data, "userOutlaw");
		}

		Dictionary<string, object> sceneData = new Dictionary<string, object>(data);
		sceneData.Remove("scene");

		return sceneData.Count > 0 ? sceneData : null;
	}

	private static object GetValue(Dictionary<string, object> data, string key)
	{
		return data.ContainsKey(key) ? data[key] : null;
	}

	////////////////////
	// OUTLAW INFO PANEL METHODS
	////////////////////

	public void ShowOutlawInfoPanel(UserOutlaw outlaw, bool firstTime)
	{
		this.InstantiateOutlawInfoPanel().InitOutlaw(outlaw, firstTime);
	}

	public void ShowOutlawInfoPanel(SMOutlaw outlaw, bool firstTime)
	{
		this.InstantiateOutlawInfoPanel().InitOutlaw(outlaw, firstTime);
	}

	private OutlawInfoPanelBase InstantiateOutlawInfoPanel()
	{
		GameObject panelGO = GameObjectUtils.InstantiatePrefab(OUTLAW_INFO_PANEL_PREFAB_PATH, "AppOutlawInfoPanel", UserBarView.Instance.outlawInfoPanelContainerTransform);
		return panelGO.GetComponent<OutlawInfoPanel>();
	}

	/// <summary>
	/// Outlaw cards of lists without a scene root listener (guild users, evolution trees, bounty hunter cards).
	/// </summary>
	private void OnOutlawCardHold(object source, Dictionary<string, object> data)
	{
		object outlaw = (source as OutlawCardView).CustomData;

		if (outlaw is ExternalOutlaw)
		{
			outlaw = (outlaw as ExternalOutlaw)._UserOutlaw;
		}

		if (outlaw is UserOutlaw)
		{
			this.ShowOutlawInfoPanel(outlaw as UserOutlaw, false);
		}
		else if (outlaw is SMOutlaw)
		{
			this.ShowOutlawInfoPanel(outlaw as SMOutlaw, false);
		}
	}

	////////////////////
	// TIME METHODS
	////////////////////

	/// <summary>
	/// Sets the game's time scale (also the one ResumeTime goes back to).
	/// </summary>
	public void SetTimeScale(float timeScale)
	{
		this.timeScale = timeScale;
		Time.timeScale = timeScale;
	}

	public void PauseTime()
	{
		Time.timeScale = 0f;
	}

	public void ResumeTime()
	{
		Time.timeScale = this.timeScale;
	}

	////////////////////
	// ERROR AND CLOSE METHODS
	////////////////////

	/// <summary>
	/// A service failure the app cannot go on from (the static model refresh failed): the generic problem text.
	/// </summary>
	private void OnFatalError(object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowFatalErrorPopUp(FATAL_ERROR_POP_UP_ID, LocalisationManager.Get("app_init_error"));
	}

	private void OnAppClose(object source, Dictionary<string, object> data)
	{
		ServiceManager.CallQuitService(null);
		Application.Quit();
	}
}
