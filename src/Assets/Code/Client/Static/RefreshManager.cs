/*
 * Runs a three-stage refresh chain and reports its outcome as a single REFRESH_COMPLETE or
 * REFRESH_ERROR event. The stages are the static model load, then the localisation and DLS
 * refresh, then the token asset refresh with scene bundle loading. Each stage starts only from the
 * success handler of the stage before it. Each stage subscribes a success/error listener pair just
 * before starting its asynchronous work, and both handlers remove that pair first, so whichever
 * event arrives first ends the stage. A failure at any stage stops the chain there.
 */
using UnityEngine;
using System.Collections.Generic;

public class RefreshManager
{
	public static void Refresh(int staticModelVersion)
	{
		LogUtils.Log("RefreshManager.Refresh", LogUtils.Categories.GENERAL);
		
		// Listeners are added before LoadStaticModel is called, so a completion event raised
		// during that call is still caught.
		EventManager.AddListener(AppEvent.STATIC_MODEL_INIT_COMPLETE, OnStaticModelInitComplete);
		EventManager.AddListener(AppEvent.STATIC_MODEL_LOAD_ERROR, OnStaticModelLoadError);
		AppModel.Instance.LoadStaticModel(staticModelVersion);
	}

	private static void OnStaticModelInitComplete(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("RefreshManager.OnStaticModelInitComplete", LogUtils.Categories.GENERAL);
		
		EventManager.RemoveListener(AppEvent.STATIC_MODEL_INIT_COMPLETE, OnStaticModelInitComplete);
		EventManager.RemoveListener(AppEvent.STATIC_MODEL_LOAD_ERROR, OnStaticModelLoadError);

		// Localisation is refreshed only once the static model has loaded successfully, and before
		// the DLS refresh begins.
		LocalisationManager.Refresh();
		
		EventManager.AddListener(AppEvent.DLS_INIT_COMPLETE, OnDLSInitComplete);
		EventManager.AddListener(AppEvent.DLS_INIT_ERROR, OnDLSInitError);
		DLSManager.Refresh();
	}

	private static void OnStaticModelLoadError(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("RefreshManager.OnStaticModelLoadError", LogUtils.Categories.GENERAL);

		EventManager.RemoveListener(AppEvent.STATIC_MODEL_INIT_COMPLETE, OnStaticModelInitComplete);
		EventManager.RemoveListener(AppEvent.STATIC_MODEL_LOAD_ERROR, OnStaticModelLoadError);
		
		// Error events carry a null source and no data, so listeners learn only that the refresh
		// failed, not at which stage.
		EventManager.DispatchEvent(null, AppEvent.REFRESH_ERROR);
	}
	
	private static void OnDLSInitComplete(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("RefreshManager.OnDLSInitComplete", LogUtils.Categories.GENERAL);
		
		EventManager.RemoveListener(AppEvent.DLS_INIT_COMPLETE, OnDLSInitComplete);
		EventManager.RemoveListener(AppEvent.DLS_INIT_ERROR, OnDLSInitError);
		
		// Subscribed before TokenAssetManager is called, so a bundle event raised during those
		// calls is not missed.
		EventManager.AddListener(AppEvent.SCENE_BUNDLE_LOADED, OnSceneBundleLoaded);
		EventManager.AddListener(AppEvent.SCENE_BUNDLE_LOAD_ERROR, OnSceneBundleLoadError);
		TokenAssetManager.Refresh();
		//We need to load these bundles BEFORE any battle starts because we have textures and text with multiple languages in these scenes
		TokenAssetManager.LoadSceneBundles(new List<Scene>(){Scene.UNDEFINED, Scene.MAIN});
	}
	
	private static void OnDLSInitError(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("RefreshManager.OnDLSInitError", LogUtils.Categories.GENERAL);
		
		EventManager.RemoveListener(AppEvent.DLS_INIT_COMPLETE, OnDLSInitComplete);
		EventManager.RemoveListener(AppEvent.DLS_INIT_ERROR, OnDLSInitError);
		
		EventManager.DispatchEvent(null, AppEvent.REFRESH_ERROR);
	}

	/// <summary>
	/// REFRESH_COMPLETE is dispatched on the first SCENE_BUNDLE_LOADED received after the request,
	/// and the pair is unsubscribed immediately.
	/// </summary>
	private static void OnSceneBundleLoaded(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("RefreshManager.OnSceneBundleLoaded", LogUtils.Categories.GENERAL);

		EventManager.RemoveListener(AppEvent.SCENE_BUNDLE_LOADED, OnSceneBundleLoaded);
		EventManager.RemoveListener(AppEvent.SCENE_BUNDLE_LOAD_ERROR, OnSceneBundleLoadError);
		
		EventManager.DispatchEvent(null, AppEvent.REFRESH_COMPLETE);
	}
	
	private static void OnSceneBundleLoadError(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("RefreshManager.OnSceneBundleLoadError", LogUtils.Categories.GENERAL);
		
		EventManager.RemoveListener(AppEvent.SCENE_BUNDLE_LOADED, OnSceneBundleLoaded);
		EventManager.RemoveListener(AppEvent.SCENE_BUNDLE_LOAD_ERROR, OnSceneBundleLoadError);
		
		EventManager.DispatchEvent(null, AppEvent.REFRESH_ERROR);
	}
}
