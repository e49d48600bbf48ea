/*
 * Downloads the asset bundles an upcoming scene needs and resolves asset ids against them, with
 * override bundles taking precedence and an optional in-memory cache. Init must run first: it
 * reads the admin model and the version and bundle tables and builds the override map, all of
 * which the loading code reads. LoadSceneBundles filters and queues bundles and starts one
 * coroutine per bundle; each coroutine downloads its bundle, indexes its asset names into
 * assetBundleMap or overrideBundleMap, removes itself from the pending list, and the one that
 * empties the list dispatches the loaded event. LoadAsset and the portrait loaders then look ids
 * up in those maps, and all of this state is static and shared by every load.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class TokenAssetManager
{
	public const string LOCAL_BUNDLE_PATH = "Bundles/";
	public const string BUNDLE_PATH = "bundles/";
	/// <summary>
	/// Portrait output size before zoom; a zoom of 2 gives a 180 by 200 texture.
	/// </summary>
	private static readonly Vector2 PORTRAIT_BASE_SIZE = new Vector2(90f, 100f);

	private static TokenAdminModel adminModel;
	private static Dictionary<string, SMVersion> versions;
	private static Dictionary<string, SMBundle> bundles;
	private static Dictionary<string, SMDynamicAssetOverride> dynamicAssetOverrideMap;
	/// <summary>
	/// Loaded bundles keyed by bundle id, used to unload a bundle and to unindex its asset names.
	/// </summary>
	private static Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Asset file name without extension mapped to the regular bundle that contains it.
	/// </summary>
	private static Dictionary<string, AssetBundle> assetBundleMap = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Asset name mapped to an override bundle, filled only for names that have an entry in
	/// dynamicAssetOverrideMap.
	/// </summary>
	private static Dictionary<string, AssetBundle> overrideBundleMap = new Dictionary<string, AssetBundle>();
	private static List<SMBundle> pendingSceneBundles = new List<SMBundle>();
	private static Dictionary<string, object> assetCache = new Dictionary<string, object>();
	/// <summary>
	/// Number of bundles in the current batch, the denominator of the progress bar.
	/// </summary>
	private static int sceneBundleLoadBatchCount = 0;
	private static int versionNumber;

	/// <summary>
	/// Shared by all coroutines of a batch: once one bundle stalls, the others dispose their
	/// loaders and stop on their next poll.
	/// </summary>
	private static bool loadTimeOut = false;
	/// <summary>
	/// Highest progress seen per bundle id; lastProgressTime is shared, so progress on any bundle
	/// resets the stall timer for all of them.
	/// </summary>
	private static Dictionary<string, float> lastProgress = new Dictionary<string, float>();
	private static float lastProgressTime = 0f;

	/// <summary>
	/// Initialize AssetManager with shared static model stats.
	/// </summary>
	public static void Init()
	{
		AppModel model = AppModel.Instance;
		adminModel = model.AdminModel;
		versions = model.GetStaticModel<SMVersion>();
		bundles = model.GetStaticModel<SMBundle>();

		// Throws KeyNotFoundException if the admin model's version id is missing from the version
		// table.
		versionNumber = versions[adminModel.version].number;

		InitDynamicAssetOverrideMap();
	}

	/// <summary>
	/// Initializes the dynamic asset override map
	/// </summary>
	private static void InitDynamicAssetOverrideMap()
	{
		AppModel appModel = AppModel.Instance;
		List<SMGroup> groups = appModel.CheckedABTestGroups;
		List<SMGroup> activeGroups = appModel.ActiveABTestGroups;
		// Overrides with no group are always added; grouped ones are added when their group is
		// both checked and active, or when it is unchecked but StaticModelUtils reports it active,
		// in which case it is recorded as checked and active. A checked but inactive group is
		// skipped.
		dynamicAssetOverrideMap = new Dictionary<string, SMDynamicAssetOverride>();

		Dictionary<string, SMDynamicAssetOverride> dynamicAssetOverrides = AppModel.Instance.GetStaticModel<SMDynamicAssetOverride>();
		foreach(SMDynamicAssetOverride smOverride in dynamicAssetOverrides.Values)
		{
			SMGroup matchedGroup = smOverride._group;
			if(matchedGroup != null)
			{
				if(groups.Contains(matchedGroup) && activeGroups.Contains(matchedGroup))
				{
					// Dictionary.Add throws if two qualifying overrides target the same asset id.
					dynamicAssetOverrideMap.Add(smOverride._asset.Id, smOverride);
				}
				else if(!groups.Contains(matchedGroup) && StaticModelUtils.IsGroupActive(matchedGroup))
				{
					// Appends to the lists obtained from AppModel, so later evaluations see this
					// group as already checked.
					groups.Add(matchedGroup);
					activeGroups.Add(matchedGroup);
					dynamicAssetOverrideMap.Add(smOverride._asset.Id, smOverride);
				}
			}
			else
			{
				dynamicAssetOverrideMap.Add(smOverride._asset.Id, smOverride);
			}
			
		}

	}

	/// <summary>
	/// Load bundles meant for the next scene.
	/// </summary>
	/// <param name="scenes">Scenes to load bundles for.</param>
	public static void LoadSceneBundles(List<Scene> scenes)
	{
		pendingSceneBundles.Clear();
		foreach (SMBundle bundle in bundles.Values)
		{
			// A bundle qualifies when it is non-development, active, belongs to one of the scenes,
			// and either lists no languages or includes the current language.
			bool matches = !bundle.development && bundle.active && scenes.Contains((Scene)bundle._scene.index) && (bundle._languages == null || bundle._languages.Contains<SMLanguage>(LocalisationManager.CurrentLanguage));
			if(matches)
			{
				int min = versions[bundle._minGameVersion.Id].number;
				int max = versions[bundle._maxGameVersion.Id].number;

				// The range is inclusive; with min 3 and max 5, versions 3, 4 and 5 load the
				// bundle.
				if(versionNumber >= min && versionNumber <= max)
				{
					pendingSceneBundles.Add(bundle);
				}
			}
		}

		// Loading starts from this copy, taken before the sort, so the loop does not iterate the
		// list the coroutines remove entries from.
		SMBundle[] scenesCopy = new SMBundle[pendingSceneBundles.Count];
		pendingSceneBundles.CopyTo(scenesCopy);
		// Orders the pending list by descending priority; the subtraction compares priorities as
		// ints.
		pendingSceneBundles.Sort(delegate (SMBundle b1, SMBundle b2) { return b2.priority - b1.priority; });

		sceneBundleLoadBatchCount = pendingSceneBundles.Count;
		ViewUtils.SetSoftLoadingPanelContentText(LocalisationManager.Format("load_asset_progress", pendingSceneBundles.Count));
		ViewUtils.SetSoftLoadingPanelProgress(0f);
		loadTimeOut = false;
		lastProgressTime = Time.time;

		// With nothing to load the loaded event is dispatched at once, so listeners always get it
		// even for an empty batch.
		if (scenesCopy.Length > 0)
		{
			foreach (SMBundle scene in scenesCopy)
			{
				LoadBundle(scene);
			}
		}
		else
		{
			EventManager.DispatchEvent(null, "AppEvent.SCENE_BUNDLE_LOADED", null);
		}
	}

	public static void OverrideSceneBundles(Scene scene)
	{

	}

	/// <summary>
	/// Call to load a scene bundle asynchronously.
	/// </summary>
	/// <param name="bundle">Bundle to load.</param>
	private static void LoadBundle(SMBundle bundle)
	{
		// Starting below zero means the first progress value read, even 0, counts as progress and
		// restarts the stall timer.
		lastProgress[bundle.Id] = -1;
		
		CoroutineManager.Instance.ExternalStartCoroutine(LoadBundleInternal(bundle));
	}

	/// <summary>
	/// Coroutine to load a scene bundle.
	/// </summary>
	/// <param name="bundle">Bundle to load.</param>
	/// <returns>IEnumerator</returns>
	private static IEnumerator LoadBundleInternal(SMBundle bundle)
	{
		float bundleLoadNoProgressMaxTime = AppModel.Instance.AdminModel.bundleLoadNoProgressMaxTime;

		string sPlatform = PlatformUtils.GetPlatformString();

		// URL is the static base URL, then "bundles/", the platform string, a slash, the asset
		// path and the bundle id.
		string path = String.Format("{0}{1}{2}/{3}{4}", 
			adminModel.GetStaticBaseURL(), 
			BUNDLE_PATH, 
			sPlatform, 
			adminModel.assetPath, 
			bundle.Id
			);

		string bundleHash = string.Empty;
		RuntimePlatform platform = PlatformUtils.GetRuntimePlatform();
		// Only iOS and Android have a per-platform hash.
		switch (platform)
		{
			case RuntimePlatform.IPhonePlayer:
				bundleHash = bundle.hashIOS;
				break;
			case RuntimePlatform.Android:
				bundleHash = bundle.hashAndroid;
				break;
		}
		// With checkHash the cache entry is matched by content hash; otherwise by the bundle's
		// version number, so raising the version forces a new download.
		WWW loader = bundle.checkHash ? WWW.LoadFromCacheOrDownload(path, Hash128.Parse(bundleHash)) : WWW.LoadFromCacheOrDownload(path, bundle.version);

		// A non-positive maximum turns the stall watchdog off and the coroutine just waits for the
		// download below.
		if (bundleLoadNoProgressMaxTime > 0)
		{
			// Polls once per second; a bundle times out when no bundle has advanced for longer
			// than the maximum time.
			while (!loader.isDone)
			{
				if (loadTimeOut)
				{
					loader.Dispose();
					// Leaves before the pending-list update at the end, so this coroutine never
					// dispatches the loaded event.
					yield break;
				}
				if (loader.progress > lastProgress[bundle.Id])
				{
					lastProgress[bundle.Id] = loader.progress;
					lastProgressTime = Time.time;
				}
				else
				{
					if ((Time.time - lastProgressTime) > bundleLoadNoProgressMaxTime)
					{
						AnalyticManager.LogEvent("APP", "AB_LOAD_TIMEOUT", bundle.Id);
						EventManager.DispatchEvent(null, "AppEvent.SCENE_BUNDLE_LOAD_ERROR", null);
						loadTimeOut = true;
						// Also returns before the pending-list update below.
						yield break;
					}
				}
				yield return new WaitForSeconds(1f);
			}
		}

		// Waits for the download to finish; if the watchdog loop ran, it is already done.
		yield return loader;

		if (string.IsNullOrEmpty(loader.error))
		{
			// Drops any earlier load of the same bundle id and unindexes its names first, so the
			// Add calls below do not collide with the old entries.
			UnloadBundle(bundle);
			AssetBundle assetBundle = loader.assetBundle;
			assetBundles[bundle.Id] = assetBundle;
			string[] assetNames = assetBundle.GetAllAssetNames();
			foreach (var assetName in assetNames)
			{
				string assetNameWithoutExtension = Path.GetFileNameWithoutExtension(assetName);
				if (bundle.overrides)
				{
					if(dynamicAssetOverrideMap.ContainsKey(assetNameWithoutExtension))
					{
						// Names with no override entry are left unindexed, so an override bundle
						// can only replace assets listed in the override table.
						overrideBundleMap.Add(assetNameWithoutExtension, assetBundle);
					}
				}
				else
				{
					// Dictionary.Add throws if another loaded regular bundle already maps the same
					// asset name.
					assetBundleMap.Add(assetNameWithoutExtension, assetBundle);
				}
			}
		}
		else
		{
			LogUtils.LogError(String.Format("TokenAssetManager.LoadBundleInternal error :: Error: {0}, bundle ID: {1}", loader.error, bundle.Id), LogUtils.Categories.GENERAL);
			EventManager.DispatchEvent(null, "AppEvent.SCENE_BUNDLE_LOAD_ERROR", null);
		}

		// Remove bundle from pending list
		pendingSceneBundles.Remove(bundle);
		ViewUtils.SetSoftLoadingPanelContentText(LocalisationManager.Format("load_asset_progress", pendingSceneBundles.Count));
		// For a batch of 4 with 1 bundle left, progress is 1 - 1/4 = 0.75.
		ViewUtils.SetSoftLoadingPanelProgress(1.0f - (float)pendingSceneBundles.Count / (float)sceneBundleLoadBatchCount);

		// When all bundles are loaded, dispatch complete event
		if (pendingSceneBundles.Count == 0)
		{
			EventManager.DispatchEvent(null, "AppEvent.SCENE_BUNDLE_LOADED", null);
		}
	}

	/// <summary>
	/// Unload an asset bundle.
	/// </summary>
	/// <param name="bundle">Bundle to unload.</param>
	/// <param name="unloadAllLoadedObjects">Whether or not to unload all loaded objects.</param>
	private static void UnloadBundle(SMBundle bundle, bool unloadAllLoadedObjects = false)
	{
		// Does nothing for a bundle that was never loaded.
		if (assetBundles.ContainsKey(bundle.Id))
		{
			AssetBundle assetBundle = assetBundles[bundle.Id];
			string[] assetNames = assetBundle.GetAllAssetNames();
			foreach (var assetName in assetNames)
			{
				string assetNameWithoutExtension = Path.GetFileNameWithoutExtension(assetName);
				if (bundle.overrides)
				{
					overrideBundleMap.Remove(assetNameWithoutExtension);
				}
				else
				{
					assetBundleMap.Remove(assetNameWithoutExtension);
				}
			}
			// With unloadAllLoadedObjects false, assets already loaded from the bundle stay in
			// memory.
			assetBundles[bundle.Id].Unload(unloadAllLoadedObjects);
			assetBundles.Remove(bundle.Id);
		}
	}

	/// <summary>
	/// Load an object from the currently loaded bundles, with in-memory caching enabled if specified.
	/// </summary>
	/// <param name="id">ID of the prefab to load.</param>
	/// <param name="cache">Whether or not to cache the asset in memory.</param>
	/// <returns>Loaded prefab.</returns>
	public static object LoadAsset(string id, bool cache = false)
	{
		// The cache is checked first, so a cached asset is returned even after its bundle is
		// unloaded.
		if(assetCache.ContainsKey(id))
		{
			return assetCache[id];
		}
		if(overrideBundleMap.ContainsKey(id))
		{
			// Override assets are returned without caching, whatever the cache flag.
			return overrideBundleMap[id].LoadAsset(id);
		}
		// Throws KeyNotFoundException if the id is in neither map.
		object obj = assetBundleMap[id].LoadAsset(id);
		if (cache)
		{
			CacheAsset(id, obj);
		}

		return obj;
	}

	/// <summary>
	/// Load an object from the currently loaded bundles, with in-memory caching enabled if specified.
	/// </summary>
	/// <param name="id">ID of the prefab to load.</param>
	/// <param name="cache">Whether or not to cache the asset in memory.</param>
	/// <returns>Loaded prefab.</returns>
	public static T LoadAsset<T>(string id, bool cache = false) where T : UnityEngine.Object
	{
		// Returns null for any id absent from assetBundleMap, before the cache or override map is
		// checked.
		if (!assetBundleMap.ContainsKey(id))
		{
			return null;
		}

		if (assetCache.ContainsKey(id))
		{
			return assetCache[id] as T;
		}

		if (overrideBundleMap.ContainsKey(id)){
			return overrideBundleMap[id].LoadAsset<T>(id);
		}
		// LoadAsset<T> yields null if the asset is not of type T, and that null is cached when
		// caching is on.
		T obj = assetBundleMap[id].LoadAsset<T>(id);
		if (cache)
		{
			CacheAsset(id, obj);
		}

		return obj;
	}

	/// <summary>
	/// Crops a region of finalWidth by finalHeight, offset from the texture centre by portraitReg
	/// (x added, y subtracted), into a new RGBA32 texture, clamping to the source bounds and
	/// centring the clipped part.
	/// </summary>
	public static Texture LoadOutlawTexture(string id, float pixelsPerUnit, float portraitZoom, int[] portraitReg, Vector2 portraitSize)
	{
		Texture2D texture2D = null;
		if (overrideBundleMap.ContainsKey(id))
		{
			texture2D = overrideBundleMap[id].LoadAsset<Texture2D>(id);
		}
		else
		{
			texture2D = assetBundleMap[id].LoadAsset<Texture2D>(id);
		}
		texture2D.filterMode = FilterMode.Bilinear;
		// For zoom 1.5, 90 * 1.5 = 135 and 100 * 1.5 = 150.
		int finalWidth = Mathf.FloorToInt(PORTRAIT_BASE_SIZE.x * portraitZoom);
		int finalHeight = Mathf.FloorToInt(PORTRAIT_BASE_SIZE.y * portraitZoom);
		int newWidth = finalWidth;
		int newHeight = finalHeight;

		// For a 256-wide texture, zoom 2 and portraitReg[0] = -60: 128 - 90 - 60 = -22, so the
		// crop starts 22 pixels left of the texture.
		int texturePosX = Mathf.RoundToInt(portraitReg[0] + texture2D.width / 2 - finalWidth / 2);
		int texturePosY = Mathf.RoundToInt(-portraitReg[1] + texture2D.height / 2 - finalHeight / 2);

		// In that example newWidth becomes 180 - 22 = 158 and the crop starts at 0.
		if (texturePosX < 0)
		{
			newWidth += texturePosX;
			texturePosX = 0;
		}

		if (texturePosY < 0)
		{
			newHeight += texturePosY;
			texturePosY = 0;
		}

		// Clamps the right and top edges so GetPixels never reads past the source texture.
		if (texturePosX + finalWidth >= texture2D.width)
		{
			newWidth = texture2D.width - texturePosX;
		}

		if (texturePosY + finalHeight >= texture2D.height)
		{
			newHeight = texture2D.height - texturePosY;
		}

		Color[] colors = texture2D.GetPixels(texturePosX, texturePosY, newWidth, newHeight);
		Texture2D finalTexture = new Texture2D(finalWidth, finalHeight, TextureFormat.RGBA32, false);
		// Fills with default Color (transparent black) so pixels outside the cropped region stay
		// empty.
		finalTexture.SetPixels(new Color[finalTexture.width * finalTexture.height]);
		finalTexture.SetPixels(texturePosX < 0 ? -texturePosX : 0,
			texturePosY < 0 ? -texturePosY : 0,
			newWidth, newHeight, colors);
		finalTexture.Apply();

		// The clipped block sits in the lower-left corner; moving it centres it, so in the example
		// it shifts right by (180 - 158) / 2 = 11 pixels.
		if (newWidth < finalWidth || newHeight < finalHeight)
		{
			int extraOffsetX = 0;
			int extraOffsetY = 0;
			if (newWidth < finalWidth)
			{
				extraOffsetX = (finalWidth - newWidth) / 2;
			}
			if (newHeight < finalHeight)
			{
				extraOffsetY = (finalHeight - newHeight) / 2;
			}
			if (extraOffsetX > 0 || extraOffsetY > 0)
			{
				colors = finalTexture.GetPixels(0, 0, newWidth, newHeight);
				finalTexture.SetPixels(new Color[finalTexture.width * finalTexture.height]);
				finalTexture.SetPixels(extraOffsetX, extraOffsetY, newWidth, newHeight, colors);
				finalTexture.Apply();
			}
		}

		return finalTexture;
	}

	/// <summary>
	/// Same crop, clamp and centring as LoadOutlawTexture, then wraps the result in a centred
	/// sprite.
	/// </summary>
	public static Sprite LoadOutlawSprite(string id, float pixelsPerUnit, float portraitZoom, int[] portraitReg, Vector2 portraitSize)
	{
		Texture2D texture2D = null;
		if (overrideBundleMap.ContainsKey(id))
		{
			texture2D = overrideBundleMap[id].LoadAsset<Texture2D>(id) ;
		}
		else
		{
			texture2D = assetBundleMap[id].LoadAsset<Texture2D>(id) ;
		}
		texture2D.filterMode = FilterMode.Bilinear;
		int finalWidth = Mathf.FloorToInt(PORTRAIT_BASE_SIZE.x * portraitZoom);
		int finalHeight = Mathf.FloorToInt(PORTRAIT_BASE_SIZE.y * portraitZoom);
		int newWidth = finalWidth;
		int newHeight = finalHeight;
		
		int texturePosX = Mathf.RoundToInt (portraitReg [0] + texture2D.width / 2 - finalWidth / 2);
		int texturePosY = Mathf.RoundToInt (-portraitReg [1] + texture2D.height / 2 - finalHeight / 2);

		if (texturePosX < 0)
		{
			newWidth += texturePosX;
			texturePosX = 0;
		}
		
		if (texturePosY < 0)
		{
			newHeight += texturePosY;
			texturePosY = 0;
		}
		
		if (texturePosX + finalWidth >= texture2D.width)
		{
			newWidth = texture2D.width - texturePosX;
		}
		
		if (texturePosY + finalHeight >= texture2D.height)
		{
			newHeight = texture2D.height - texturePosY;
		}

		Color[] colors = texture2D.GetPixels(texturePosX, texturePosY, newWidth, newHeight);
		Texture2D finalTexture = new Texture2D (finalWidth, finalHeight, TextureFormat.RGBA32, false);
		finalTexture.SetPixels (new Color[finalTexture.width * finalTexture.height]);
		finalTexture.SetPixels (texturePosX < 0 ? -texturePosX : 0 ,
								  texturePosY < 0 ? -texturePosY : 0 , 
								  newWidth, newHeight, colors);

		finalTexture.Apply ();
		
		if (newWidth < finalWidth || newHeight < finalHeight)
		{
			int extraOffsetX = 0;
			int extraOffsetY = 0;
			if (newWidth < finalWidth)
			{
				extraOffsetX = (finalWidth - newWidth) / 2;
			}
			if (newHeight < finalHeight)
			{
				extraOffsetY = (finalHeight - newHeight) / 2;
			}
			if (extraOffsetX > 0 || extraOffsetY > 0)
			{
				colors = finalTexture.GetPixels(0, 0, newWidth, newHeight);
				finalTexture.SetPixels(new Color[finalTexture.width * finalTexture.height]);
				finalTexture.SetPixels(extraOffsetX, extraOffsetY, newWidth, newHeight, colors);
				finalTexture.Apply();
			}
		}
		
		Rect spriteRect = new Rect (0f, 0f, finalWidth, finalHeight);
		// The pivot is the centre of the full finalWidth by finalHeight texture, including empty
		// margins.
		Sprite sprite = Sprite.Create(finalTexture, spriteRect, new Vector2(0.5f, 0.5f), pixelsPerUnit);
		return sprite;
	}

	/// <summary>
	/// Loads an image from the path and sets it on the specified image component
	/// </summary>
	/// <param name="path">The path to the image</param>
	/// <param name="image">The image component</param>
	/// <param name="callback">Callback called with a boolean to indicate success or failure</param>
	/// <param name="pixelsPerUnit">Pixels per unit to apply</param>
	/// <param name="adoptSize">Determines whether to set the size of the sprite on the image</param>
	public static void LoadAndSetImage(string path, Image image, Action<bool> callback = null, float pixelsPerUnit = 1.0f, bool adoptSize = false)
	{
		CoroutineManager.Instance.ExternalStartCoroutine(InternalLoadAndSetImage(path, image, callback, pixelsPerUnit, adoptSize));
	}

	/// <summary>
	/// Internal image loading coroutine
	/// </summary>
	private static IEnumerator InternalLoadAndSetImage(string path, Image image, Action<bool> callback, float pixelsPerUnit, bool adoptSize)
	{
		WWW loader = new WWW(path);
		yield return loader;

		// An image destroyed during the download is skipped rather than assigned.
		if (string.IsNullOrEmpty(loader.error) && image != null)
		{
			Texture2D texture = loader.texture;
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
			image.sprite = sprite;
			if (adoptSize)
			{
				image.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}

		if (callback != null)
		{
			// Reports only whether the download succeeded, not whether the sprite was set on the
			// image.
			callback(string.IsNullOrEmpty(loader.error));
		}
	}

	/// <summary>
	/// Caches an asset in memory
	/// </summary>
	/// <param name="id">Asset ID</param>
	/// <param name="asset">Asset</param>
	public static void CacheAsset(string id, object asset)
	{
		// The first cached value for an id is kept; later calls with the same id do not replace
		// it.
		if (!assetCache.ContainsKey(id))
		{
			assetCache.Add(id, asset);	
		}
	}

	/// <summary>
	/// Removes an asset from the in-memory cache if it exists in the cache
	/// </summary>
	/// <param name="id">Asset ID</param>
	public static void UncacheAsset(string id)
	{
		if (assetCache.ContainsKey(id))
		{
			assetCache.Remove(id);
		}
	}

	/// <summary>
	/// Clears the in memory asset cache
	/// </summary>
	public static void ClearAssetCache()
	{
		assetCache.Clear();
	}

	/// <summary>
	/// Reloads the bundle table and rebuilds the override map; the version number read in Init is
	/// not recomputed.
	/// </summary>
	public static void Refresh()
	{
		bundles = AppModel.Instance.GetStaticModel<SMBundle>();
		InitDynamicAssetOverrideMap();
	}
}
