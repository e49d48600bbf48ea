/*
 * Base class for scene runners. They bootstrap the app's data in a fixed order and then hand
 * control to Run. Start initialises persistent models and requests the static model. Its
 * completion event triggers token asset setup and loading of the UNDEFINED and MAIN scene bundles.
 * The bundle-loaded event then initialises EN_US localisation and calls Run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace Dustland
{
	public abstract class Runner : MonoBehaviour
	{
		/// <summary>
		/// Called last in the chain. Subclasses can rely on static models, token assets and
		/// localisation having been initialised.
		/// </summary>
		public abstract void Run();

		void Start()
		{
			LogUtils.Log(MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name, Color.magenta, LogUtils.Categories.GENERAL);

			PersistentModelManager.Init();

			// Static model loading finishes asynchronously, so the chain continues from the
			// STATIC_MODEL_INIT_COMPLETE handler below.
			AppModel.Instance.LoadStaticModel(-1);
			
			EventManager.AddListener("AppEvent.STATIC_MODEL_INIT_COMPLETE", OnInitComplete);
		}
		
		private void OnInitComplete(object source, Dictionary<string, object> data)
		{
			LogUtils.Log(MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name, Color.magenta, LogUtils.Categories.GENERAL);

			TokenAssetManager.Init();
			TokenAssetManager.LoadSceneBundles(new List<Scene> { Scene.UNDEFINED, Scene.MAIN });

			EventManager.AddListener("AppEvent.SCENE_BUNDLE_LOADED", OnBundleLoad);
		}
		
		private void OnBundleLoad(object source, Dictionary<string, object> data)
		{
			LogUtils.Log(MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name, Color.magenta, LogUtils.Categories.GENERAL);

			LocalisationManager.Init("EN_US");

			LogUtils.Log("Runner.Run...", Color.magenta, LogUtils.Categories.GENERAL);
			
			Run();
		}
	}
}
