/*
 * Sets up the management scene. On Start it announces the scene as ready, logs it, exposes named
 * enable and disable actions for its buttons through DLSManager, and hides the loading panel. The
 * squad and outlaw buttons disable the user bar and view before asking App to load another scene.
 * Accepting the SceneDisabledPromptPopUp enables them again, and OnDestroy removes the prompt
 * listener and both actions.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Management scene root.
/// </summary>
public class ManagementSceneRoot : MonoBehaviour
{
	public ManagementView managementView;

	private void Start ()
	{
		this.Init();
	}

	private void Init ()
	{
 		EventManager.DispatchEvent(this, "AppEvent.MANAGEMENT_SCENE_READY");
		AnalyticManager.LogScene(Scene.MANAGEMENT);

		this.RegisterDLSAliases();

		UserBarView.Instance.Refresh();
		EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", this.OnPromptPopUpAccept);

		ViewUtils.HideLoadingPanel();
	}

	private void RegisterDLSAliases ()
	{
		// Each action takes a button name that ManagementView resolves. A name it cannot resolve
		// is skipped, because Unity's bool check fails on a null or destroyed button.
		DLSManager.RegisterAction<string>("ManagementSceneRoot:DisableButton", this.DisableButton);
		DLSManager.RegisterAction<string>("ManagementSceneRoot:EnableButton", this.EnableButton);
	}

	private void EnableButton (string buttonName)
	{
		Button button = managementView.GetButtonByName(buttonName);
		if (button)
		{
			button.interactable = true;
		}
	}

	private void DisableButton (string buttonName)
	{
		Button button = managementView.GetButtonByName(buttonName);
		if (button)
		{
			button.interactable = false;
		}
	}

	////////////////////
	// DESTROY & TEARDOWN METHODS
	////////////////////

	private void Disable ()
	{
		UserBarView.Instance.Disable();
		this.managementView.Disable();
	}

	private void Enable ()
	{
		UserBarView.Instance.Enable();
		this.managementView.Enable();
	}

	private void OnDestroy ()
	{
		EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", this.OnPromptPopUpAccept);
		DLSManager.Unregister("ManagementSceneRoot:DisableButton");
		DLSManager.Unregister("ManagementSceneRoot:EnableButton");
	}

	////////////////////
	// EVENT HANDLER METHODS
	////////////////////

	private void OnPromptPopUpAccept (object source, Dictionary<string,object> data)
	{
		PromptPopUpView promptPopUpView = source as PromptPopUpView;

		switch (promptPopUpView.Id)
		{
			case "SceneDisabledPromptPopUp":
				this.Enable();
				break;
		}
	}

	public void OnSquadButtonClick ()
	{
		// The view and user bar stay disabled until a SceneDisabledPromptPopUp accept re-enables
		// them.
		this.Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.SQUAD);
	}

	public void OnOutlawButtonClick ()
	{
		this.Disable();
		App.Instance.TryLoadSceneRequestDispatch(Scene.OUTLAW);
	}
}
