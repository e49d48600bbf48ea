/*
 * Scene root for the shop. Start waits for IAPManager's init events if the biller has not answered
 * yet, leaves the scene with an error popup if it failed, and otherwise runs Init. Init sets up
 * the ShopPanel in scene mode, clears the MISC rooster and announces that the scene is ready. Both
 * the device back button and the on-screen back button disable the scene and request an exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopSceneRoot : MonoBehaviour
{
	public ShopView shopView;
	public ShopPanel shopPanel;

	private void Start()
	{
		// Initialised is true after either outcome, so InitFailed is checked only after that.
		if (!IAPManager.Initialised) {
			EventManager.AddListener("AppEvent.IAP_INIT_COMPLETE", OnIAPInitComplete);
			EventManager.AddListener("AppEvent.IAP_INIT_ERROR", OnIAPInitError);
		} else if (IAPManager.InitFailed) {
			HandleIAPInitError();
		} else {
			Init();
		}
	}

	private void Init()
	{
		shopPanel.Init(false);
		RoosterManager.ClearRooster(RoosterCategory.MISC);
		UserBarView.Instance.Refresh();
		EventManager.DispatchEvent(this, "AppEvent.SHOP_SCENE_READY");
		AnalyticManager.LogScene(Scene.SHOP);
		
		ViewUtils.HideLoadingPanel();
		
		EventManager.AddListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
	}

	public void Disable()
	{
		UserBarView.Instance.Disable();
		shopView.Disable();
	}
	
	public void Enable()
	{
		UserBarView.Instance.Enable();
		shopView.Enable();
	}

	private void HandleIAPInitError()
	{
		// The exit is requested before the error popup is shown.
		EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST");
		ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));
	}

	private void OnDestroy()
	{
		// All three listeners are removed, including any that were never added.
		EventManager.RemoveListener("AppEvent.IAP_INIT_COMPLETE", OnIAPInitComplete);
		EventManager.RemoveListener("AppEvent.IAP_INIT_ERROR", OnIAPInitError);
		EventManager.RemoveListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
	}

	private void OnIAPInitComplete(System.Object source, Dictionary<string, object> data)
	{
		Init();
	}

	private void OnIAPInitError(System.Object source, Dictionary<string, object> data)
	{
		HandleIAPInitError();
	}

	private void OnDeviceBackButtonClick(System.Object source, Dictionary<string, object> data)
	{
		Disable();
		EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST");
	}

	public void OnBackButtonClick()
	{
		Disable();
		EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST");
	}
}
