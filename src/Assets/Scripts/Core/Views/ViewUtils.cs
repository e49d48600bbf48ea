/*
 * Gathers static helpers that the game's views call to build and tear down shared UI: popups,
 * messages, loading panels, pointers, focus overlays, tooltips and outlaw cards. Most of them
 * instantiate a prefab under one of the root canvas layers and call Init on its view component.
 * Overlays that must exist only once are remembered in private static fields so a matching Hide,
 * Unfocus or Destroy call can find them, and most of those calls clear the field so the next Show
 * builds a fresh object. Message panels are tracked in a list that HideMessages walks, and while
 * DeferPopups is in force the war popups store their latest request as a delegate for
 * ShowDeferredPopup to replay. A few helpers cover canvas sizing, enabling controls with tinting,
 * toggling components by name and resampling textures.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

//----------------------------------------------------------------------------
// ViewUtils
// General purpose functions that various views can use without having to write their own.
//----------------------------------------------------------------------------
public static class ViewUtils
{
	// Height is varyable depending on the screen size, width is fixed by design.
	public const float REF_WIDTH = 640.0f;
	public const float REF_HEIGHT = 960.0f;
	/// <summary>
	/// Width over height of the reference layout: 640 / 960 ≈ 0.667, a portrait ratio.
	/// </summary>
	public const float REF_ASPECT_RATIO = REF_WIDTH / REF_HEIGHT;
	public const float OUTLAW_SCALE = 1.3f;		// scale used for the present outlaw / playmaker on the landing scene & spin scene

	// Default button/slider/toggle colors
	public static readonly Color ENABLED_BUTTON_COLOR = Color.white;
	/// <summary>
	/// The public button pair can be read by other views, while the private pairs below serve only
	/// the matching Set...Interactable helpers in this class.
	/// </summary>
	public static readonly Color DISABLED_BUTTON_COLOR = Color.gray;
	private static readonly Color ENABLED_INPUT_FIELD_COLOR = Color.white;
	private static readonly Color DISABLED_INPUT_FIELD_COLOR = Color.gray;
	private static readonly Color ENABLED_TOGGLE_COLOR = Color.white;
	private static readonly Color DISABLED_TOGGLE_COLOR = Color.gray;
	private static readonly Color ENABLED_SLIDER_COLOR = Color.white;
	private static readonly Color DISABLED_SLIDER_COLOR = Color.gray;

	// State
	private static List<MessagePanelView> messagePanelViews = new List<MessagePanelView>();
	/// <summary>
	/// Vector2.zero means the size has not been read yet; GetScreenSize fills it once and returns
	/// the cached value afterwards.
	/// </summary>
	private static Vector2 screenSize;
	/// <summary>
	/// Holds the pointer object most recently created by ShowPointer or ShowPointerBetween;
	/// HidePointer destroys that object and clears the field.
	/// </summary>
	private static GameObject pointerGO;
	/// <summary>
	/// Created lazily by FocusScreenItem and reused across calls until UnfocusScreenItem destroys
	/// it.
	/// </summary>
	private static GameObject focusScreenItemPanelGO;
	/// <summary>
	/// Holds the loading panel, so repeated ShowLoadingPanel calls reuse one instance until
	/// HideLoadingPanel clears the field.
	/// </summary>
	private static LoadingPanelView loadingPanelView;
	private static SoftLoadingPanelView softLoadingPanelView;
	/// <summary>
	/// Set by ShowUserNameSelectionBountyHunterCardPopUp so that
	/// HideUserNameSelectionBountyHunterCardPopUp can destroy that exact popup.
	/// </summary>
	private static BountyHunterCardPopUpView userNameSelectionBountyHunterCardPopUpView;
	/// <summary>
	/// Holds a single pending popup call; a second war popup requested while deferring replaces the
	/// first rather than queueing behind it.
	/// </summary>
	private static Action deferredPopup = null;
	/// <summary>
	/// While true, the three war popup methods store their call in deferredPopup instead of
	/// scheduling the popup.
	/// </summary>
	private static bool deferPopup = false;
	/// <summary>
	/// Shared tooltip instance that ShowTooltip re-initialises for each new target.
	/// </summary>
	private static Tooltip tooltip;
	private static NameEntryPopUpView nameEntryPopUpView;

	//----------------------------------------------------------------------------
	// GetScreenSize
	// Retrieves the size of the screen depending on the device it is running on.
	//----------------------------------------------------------------------------
	public static int ScreenWidth
	{
		get { return Screen.width; }
	}

	public static int ScreenHeight
	{
		get { return Screen.height; }
	}

	public static float CanvasHeight
	{
		// Canvas height in reference units when the width is pinned to REF_WIDTH, with the screen
		// scaled by 640 / width. A 1080 x 1920 screen gives 640 / 1080 * 1920 ≈ 1137.8, and a 640
		// x 960 screen gives exactly REF_HEIGHT. REF_WIDTH is a float, so the division is not
		// truncated.
		get { return (REF_WIDTH / ScreenWidth) * ScreenHeight; }
	}

	public static bool HasDeferredPopups
	{
		// True while a stored war popup is waiting for ShowDeferredPopup.
		get { return deferredPopup != null; }
	}

	public static Vector2 GetScreenSize()
	{
		// Vector2.zero marks the cache as empty, so a zero-sized result would be read again on
		// every call.
		if (screenSize == Vector2.zero)
		{
			// Reads the size through reflection on the editor's GameView type: GetMainGameView
			// returns the view instance, and its currentGameViewSize property returns an object
			// whose width and height are unboxed to int.
			Type type = Type.GetType("UnityEditor.GameView,UnityEditor");
			System.Reflection.MethodInfo mi = type.GetMethod("GetMainGameView", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			System.Object res = mi.Invoke(null, null);
			System.Reflection.PropertyInfo pi = type.GetProperty("currentGameViewSize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			System.Object sizeOfMainGameView = pi.GetValue(res, null);
			Type SizeType = sizeOfMainGameView.GetType();
			int width = (int)SizeType.GetProperty("width").GetValue(sizeOfMainGameView, null);
			int height = (int)SizeType.GetProperty("height").GetValue(sizeOfMainGameView, null);

			screenSize = new Vector2(width, height);
		}


		return screenSize;
	}

	//----------------------------------------------------------------------------
	// DestroyGameObjectWithPath
	// Finds a GameObject using a path and destroys it.
	//----------------------------------------------------------------------------
	public static void DestroyGameObjectWithPath(string path)
	{
		// GameObject.Find matches a plain name or a slash-separated hierarchy path and returns
		// only active objects; when nothing matches, nothing happens.
		GameObject go = GameObject.Find(path);
		if (go != null)
		{
			// Unity's Destroy takes effect at the end of the current frame, so the object can
			// still be found until then.
			UnityEngine.Object.Destroy(go);
		}
	}

	//----------------------------------------------------------------------------
	// DestroyGameObjectWithTag
	// Finds a GameObject using a tag and destroys it.
	//----------------------------------------------------------------------------
	public static void DestroyGameObjectWithTag(string tag)
	{
		// FindGameObjectWithTag returns one active object carrying the tag, so if several share it
		// only one of them is destroyed.
		GameObject go = GameObject.FindGameObjectWithTag(tag);
		if (go != null)
		{
			UnityEngine.Object.Destroy(go);
		}
	}

	//----------------------------------------------------------------------------
	// SwitchGameObjectMonoBehaviorWithPath
	// Finds a GameObject using a path and switches a MonoBehavior on or off.
	//----------------------------------------------------------------------------
	public static void SwitchGameObjectMonoBehaviorWithPath(string path, string monoBehaviorName, bool enabled)
	{
		GameObject go = GameObject.Find(path);
		if (go != null)
		{
			SwitchGameObjectMonoBehavior(go, monoBehaviorName, enabled);
		}
	}

	//----------------------------------------------------------------------------
	// SwitchGameObjectMonoBehaviorWithTag
	// Finds a GameObject using a tag and switches a MonoBehavior on or off.
	//----------------------------------------------------------------------------
	public static void SwitchGameObjectMonoBehaviorWithTag(string tag, string monoBehaviorName, bool enabled)
	{
		GameObject go = GameObject.FindGameObjectWithTag(tag);
		if (go != null)
		{
			SwitchGameObjectMonoBehavior(go, monoBehaviorName, enabled);
		}
	}

	//----------------------------------------------------------------------------
	// SwitchGameObjectMonoBehavior
	// Switches a MonoBehavior on or off.
	//----------------------------------------------------------------------------
	public static void SwitchGameObjectMonoBehavior(GameObject go, string monoBehaviorName, bool enabled)
	{
		// Looks the component up by its type name string. The `as MonoBehaviour` cast gives null
		// for a missing component or for one that is not a MonoBehaviour, and in that case nothing
		// changes. go must be non-null here; the path and tag wrappers check this before calling.
		MonoBehaviour mb = go.GetComponent(monoBehaviorName) as MonoBehaviour;
		if (mb != null)
		{
			mb.enabled = enabled;
		}
	}

	//----------------------------------------------------------------------------
	// ShowDynamicPrefab
	// Instansiate a prefab at a given name path
	//----------------------------------------------------------------------------
	public static void ShowDynamicPrefab(string assetId, string name = "", string tag = "", int layer = 1)
	{
		// Background is the fallback, so any layer other than 0, 1 or 2 ends up on the background
		// layer, while the default of 1 puts the object in the middleground.
		Transform layerTransform = App.rootCanvas.background;

		switch (layer)
		{
			case 0:
				layerTransform = App.rootCanvas.background;
				break;
			case 1:
				layerTransform = App.rootCanvas.middleground;
				break;
			case 2:
				layerTransform = App.rootCanvas.foreground;
				break;
		}

		// The clone is not returned to the caller, so the name and tag set below are the only
		// handles for finding it later, for example through DestroyGameObjectWithPath or
		// DestroyGameObjectWithTag.
		GameObject prototypeGO = TokenAssetManager.LoadAsset<GameObject>(assetId, false);
		GameObject gameObject = UnityEngine.Object.Instantiate(prototypeGO) as GameObject;
		// An empty name falls back to the asset id, so an asset id of "Foo" with no name gives a
		// clone named "Foo".
		gameObject.name = string.IsNullOrEmpty(name) ? assetId : name;
		if (!string.IsNullOrEmpty(tag))
		{
			gameObject.tag = tag;
		}
		// Passing false for worldPositionStays keeps the prefab's local layout values relative to
		// the new parent instead of preserving its world position, which is what
		// RectTransform-based UI relies on.
		gameObject.transform.SetParent(layerTransform, false);
	}

	//----------------------------------------------------------------------------
	// SetButtonInteractable
	// Sets a button to be interactable or not, with optional tinting
	//----------------------------------------------------------------------------
	public static void SetButtonInteractable(this Button button, bool interactable, bool tint = false)
	{
		// Unity's bool conversion treats a null or destroyed button as false, so such buttons are
		// skipped. The input field, toggle and slider variants dereference their argument
		// directly.
		if (button)
		{
			button.interactable = interactable;
		}

		if (tint && button)
		{
			// Tinting recolours only the button's Image; with tint left false the image keeps its
			// current colour.
			button.image.color = interactable ? ENABLED_BUTTON_COLOR : DISABLED_BUTTON_COLOR;
		}
	}

	//----------------------------------------------------------------------------
	// SetInputFieldInteractable
	// Sets an input field to be interactable or not, with optional tinting
	//----------------------------------------------------------------------------
	public static void SetInputFieldInteractable(this InputField inputField, bool interactable, bool tint = false)
	{
		// An extension method like SetButtonInteractable, but inputField must be non-null.
		inputField.interactable = interactable;

		if (tint)
		{
			inputField.image.color = interactable ? ENABLED_INPUT_FIELD_COLOR : DISABLED_INPUT_FIELD_COLOR;
		}
	}

	//----------------------------------------------------------------------------
	// SetToggleInteractable
	// Sets a toggle to be interactable or not, with optional tinting
	//----------------------------------------------------------------------------
	public static void SetToggleInteractable(Toggle toggle, bool interactable, bool tint = false)
	{
		// Unlike the button and input field versions, this is not an extension method; toggle must
		// be non-null.
		toggle.interactable = interactable;

		if (tint)
		{
			// Recolours the toggle's own Image, using white when enabled and gray when disabled.
			toggle.image.color = interactable ? ENABLED_TOGGLE_COLOR : DISABLED_TOGGLE_COLOR;
		}
	}

	//----------------------------------------------------------------------------
	// SetSliderInteractable
	// Sets a slider to be interactable or not, with optional tinting
	//----------------------------------------------------------------------------
	public static void SetSliderInteractable(Slider slider, bool interactable, bool tint = false)
	{
		// Same pattern as SetToggleInteractable; slider must be non-null.
		slider.interactable = interactable;

		if (tint)
		{
			slider.image.color = interactable ? ENABLED_SLIDER_COLOR : DISABLED_SLIDER_COLOR;
		}
	}

	//----------------------------------------------------------------------------
	// FocusScreenItemWithPath
	// Focuses the item with a given path.
	//----------------------------------------------------------------------------
	public static void FocusScreenItemWithPath(string path, float paddingPercentageWidth = 0, float paddingHeight = 0)
	{
		// If nothing matches, any existing focus overlay stays as it is.
		GameObject go = GameObject.Find(path);
		if (go != null)
		{
			FocusScreenItem(go, paddingPercentageWidth, paddingHeight);
		}
	}

	//----------------------------------------------------------------------------
	// FocusScreenItemWithTag
	// Focuses the item with a given tag.
	// NOTE: This only works for a GameObject with a RectTransform, the item may overflow the screen size.
	//----------------------------------------------------------------------------
	public static void FocusScreenItemWithTag(string tag, float paddingWidth = 0, float paddingHeight = 0)
	{
		GameObject go = GameObject.FindGameObjectWithTag(tag);
		if (go != null)
		{
			FocusScreenItem(go, paddingWidth, paddingHeight);
		}
	}

	public static void FocusScreenItemWithName(string name, float paddingWidth = 0, float paddingHeight = 0)
	{
		// Performs the same lookup as FocusScreenItemWithPath, since GameObject.Find accepts
		// either a plain name or a path.
		GameObject go = GameObject.Find(name);
		if (go != null)
		{
			FocusScreenItem(go, paddingWidth, paddingHeight);
		}
	}

	public static void FocusScreenItemParent(string name, float paddingWidth = 0, float paddingHeight = 0)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			return;
		}

		// Focuses the found object's direct parent rather than the object itself.
		GameObject parent = go.transform.parent.gameObject;
		if (parent == null)
		{
			return;
		}

		FocusScreenItem(parent, paddingWidth, paddingHeight);
	}

	//----------------------------------------------------------------------------
	// FocusScreenItem
	// Dimms the entire screen excepting the given item.
	// NOTE: This only works for a GameObject with a RectTransform, the item may overflow the screen size.
	//----------------------------------------------------------------------------
	public static void FocusScreenItem(GameObject focusedGO, float paddingWidth = 0, float paddingHeight = 0)
	{
		// The overlay is built once on the background layer and stays until UnfocusScreenItem, so
		// focusing another item only runs Init again on the same panel.
		if (focusScreenItemPanelGO == null)
		{
			focusScreenItemPanelGO = GameObjectUtils.InstantiatePrefab("App/UI/AppFocusScreenItemPanel", "AppFocusScreenItemPanel", App.RootCanvas.background);
			// Moving the panel to the first sibling slot makes it the first child of the
			// background layer, ahead of every other child in draw order.
			focusScreenItemPanelGO.transform.SetAsFirstSibling();
		}

		FocusScreenItemPanelView fsipv = focusScreenItemPanelGO.GetComponent<FocusScreenItemPanelView>();
		// The padding values pass through unchanged; how they shape the focus area is decided by
		// FocusScreenItemPanelView.
		fsipv.Init(focusedGO, paddingWidth, paddingHeight);
	}

	//----------------------------------------------------------------------------
	// UnfocusScreenItem
	//----------------------------------------------------------------------------
	public static void UnfocusScreenItem()
	{
		if (focusScreenItemPanelGO != null)
		{
			// Clearing the field after Destroy lets the next FocusScreenItem create a fresh panel;
			// calling this with no panel does nothing.
			UnityEngine.Object.Destroy(focusScreenItemPanelGO);
			focusScreenItemPanelGO = null;
		}
	}

	//----------------------------------------------------------------------------
	// ShowPointerWithName
	// Shows a pointer over the item
	//----------------------------------------------------------------------------
	public static void ShowPointerWithName(string name, bool tap, float offsetX = 0.0f, float offsetY = 0.0f, float originX = 20.0f, float originY = -20.0f)
	{
		// originX and originY default to 20 and -20 and are passed with the offsets straight into
		// PointerView.Init.
		GameObject go = GameObject.Find(name);
		if (go != null)
		{
			ShowPointer(go, tap, offsetX, offsetY, originX, originY);
		}
	}

	//----------------------------------------------------------------------------
	// ShowPointerWithTag
	// Shows a pointer over the item
	//----------------------------------------------------------------------------
	public static void ShowPointerWithTag(string tag, bool tap, float offsetX = 0.0f, float offsetY = 0.0f, float originX = 20.0f, float originY = -20.0f)
	{
		// FindWithTag performs the same lookup as FindGameObjectWithTag.
		GameObject go = GameObject.FindWithTag(tag);
		if (go != null)
		{
			ShowPointer(go, tap, offsetX, offsetY, originX, originY);
		}
	}

	//----------------------------------------------------------------------------
	// ShowPointerBetween
	// Shows a pointer which points from one GameObject to another
	//----------------------------------------------------------------------------

	public static void ShowPointerBetween(string fromGOName, string toGOName, float duration)
	{
		// Both objects must exist. Their positions are read once here, so the pointer does not
		// follow them if they move later.
		GameObject fromGO = GameObject.Find(fromGOName);
		GameObject toGO = GameObject.Find(toGOName);

		pointerGO = GameObjectUtils.InstantiatePrefab("App/UI/Pointer", "Pointer", App.rootCanvas.middleground);
		PointerView ptv = pointerGO.GetComponent<PointerView>();
		// Passes world positions, whereas ShowPointer hands over the target's transform.
		ptv.Init(fromGO.transform.position, toGO.transform.position, duration);
	}

	//----------------------------------------------------------------------------
	// ShowPointer
	// Shows an animated pointer over the given item.
	//----------------------------------------------------------------------------
	public static void ShowPointer(GameObject pointedGO, bool tap, float offsetX = 0.0f, float offsetY = 0.0f, float originX = 20.0f, float originY = -20.0f)
	{
		pointerGO = GameObjectUtils.InstantiatePrefab("App/UI/Pointer", "Pointer", App.rootCanvas.middleground);
		PointerView ptv = pointerGO.GetComponent<PointerView>();

		// UI targets use the RectTransform overload of Init and all other targets use the plain
		// Transform overload.
		if (pointedGO.GetComponent<RectTransform>() != null)
		{
			ptv.Init(pointedGO.GetComponent<RectTransform>(), tap, offsetX, offsetY, originX, originY);
		}
		else
		{
			ptv.Init(pointedGO.transform, tap, offsetX, offsetY, originX, originY);
		}
	}

	//----------------------------------------------------------------------------
	// HidePointer
	// Removes the pointer.
	//----------------------------------------------------------------------------
	public static void HidePointer()
	{
		// Destroys the object currently referenced by pointerGO and clears the field, so repeated
		// calls are harmless.
		if (pointerGO != null)
		{
			UnityEngine.Object.Destroy(pointerGO);
			pointerGO = null;
		}
	}

	//----------------------------------------------------------------------------
	// SetButtonGlow
	//----------------------------------------------------------------------------
	public static void SetButtonGlow(Button button, bool isGlowing)
	{
	}

	//----------------------------------------------------------------------------
	// DeferPopups()
	//----------------------------------------------------------------------------
	public static void DeferPopups()
	{
		// After this call, ShowWarStartedPopUp, ShowWarEndedPopUp and ShowWarEndedLatecomerPopUp
		// store their call instead of scheduling the popup.
		deferPopup = true;
	}

	//----------------------------------------------------------------------------
	// UndeferPopups()
	//----------------------------------------------------------------------------
	public static void UndeferPopups()
	{
		// Only lowers the flag; a stored popup stays pending until ShowDeferredPopup runs. Call
		// this first, because the replayed call checks deferPopup again and would otherwise be
		// stored once more and then cleared.
		deferPopup = false;
	}

	//----------------------------------------------------------------------------
	// ShowDeferredPopup()
	//----------------------------------------------------------------------------
	public static void ShowDeferredPopup()
	{
		if (deferredPopup != null)
		{
			// Replays the stored war popup method, which schedules its popup through DelayCall,
			// and then drops the delegate.
			deferredPopup();
			deferredPopup = null;
		}
	}

	//----------------------------------------------------------------------------
	// ShowMessage
	// Show a message bubble at the top of the screen, just underneath the app status bar.
	//----------------------------------------------------------------------------
	public static void ShowMessage(string id, string messageText, bool pause = false, float duration = 0.0f, string layoutType = "LAYOUT_TYPE_TOP", string assetId = "")
	{
		// Each call creates a new panel, so several messages can be on screen at once, and every
		// one is tracked for HideMessages.
		GameObject messagePanelGO = GameObjectUtils.InstantiatePrefab("App/UI/AppMessagePanel", "AppMessagePanel", App.RootCanvas.middleground);
		MessagePanelView mpv = messagePanelGO.GetComponent<MessagePanelView>();
		// Init receives pause and its negation as the last two arguments, so exactly one of them
		// is true.
		mpv.Init(id, messageText, duration, layoutType, assetId, true, !pause, pause);
		messagePanelViews.Add(mpv);
	}

	//----------------------------------------------------------------------------
	// ShowLocalisedMessage
	//----------------------------------------------------------------------------
	public static void ShowLocalisedMessage(string id, string localeId, bool pause = false, float duration = 0.0f, string layoutType = "LAYOUT_TYPE_TOP", string assetId = "")
	{
		// The locale id is resolved to text before the panel is built.
		ShowMessage(id, LocalisationManager.Get(localeId), pause, duration, layoutType, assetId);
	}

	//----------------------------------------------------------------------------
	// ShowChainedMessage
	// Show a message bubble at the top of the screen, just underneath the app status bar.
	//----------------------------------------------------------------------------
	public static void ShowChainedMessages(string id, List<object> messages, bool pause = false, string layoutType = "LAYOUT_TYPE_TOP", bool animated = false, bool useFinalButton = false, string assetId = "")
	{
		GameObject messagePanelGO = GameObjectUtils.InstantiatePrefab("App/UI/AppChainedMessagePanel", "AppChainedMessagePanel", App.RootCanvas.middleground);
		ChainedMessagePanelView cmpv = messagePanelGO.GetComponent<ChainedMessagePanelView>();
		// Each entry is cast with `as string`, so entries that are not strings reach the panel as
		// null.
		cmpv.Init(id, messages.ConvertAll(message => message as string), pause, layoutType, animated, assetId, useFinalButton);
		messagePanelViews.Add(cmpv);
	}

	//----------------------------------------------------------------------------
	// ShowChainedLocalisedMessages
	//----------------------------------------------------------------------------
	public static void ShowChainedLocalisedMessages(string id, List<object> locales, bool pause = false, string layoutType = "LAYOUT_TYPE_TOP", bool animated = false, bool useFinalButton = false, string assetId = "")
	{
		// Convert all locale ids to actual localised strings before assigning them
		ShowChainedMessages(id, locales.ConvertAll(message => (object)LocalisationManager.Get(message as string)), pause, layoutType, animated, useFinalButton, assetId);
	}

	//----------------------------------------------------------------------------
	// HideMessages
	//----------------------------------------------------------------------------
	public static void HideMessages(bool iterateChained = false)
	{
		// Walks the list backwards so removing the current entry does not shift entries that have
		// not been visited yet.
		for (int i = messagePanelViews.Count - 1; i >= 0; i--)
		{
			MessagePanelView message = messagePanelViews[i];
			// With iterateChained, chained panels advance to their next message and stay in the
			// list, while every other panel is hidden and removed. For [plain A, chained B],
			// iterateChained true leaves [B]; with false, both are hidden and the list empties.
			if (message is ChainedMessagePanelView && iterateChained)
			{
				(message as ChainedMessagePanelView).TryNextMessage();
			}
			else
			{
				message.Hide();
				messagePanelViews.Remove(message);
			}
		}
	}

	//----------------------------------------------------------------------------
	// ShowLoadingPanel
	//----------------------------------------------------------------------------
	public static LoadingPanelView ShowLoadingPanel(bool startClosed, bool autoHide)
	{
		// An existing panel is re-initialised with the new flags rather than duplicated.
		if (loadingPanelView != null)
		{
			loadingPanelView.Init(startClosed, autoHide);
			return loadingPanelView;
		}

		GameObject loadingPanelGO = GameObjectUtils.InstantiatePrefab("App/UI/AppLoadingPanel", "AppLoadingPanel", App.RootCanvas.foreground);
		loadingPanelView = loadingPanelGO.GetComponent<LoadingPanelView>();
		loadingPanelView.Init(startClosed, autoHide);

		return loadingPanelView;
	}

	//----------------------------------------------------------------------------
	// HideLoadingPanel
	//----------------------------------------------------------------------------
	public static void HideLoadingPanel()
	{
		if (loadingPanelView != null)
		{
			loadingPanelView.Hide();
			// Clearing the field means the next ShowLoadingPanel builds a new panel instead of
			// reusing the hidden one.
			loadingPanelView = null;
		}
	}

	//----------------------------------------------------------------------------
	// ShowSoftLoadingPanel
	//----------------------------------------------------------------------------
	public static SoftLoadingPanelView ShowSoftLoadingPanel(string contentText = "", bool darkBackground = true, bool showProgress = false, bool showTips = false)
	{
		// A soft panel that already exists is returned untouched, so this call's arguments are
		// ignored. Use SetSoftLoadingPanelContentText or SetSoftLoadingPanelProgress to change it.
		if (softLoadingPanelView != null)
		{
			return softLoadingPanelView;
		}

		GameObject softLoadingPanelGO = GameObjectUtils.InstantiatePrefab("App/UI/AppSoftLoadingPanel", "AppSoftLoadingPanel", App.RootCanvas.foreground);
		softLoadingPanelView = softLoadingPanelGO.GetComponent<SoftLoadingPanelView>();
		softLoadingPanelView.Init(contentText, darkBackground, showProgress, showTips);
		return softLoadingPanelView;
	}

	//----------------------------------------------------------------------------
	// HideSoftLoadingPanel
	//----------------------------------------------------------------------------
	public static void HideSoftLoadingPanel()
	{
		if (softLoadingPanelView != null)
		{
			softLoadingPanelView.Hide();
			softLoadingPanelView = null;
		}
	}

	public static void SetSoftLoadingPanelContentText(string contentText)
	{
		// Does nothing when no soft loading panel is shown; the same holds for
		// SetSoftLoadingPanelProgress.
		if (softLoadingPanelView != null)
		{
			softLoadingPanelView.SetContentText(contentText);
		}
	}

	public static void SetSoftLoadingPanelProgress(float progress)
	{
		if (softLoadingPanelView != null)
		{
			softLoadingPanelView.SetProgress(progress);
		}
	}

	//----------------------------------------------------------------------------
	// InstantiateLoadingSpinner
	//----------------------------------------------------------------------------
	public static LoadingSpinnerView InstantiateLoadingSpinner(Transform parent)
	{
		// The spinner is not tracked in any field, so removing it is up to the caller.
		GameObject loadingSpinnerGO = GameObjectUtils.InstantiatePrefab("App/UI/AppLoadingSpinner", "AppLoadingSpinner", parent);
		return loadingSpinnerGO.GetComponent<LoadingSpinnerView>();
	}

	//----------------------------------------------------------------------------
	// ShowErrorPopUp
	//----------------------------------------------------------------------------
	public static void ShowErrorPopUp(string id, string contentText)
	{
		// A null or empty id falls back to "ErrorPopUp". The popup gets a close button, the
		// localised "ok" text on its accept button and a dark background.
		string popUpId = string.IsNullOrEmpty(id) ? "ErrorPopUp" : id;
		ShowPromptPopUp(popUpId, true, contentText, LocalisationManager.Get("ok"), true);
	}

	//----------------------------------------------------------------------------
	// ShowFatalErrorPopUp
	//----------------------------------------------------------------------------
	public static void ShowFatalErrorPopUp(string id, string contentText)
	{
		// The id doubles as the object name, and no fallback is applied here, unlike in
		// ShowErrorPopUp.
		GameObject fatalErrorPopUpGO = GameObjectUtils.InstantiatePrefab("App/UI/AppFatalErrorPopUp", id, App.RootCanvas.foreground);
		FatalErrorPopUpView fepuv = fatalErrorPopUpGO.GetComponent<FatalErrorPopUpView>();
		fepuv.Init(id, contentText);
	}

	//----------------------------------------------------------------------------
	// ShowServiceRetryPopUp
	//----------------------------------------------------------------------------
	public static void ShowServiceRetryPopUp(IServiceCallCallback serviceCallCallback)
	{
		// Uses the five-argument ShowPromptPopUp with a fixed id, no close button and the
		// localised "yes" text on the accept button.
		PromptPopUpView ppuv = ShowPromptPopUp("ServiceRetryPromptPopUp", false, LocalisationManager.Get("service_retry_prompt"), LocalisationManager.Get("yes"), true);
		// Storing the callback as CustomData keeps it reachable from this popup's view.
		ppuv.CustomData = serviceCallCallback;
	}

	//----------------------------------------------------------------------------
	// ShowPromptPopUp
	//----------------------------------------------------------------------------
	public static PromptPopUpView ShowPromptPopUp(bool showCloseButton, string contentText, string acceptButtonText, bool darkBackground)
	{
		// Convenience overload that uses the default id "AppPromptPopUp".
		return ShowPromptPopUp("AppPromptPopUp", showCloseButton, contentText, acceptButtonText, darkBackground);
	}

	/// <summary>
	/// Single-button version. The six-argument overload below adds cancel text, using the same
	/// prefab and a different Init overload.
	/// </summary>
	public static PromptPopUpView ShowPromptPopUp(string id, bool showCloseButton, string contentText, string acceptButtonText, bool darkBackground)
	{
		GameObject promptPopUpGO = GameObjectUtils.InstantiatePrefab("App/UI/AppPromptPopUp", id, App.RootCanvas.foreground);
		PromptPopUpView ppuv = promptPopUpGO.GetComponent<PromptPopUpView>();
		ppuv.Init(id, showCloseButton, contentText, acceptButtonText, darkBackground);
		return ppuv;
	}

	//----------------------------------------------------------------------------
	// ShowPromptPopUp
	//----------------------------------------------------------------------------
	public static PromptPopUpView ShowPromptPopUp(string id, bool showCloseButton, string contentText, string acceptButtonText, string cancelButtonText, bool darkBackground)
	{
		GameObject promptPopUpGO = GameObjectUtils.InstantiatePrefab("App/UI/AppPromptPopUp", id, App.RootCanvas.foreground);
		PromptPopUpView ppuv = promptPopUpGO.GetComponent<PromptPopUpView>();
		ppuv.Init(id, showCloseButton, contentText, acceptButtonText, cancelButtonText, darkBackground);
		return ppuv;
	}

	//----------------------------------------------------------------------------
	// ShowContextMenuPopUp
	//----------------------------------------------------------------------------
	public static ContextMenuPopUpView ShowContextMenuPopUp(string id, string headerText, Sprite headerImage, string[] buttonIds, string[] buttonTexts, ContextMenuPopUpView.ButtonColor[] buttonColors, bool[] buttonEnabled, bool darkBackground)
	{
		// The id serves both as the object name and as the view's id in Init.
		GameObject contextMenuPopUpGO = GameObjectUtils.InstantiatePrefab("App/UI/AppContextMenuPopUp", id, App.RootCanvas.foreground);
		ContextMenuPopUpView cmpuv = contextMenuPopUpGO.GetComponent<ContextMenuPopUpView>();
		cmpuv.Init(id, headerText, headerImage, buttonIds, buttonTexts, buttonColors, buttonEnabled, darkBackground);
		return cmpuv;
	}

	//----------------------------------------------------------------------------
	// ShowInstructionPanel
	//----------------------------------------------------------------------------
	public static InstructionPanelView ShowInstructionPanel(string id, string headerTextLocaleId, List<object> items, bool scrollToDismiss)
	{
		GameObject instructionPanelGO = GameObjectUtils.InstantiatePrefab("App/UI/AppInstructionPanel", id, App.RootCanvas.background);
		InstructionPanelView ipv = instructionPanelGO.GetComponent<InstructionPanelView>();
		// Only the header goes through localisation. The items are cast to string as given, and
		// any entry that is not a string becomes null.
		ipv.Init(id, LocalisationManager.Get(headerTextLocaleId), items.ConvertAll(item => item as string), scrollToDismiss);
		return ipv;
	}

	//----------------------------------------------------------------------------
	// ShowToolboxPopUp
	//----------------------------------------------------------------------------
	public static ToolboxPopUpView ShowToolboxPopUp(string id, List<string> buttonIds, List<ToolboxPopUpView.ButtonType> buttonTypes)
	{
		GameObject toolboxPopUpGO = GameObjectUtils.InstantiatePrefab("App/UI/AppToolboxPopUp", id, App.RootCanvas.foreground);
		ToolboxPopUpView tpuv = toolboxPopUpGO.GetComponent<ToolboxPopUpView>();
		tpuv.Init(id, buttonIds, buttonTypes);
		return tpuv;
	}

	//----------------------------------------------------------------------------
	// ShowBountyHunterCardPopUp
	//----------------------------------------------------------------------------
	public static BountyHunterCardPopUpView ShowBountyHunterCardPopUp(bool selectUserNameMode, string userName, List<UserOutlaw> outlaws, int level, int infamy = 0, int donations = 0, GuildUserType type = GuildUserType.GUILD_USER_TYPE_BASIC, string guildId = null, GuildFlag guildFlag = null, string guildName = null)
	{
		// In name-selection mode the card is parented under the object named "Canvas" found by
		// GameObject.Find; otherwise it goes on the root canvas's middleground layer.
		GameObject bountyHunterCardPopUpGO = GameObjectUtils.InstantiatePrefab("App/UI/AppBountyHunterCardPopUp", "AppBountyHunterCardPopUp", selectUserNameMode ? UnityEngine.GameObject.Find("Canvas").transform : App.RootCanvas.middleground);
		BountyHunterCardPopUpView bhcpuv = bountyHunterCardPopUpGO.GetComponent<BountyHunterCardPopUpView>();
		// Named arguments line up the trailing optional values with Init's parameters.
		bhcpuv.Init(selectUserNameMode, userName, outlaws, level, infamy, donations, type: type, guildId: guildId, guildFlag: guildFlag, guildName: guildName);
		return bhcpuv;
	}

	//----------------------------------------------------------------------------
	// ShowUserNameSelectionBountyHunterCardPopUp
	//----------------------------------------------------------------------------
	public static void ShowUserNameSelectionBountyHunterCardPopUp()
	{
		// The current user supplies only the level; the user name is passed as empty.
		User user = AppModel.Instance._User;
		// Builds a placeholder UserOutlaw from the "reactor_grunt" static model for the card to
		// display.
		UserOutlaw outlaw = new UserOutlaw(string.Empty, AppModel.Instance.GetStaticModelObject<SMOutlaw>("reactor_grunt"), 0, 1, 1);

		// Kept in a field so that the Hide method below destroys exactly this instance.
		userNameSelectionBountyHunterCardPopUpView = ShowBountyHunterCardPopUp(true, string.Empty, new List<UserOutlaw> { outlaw }, user.Level, 0, 0, GuildUserType.GUILD_USER_TYPE_UNDEFINED, null, null, null);
	}

	//----------------------------------------------------------------------------
	// HideUserNameSelectionBountyHunterCardPopUp
	//----------------------------------------------------------------------------
	public static void HideUserNameSelectionBountyHunterCardPopUp()
	{
		if (userNameSelectionBountyHunterCardPopUpView != null)
		{
			// Destroys the card's whole GameObject, not just the view component.
			UnityEngine.Object.Destroy(userNameSelectionBountyHunterCardPopUpView.gameObject);
			userNameSelectionBountyHunterCardPopUpView = null;
		}
	}

	//----------------------------------------------------------------------------
	// ShowStarterSelectionPopUpView
	//----------------------------------------------------------------------------
	public static void ShowStarterSelectionPopUpView()
	{
		// The popup is not tracked here, so nothing in this class can hide it later.
		GameObject starterSelectionPopUpGO = GameObjectUtils.InstantiatePrefab("Tutorial/TutorialStarterSelectionPopUp", "TutorialStarterSelectionPopUp", App.RootCanvas.background);
		StarterSelectionPopUpView starterSelectionPopUpView = starterSelectionPopUpGO.GetComponent<StarterSelectionPopUpView>();
		starterSelectionPopUpView.Init();
	}

	//----------------------------------------------------------------------------
	// ShowWarStartedPopUp
	//----------------------------------------------------------------------------
	public static void ShowWarStartedPopUp(Warfare warfare)
	{
		// While deferring, the call is captured together with its warfare argument and replaces
		// any popup already pending.
		if (deferPopup)
		{
			deferredPopup = delegate { ShowWarStartedPopUp(warfare);};
		}
		else
		{
			// Otherwise the popup is built inside a callback that CoroutineManager runs after a
			// delay of 1.0, not immediately.
			CoroutineManager.Instance.DelayCall(() =>
				{
					GameObject warStartedPopUpGO = GameObjectUtils.InstantiatePrefab("Shared/SharedWarStartedPopUp", "WarStartedPopUp", App.RootCanvas.foreground);
					WarStartedPopUpView popupView = warStartedPopUpGO.GetComponent<WarStartedPopUpView>();
					popupView.Init(warfare);
				} , 1.0f);
		}
	}

	//----------------------------------------------------------------------------
	// ShowWarEndedPopUp
	//----------------------------------------------------------------------------
	public static void ShowWarEndedPopUp(Warfare warfare)
	{
		// Same deferral rule as ShowWarStartedPopUp, sharing the single pending slot.
		if (deferPopup)
		{
			deferredPopup = delegate { ShowWarEndedPopUp(warfare);};
		}
		else
		{
			CoroutineManager.Instance.DelayCall(() =>
				{
					GameObject warEndedPopUpGO = GameObjectUtils.InstantiatePrefab("Shared/SharedWarEndedPopUp", "WarEndedPopUp", App.RootCanvas.foreground);
					WarEndedPopUpView popupView = warEndedPopUpGO.GetComponent<WarEndedPopUpView>();
					popupView.Init(warfare);
				} , 1.0f);
		}
	}

	//----------------------------------------------------------------------------
	// ShowWarEndedLatecomerPopUp
	//----------------------------------------------------------------------------
	public static void ShowWarEndedLatecomerPopUp(Warfare warfare)
	{
		// Same deferral rule again; a latecomer popup and an ended popup overwrite each other
		// while deferring.
		if (deferPopup)
		{
			deferredPopup = delegate { ShowWarEndedLatecomerPopUp(warfare);};
		}
		else
		{
			CoroutineManager.Instance.DelayCall(() =>
				{
					GameObject warEndedPopUpGO = GameObjectUtils.InstantiatePrefab("Shared/SharedWarEndedLatecomerPopUp", "WarEndedLatecomerPopUp", App.RootCanvas.foreground);
					// The latecomer variant uses its own prefab but the same WarEndedPopUpView
					// component and Init as ShowWarEndedPopUp.
					WarEndedPopUpView popupView = warEndedPopUpGO.GetComponent<WarEndedPopUpView>();
					popupView.Init(warfare);
				} , 1.0f);
		}
	}

	//----------------------------------------------------------------------------
	// ShowFlashPanel
	//----------------------------------------------------------------------------
	public static void ShowFlashPanel()
	{
		GameObjectUtils.InstantiatePrefab("Shared/SharedFlashPanel", "SharedFlashPanel", App.RootCanvas.foreground).GetComponent<FlashPanelView>();
	}

	//----------------------------------------------------------------------------
	// ShowShopPanel
	//----------------------------------------------------------------------------
	public static void ShowShopPanel()
	{
		// Each call adds another shop panel on the background layer; none is tracked.
		GameObject shopPanelGO = GameObjectUtils.InstantiatePrefab("Shop/ShopPanel", "ShopPanel", App.RootCanvas.background);
		ShopPanel sp = shopPanelGO.GetComponent<ShopPanel>();
		sp.Init(true);
	}

	//----------------------------------------------------------------------------
	// ScaleTexture
	//----------------------------------------------------------------------------
	public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
	{
		// The result takes the source's format and has mipmaps enabled. Only level 0 is written
		// here, and Apply then rebuilds the other levels.
		var result = new Texture2D(targetWidth, targetHeight, source.format, true);
		// Reading level 0 of the new texture yields targetWidth * targetHeight colours laid out
		// row by row, and the loop overwrites all of them.
		Color[] rpixels = result.GetPixels(0);
		float incX = (1.0f / targetWidth);
		float incY = (1.0f / targetHeight);
		for(int px = 0; px < rpixels.Length; px++)
		{                                    
			// Each index is split into column px % targetWidth and row px / targetWidth, scaled to
			// UV by 1/width and 1/height. px / targetWidth is integer division, so Floor changes
			// nothing. With targetWidth 4, px 6 gives column 2, row 1 and samples UV (0.5, 0.25).
			// The last column samples at (w-1)/w, not 1, and source must be CPU-readable for
			// GetPixelBilinear.
			rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
		}
		result.SetPixels(rpixels, 0);
		// Apply uploads the pixels to the GPU and, by default, regenerates the mip levels.
		result.Apply();
		return result;
	}

	//----------------------------------------------------------------------------
	// InstantiateSharedOutlawCard
	//----------------------------------------------------------------------------
	public static OutlawCardView InstantiateSharedOutlawCard(SMOutlaw sMOutlaw, Transform parent)
	{
		// The card is named after the static model's id and gets the model as its custom data.
		OutlawCardView cardView = InstantiateSharedOutlawCardSimple(sMOutlaw, parent, sMOutlaw.Id);
		cardView.SetCustomData(sMOutlaw);
		return cardView;
	}

	public static OutlawCardView InstantiateSharedOutlawCard(UserOutlaw userOutlaw, Transform parent)
	{
		// Named after the user outlaw's own id, so each owned copy gets a distinct name; the card
		// also shows its level and carries the UserOutlaw as custom data.
		OutlawCardView cardView = InstantiateSharedOutlawCardSimple(userOutlaw.Outlaw, parent, userOutlaw.Id);
		cardView.SetTextLevel(userOutlaw.Level);
		cardView.SetCustomData(userOutlaw);
		return cardView;
	}

	public static OutlawCardView InstantiateSharedOutlawCardSimple(SMOutlaw sMOutlaw, Transform parent, string nameSuffix)
	{
		SMElement element = sMOutlaw._element;
		// The object name is "SharedOutlawCard_" followed by nameSuffix.
		GameObject miniCardGO = GameObjectUtils.InstantiatePrefab("Shared/SharedOutlawCard", string.Format("SharedOutlawCard_{0}", nameSuffix), parent);
		OutlawCardView olmc = miniCardGO.GetComponent<OutlawCardView>();
		// The image ids come from the outlaw and from its element's minicard background and
		// foreground, while portraitZoom and portraitReg pass through unchanged.
		olmc.Init(sMOutlaw._image.Id, element._minicardBackgroundImage.Id, element._minicardForegroundImage.Id, sMOutlaw.portraitZoom, sMOutlaw.portraitReg);
		return olmc;
	}

	//----------------------------------------------------------------------------
	// InstantiateSharedEmptyOutlawCard
	//----------------------------------------------------------------------------
	public static GameObject InstantiateSharedEmptyOutlawCard(Transform parent)
	{
		// Returned as a bare GameObject with no view set-up, and not tracked.
		GameObject miniCardGO = GameObjectUtils.InstantiatePrefab("Shared/SharedEmptyOutlawCard", "SharedEmptyOutlawCard", parent);
		return miniCardGO;
	}

	//----------------------------------------------------------------------------
	// ShowTooltip / Destroy Tooltip
	//----------------------------------------------------------------------------
	public static Tooltip ShowTooltip(GameObject target, string content)
	{
		// Created once and then reused; later calls point the same tooltip at a new target with
		// new content.
		if (tooltip == null)
		{
			tooltip = GameObjectUtils.InstantiatePrefab<Tooltip>("Shared/SharedTooltip", "Tooltip", App.rootCanvas.foreground);
			tooltip.Init(target, content);
		}
		else
		{
			tooltip.Init(target, content);
		}

		return tooltip;
	}

	public static void DestroyTooltip()
	{
		if (tooltip != null)
		{
			// Does nothing when no tooltip has been created yet.
			tooltip.Dispose();
		}
	}

	public static void ShowOutlawSortingPopup()
	{
		// The returned component is not kept, so this class has no handle to the sorting panel
		// afterwards.
		GameObjectUtils.InstantiatePrefab<OutlawSortingPopUpView>("Shared/SharedOutlawSortingPanel", "OutlawSortingPanel", App.RootCanvas.foreground);
	}

	public static void ShowShopOffer(string offerId)
	{
		// Each call adds another offer view initialised with the offer id; none is tracked.
		GameObject go = GameObjectUtils.InstantiatePrefab("Shared/SharedShopOffer", "SharedShopOffer", App.RootCanvas.foreground);
		ShopOfferView sov = go.GetComponent<ShopOfferView>();
		sov.Init(offerId);
	}

	public static void ShowNameEntryPopUp()
	{
		// Parented under the object named "Canvas", like the name-selection card, and kept in a
		// field for HideNameEntryPopUp.
		nameEntryPopUpView = GameObjectUtils.InstantiatePrefab<NameEntryPopUpView>("App/UI/AppNameEntryPopUp", "AppNameEntryPopUp", UnityEngine.GameObject.Find("Canvas").transform);
		nameEntryPopUpView.Init();
	}

	public static void HideNameEntryPopUp()
	{
		if (nameEntryPopUpView != null)
		{
			// Destroys the popup's GameObject and clears the field, so repeated calls are
			// harmless.
			UnityEngine.Object.Destroy(nameEntryPopUpView.gameObject);
			nameEntryPopUpView = null;
		}
	}

	public static VideoAdPanel ShowVideoAdsPanel()
	{
		// The panel view is returned without Init, so setting it up is left to the caller.
		GameObject go = GameObjectUtils.InstantiatePrefab("App/UI/VideoAdPanel", "VideoAdPanel", App.RootCanvas.foreground);
		VideoAdPanel vap = go.GetComponent<VideoAdPanel>();
		return vap;
	}
}
